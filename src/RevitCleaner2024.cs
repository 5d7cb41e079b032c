/*
 * Removes leftover files, folders, Start-menu and desktop shortcuts, processes and Windows
 * registry entries of the 2024 release of a desktop design product. CleanRevit2024 runs a fixed
 * sequence of numbered steps. It reports percentages through the optional updateProgress callback
 * and timestamped step lines through the optional logMessage callback. The work itself goes to
 * class helpers for registry reads, registry-key deletion, file and folder deletion, killing
 * processes and stopping services. Install folders are read from registry values before the keys
 * holding those values are deleted, so those reads must stay ahead of the key deletions. A flag
 * decides whether shared runtime, identity and licensing components are also removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class RevitCleaner : ICleaner
    {
        #region Revit 2024 清理方法

        /// <summary>
        /// Performs the whole clean in one pass and has no return statement before its end. Nothing
        /// in the method stops later steps when earlier ones find nothing. updateProgress receives
        /// 20, 30, 40, 50, 70, 80, 85 and 90 in that order. logMessage receives lines numbered 1 to
        /// 9, plus extra lines from the shared-component branch. When cleanSharedComponents is
        /// true, the final branch stops services, kills processes and removes registry keys and
        /// folders; when false, it logs a single skip line instead. Either delegate may be null:
        /// progress calls use ?.Invoke and every log call sits behind a null check.
        /// </summary>
        private void CleanRevit2024(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Every log line starts with the local time as HH:mm:ss in square brackets; for
            // example, a call at 14:05:09 writes "[14:05:09] " followed by the text. The null
            // check lets a caller run the clean silently by passing null.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 Revit 2024 =====");

            // Step 1 only reports the target release; nothing on disk or in the registry has been
            // touched yet.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2024");

            // 步骤2: 查找安装目录
            updateProgress?.Invoke(20);
            // Reads the InstallationLocation value from the release's version key under
            // HKEY_LOCAL_MACHINE. That same version key is deleted later by the vendor-key loop,
            // so this read has to come first; once the key is gone, the folder path can no longer
            // be looked up. logMessage is also passed on to the helper.
            string installDir = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Revit\2024\REVIT-05:0804", "InstallationLocation", logMessage);

            // A null result is logged as the not-found placeholder through the ?? operator. An
            // empty string is logged as an empty path. Both cases then take the skip branch below.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 读取安装目录: {installDir ?? "未找到"}");

            // 步骤3: 根据安装目录删除并清理相关的子目录
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                // Deletion runs only when the path is non-empty and IsRootDirectory returns false
                // for it. A registry value that IsRootDirectory flags is therefore never handed to
                // DeleteDirectory.
                DeleteDirectory(installDir);
                // The success line is written once DeleteDirectory returns, and the call's outcome
                // is not inspected here.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除软件安装目录：{installDir}");
            }
            else
            {
                // Reached for a null, empty or root-flagged path. No folder is removed, and the
                // log still shows step 3 so the numbering stays continuous.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除");
            }

            // 清理子目录
            string[] subKeys = {
                @"SOFTWARE\Autodesk\Revit\2024\Add-Ons\Autodesk Carbon Insights for Revit 2024",
                @"SOFTWARE\Autodesk\Revit\2024\Add-Ons\Autodesk Cloud Models for Revit 2024",
                @"SOFTWARE\Autodesk\Revit\2024\Add-Ons\Batch Print for Autodesk Revit 2024",
                @"SOFTWARE\Autodesk\Revit\2024\Add-Ons\eTransmit for Autodesk Revit 2024",
                @"SOFTWARE\Autodesk\Revit\2024\Add-Ons\FormIt Converter for Revit 2024",
                @"SOFTWARE\Autodesk\Revit\2024\Add-Ons\Worksharing Monitor for Autodesk Revit 2024"
            };

            // Walks six add-on keys under the version key's Add-Ons branch. Each key stores its
            // own folder, which is read and deleted on its own, whether or not step 3 found the
            // main install folder. This loop writes no log line.
            foreach (string subKey in subKeys)
            {
                // Picks the value name for each key. A path containing the converter name tested
                // here reads "InstallPath"; the other five read "InstallDir". For example, the
                // fifth array entry passes the Contains test and yields "InstallPath", while the
                // first yields "InstallDir". Contains here is a case-sensitive ordinal substring
                // search over the whole key path.
                string subKeyName = subKey.Contains("FormIt Converter") ? "InstallPath" : "InstallDir";
                // Reads from HKEY_LOCAL_MACHINE, like the main install location. It must run
                // before the vendor-key loop removes the version key, which contains the whole
                // Add-Ons branch.
                string subDir = GetRegistryValue(RegistryHive.LocalMachine, subKey, subKeyName, logMessage);
                // Uses the same guard as step 3: a null value, an empty string or a root-flagged
                // path leaves that add-on's folder alone, and the loop moves on to the next key.
                if (!string.IsNullOrEmpty(subDir) && !IsRootDirectory(subDir))
                {
                    // DeleteDirectory is called once per add-on whose value passed the guard.
                    DeleteDirectory(subDir);
                }
            }

            // 清理访问样板文件目录批处理所保存的路径注册表信息
            string[] contentKeys = { "RVT_S_FAMILYTEMPLATES", "RVT_S_IESCONTENT", "RVT_S_LIBRARYCONTENT",
                                   "RVT_S_LOOKUPTABLES", "RVT_S_SAMPLES", "RVT_S_TEMPLATECONTENT" };
            // Reads six content-folder values from a single RCL key under the version key and
            // deletes each folder they name. Like the add-on reads, these must happen before the
            // version key is deleted later in the run.
            foreach (string contentKey in contentKeys)
            {
                // All six reads use the same key path; only the value name changes on each pass,
                // taken from contentKeys in array order.
                string contentDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Revit\2024\RCL", contentKey, logMessage);
                // Each value goes through the same non-empty and non-root checks before anything
                // is deleted.
                if (!string.IsNullOrEmpty(contentDir) && !IsRootDirectory(contentDir))
                {
                    // If two values point at the same folder, that folder is sent to
                    // DeleteDirectory twice, because nothing here removes duplicates.
                    DeleteDirectory(contentDir);
                }
            }

            // 步骤4：清理开始菜单相关信息
            updateProgress?.Invoke(30);
            // From here on the paths are literals and do not come from the registry values read
            // above. They are therefore used whatever drive or folder the install actually chose.
            // This call removes the release's Start-menu folder under the all-users ProgramData
            // profile.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit 2024");
            // This shortcut sits directly in the shared Start-menu folder rather than inside the
            // release folder, so it is deleted as a single file.
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Worksharing Monitor for Autodesk Revit 2024.lnk");
            // Logged once both Start-menu deletions have been attempted.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");

            // 步骤5：清理桌面软件关联图标
            updateProgress?.Invoke(40);
            // Removes the shortcut from the Public desktop, which every user sees, rather than
            // from the current user's own desktop.
            DeleteFile(@"C:\Users\Public\Desktop\Revit 2024.lnk");
            // The process is ended before its install folder is deleted on the next line. Windows
            // keeps a running executable's image file open, so swapping these two calls could
            // leave that folder's files in place.
            KillProcess("GenuineService.exe");
            // The same folder appears again in the step-9 list, so a second attempt follows later
            // in the run.
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");

            // 步骤6：清理主程序注册表关联信息
            updateProgress?.Invoke(50);

            // Windows Installer product registrations under
            // HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Installer\Products, each keyed by a 32-hex-digit
            // code. The list is only iterated; nothing adds or removes entries at run time. The
            // same codes, plus one more, return in the S-1-5-18 UserData list further down, so
            // both the registration and the per-machine install data are removed.
            List<string> registryPathsToDelete = new List<string>
            {
                // Installer\Products条目
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC42026094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\6BE96D4184424E245A1548CA1026C46C",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC42027094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA604201000000797E7D0D4200",
                @"SOFTWARE\Classes\Installer\Products\515099F417968F54F8D4E7E55CE2F99B",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC42028094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA704201000000797E7D0D4200",
                @"SOFTWARE\Classes\Installer\Products\E31D99B920428774000014F1193D4200",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC42029094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA804201000000797E7D0D4200",
                @"SOFTWARE\Classes\Installer\Products\E31D99B930428774000014F1193D4200",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC42020194E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA904201000000797E7D0D4200",
                @"SOFTWARE\Classes\Installer\Products\E31D99B940428774000014F1193D4200",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC42021194E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA114201000000797E7D0D4200",
                @"SOFTWARE\Classes\Installer\Products\67D6C502420225022B72CD36677F20CD",
                @"SOFTWARE\Classes\Installer\Products\E31D99B911428774000014F1193D4200",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC42022194E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\266D21E735D6A294C8CCF77AAA581A40",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA214201000000797E7D0D4200",
                @"SOFTWARE\Classes\Installer\Products\7A9E8EC0074492B488CB104280102C51",
                @"SOFTWARE\Classes\Installer\Products\965CF5E2C3FB73B458DE4B1047B96C9B",
                @"SOFTWARE\Classes\Installer\Products\E31D99B921428774000014F1193D4200",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC42025094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA404201000000797E7D0D4200",
                @"SOFTWARE\Classes\Installer\Products\66D32793D4B624D4CA880EF6DECDCBD5",
                @"SOFTWARE\Classes\Installer\Products\868438E3994119448B5F64E1D048576B",
                @"SOFTWARE\Classes\Installer\Products\FC20808DDB546D548819DA40A3CA25BA",
                @"SOFTWARE\Classes\Installer\Products\03EDFA1163E6B21428027A381126B519",
                @"SOFTWARE\Classes\Installer\Products\0A4B643700420150000007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\0DE1D7CC420201400000C19C52691920",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC42022094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\15546C8F628A58146999AF3C67167ABE",
                @"SOFTWARE\Classes\Installer\Products\17B330317EC551D42943471CB95C64A6",
                @"SOFTWARE\Classes\Installer\Products\18CEDD01090186D4E833F93F9C3CA7CA",
                @"SOFTWARE\Classes\Installer\Products\23D8C92D0E8C8A24AA12174A1CB7A6DC",
                @"SOFTWARE\Classes\Installer\Products\45ED813D0ABF6DE48AB5A370F97126B6",
                @"SOFTWARE\Classes\Installer\Products\4E00FA28104201000000CF0E8F074200",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA104201000000797E7D0D4200",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA4202014000002914DA00D25A",
                @"SOFTWARE\Classes\Installer\Products\5F00AA0D42020094BBC71229D92C2B14",
                @"SOFTWARE\Classes\Installer\Products\837E3605104201000000B7B7A90B4200",
                @"SOFTWARE\Classes\Installer\Products\87B3F0DF88A965A4FA4E825B8D4F3AA0",
                @"SOFTWARE\Classes\Installer\Products\92C8B214CB1F19730AAB94A0050277AF",
                @"SOFTWARE\Classes\Installer\Products\93945105703452F4CB349361C5F0D52C",
                @"SOFTWARE\Classes\Installer\Products\B80F7744104201000000A9908D434200",
                @"SOFTWARE\Classes\Installer\Products\BE7E3248446902543BB106526202AB74",
                @"SOFTWARE\Classes\Installer\Products\C585034C420241542A350D7CD033DA5D",
                @"SOFTWARE\Classes\Installer\Products\C669D67262C31A945AA3285066FE8F1D",
                @"SOFTWARE\Classes\Installer\Products\F4C687D53A5DA704F938719EE40330E2"
            };

            // Each key is passed to DeleteRegistryKey in list order. No existence check comes
            // first, so keys absent on this machine are passed just the same.
            foreach (string registryPath in registryPathsToDelete)
            {
                // The hive is passed separately from the path, which is why the path strings carry
                // no hive prefix.
                DeleteRegistryKey(RegistryHive.LocalMachine, registryPath);
            }

            // This step-6 line follows only the Installer Products loop. The vendor, per-user,
            // uninstall and UserData removals after it are covered by the step-7 line.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

            // Vendor keys under HKEY_LOCAL_MACHINE\SOFTWARE. They include the version key from
            // which the install, add-on and content folders were read in steps 2 and 3, so moving
            // those reads after this loop would leave them nothing to find. Several braced codes
            // in this list also appear as Uninstall entries below, so those products lose both
            // records.
            List<string> autodeskRegistryPaths = new List<string>
            {
                // Autodesk注册表条目
                @"SOFTWARE\Autodesk\AecGenerativeDesign\{B8D82863-DF12-4323-99BE-6CEC6DCFAC26}",
                @"SOFTWARE\Autodesk\Extensions\2024",
                @"SOFTWARE\Autodesk\ObjectDBX\R24.3",
                @"SOFTWARE\Autodesk\RealDWGShared\R24.3",
                @"SOFTWARE\Autodesk\Revit\2024",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2024",
                @"SOFTWARE\Autodesk\Revit\Worksharing Monitor for Autodesk Revit 2024",
                @"SOFTWARE\Autodesk\UPI2\{6D0E3842-EB19-49F9-BBCA-2AD2006E84DB}",
                @"SOFTWARE\Autodesk\UPI2\{7894486F-DD97-426E-995D-2CD70D0E6E88}",
                @"SOFTWARE\Autodesk\UPI2\{8BB0D62B-C2E9-440A-A820-34BE93E703F7}",
                @"SOFTWARE\Autodesk\UPI2\{C5F304BA-4D89-4628-933C-6E99037D9297}",
                @"SOFTWARE\Autodesk\UPI2\{FA3F6CCA-7212-3AC4-8161-4D8C7DDEF670}",
                @"SOFTWARE\Autodesk\UPI2\{0494EEC4-5569-4AC9-9B8F-E99ECA96EAE8}",
                @"SOFTWARE\Autodesk\UPI2\{138B38B7-FE37-4613-A317-6480882DC196}",
                @"SOFTWARE\Autodesk\UPI2\{41B10980-9B32-357E-A3FA-2FE2E443D3AC}",
                @"SOFTWARE\Autodesk\UPI2\{DD9A9B4D-3ADE-42AB-B65D-9CFD6322528F}",
                @"SOFTWARE\Autodesk\UPI2\{2BF66D7E-FA26-3D86-9B25-3E85BFDD0EED}",
                @"SOFTWARE\Autodesk\UPI2\{4EEE57D1-EA73-4A19-A923-0A12C1D5A0CE}",
                @"SOFTWARE\Autodesk\UPI2\{96D63547-7811-4871-ADD7-89838D3C39D8}",
                @"SOFTWARE\Autodesk\UPI2\{BC008D77-BCBA-4FF1-81D6-ABC563A2F442}",
                @"SOFTWARE\Autodesk\UPI2\{613ED8E7-E598-4288-B04F-BD397ED8898D}",
                @"SOFTWARE\Autodesk\UPI2\{83AE0ECE-49E6-3142-9401-A0C7C048BC8D}",
                @"SOFTWARE\Autodesk\UPI2\{973824EA-EA7A-4A95-BC0C-BC90B706B29C}",
                @"SOFTWARE\Autodesk\UPI2\{B096269E-6C6C-3911-8791-E112C899930A}",
                @"SOFTWARE\Autodesk\UPI2\{D9E7B2CD-16E9-414E-B91C-7BB845C269EA}",
                @"SOFTWARE\Autodesk\UPI2\{2C42C57C-076B-4DF9-B37F-88A39F94F338}",
                @"SOFTWARE\Autodesk\UPI2\{2DDB69F6-3EF5-426F-9411-F28397C65DA0}",
                @"SOFTWARE\Autodesk\UPI2\{37FB88B9-A1CE-46F0-898D-FB1B36CCA7C5}",
                @"SOFTWARE\Autodesk\UPI2\{3F26BAA1-C57B-3EBA-9443-36192F5B9C53}",
                @"SOFTWARE\Autodesk\UPI2\{6A950617-F4B4-4636-ABB0-C09E3613B63F}",
                @"SOFTWARE\Autodesk\UPI2\{90A4CD03-2B84-4F26-A487-F4F1E41F52FE}",
                @"SOFTWARE\Autodesk\UPI2\{034AD11B-35F0-3819-9D2F-AFE7CFA2B06A}",
                @"SOFTWARE\Autodesk\UPI2\{10703CC0-0C4B-4C6D-BCF3-B6C172F46AA3}",
                @"SOFTWARE\Autodesk\UPI2\{1358F2F9-F584-3772-8996-C12F3164D492}",
                @"SOFTWARE\Autodesk\UPI2\{15FBF982-984D-3B14-AE99-E3EBEA68564B}",
                @"SOFTWARE\Autodesk\UPI2\{1F91C7DE-682B-3A89-B904-3BE31D3B2996}",
                @"SOFTWARE\Autodesk\UPI2\{23DFB3F0-8B8A-33F9-AA29-FA2D6A97AAC7}",
                @"SOFTWARE\Autodesk\UPI2\{2CE176BC-57B7-3A89-9F88-A656D54169B6}",
                @"SOFTWARE\Autodesk\UPI2\{362C7815-5C22-3A96-9736-FB9C1CD24BB1}",
                @"SOFTWARE\Autodesk\UPI2\{3CE5EDEF-5FEA-3714-8F30-FD81DA0E6BB9}",
                @"SOFTWARE\Autodesk\UPI2\{41B749F9-75BE-48DE-90FE-1AB2BD853A8A}",
                @"SOFTWARE\Autodesk\UPI2\{4BBCA487-D9BD-4AC5-9212-FF21173E39D5}",
                @"SOFTWARE\Autodesk\UPI2\{4D25F62D-FA11-4D7E-A12F-0BB9D8072409}",
                @"SOFTWARE\Autodesk\UPI2\{65EFA39C-8331-3722-8E4E-DF172EF9B896}",
                @"SOFTWARE\Autodesk\UPI2\{660FFEFF-E9F1-3003-8E8A-A349EC88C15A}",
                @"SOFTWARE\Autodesk\UPI2\{7D5E0CDD-10C9-4369-B2DD-7F510D9C95AF}",
                @"SOFTWARE\Autodesk\UPI2\{85380002-FC45-3FA0-8FBB-316D48161302}",
                @"SOFTWARE\Autodesk\UPI2\{928A7A5B-2EF5-4011-9135-4B357F2E9323}",
                @"SOFTWARE\Autodesk\UPI2\{929ED424-8567-3DF0-A73F-A456600F1D5F}",
                @"SOFTWARE\Autodesk\UPI2\{9B510A95-77D6-3487-ABFC-CD61170F30A2}",
                @"SOFTWARE\Autodesk\UPI2\{ADD1AEC0-E062-44F9-9822-C9158AB41F11}",
                @"SOFTWARE\Autodesk\UPI2\{ADE59DAB-D14B-4158-B305-F888F7200383}",
                @"SOFTWARE\Autodesk\UPI2\{B6457ED6-5B90-3E10-B8B6-D2C3CA009C62}",
                @"SOFTWARE\Autodesk\UPI2\{B9BCE5F0-53D3-3524-A64D-CAB58A507CD1}",
                @"SOFTWARE\Autodesk\UPI2\{BD020DC3-CB90-42D7-8394-3353483CDEC2}",
                @"SOFTWARE\Autodesk\UPI2\{BF61B10E-7E59-45D3-B4E4-A8CD8604B1C5}",
                @"SOFTWARE\Autodesk\UPI2\{C184B121-58BA-3DF8-A936-39C320817572}",
                @"SOFTWARE\Autodesk\UPI2\{D3760687-233A-3F71-B822-1689E819AEDB}",
                @"SOFTWARE\Autodesk\UPI2\{D9840231-AD4C-48CA-AE90-3ECC58E887E6}",
                @"SOFTWARE\Autodesk\UPI2\{DABDDA79-BB2F-4F1F-BD1B-B85AA4E9BE06}",
                @"SOFTWARE\Autodesk\UPI2\{DB572FA1-188C-432F-A0B6-E44156DE4718}",
                @"SOFTWARE\Autodesk\UPI2\{E150CA70-2492-4B56-B9CB-81463459E85B}",
                @"SOFTWARE\Autodesk\UPI2\{E589DEA2-2590-4295-A1BF-16C6ABCF0D1A}",
                @"SOFTWARE\Autodesk\UPI2\{E7D54E4A-B94E-4291-AC94-90A4FB001F92}",
                @"SOFTWARE\Autodesk\UPI2\{F044091E-B01E-38E6-92F0-F86C05050D45}",
                @"SOFTWARE\Autodesk\UPI2\{F15F6795-3C28-43C2-81A7-83D4B91E982F}",
                @"SOFTWARE\Autodesk\UPI2\{F45D2559-D86C-37F6-BE92-73ACCEE14D15}",
                @"SOFTWARE\Autodesk\UPI2\{F967754A-E561-46AA-A6FA-C22E8D361CE4}",
                @"SOFTWARE\Autodesk\UPI2\{FA2F4873-FC69-4DBA-86AB-88E5B40A0A8C}",
                @"SOFTWARE\Autodesk\UPI2\{FD1629B7-9152-36FC-B999-EC985B687270}",
                @"SOFTWARE\Autodesk\UPI2\{06508852-7DA4-3F3D-AE7E-AE8C63FA38FF}",
                @"SOFTWARE\Autodesk\UPI2\{0E56F5B7-9773-4059-A704-9892C30182D2}",
                @"SOFTWARE\Autodesk\UPI2\{1AA6FDE3-3616-4808-AE9E-4ECD31509EB7}",
                @"SOFTWARE\Autodesk\UPI2\{3561F4CB-C974-463E-85D1-056389A164D4}",
                @"SOFTWARE\Autodesk\UPI2\{445A649C-66AE-3894-8D03-96AED892B4E8}",
                @"SOFTWARE\Autodesk\UPI2\{446BDE8B-24CE-31B0-8960-D4BB12F770A0}",
                @"SOFTWARE\Autodesk\UPI2\{45FB9512-4EBE-3EA8-B48D-01A89CF09E45}",
                @"SOFTWARE\Autodesk\UPI2\{46D93934-7071-3D2A-921D-C5BFFCB9C578}",
                @"SOFTWARE\Autodesk\UPI2\{4FE962CA-A468-3D44-A2B3-BADE78761AB3}",
                @"SOFTWARE\Autodesk\UPI2\{663878AF-ED5C-49A9-B6F1-1F306CE5C718}",
                @"SOFTWARE\Autodesk\UPI2\{73EE06FA-821E-3D3C-BF0E-E18E278F86F1}",
                @"SOFTWARE\Autodesk\UPI2\{7833E936-5261-3BC1-AF4D-50314FA798AD}",
                @"SOFTWARE\Autodesk\UPI2\{7A2A5362-594F-475F-8C42-A21A0DADDB8A}",
                @"SOFTWARE\Autodesk\UPI2\{7A89F5DF-9AB6-4E2F-BB30-D313515564C2}",
                @"SOFTWARE\Autodesk\UPI2\{87731678-1AEB-30C3-8B12-5F86FAFE21CF}",
                @"SOFTWARE\Autodesk\UPI2\{8B7C3453-E8C1-3998-B8DD-149BCFE385E6}",
                @"SOFTWARE\Autodesk\UPI2\{93115E2F-CAD5-39FE-86C7-1D944773C02D}",
                @"SOFTWARE\Autodesk\UPI2\{96FC3313-C463-4095-B34A-BF1DECE267FF}",
                @"SOFTWARE\Autodesk\UPI2\{AF257830-99FE-3769-8A23-CCD1C922857E}",
                @"SOFTWARE\Autodesk\UPI2\{B64AA392-7BE5-324C-AB15-B8C180B988CE}",
                @"SOFTWARE\Autodesk\UPI2\{BA4437C3-3097-3523-95D7-32365F5BC42D}",
                @"SOFTWARE\Autodesk\UPI2\{C0C52EE9-8715-442B-9AE6-57705DD12DD9}",
                @"SOFTWARE\Autodesk\UPI2\{C13BEB85-ECB1-455B-A6AE-BC2574208E53}",
                @"SOFTWARE\Autodesk\UPI2\{DE2C8F6E-7039-4567-AE62-79220FBC70FB}",
                @"SOFTWARE\Autodesk\UPI2\{DFFCD732-070F-3226-8785-CA5947C54218}",
                @"SOFTWARE\Autodesk\UPI2\{E046F587-4F2B-3EBF-A928-61A8824E8877}",
                @"SOFTWARE\Autodesk\UPI2\{EC933FED-9D80-41EC-ABCF-DE4B15EAB081}",
                @"SOFTWARE\Autodesk\UPI2\{F3374F43-1324-3698-9B9C-1D70CB562DC1}",
                @"SOFTWARE\Autodesk\UPI2\{F36B7AB4-CF8F-3572-BF05-FC138AE6CB2A}",
                @"SOFTWARE\Autodesk\UPI2\{158E4B2C-4B7F-4C52-B40F-809471D7DDB4}",
                @"SOFTWARE\Autodesk\UPI2\{39C3F9C7-75E0-447A-BC69-FD2F9B89BF8F}",
                @"SOFTWARE\Autodesk\UPI2\{45CFC94C-F8F1-3BE9-BBA0-BFFDB1E72331}"
            };

            // This loop and the Installer Products loop touch separate key trees, so swapping them
            // would not change which keys are removed. What matters is that both stay after the
            // registry reads of steps 2 and 3.
            foreach (string registryPath in autodeskRegistryPaths)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, registryPath);
            }

            // 当前用户注册表清理
            string[] currentUserRegistryPaths = {
                @"SOFTWARE\Autodesk\Revit\2024",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2024",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit 2024",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Worksharing Monitor for Autodesk Revit 2024",
                @"SOFTWARE\Autodesk\Revit Precast Tools 2024"
            };

            // The five per-user keys go to HKEY_CURRENT_USER. Only the hive of the account this
            // process runs as is cleared; other profiles on the machine keep their copies.
            foreach (string registryPath in currentUserRegistryPaths)
            {
                // Uses the same helper as the machine-wide loops; only the hive argument differs.
                DeleteRegistryKey(RegistryHive.CurrentUser, registryPath);
            }

            // 卸载信息注册表清理
            string[] uninstallRegistryPaths = {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{14D69EB6-2448-42E4-A551-84AC01624CC6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2024-4906-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{351BA566-1B22-32FB-841F-432FC5C79A2A}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4F990515-6971-45F8-8F4D-7E5EC52E9FB9}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A4D93D5A-1942-2421-828E-C58A8DDB4377}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2406-0010-0000-97E7D7D02400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2024-4907-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{429D4FA2-F16E-3FA1-859E-293B50954253}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B99D13E-2402-4778-0000-411F91D32400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A4D93D5A-1942-2422-828E-C58A8DDB4377}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2407-0010-0000-97E7D7D02400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2024-4908-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DD9A9B4D-3ADE-42AB-B65D-9CFD6322528F}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{96D63547-7811-4871-ADD7-89838D3C39D8}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B99D13E-2403-4778-0000-411F91D32400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9CAAEDB0-B0CF-38BB-BC0D-65A896BBDEAE}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A4D93D5A-1942-2430-828E-C58A8DDB4377}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2408-0010-0000-97E7D7D02400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2024-4909-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F05B195E-C728-3C34-981F-FF75300263DC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{205C6D76-2024-2052-B227-DC6376F702DC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6AD885B8-C21E-3139-AFA8-0A4C704FAE8C}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B99D13E-2411-4778-0000-411F91D32400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A4D93D5A-1942-2431-118E-C58A8DDB4377}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2411-0010-0000-97E7D7D02400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CA1D9559-7DD4-3A47-AEB8-49ED7C515BFA}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2024-4911-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D9E7B2CD-16E9-414E-B91C-7BB845C269EA}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2E5FC569-BF3C-4B37-85ED-B401749BC6B9}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6A950617-F4B4-4636-ABB0-C09E3613B63F}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B99D13E-2412-4778-0000-411F91D32400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9E9D1296-51CF-3C04-AE56-A3C4DAE0E828}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A4D93D5A-1942-2431-128E-C58A8DDB4377}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2412-0010-0000-97E7D7D02400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2024-4912-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0CE8E9A7-4470-4B29-88BC-01240801C215}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Generative Design For Revit",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Personal Accelerator for Revit",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7E12D662-6D53-492A-8CCC-7FA7AA85A104}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{10DDEC81-1090-4D68-8E33-9FF3C9C37AAC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3E834868-1499-4491-B8F5-461E0D8475B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A4D93D5A-1942-2411-828E-C58A8DDB4377}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2404-0010-0000-97E7D7D02400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2024-4905-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D80802CF-45BD-45D6-8891-AD043AAC52AB}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F9013D08-6F9F-3F9B-8360-93C40ABE4C1B}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{11AFDE30-6E36-412B-8220-A78311625B91}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{13033B71-5CE7-4D15-9234-74C19BC5466A}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{276D966C-3C26-49A1-A53A-820566EFF8D1}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{412B8C29-F1BC-3791-A0BA-490A502077FA}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4477F08B-2401-0010-0000-9A09D8342400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{50154939-4307-4F25-BC43-39165C0F5DC2}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5063E738-2401-0010-0000-7B7B9AB02400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5D786C4F-D5A3-407A-9F83-17E94E30032E}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-2400-0510-0000-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{82AF00E4-2401-0010-0000-FCE0F8702400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8423E7EB-9644-4520-B31B-60252620BA47}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A4D93D5A-1942-4AB1-828E-C58A8DDB4377}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2024-0410-0000-9241AD002DA5}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2401-0010-0000-97E7D7D02400}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C430585C-2024-4514-A253-D0C70D33ADD5}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CC7D1ED0-2024-0410-0000-1CC925969102}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2024-4902-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2024-4900-BB7C-21929DC2B241}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D29C8D32-C8E0-42A8-AA21-71A4C17B6ACD}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D318DE54-FBA0-4ED6-A85B-3A079F17626B}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E7F68AA6-4954-3ACE-8543-D2FCC9B0A356}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F8C64551-A826-4185-9699-FAC37661A7EB}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FD0F3B78-9A88-4A56-AFE4-28B5D8F4A30A}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{39723D66-6B4D-4D42-AC88-E06FEDDCBC5D}"
            };

            // Entries under the machine-wide Uninstall key, which Windows uses to list installed
            // programs. Most are keyed by braced product codes and a few by plain names. Deleting
            // them removes the listings only; no uninstaller is started here.
            foreach (string registryPath in uninstallRegistryPaths)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, registryPath);
            }

            // Installer Products 注册表
            string[] installerProductPaths = {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC42026094E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6BE96D4184424E245A1548CA1026C46C",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC42027094E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA604201000000797E7D0D4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\515099F417968F54F8D4E7E55CE2F99B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC42028094E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA704201000000797E7D0D4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B920428774000014F1193D4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC42029094E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA804201000000797E7D0D4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B930428774000014F1193D4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC42020194E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA904201000000797E7D0D4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B940428774000014F1193D4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC42021194E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA114201000000797E7D0D4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\67D6C502420225022B72CD36677F20CD",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B911428774000014F1193D4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC42022194E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\266D21E735D6A294C8CCF77AAA581A40",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA214201000000797E7D0D4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7A9E8EC0074492B488CB104280102C51",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\965CF5E2C3FB73B458DE4B1047B96C9B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B921428774000014F1193D4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC42025094E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA404201000000797E7D0D4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\66D32793D4B624D4CA880EF6DECDCBD5",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\868438E3994119448B5F64E1D048576B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FC20808DDB546D548819DA40A3CA25BA",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\03EDFA1163E6B21428027A381126B519",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0DE1D7CC320201400000C19C52691920",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700420150000007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0DE1D7CC420201400000C19C52691920",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC42022094E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\15546C8F628A58146999AF3C67167ABE",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\17B330317EC551D42943471CB95C64A6",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\18CEDD01090186D4E833F93F9C3CA7CA",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\23D8C92D0E8C8A24AA12174A1CB7A6DC",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\45ED813D0ABF6DE48AB5A370F97126B6",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4E00FA28104201000000CF0E8F074200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA104201000000797E7D0D4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA4202014000002914DA00D25A",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D42020094BBC71229D92C2B14",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\837E3605104201000000B7B7A90B4200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\87B3F0DF88A965A4FA4E825B8D4F3AA0",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\92C8B214CB1F19730AAB94A0050277AF",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\93945105703452F4CB349361C5F0D52C",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B80F7744104201000000A9908D434200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BE7E3248446902543BB106526202AB74",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C585034C420241542A350D7CD033DA5D",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C669D67262C31A945AA3285066FE8F1D",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F4C687D53A5DA704F938719EE40330E2"
            };

            // S-1-5-18 is the well-known SID of the LocalSystem account, under which Windows
            // Installer records data for per-machine installs. This list repeats every
            // Classes\Installer\Products code from step 6 plus one additional code.
            foreach (string registryPath in installerProductPaths)
            {
                // Machine hive again: the UserData tree lives under HKEY_LOCAL_MACHINE even though
                // its branches are named by SID.
                DeleteRegistryKey(RegistryHive.LocalMachine, registryPath);
            }

            // 系统注册表 HKEY_USERS 清理
            string currentUserSid = GetCurrentUserSid();
            // The current user's SID comes from GetCurrentUserSid. When it is null or empty, the
            // whole block is skipped, including the two HKEY_CURRENT_USER lists whose paths do not
            // use the SID.
            if (!string.IsNullOrEmpty(currentUserSid))
            {
                // The SID is interpolated into each path, so the same eight codes are looked up
                // under that user's UserData branch. For example, a SID of S-1-5-21-1-2-3-1001
                // yields ...\UserData\S-1-5-21-1-2-3-1001\Products\ followed by the code.
                string[] userSidRegistryPaths = {
                    $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\A5D39D4A24911BA428E85CA8D8BD3477",
                    $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\A5D39D4A2491114228E85CA8D8BD3477",
                    $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\A5D39D4A2491134221E85CA8D8BD3477",
                    $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\A5D39D4A2491134211E85CA8D8BD3477",
                    $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\A5D39D4A2491134228E85CA8D8BD3477",
                    $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\A5D39D4A2491034228E85CA8D8BD3477",
                    $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\A5D39D4A2491224228E85CA8D8BD3477",
                    $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\A5D39D4A2491124228E85CA8D8BD3477"
                };

                // Each of the eight SID-specific paths is deleted in array order.
                foreach (string registryPath in userSidRegistryPaths)
                {
                    // Although the path names a user, the UserData tree sits under
                    // HKEY_LOCAL_MACHINE, so this loop uses that hive rather than CurrentUser.
                    DeleteRegistryKey(RegistryHive.LocalMachine, registryPath);
                }

                // HKEY_CURRENT_USER Features
                string[] featureRegistryPaths = {
                    @"SOFTWARE\Microsoft\Installer\Features\A5D39D4A24911BA428E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Features\A5D39D4A2491114228E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Features\A5D39D4A2491134221E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Features\A5D39D4A2491134211E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Features\A5D39D4A2491134228E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Features\A5D39D4A2491034228E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Features\A5D39D4A2491224228E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Features\A5D39D4A2491124228E85CA8D8BD3477"
                };

                // Per-user Windows Installer feature keys for the same eight codes, in the same
                // order as the UserData list. They are removed from the current user's hive.
                foreach (string registryPath in featureRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, registryPath);
                }

                // HKEY_CURRENT_USER Products
                string[] productRegistryPaths = {
                    @"SOFTWARE\Microsoft\Installer\Products\A5D39D4A2491124228E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Products\A5D39D4A2491224228E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Products\A5D39D4A2491034228E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Products\A5D39D4A24911BA428E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Products\A5D39D4A2491114228E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Products\A5D39D4A2491134221E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Products\A5D39D4A2491134211E85CA8D8BD3477",
                    @"SOFTWARE\Microsoft\Installer\Products\A5D39D4A2491134228E85CA8D8BD3477"
                };

                // The same eight codes again, in a different order, removed from the current
                // user's Installer\Products key. Together with the two loops above, this clears
                // the per-user registration, features and install data for every one of these
                // codes.
                foreach (string registryPath in productRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, registryPath);
                }
            }

            // Step 7 is logged after every registry loop from the vendor keys onward, whether or
            // not the SID block ran.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置及相关注册表信息");

            // 步骤8：清理软件用户配置信息文件
            updateProgress?.Invoke(70);
            // Reads the current user's Local AppData and AppData folders from the Explorer Shell
            // Folders key, taking the paths as recorded for this user. localAppData is reused
            // later by the shared-component branch.
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

            // Each root is checked separately; if only one value is found, the folders under the
            // other root are left untouched. Path.Combine adds a separator only when the root
            // lacks a trailing backslash, so both forms of the root give the same path.
            if (!string.IsNullOrEmpty(localAppData))
            {
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Genuine Autodesk Service"));
                // The per-release settings folder under the local root; the shared-component
                // branch may later remove its parent as a whole.
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Revit\Autodesk Revit 2024"));
            }

            if (!string.IsNullOrEmpty(appData))
            {
                // Under the roaming root, an add-ins folder and a per-release settings folder are
                // removed, but only when that value was read.
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Revit\Addins\2024"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Revit\Autodesk Revit 2024"));
            }

            // Logged even when both AppData values were missing and no folder was touched.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件（2024）");

            // 步骤9：清理程序数据残留文件（使用绝对路径）
            updateProgress?.Invoke(80);
            // Literal machine-wide folders left by the release and its bundled tools. They do not
            // depend on any registry value, and each is tried whether or not it exists. Two of
            // them are also handled elsewhere: one was deleted right after the process kill in
            // step 5, and one comes up again in the shared-component branch.
            string[] absoluteDirectories = {
                @"C:\Program Files\NREL\OpenStudio CLI For Revit 2024",
                @"C:\ProgramData\Autodesk\Genuine Autodesk Service",
                @"C:\ProgramData\Autodesk\AECGD\Revit\Samples 2024",
                @"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.10",
                @"C:\ProgramData\Autodesk\Revit\Addins\2024",
                @"C:\ProgramData\Autodesk\Revit Server 2024",
                @"C:\ProgramData\Autodesk\Revit Steel Connections 2024",
                @"C:\ProgramData\Autodesk\RVT 2024",
                @"C:\ProgramData\Autodesk\Structural\Common Data\2024",
                @"C:\ProgramData\Autodesk\Uninstallers\Autodesk Revit 2024",
                @"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service",
                @"C:\Program Files\Autodesk\AECGenerativeDesign 2024",
                @"C:\Program Files\Autodesk\Genuine Service",
                @"C:\Program Files\Common Files\Autodesk Shared\Extensions 2024",
                @"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager",
                @"C:\Program Files\Common Files\Autodesk Shared\RealDWG Shared 2024",
                @"C:\Program Files\Common Files\Autodesk Shared\Revit Schemas 2024",
                @"C:\Program Files\Common Files\Autodesk Shared\Shell\2024",
                @"C:\Program Files\Common Files\Autodesk Shared\Structural\COM\2024",
                @"C:\Users\Public\Documents\Autodesk\Fabrication 2024",
                @"C:\ProgramData\Autodesk\ODIS\metadata"
            };

            // Deletes each folder in array order. This loop has no try/catch of its own, so
            // failures are left to DeleteDirectory.
            foreach (string directory in absoluteDirectories)
            {
                // Called once per entry, with no check of the folder's existence beforehand.
                DeleteDirectory(directory);
            }

            // 删除特定文件
            DeleteFile(@"C:\ProgramData\Autodesk\ODIS\Install.db");

            // Step 9 covers the folder list and the single database file just above. The folder
            // holding that file is removed as a whole only in the shared-component branch.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

            // 共享组件清理（可选）
            updateProgress?.Invoke(85);
            // Everything inside this branch runs only when the caller sets cleanSharedComponents.
            // It widens the clean from release-specific items to shared services, identity and
            // licensing components, including a whole-folder removal under the local AppData root.
            if (cleanSharedComponents)
            {
                // The branch opens with its own unnumbered log line rather than a step number.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2024版本共享组件");

                // 停止Autodesk服务
                StopService("Autodesk CER Service");
                // Both services are stopped before the processes below are killed and before any
                // folder in this branch is deleted, so their executables are no longer held open
                // when the folders go.
                StopService("Autodesk Access Service Host");
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已停止相关服务");

                // 关闭相关进程
                KillProcess("AdskAccessCore.exe");
                // Each process is ended by image name, one call per executable. These calls do not
                // depend on each other's order, but all of them come before the directory
                // deletions that follow.
                KillProcess("AdskAccessUIHost.exe");
                KillProcess("ADPClientService.exe");
                KillProcess("AdskAccessServiceHost.exe");
                KillProcess("AdskAccessService.exe");
                KillProcess("AdskIdentityManager.exe");
                KillProcess("cer_service.exe");

                // Logged after the kills, whether or not any of the named processes were running.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已结束相关进程");

                // 删除相关目录
                DeleteDirectory(@"C:\Program Files\Autodesk\Personal Accelerator for Revit");

                // 清理共享组件相关注册表
                string[] sharedRegistryPaths = {
                    @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}",
                    @"SOFTWARE\Autodesk\UPI2\{1B36B1FA-8429-44C4-81CE-9CF1C21C53F8}",
                    @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}",
                    @"SOFTWARE\Autodesk\UPI2\{E4BA2A52-14BB-495D-B3E3-66150865AB5D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{217D7134-F441-3B94-8AAB-63175C9228A9}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4317D712144F49B3A8BA3671C529829A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220",
                    @"SOFTWARE\Classes\Installer\Products\4C72DDE18B3A1DF3D92E244E075BB220",
                    @"SOFTWARE\Classes\Installer\Products\4317D712144F49B3A8BA3671C529829A",
                    @"SOFTWARE\Autodesk\UPI2\{07262C1D-7AB9-3A92-BE75-F3AA6E2F72E1}",
                    @"SOFTWARE\Autodesk\UPI2\{2330C7BC-38D8-3413-ACAE-A47F1E6D49CD}",
                    @"SOFTWARE\Autodesk\UPI2\{B925F0F4-56D9-3470-993C-368BBD304479}",
                    @"SOFTWARE\Autodesk\UPI2\{BAADF96F-550A-38ED-B3DD-2DC0464DC93C}",
                    @"SOFTWARE\Autodesk\UPI2\{C563CBF8-3C09-38DB-8839-991E9FCC8DCE}",
                    @"SOFTWARE\Autodesk\UPI2\{F818FAE8-94D3-39B8-A569-7E0866670723}",
                    @"SOFTWARE\Autodesk\UPI2\{F8AF3F77-2F7C-3C14-9261-0E21D0ACF587}"
                };

                // A mixed list of vendor UPI2 keys, Uninstall entries and Windows Installer
                // product keys in both the Classes and S-1-5-18 trees, all under
                // HKEY_LOCAL_MACHINE. Two codes appear in both Installer trees, pairing their
                // entries the way step 6 and the S-1-5-18 list do.
                foreach (string registryPath in sharedRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, registryPath);
                }

                // Logged once every key in the shared list has been passed to DeleteRegistryKey.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理Autodesk共享组件注册表");

                // 删除共享组件目录
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Materials\4");
                // These folder removals follow the service stops and process kills above, which
                // keeps their files from being held open.
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                // Removes the whole folder whose metadata subfolder and database file step 9
                // already targeted, so whatever step 9 left behind in it goes here.
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                // This folder is also in the step-9 list, so by this point it has already been
                // tried once.
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");

                // The matching vendor registry key is removed from the machine hive after its
                // folders.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                // Reuses the Local AppData root read in step 8 and is skipped when that value was
                // empty. The second call removes the parent folder that contains the per-release
                // folder step 8 already targeted, so anything else stored under that parent goes
                // too.
                if (!string.IsNullOrEmpty(localAppData))
                {
                    DeleteDirectory(Path.Combine(localAppData, @"Autodesk\ODIS"));
                    DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Revit"));
                }

                // Autodesk许可服务清理
                StopService("AdskLicensingService");
                // Licensing cleanup keeps the order used above: stop the service, end its agent
                // process, then delete the two folders once nothing holds their files open.
                KillProcess("AdskLicensingAgent.exe");
                // One of the two licensing folders sits under Program Files (x86); the other is
                // under ProgramData.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理Autodesk许可服务注册表");

                // The closing lines of the branch are written unconditionally once its last
                // deletion has been attempted.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除2024版本共享组件目录");
            }
            else
            {
                // Taken when cleanSharedComponents is false. No service, process, shared folder or
                // shared registry key is touched, and progress still moves from 85 to 90.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已跳过共享组件清理（未勾选共享组件选项）");
            }

            // The last value reported is 90, not 100, and 60 is never sent; any further progress
            // display is up to the caller after this method returns.
            updateProgress?.Invoke(90);
            // The closing banner is logged after the final progress update, whichever branch ran.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== Revit 2024 清理完成 =====");
        }

        #endregion
    }
}
