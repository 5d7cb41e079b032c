/*
 * Removes what Revit 2026 and Revit 2027 leave on a Windows machine: install folders, Start menu
 * and desktop shortcuts, registry keys under HKLM and HKCU, per-user profile folders and program
 * data, and, only on request, Autodesk shared components. The 2026 method writes every step
 * inline. It first reads install locations from registry values, then deletes the folders those
 * values name, and only after that removes the keys that held them. It goes on to installer,
 * uninstall and per-user registry entries, then user and program-data folders, and finally, when
 * cleanSharedComponents is true, stops services, ends processes and deletes shared keys and
 * folders. The 2027 method instead fills a ReleaseResidues description and passes it, with the
 * same flag and callbacks, to CleanRelease. Both methods work only through helper members of the
 * partial RevitCleaner class, such as GetRegistryValue, DeleteDirectory, DeleteFile,
 * DeleteRegistryKey, KillProcess and StopService.
 */
using System;
using System.IO;
using System.Threading;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// Autodesk Revit 清理器
    /// </summary>
    public partial class RevitCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole 2026 cleanup in one fixed order and reports progress along the way: 20,
        /// 30, 40, 50, 70, 80, 85 and 90. A listener therefore sees a value that only rises and
        /// stops at 90. Either delegate may be null, because every call to them is guarded.
        /// cleanSharedComponents controls only the block after the 85 mark; every step before it
        /// runs regardless of the flag.
        /// </summary>
        private void CleanRevit2026(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Each log line starts with the local time formatted as HH:mm:ss, for example
            // "[14:05:09]". Every message in this method uses that same prefix.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 Revit 2026 =====");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2026");

            if (updateProgress != null)
                updateProgress(20);

            // 2. 读取安装目录并删除
            string installDir = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Revit\2026\REVIT-05:0804", "InstallationLocation", logMessage);

            // installDir is read from the 2026 key before any key under
            // SOFTWARE\Autodesk\Revit\2026 is deleted further down; in the reverse order there
            // would be nothing left to read. A null result is logged as the placeholder text
            // through ??, but an empty string is not replaced and is logged as blank.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 读取安装目录: {(installDir ?? "未找到")}");

            // The folder is deleted only when the value is non-empty and IsRootDirectory returns
            // false. In every other case the else branch writes one log line and deletes nothing,
            // so a missing key does not stop the rest of the cleanup.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                // This message is written once DeleteDirectory returns. Nothing checks afterwards
                // whether the folder is really gone.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除软件安装目录：{installDir}");
            }
            else
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除");
            }

            // 加载组件安装目录
            string[] componentKeys = {
                @"SOFTWARE\Autodesk\Revit\2026\Add-Ons\Autodesk Carbon Insights for Revit 2026",
                @"SOFTWARE\Autodesk\Revit\2026\Add-Ons\Batch Print for Autodesk Revit 2026",
                @"SOFTWARE\Autodesk\Revit\2026\Add-Ons\eTransmit for Autodesk Revit 2026",
                @"SOFTWARE\Autodesk\Revit\2026\Add-Ons\FormIt Converter for Revit 2026",
                @"SOFTWARE\Autodesk\Revit\2026\Add-Ons\Worksharing Monitor for Autodesk Revit 2026"
            };

            // Each add-on key is read and its folder removed in turn. A key that is absent or
            // gives an empty value is passed over, so any subset of the five add-ons can be
            // present. No log line is written for these folders.
            foreach (string keyPath in componentKeys)
            {
                // The value name is picked by a substring test on the key path. With the five keys
                // listed, the FormIt Converter key reads "InstallPath" and the other four read
                // "InstallDir". Any key added later whose path contains "FormIt Converter" would
                // also take the first branch.
                string valueName = keyPath.Contains("FormIt Converter") ? "InstallPath" : "InstallDir";
                // These values also live under SOFTWARE\Autodesk\Revit\2026, which is deleted
                // later in hklmKeys, so they must be read here, before that deletion.
                string componentDir = GetRegistryValue(RegistryHive.LocalMachine, keyPath, valueName, logMessage);
                // Uses the same guard as the main install folder: the value must be non-empty and
                // not judged a root by IsRootDirectory.
                if (!string.IsNullOrEmpty(componentDir) && !IsRootDirectory(componentDir))
                    DeleteDirectory(componentDir);
            }

            // 程序的内容目录
            string contentPath = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Revit\2026\RCL", "RVT_S_CONTENTPATH", logMessage);
            // The content path is read from the RCL subkey of the same 2026 key, so it has the
            // same ordering need. It is deleted without a log line of its own.
            if (!string.IsNullOrEmpty(contentPath) && !IsRootDirectory(contentPath))
                DeleteDirectory(contentPath);

            if (updateProgress != null)
                updateProgress(30);

            // 3. 清理开始菜单相关信息
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit 2026");
            // The Start menu folder and these shortcuts are fixed paths in the all-users
            // ProgramData folder on drive C:. They are not looked up from the system, so they name
            // C: whichever drive Windows is installed on.
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit Add-Ins Manager 2026.lnk");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Worksharing Monitor for Autodesk Revit 2026.lnk");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");

            if (updateProgress != null)
                updateProgress(40);

            // 4. 清理桌面软件关联图标
            DeleteFile(@"C:\Users\Public\Desktop\Revit 2026.lnk");

            // The shortcut deleted just above is in the shared Public desktop, which makes it the
            // all-users icon. No per-user desktop is searched.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");

            if (updateProgress != null)
                updateProgress(50);

            // 5. 清理主程序注册表关联信息
            // 清理HKLM下的Installer Products
            string[] installerProductKeys = {
                @"SOFTWARE\Classes\Installer\Products\67D6C502620225022B72CD36677F20CD",
                @"SOFTWARE\Classes\Installer\Products\5F00AA0D62022094BBC71229D92C2B14",
                @"SOFTWARE\Classes\Installer\Products\F33869C72BB66BD49804D4B1B5B85EA7",
                @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A",
                @"SOFTWARE\Classes\Installer\Products\0A4B643700620150000007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\1843EAD162026E645A46C484D561AFD1",
                @"SOFTWARE\Classes\Installer\Products\377C49C8C4AEC5043A8113155414F7FB",
                @"SOFTWARE\Classes\Installer\Products\3EFFFA8C77CBFE242B4CA73E6C67A53C",
                @"SOFTWARE\Classes\Installer\Products\4E00FA28106201000000CF0E8F076200",
                @"SOFTWARE\Classes\Installer\Products\5DC0B0AE65703D341A4D5DA1DA246D2C",
                @"SOFTWARE\Classes\Installer\Products\5F00AA0D62020094BBC71229D92C2B14",
                @"SOFTWARE\Classes\Installer\Products\837E3605106201000000B7B7A90B6200",
                @"SOFTWARE\Classes\Installer\Products\85065E602CD900B448450D90F2809B8A",
                @"SOFTWARE\Classes\Installer\Products\913FDBD01FEC94748BFB441BC2E850D3",
                @"SOFTWARE\Classes\Installer\Products\917BBE2CFB738B446BA6924C63A4EEC0",
                @"SOFTWARE\Classes\Installer\Products\B80F7744106201000000A9908D436200",
                @"SOFTWARE\Classes\Installer\Products\BDFF8AA7426F81F4E8DAB90AAEA88A81",
                @"SOFTWARE\Classes\Installer\Products\C585034C620241542A350D7CD033DA5D",
                @"SOFTWARE\Classes\Installer\Products\E31D99B910620074000014F1193D6200",
                @"SOFTWARE\Classes\Installer\Products\F5540ED8620200F45B6F0033DCCC37ED",
                @"SOFTWARE\Classes\Installer\Products\84CA40D0D16353B43A0502424F990ABF",
                @"SOFTWARE\Classes\Installer\Products\5F00AA0D62024094BBC71229D92C2B14",
                @"SOFTWARE\Classes\Installer\Products\85065E602CD940B448450D90F2809B8A",
                @"SOFTWARE\Classes\Installer\Products\E31D99B910624074000014F1193D6200",
                @"SOFTWARE\Classes\Installer\Products\F129E7BE45FA6724AB9CE5966837E459"
            };

            // These 25 Installer\Products subkeys are named by 32-character product codes and are
            // deleted from HKLM one at a time. Twenty-four of the codes appear again in
            // userDataProductKeys below. The odd one, 84CA40D0D16353B43A0502424F990ABF, is removed
            // under UserData only in the shared-component block.
            foreach (string key in installerProductKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // This message is logged once the loop ends. The loop calls DeleteRegistryKey as a
            // statement, so no result from it is inspected and one failed key does not stop the
            // others.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

            // 6. 清理软件安装位置及相关注册表信息
            string[] hklmKeys = {
                // 基础注册表键
                @"SOFTWARE\Autodesk\AecGenerativeDesign\{62E51BD7-0AAF-4797-8A4E-DDFE93C5D1D6}",
                @"SOFTWARE\Autodesk\Extensions\2026",
                @"SOFTWARE\Autodesk\Revit\2026",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2026",
                @"SOFTWARE\Autodesk\Revit\Worksharing Monitor for Autodesk Revit 2026",
                @"SOFTWARE\Autodesk\RX_Revit Interoperability\2026",
                @"SOFTWARE\Autodesk\SharedComponents\2026",

                // UPI2相关键
                @"SOFTWARE\Autodesk\UPI2\{0DD6EEC6-BB1E-3563-8272-0EDC50D949A0}",
                @"SOFTWARE\Autodesk\UPI2\{2EFDC3A8-C311-31A6-A351-B17E3CC6378C}",
                @"SOFTWARE\Autodesk\UPI2\{66CB5301-5E47-4A55-8B3D-C90A6EA5C86E}",
                @"SOFTWARE\Autodesk\UPI2\{ED050626-D72B-3291-A1CA-1B1F8E52E465}",
                @"SOFTWARE\Autodesk\UPI2\{0C9734B3-9FE3-4A89-9868-971149C47B99}",
                @"SOFTWARE\Autodesk\UPI2\{0D8B01F6-3AD8-401B-90E0-6E3E60E08309}",
                @"SOFTWARE\Autodesk\UPI2\{12D40E46-D636-3C44-8B80-A5816B816CD4}",
                @"SOFTWARE\Autodesk\UPI2\{1D0AB8E7-1AFB-3811-8A1A-9821C68DC1EB}",
                @"SOFTWARE\Autodesk\UPI2\{212883E9-3D7F-4537-9691-797165503D0F}",
                @"SOFTWARE\Autodesk\UPI2\{2638BD22-E433-4B7C-B80E-089308B9DC6F}",
                @"SOFTWARE\Autodesk\UPI2\{28C15C52-D043-3008-A3AC-950564A4D286}",
                @"SOFTWARE\Autodesk\UPI2\{2CAE5896-4EE3-4A95-ACF9-6995F17E64E1}",
                @"SOFTWARE\Autodesk\UPI2\{33B92E5D-97F7-4136-A70F-116EC8D35B28}",
                @"SOFTWARE\Autodesk\UPI2\{35E5178F-F0E1-4786-82C0-045EA4589742}",
                @"SOFTWARE\Autodesk\UPI2\{38A50280-2346-3C31-9E4D-C91176491541}",
                @"SOFTWARE\Autodesk\UPI2\{3B821EE8-7E1A-33F0-AF87-3E91C7D38D45}",
                @"SOFTWARE\Autodesk\UPI2\{4077FDF2-4715-3EB9-94DA-C2516382B48C}",
                @"SOFTWARE\Autodesk\UPI2\{49B98914-B5FF-3289-AA8B-6674DB93B78D}",
                @"SOFTWARE\Autodesk\UPI2\{4A6113FA-E057-3B0D-9B29-BD58BB4F9F15}",
                @"SOFTWARE\Autodesk\UPI2\{5862D84B-4889-3DB5-AD1A-BDF1FADFEA08}",
                @"SOFTWARE\Autodesk\UPI2\{5B88C054-F0B5-3831-9863-4AE9984D9C83}",
                @"SOFTWARE\Autodesk\UPI2\{5D358BA7-119E-436F-959F-8657931D33DB}",
                @"SOFTWARE\Autodesk\UPI2\{615C3931-FF05-3CD7-AD18-86D5ABDF0612}",
                @"SOFTWARE\Autodesk\UPI2\{6312B790-F7CA-3CA2-9D3B-63A4C2E2403B}",
                @"SOFTWARE\Autodesk\UPI2\{65BAB7C4-E78E-30A5-A4DA-D4A7DF16C491}",
                @"SOFTWARE\Autodesk\UPI2\{65DF40C5-A52F-3612-9BAB-A0513A36518B}",
                @"SOFTWARE\Autodesk\UPI2\{6FB2C0D7-0BEA-4A43-94F9-C23418B7A6F2}",
                @"SOFTWARE\Autodesk\UPI2\{72E0C8B6-7D2D-3BC8-AB45-92FE1050C80D}",
                @"SOFTWARE\Autodesk\UPI2\{75E63B8A-0D50-40EE-A3BA-DD5132CDB643}",
                @"SOFTWARE\Autodesk\UPI2\{7616036A-5BA2-3F40-A48B-210039B71ABB}",
                @"SOFTWARE\Autodesk\UPI2\{773FAACF-1F6F-3ED8-9CDF-591819A968F3}",
                @"SOFTWARE\Autodesk\UPI2\{7929FF05-8A76-3DAC-BE54-6F08FD048097}",
                @"SOFTWARE\Autodesk\UPI2\{7954FDD9-4BA2-314C-A5E9-4164629B91FE}",
                @"SOFTWARE\Autodesk\UPI2\{79C6EBF9-DFCD-34AE-9A63-ED5E4A3E2D7D}",
                @"SOFTWARE\Autodesk\UPI2\{7A0F7C2A-2566-4A45-8D21-C6884CCD18AD}",
                @"SOFTWARE\Autodesk\UPI2\{7C73D8D7-D3E2-4E7C-B506-7B3596130867}",
                @"SOFTWARE\Autodesk\UPI2\{81014A6E-7985-339D-ACDD-7DE1FD23FB6A}",
                @"SOFTWARE\Autodesk\UPI2\{8AD18E25-2D6A-3F7C-B56E-6C1AD6760C9A}",
                @"SOFTWARE\Autodesk\UPI2\{9473790D-8E44-3130-A3B2-6C6B6ED6AFC3}",
                @"SOFTWARE\Autodesk\UPI2\{989167DA-AD08-35E1-BA67-1F1583C47D15}",
                @"SOFTWARE\Autodesk\UPI2\{A75E615C-A9DE-3955-971C-26A62AE8B571}",
                @"SOFTWARE\Autodesk\UPI2\{AB8BD134-BE4B-3EFF-8C28-D95572249B16}",
                @"SOFTWARE\Autodesk\UPI2\{AC6C2681-4195-3ED6-ACBD-086F321A9BD8}",
                @"SOFTWARE\Autodesk\UPI2\{CB98D6F2-5CC1-33DA-BEEA-377371254356}",
                @"SOFTWARE\Autodesk\UPI2\{D0013F7F-C1FC-40F3-B1C0-1800D425E9FE}",
                @"SOFTWARE\Autodesk\UPI2\{D6475B08-A3DE-3DEF-BA75-B8C9083EE690}",
                @"SOFTWARE\Autodesk\UPI2\{D82A545F-788A-4DEB-9DEE-4BC692721CA8}",
                @"SOFTWARE\Autodesk\UPI2\{DE26613B-75CB-3452-8B3B-15DFAC557CFB}",
                @"SOFTWARE\Autodesk\UPI2\{E20F9ABE-28EC-3F1E-8A8C-09C4AA867F0E}",
                @"SOFTWARE\Autodesk\UPI2\{E5F61A17-9FD7-3BEA-A6D4-DA4BCB9B289C}",
                @"SOFTWARE\Autodesk\UPI2\{FFF43F5D-C528-34D4-A588-B34E0FA1B297}",

                // 补充清理键
                @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}",
                @"SOFTWARE\Autodesk\UPI2\{1B36B1FA-8429-44C4-81CE-9CF1C21C53F8}",
                @"SOFTWARE\Autodesk\UPI2\{6215A5C8-CDD9-478C-B699-67FCF4E898BF}",
                @"SOFTWARE\Autodesk\UPI2\{87B0244C-C5F0-462E-A4C0-293B092070BE}",
                @"SOFTWARE\Autodesk\UPI2\{48869C51-D6DA-4242-8DFC-951D1E067189}",
                @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}",
                @"SOFTWARE\Autodesk\UPI2\{E4BA2A52-14BB-495D-B3E3-66150865AB5D}",
                @"SOFTWARE\Autodesk\UPI2\{2D2E425F-7CEB-3E8B-88DF-371A8D3266A6}",
                @"SOFTWARE\Autodesk\UPI2\{4C864E06-DD2E-37B8-B143-F8CAC7A75460}",
                @"SOFTWARE\Autodesk\UPI2\{55A5F604-D98E-315D-BB5B-5C6AA9B54C67}",
                @"SOFTWARE\Autodesk\UPI2\{86448125-B439-3693-9C4B-2BA3A7D7FA2E}",
                @"SOFTWARE\Autodesk\UPI2\{938FA27C-8FBD-3EE9-8770-CC9718960F56}",
                @"SOFTWARE\Autodesk\UPI2\{A7591B91-B82C-38A2-8BBA-6D3871E14E59}",
                @"SOFTWARE\Autodesk\UPI2\{C5473E48-7547-3C84-8117-F932AEF2F2DD}"
            };

            // Deleting SOFTWARE\Autodesk\Revit\2026 here removes the keys that the install, add-on
            // and content paths were read from at the start. The last 14 UPI2 GUIDs, under the
            // supplementary heading, are the same 14 that open shared2026Keys, so they are deleted
            // whether or not cleanSharedComponents is set.
            foreach (string key in hklmKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // These paths are deleted from RegistryHive.CurrentUser, which is the hive of the
            // account the process runs as. Other user profiles on the machine keep their own
            // copies of these keys.
            string[] hkcuKeys = {
                @"SOFTWARE\Autodesk\Revit\2026",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2026",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit 2026",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Worksharing Monitor for Autodesk Revit 2026"
            };

            foreach (string key in hkcuKeys)
            {
                // The same RegistryHive.CurrentUser applies to every entry in this loop, including
                // SOFTWARE\Autodesk\Revit\2026, which was also deleted from HKLM above.
                DeleteRegistryKey(RegistryHive.CurrentUser, key);
            }

            // 卸载信息注册表项
            string[] uninstallKeys = {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{801E78E0-66DE-366E-BD6D-033DD88DA99F}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{205C6D76-2026-2052-B227-DC6376F702DC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7C96833F-6BB2-4DB6-8940-4D1B5B8BE57A}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2026-4902-BB7C-21929DC2B241}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{06E56058-9DC2-4B00-8454-D0092F08B9A8}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0DBDF319-CEF1-4749-B8BF-44B12C8E053D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DAE3481-2026-46E6-A564-4C485D16FA1D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4477F08B-2601-0010-0000-9A09D8342600}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5063E738-2601-0010-0000-7B7B9AB02600}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-2600-0510-0000-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7AA8FFDB-F624-4F18-8EAD-9BA0EA8AA818}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{82AF00E4-2601-0010-0000-FCE0F8702600}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8986CA21-EA9C-32F3-A1DB-C34BD2BDA7A5}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8C94C773-EA4C-405C-A318-315145417FBF}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8DE0455F-2026-4F00-B5F6-0033CDCC73DE}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B99D13E-2601-4700-0000-411F91D32600}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C2EBB719-37BF-44B8-B66A-29C4364AEE0C}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C430585C-2026-4514-A253-D0C70D33ADD5}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C8AFFFE3-BC77-42EF-B2C4-7AE3C6765AC3}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2026-4900-BB7C-21929DC2B241}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EA0B0CD5-0756-43D3-A1D4-D51AAD42D6C2}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Generative Design For Revit",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Personal Accelerator for Revit",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{06E56058-9DC2-4B04-8454-D0092F08B9A8}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B99D13E-2601-4704-0000-411F91D32600}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2026-4904-BB7C-21929DC2B241}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EB7E921F-AF54-4276-BAC9-5E6986734E95}"
            };

            // The Uninstall subkeys under HKLM are the entries Windows lists as installed
            // programs, so deleting them drops those entries without running any uninstaller.
            // "Generative Design For Revit" and "Personal Accelerator for Revit" are keyed by name
            // and carry no year, so they are removed no matter which release created them.
            foreach (string key in uninstallKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // Installer UserData 产品注册表项
            string[] userDataProductKeys = {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\67D6C502620225022B72CD36677F20CD",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D62022094BBC71229D92C2B14",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F33869C72BB66BD49804D4B1B5B85EA7",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\078E702D7936E7147BDD27B0BF5E983A",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700620150000007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1843EAD162026E645A46C484D561AFD1",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\377C49C8C4AEC5043A8113155414F7FB",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3EFFFA8C77CBFE242B4CA73E6C67A53C",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4E00FA28106201000000CF0E8F076200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5DC0B0AE65703D341A4D5DA1DA246D2C",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D62020094BBC71229D92C2B14",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\837E3605106201000000B7B7A90B6200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85065E602CD900B448450D90F2809B8A",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\913FDBD01FEC94748BFB441BC2E850D3",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\917BBE2CFB738B446BA6924C63A4EEC0",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B80F7744106201000000A9908D436200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BDFF8AA7426F81F4E8DAB90AAEA88A81",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C585034C620241542A350D7CD033DA5D",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B910620074000014F1193D6200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F5540ED8620200F45B6F0033DCCC37ED",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D62024094BBC71229D92C2B14",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85065E602CD940B448450D90F2809B8A",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B910624074000014F1193D6200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F129E7BE45FA6724AB9CE5966837E459"
            };

            // S-1-5-18 is the well-known SID of the LocalSystem account, under which Windows
            // Installer keeps per-machine product registrations. Each code here matches an entry
            // in installerProductKeys, so both places that record a product are cleared.
            foreach (string key in userDataProductKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // Every path in productKeys2026 already appears in hklmKeys or uninstallKeys. Unless
            // one of those earlier deletes failed, these keys are gone by the time this loop runs,
            // and how DeleteRegistryKey handles a missing key decides what the repeat does.
            string[] productKeys2026 = {
                @"SOFTWARE\Autodesk\Revit\2026",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2026",
                @"SOFTWARE\Autodesk\Extensions\2026",
                @"SOFTWARE\Autodesk\SharedComponents\2026",
                @"SOFTWARE\Autodesk\RX_Revit Interoperability\2026",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{205C6D76-2026-2052-B227-DC6376F702DC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DAE3481-2026-46E6-A564-4C485D16FA1D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8DE0455F-2026-4F00-B5F6-0033CDCC73DE}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C430585C-2026-4514-A253-D0C70D33ADD5}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2026-4900-BB7C-21929DC2B241}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2026-4902-BB7C-21929DC2B241}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Generative Design For Revit",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Personal Accelerator for Revit"
            };

            foreach (string key in productKeys2026)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置及相关注册表信息（含WOW6432Node）");

            // The jump from 50 to 70 covers all the registry loops above; none of them report
            // progress on their own.
            if (updateProgress != null)
                updateProgress(70);

            // 7. 清理软件用户配置信息文件
            string appData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // This value and Local AppData just above both come from HKCU Shell Folders, for the
            // account the process runs as. "Local AppData" is the local profile folder and
            // "AppData" the roaming one. If either value is missing, the deletes that depend on it
            // are skipped instead of being joined to a null or empty base.
            string appDataRoaming = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

            // 终止相关进程
            KillProcess("GenuineService.exe");
            // The two processes are ended before the folders below are deleted, so running copies
            // do not keep files open inside them. The Genuine Autodesk Service folder under Local
            // AppData is one of those folders.
            KillProcess("RevitAccelerator.exe");

            if (!string.IsNullOrEmpty(appData))
            {
                // Path.Combine appends the relative path to appData, for example producing
                // ...\AppData\Local\Autodesk\Genuine Autodesk Service. This folder name carries no
                // release year, so it is removed on every run of this method, not only for 2026
                // data.
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Revit\Autodesk Revit 2026"));
            }

            if (!string.IsNullOrEmpty(appDataRoaming))
            {
                // These two roaming paths hold the 2026 add-in folder and the 2026 profile folder.
                // Sibling folders for other years under Autodesk\Revit are left in place.
                DeleteDirectory(Path.Combine(appDataRoaming, @"Autodesk\Revit\Addins\2026"));
                DeleteDirectory(Path.Combine(appDataRoaming, @"Autodesk\Revit\Autodesk Revit 2026"));
            }

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

            if (updateProgress != null)
                updateProgress(80);

            // 8. 清理程序数据残留文件
            DeleteDirectory(@"C:\Program Files\NREL\OpenStudio CLI For Revit 2026");
            // Like the Start menu paths, these program-data folders are fixed on drive C:. Genuine
            // Autodesk Service and Geospatial Coordinate Systems 15.01 carry no 2026 in their
            // names, so they go regardless of which release put them there.
            DeleteDirectory(@"C:\ProgramData\Autodesk\AECGD\Revit\Samples 2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 15.01");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit\Addins\2025");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Server 2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT 2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Structural\Common Data\2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Revit 2026");

            // 删除程序文件目录
            DeleteDirectory(@"C:\Program Files\Autodesk\AECGenerativeDesign 2026");
            // The Genuine Service folder under Program Files is also named without a year and is
            // deleted on every run.
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2026");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager\1.3.1.2");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\RealDWG Shared 2026");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Schemas 2026");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Shell\2026");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Structural\COM\2026");

            // 删除ODIS元数据
            DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS\metadata");
            // The ODIS metadata folder and Install.db are deleted whatever the flag says. The
            // whole C:\ProgramData\Autodesk\ODIS folder and the HKLM SOFTWARE\Autodesk\ODIS key
            // are removed only inside the shared-component block.
            DeleteFile(@"C:\ProgramData\Autodesk\ODIS\Install.db");

            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

            // 85 marks the end of the release-specific steps. The optional block below does not
            // report progress of its own.
            if (updateProgress != null)
                updateProgress(85);

            // 清理共享组件（仅当勾选时）
            if (cleanSharedComponents)
            {
                // None of the paths in this branch contain a release year, so everything it
                // removes goes regardless of which Autodesk release installed it. The branch
                // reuses appData, which was read before the earlier per-user deletes.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2026版本共享组件");

                // 停止相关服务
                StopService("Autodesk CER Service");
                // The three services are stopped by name before any of their processes are ended
                // and before their folders and keys are deleted, which keeps the later deletes
                // from running against active components.
                StopService("Autodesk Access Service Host");
                StopService("AdskLicensingService");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已停止相关服务");

                // 结束相关进程
                KillProcess("AdskAccessCore.exe");
                // These eight processes are ended after the services above have been asked to stop
                // and before the directories below are deleted. Each name is passed to KillProcess
                // on its own, so one process that is not running does not affect the others.
                KillProcess("AdskAccessUIHost.exe");
                KillProcess("ADPClientService.exe");
                KillProcess("AdskAccessServiceHost.exe");
                KillProcess("AdskAccessService.exe");
                KillProcess("AdskIdentityManager.exe");
                KillProcess("cer_service.exe");
                KillProcess("AdskLicensingAgent.exe");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已结束相关进程");

                // 清理64位系统注册表
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");

                // 清理2026版本共享组件注册表
                string[] shared2026Keys = {
                    // ADPSDK UPI2 Interop Classes
                    @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}",
                    @"SOFTWARE\Autodesk\UPI2\{1B36B1FA-8429-44C4-81CE-9CF1C21C53F8}",
                    @"SOFTWARE\Autodesk\UPI2\{6215A5C8-CDD9-478C-B699-67FCF4E898BF}",
                    @"SOFTWARE\Autodesk\UPI2\{87B0244C-C5F0-462E-A4C0-293B092070BE}",
                    @"SOFTWARE\Autodesk\UPI2\{48869C51-D6DA-4242-8DFC-951D1E067189}",
                    @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}",
                    @"SOFTWARE\Autodesk\UPI2\{E4BA2A52-14BB-495D-B3E3-66150865AB5D}",
                    @"SOFTWARE\Autodesk\UPI2\{2D2E425F-7CEB-3E8B-88DF-371A8D3266A6}",
                    @"SOFTWARE\Autodesk\UPI2\{4C864E06-DD2E-37B8-B143-F8CAC7A75460}",
                    @"SOFTWARE\Autodesk\UPI2\{55A5F604-D98E-315D-BB5B-5C6AA9B54C67}",
                    @"SOFTWARE\Autodesk\UPI2\{86448125-B439-3693-9C4B-2BA3A7D7FA2E}",
                    @"SOFTWARE\Autodesk\UPI2\{938FA27C-8FBD-3EE9-8770-CC9718960F56}",
                    @"SOFTWARE\Autodesk\UPI2\{A7591B91-B82C-38A2-8BBA-6D3871E14E59}",
                    @"SOFTWARE\Autodesk\UPI2\{C5473E48-7547-3C84-8117-F932AEF2F2DD}",

                    // 64位系统 Uninstall 相关
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DF18C881-0809-4AEE-ADE8-FED703882418}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{11717AA7-FF24-4865-9D96-F543E36C0584}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA5EA777-523E-4754-9B19-109B356DAE23}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{217D7134-F441-3B94-8AAB-63175C9228A9}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0D04AC48-361D-4B35-A350-2024F499A0FB}",

                    // 64位系统 Installer Products
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\188C81FD9080EEA4DA8EEF7D30884281",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7AA7171142FF5684D9695F343EC65048",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\777AE5AAE3254574B99101B953D6EA32",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4317D712144F49B3A8BA3671C529829A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\84CA40D0D16353B43A0502424F990ABF",

                    // 64位系统 Installer Products Classes
                    @"SOFTWARE\Classes\Installer\Products\4C72DDE18B3A1DF3D92E244E075BB220",
                    @"SOFTWARE\Classes\Installer\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                    @"SOFTWARE\Classes\Installer\Products\188C81FD9080EEA4DA8EEF7D30884281",
                    @"SOFTWARE\Classes\Installer\Products\7AA7171142FF5684D9695F343EC65048",
                    @"SOFTWARE\Classes\Installer\Products\777AE5AAE3254574B99101B953D6EA32",
                    @"SOFTWARE\Classes\Installer\Products\4317D712144F49B3A8BA3671C529829A",
                    @"SOFTWARE\Classes\Installer\Products\84CA40D0D16353B43A0502424F990ABF"
                };

                // All entries go to HKLM. The first 14 UPI2 keys were already deleted
                // unconditionally in hklmKeys, and the Classes key for
                // 84CA40D0D16353B43A0502424F990ABF in installerProductKeys, so these are repeat
                // calls. The UserData and Classes sections list the same seven product codes, just
                // in a different order.
                foreach (string key in shared2026Keys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理Autodesk共享组件注册表");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理Autodesk许可服务注册表");

                // 清理2026版本共享组件目录
                DeleteDirectory(@"C:\Program Files\Autodesk\Personal Accelerator for Revit");
                // These folders are fixed C: paths, like the program-data paths earlier. The
                // branch removes C:\ProgramData\Autodesk\ODIS as a whole, which also covers the
                // metadata folder and Install.db deleted before the flag was checked.
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\ProgramData\Autodesk\CER");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                // This is the only path in the method under Program Files (x86). The others use
                // the 64-bit Program Files or ProgramData.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");
                // Only the Materials\4 subfolder is deleted, so the rest of the shared Materials
                // folder stays.
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Materials\4");

                // 清理2026版本用户配置目录
                if (!string.IsNullOrEmpty(appData))
                {
                    DeleteDirectory(Path.Combine(appData, @"Autodesk\ODIS"));
                    // Deletes the entire Local AppData Autodesk\Revit folder. That includes the
                    // Autodesk Revit 2026 folder removed earlier and every other folder kept under
                    // it, whatever its release.
                    DeleteDirectory(Path.Combine(appData, @"Autodesk\Revit"));
                    DeleteDirectory(Path.Combine(appData, @"Autodesk\CER"));
                }

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除2026版本共享组件目录");
            }
            else
            {
                // Without the flag the method writes only this log line here. Every
                // shared-component key, folder, service and process above is left as it was.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已跳过共享组件清理（未勾选共享组件选项）");
            }

            // The last progress report here is 90, not 100.
            if (updateProgress != null)
                updateProgress(90);

            // 清理完成
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== Revit 2026 清理完成 =====");
        }

        /// <summary>
        /// Removes the 2027 release through the shared CleanRelease steps. Its keys and folders carry the
        /// year as in 2025 and 2026, and so do the four product codes listed, which appear in both of
        /// those cleanups with only the year changed. Other component codes are not listed.
        /// </summary>
        private void CleanRevit2027(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The flag is passed before the callbacks, so the argument order differs from this
            // method's own parameters. InstallDirs pairs a key path with a value name, matching
            // the pairs the 2026 method reads. UserDirs pairs a Shell Folders value name ("Local
            // AppData" or "AppData") with a relative path, like the Path.Combine calls above.
            // Products holds bare product codes rather than full registry paths. Processes names
            // the same two executables the 2026 method always ends.
            CleanRelease(new ReleaseResidues
            {
                Name = "AutoDesk Revit 2027",
                Processes = { "GenuineService.exe", "RevitAccelerator.exe" },
                InstallDirs =
                {
                    (@"SOFTWARE\Autodesk\Revit\2027\REVIT-05:0804", "InstallationLocation"),
                    (@"SOFTWARE\Autodesk\Revit\2027\RCL", "RVT_S_CONTENTPATH")
                },
                StartMenu = { @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit 2027" },
                Shortcuts =
                {
                    @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit Add-Ins Manager 2027.lnk",
                    @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Worksharing Monitor for Autodesk Revit 2027.lnk",
                    @"C:\Users\Public\Desktop\Revit 2027.lnk"
                },
                Products =
                {
                    "67D6C502720225022B72CD36677F20CD", "1843EAD172026E645A46C484D561AFD1",
                    "5F00AA0D72024094BBC71229D92C2B14", "C585034C720241542A350D7CD033DA5D"
                },
                MachineKeys =
                {
                    @"SOFTWARE\Autodesk\Extensions\2027",
                    @"SOFTWARE\Autodesk\Revit\2027",
                    @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2027",
                    @"SOFTWARE\Autodesk\Revit\Worksharing Monitor for Autodesk Revit 2027",
                    @"SOFTWARE\Autodesk\RX_Revit Interoperability\2027",
                    @"SOFTWARE\Autodesk\SharedComponents\2027",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{205C6D76-2027-2052-B227-DC6376F702DC}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DAE3481-2027-46E6-A564-4C485D16FA1D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2027-4904-BB7C-21929DC2B241}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C430585C-2027-4514-A253-D0C70D33ADD5}"
                },
                UserKeys =
                {
                    @"SOFTWARE\Autodesk\Revit\2027",
                    @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2027",
                    @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit 2027",
                    @"SOFTWARE\Autodesk\Revit\Shortcuts\Worksharing Monitor for Autodesk Revit 2027"
                },
                UserDirs =
                {
                    ("Local AppData", @"Autodesk\Revit\Autodesk Revit 2027"),
                    ("AppData", @"Autodesk\Revit\Addins\2027"),
                    ("AppData", @"Autodesk\Revit\Autodesk Revit 2027")
                },
                DataDirs =
                {
                    @"C:\ProgramData\Autodesk\AECGD\Revit\Samples 2027",
                    @"C:\ProgramData\Autodesk\Revit\Addins\2027",
                    @"C:\ProgramData\Autodesk\Revit Server 2027",
                    @"C:\ProgramData\Autodesk\Revit Steel Connections 2027",
                    @"C:\ProgramData\Autodesk\RVT 2027",
                    @"C:\ProgramData\Autodesk\Structural\Common Data\2027",
                    @"C:\ProgramData\Autodesk\Uninstallers\Autodesk Revit 2027",
                    @"C:\Program Files\Autodesk\AECGenerativeDesign 2027",
                    @"C:\Program Files\Common Files\Autodesk Shared\Extensions 2027",
                    @"C:\Program Files\Common Files\Autodesk Shared\RealDWG Shared 2027",
                    @"C:\Program Files\Common Files\Autodesk Shared\Revit Schemas 2027",
                    @"C:\Program Files\NREL\OpenStudio CLI For Revit 2027"
                }
            }, cleanSharedComponents, updateProgress, logMessage);
        }

    }
}
