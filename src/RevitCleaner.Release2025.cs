/*
 * Removes the folders, shortcuts, registry keys and running processes left by the 2025 release of
 * the product this cleaner targets, as one partial piece of the cleaner class. Its single method
 * first reads directory locations from the registry and deletes those directories. It then deletes
 * fixed shortcut paths, then several hard-coded lists of registry keys in the machine and
 * current-user hives, then ends processes and removes per-user and machine-wide data folders. An
 * optional flag adds a further pass over shared services, licensing and identity components. Order
 * matters because the directory locations are read from registry keys that a later step deletes.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Linq;
using System.Management;
using System.Web.Script.Serialization;

namespace Norreren
{
    /// <summary>
    /// Revit软件清理器
    /// </summary>
    public partial class RevitCleaner : ICleaner
    {
        // ========== Revit 2025 清理 ==========

        private void CleanRevit2025(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Runs the whole 2025 removal as one fixed sequence. Every use of a callback is
            // guarded by a null check, so the caller may pass null for either delegate and the
            // method then runs without reporting. Each log line starts with the local time on a
            // 24-hour clock, so a call at 14:05:09 produces the prefix [14:05:09]. The
            // cleanSharedComponents flag only selects the branch near the end; every step before
            // it runs whatever the flag is.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] ===== 开始清理 Revit 2025 =====", DateTime.Now));

            // Step labels in the log text are literal parts of each message, not computed, so
            // renumbering steps means editing each message by hand.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2025", DateTime.Now));
            // Progress values are absolute percentages, not increments. Within this method they
            // rise 20, 30, 40, 50, 70, 80, 85, 90, so a new step must choose a value between its
            // neighbours to keep the sequence rising.
            if (updateProgress != null) updateProgress(20);

            // 步骤2: 读取安装目录并删除
            string installLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Revit\2025\REVIT-05:0804", "InstallationLocation", logMessage);
            // The install location is read from HKLM before any registry key is deleted. Step 6
            // later removes the whole 2025 version key that holds this value, so moving this read
            // after that step would leave nothing to read. A null result is logged as the fixed
            // not-found text, while an empty string is logged as empty.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 读取安装目录: {1}", DateTime.Now, installLocation ?? "未找到"));
            // Deletion needs a path that is non-empty and that IsRootDirectory does not report as
            // a root. Both failing cases fall through to the skip message, so a registry value
            // naming a drive root never reaches DeleteDirectory.
            if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation))
            {
                // The result of DeleteDirectory is not checked here, so the next message reports
                // deletion whenever the path passed the guard, whatever happened on disk.
                DeleteDirectory(installLocation);
                // The message includes the path, so the log shows exactly which folder was
                // targeted.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已删除软件安装目录：{1}", DateTime.Now, installLocation));
            }
            else
            {
                // One message covers both the missing case and the root-directory case, so the log
                // does not say which of the two applied.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            }

            // 清理 Add-Ons 组件的 InstallDir/InstallPath
            string[] addOnKeys = new string[]
            {
                @"SOFTWARE\Autodesk\Revit\2025\Add-Ons\Autodesk Carbon Insights for Revit 2025",
                @"SOFTWARE\Autodesk\Revit\2025\Add-Ons\Autodesk Cloud Models for Revit 2025",
                @"SOFTWARE\Autodesk\Revit\2025\Add-Ons\Batch Print for Autodesk Revit 2025",
                @"SOFTWARE\Autodesk\Revit\2025\Add-Ons\eTransmit for Autodesk Revit 2025",
                @"SOFTWARE\Autodesk\Revit\2025\Add-Ons\FormIt Converter for Revit 2025",
                @"SOFTWARE\Autodesk\Revit\2025\Add-Ons\Worksharing Monitor for Autodesk Revit 2025"
            };
            // Add-on folders are removed silently, with no log line per entry. A missing value or
            // a root path simply skips that entry and the loop moves on.
            foreach (string key in addOnKeys)
            {
                // The value name is chosen by a substring match on the key path. The one entry
                // whose path contains the tested text is read through InstallPath, and every other
                // entry through InstallDir. A key added later whose path happens to contain that
                // text would also switch to InstallPath.
                string valueName = key.Contains("FormIt Converter") ? "InstallPath" : "InstallDir";
                // Every one of these reads goes to HKLM and happens before step 6 deletes the
                // parent version key, for the same ordering reason as the install location read
                // above.
                string dir = GetRegistryValue(RegistryHive.LocalMachine, key, valueName, logMessage);
                // Same guard as for the install location: null, empty and root paths are skipped.
                if (!string.IsNullOrEmpty(dir) && !IsRootDirectory(dir))
                {
                    DeleteDirectory(dir);
                }
            }

            // 清理 RCL 相关目录
            string[] rclValueNames = new string[]
            {
                "RVT_S_COLORBOOKS",
                "RVT_S_FAMILYTEMPLATES",
                "RVT_S_IESCONTENT",
                "RVT_S_LIBRARYCONTENT",
                "RVT_S_LOOKUPTABLES",
                "RVT_S_SAMPLES",
                "RVT_S_TEMPLATECONTENT"
            };
            // All seven content folders are read from the same RCL key, one value name per
            // iteration, so adding a folder only means adding its value name to the array.
            foreach (string valueName in rclValueNames)
            {
                // Like the add-on reads, this depends on the 2025 version key still existing, so
                // it must stay ahead of the registry deletions below.
                string dir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Revit\2025\RCL", valueName, logMessage);
                // Null, empty and root results are skipped here exactly as for the add-on folders.
                if (!string.IsNullOrEmpty(dir) && !IsRootDirectory(dir))
                {
                    DeleteDirectory(dir);
                }
            }
            // 30 marks the end of the registry-driven directory removal.
            if (updateProgress != null) updateProgress(30);

            // 步骤3: 删除开始菜单条目
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit 2025");
            // The start menu folder and the loose shortcut beside it are addressed by literal
            // paths under the all-users ProgramData start menu, not read from the registry.
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Worksharing Monitor for Autodesk Revit 2025.lnk");
            // Logged after both deletions, whether or not either target existed, since neither
            // call's outcome is checked.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
            if (updateProgress != null) updateProgress(40);

            // 步骤4: 删除桌面图标
            DeleteFile(@"C:\Users\Public\Desktop\Revit 2025.lnk");
            // Only the shortcut on the public desktop is targeted; this step does not touch
            // per-user desktops.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null) updateProgress(50);

            // 步骤5: 清理 Installer 注册表（UpgradeCode）
            string[] upgradeCodes = new string[]
            {
                @"SOFTWARE\Classes\Installer\Products\67D6C502520225022B72CD36677F20CD",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC52021094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\D5375253B0B7487438820D91C9D7EA80",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC52024094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA405201000000797E7D0D5200",
                @"SOFTWARE\Classes\Installer\Products\5F00AA0D52024094BBC71229D92C2B14",
                @"SOFTWARE\Classes\Installer\Products\AB39447722F0B704082520EB5728AC8E",
                @"SOFTWARE\Classes\Installer\Products\E31D99B940528774000014F1193D5200",
                @"SOFTWARE\Classes\Installer\Products\F5540ED8520260F45B400033DCCC37ED",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC52025094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA505201000000797E7D0D5200",
                @"SOFTWARE\Classes\Installer\Products\5F00AA0D52025094BBC71229D92C2B14",
                @"SOFTWARE\Classes\Installer\Products\E31D99B950528774000014F1193D5200",
                @"SOFTWARE\Classes\Installer\Products\F5540ED8520260F45B500033DCCC37ED",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC52026094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\2567DE17376BF5A4180797898B1BE709",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA605201000000797E7D0D5200",
                @"SOFTWARE\Classes\Installer\Products\5F00AA0D52026094BBC71229D92C2B14",
                @"SOFTWARE\Classes\Installer\Products\E31D99B960528774000014F1193D5200",
                @"SOFTWARE\Classes\Installer\Products\F5540ED8520260F45B600033DCCC37ED",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC52023094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA305201000000797E7D0D5200",
                @"SOFTWARE\Classes\Installer\Products\B1D99CDC411D21841871A695AC0DC68D",
                @"SOFTWARE\Classes\Installer\Products\E31D99B930528774000014F1193D5200",
                @"SOFTWARE\Classes\Installer\Products\F5540ED8520260F45B6F0033DCCC37ED",
                @"SOFTWARE\Classes\Installer\Products\029E1A1D91764FB4189754E0E392292F",
                @"SOFTWARE\Classes\Installer\Products\044630466CAD3A24C8C0F16B26D88635",
                @"SOFTWARE\Classes\Installer\Products\0A4B643700520150000007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\0C221F6352020094E9871986B177139F",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC52020094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\1843EAD152026E645A46C484D561AFD1",
                @"SOFTWARE\Classes\Installer\Products\425E2551CBB546242A6AC5C0968FD48E",
                @"SOFTWARE\Classes\Installer\Products\458BD3A2C02D3AC41B6AA593A11D27DB",
                @"SOFTWARE\Classes\Installer\Products\266D21E735D6A294C8CCF77AAA581A40",
                @"SOFTWARE\Classes\Installer\Products\48240AD9AC9BE443D8E958AD4176FC9D",
                @"SOFTWARE\Classes\Installer\Products\4E00FA28105201000000CF0E8F075200",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA105201000000797E7D0D5200",
                @"SOFTWARE\Classes\Installer\Products\591E87F0B73FDC74689D3D81AA25B8DB",
                @"SOFTWARE\Classes\Installer\Products\5DA32DAA45F419446BA73C82547772D2",
                @"SOFTWARE\Classes\Installer\Products\5F00AA0D52020094BBC71229D92C2B14",
                @"SOFTWARE\Classes\Installer\Products\72406BC6A7932B546AE2EA159FE3E847",
                @"SOFTWARE\Classes\Installer\Products\7961723C56E2B4C458896F43BF4409AB",
                @"SOFTWARE\Classes\Installer\Products\837E3605105201000000B7B7A90B5200",
                @"SOFTWARE\Classes\Installer\Products\8F4AB61375996FC459077C58F7EE93AA",
                @"SOFTWARE\Classes\Installer\Products\9DFD2C3085102064AA32C567FC745199",
                @"SOFTWARE\Classes\Installer\Products\B80F7744105201000000A9908D435200",
                @"SOFTWARE\Classes\Installer\Products\C585034C520241542A350D7CD033DA5D",
                @"SOFTWARE\Classes\Installer\Products\EE6DE74C9F12D57458EA34BB62ACC549",
                @"SOFTWARE\Classes\Installer\Products\FFFF4F6AB443B9F499BC7F01EF3A849D",
                @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C"
            };
            // Each entry under Classes\Installer\Products is named by 32 hex digits without
            // braces, the form Windows Installer uses for these product keys. The braced names in
            // the Uninstall list further down use a different form. Deleting an entry removes that
            // product's per-machine registration under HKLM\SOFTWARE\Classes.
            foreach (string upgradeCode in upgradeCodes)
            {
                // No existence check precedes the call, so entries absent on a given machine
                // depend on how DeleteRegistryKey treats a missing key.
                DeleteRegistryKey(RegistryHive.LocalMachine, upgradeCode);
            }
            // One message covers the whole list; the outcome for each key is not logged.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));

            // 步骤6: 清理 HKLM Revit 注册表键
            string[] regKeys = new string[]
            {
                @"SOFTWARE\Autodesk\AecGenerativeDesign\{8A463151-F41C-483E-B08F-60EB271654CE}",
                @"SOFTWARE\Autodesk\Extensions\2025",
                @"SOFTWARE\Autodesk\Revit\2025",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2025",
                @"SOFTWARE\Autodesk\Revit\Worksharing Monitor for Autodesk Revit 2025",
                @"SOFTWARE\Autodesk\RX_Revit Interoperability\2025",
                @"SOFTWARE\Autodesk\UPI2\{B2BD5343-1084-3F99-B38E-59BA08E19041}",
                @"SOFTWARE\Autodesk\UPI2\{3E4ACFA8-40E0-49ED-AF98-2DCD35144EB2}",
                @"SOFTWARE\Autodesk\UPI2\{A4E6F453-E981-376C-B090-200E507EAEE8}",
                @"SOFTWARE\Autodesk\UPI2\{20BE814B-1603-4CB4-ABAE-2344FDA0BBEC}",
                @"SOFTWARE\Autodesk\UPI2\{3F4A1537-232D-45B5-A0F8-B20BE6559013}",
                @"SOFTWARE\Autodesk\UPI2\{5B4A367D-2572-3C2C-8BD0-7E9AC048D1B5}",
                @"SOFTWARE\Autodesk\UPI2\{DDD15374-3854-4FD4-B7BD-54AFADD16B88}",
                @"SOFTWARE\Autodesk\UPI2\{F1E753C2-A729-40B8-A8E6-8559A7855400}",
                @"SOFTWARE\Autodesk\UPI2\{19F5ADDA-918B-4969-BC94-E64CB89BFD28}",
                @"SOFTWARE\Autodesk\UPI2\{9CBAA0E0-62AC-451A-AEAC-881FBBEF9A39}",
                @"SOFTWARE\Autodesk\UPI2\{BF5F3A3C-1C5E-3951-B035-754D65B0E72A}",
                @"SOFTWARE\Autodesk\UPI2\{FDCE5D4D-C8D2-4418-97AF-6231FC13831C}",
                @"SOFTWARE\Autodesk\UPI2\{1F91E9AD-BE92-31A9-9F89-7B3DE9DF6318}",
                @"SOFTWARE\Autodesk\UPI2\{97427A22-A957-424B-A592-8F90EDCEEEC3}",
                @"SOFTWARE\Autodesk\UPI2\{BAA847B4-387A-4C4D-BBBC-76315B8634AC}",
                @"SOFTWARE\Autodesk\UPI2\{DC934951-447E-48B1-A50A-A48FF58AB91B}",
                @"SOFTWARE\Autodesk\UPI2\{E934AB3E-51C1-4405-8376-A362FCFA783D}",
                @"SOFTWARE\Autodesk\UPI2\{01926529-5CF4-398A-B018-5A1D690148B8}",
                @"SOFTWARE\Autodesk\UPI2\{0F01DF8D-16A4-437F-BE61-184CF06702A2}",
                @"SOFTWARE\Autodesk\UPI2\{11E19B78-D115-31AE-9A68-A90F17595E26}",
                @"SOFTWARE\Autodesk\UPI2\{1364E5C2-5936-49A9-97A8-F067BF443D20}",
                @"SOFTWARE\Autodesk\UPI2\{181E8C27-42FB-4161-BF05-D9DB37964536}",
                @"SOFTWARE\Autodesk\UPI2\{18F6111A-9AB7-4FA3-93F6-A4BF7733A3AE}",
                @"SOFTWARE\Autodesk\UPI2\{2C8965BC-A293-3BAF-AE7E-159DF08E6529}",
                @"SOFTWARE\Autodesk\UPI2\{30313D80-C781-4FBC-BE60-B77D952893D4}",
                @"SOFTWARE\Autodesk\UPI2\{30681E71-0E6A-3E8A-A045-6982266691ED}",
                @"SOFTWARE\Autodesk\UPI2\{31A5D8FD-2968-326A-AD16-527D8910E536}",
                @"SOFTWARE\Autodesk\UPI2\{445412A9-D7F1-37AE-8E61-C8414E8B71F0}",
                @"SOFTWARE\Autodesk\UPI2\{447936F3-A179-37B1-B067-A70391780FA3}",
                @"SOFTWARE\Autodesk\UPI2\{4953AD4B-1D47-3F9B-AD99-197D04667E98}",
                @"SOFTWARE\Autodesk\UPI2\{4F52DA3D-1D07-4C91-94B0-B962F57D797D}",
                @"SOFTWARE\Autodesk\UPI2\{510352EC-33E4-3D71-9403-DB2CD2E2B1B7}",
                @"SOFTWARE\Autodesk\UPI2\{51BC20D4-AABE-3DC9-BA09-693BC04CA7F1}",
                @"SOFTWARE\Autodesk\UPI2\{552268DC-BA36-393A-A8A6-E51C7FAB2197}",
                @"SOFTWARE\Autodesk\UPI2\{5648723E-A9B0-3063-8E40-62EF48E7B1DD}",
                @"SOFTWARE\Autodesk\UPI2\{5BF87208-C7EC-40B7-A474-51578AF48C3B}",
                @"SOFTWARE\Autodesk\UPI2\{6BEC248B-466C-3FF4-9296-7918C343D98A}",
                @"SOFTWARE\Autodesk\UPI2\{723D389F-5B4F-3D6D-8DC5-88116DADC87C}",
                @"SOFTWARE\Autodesk\UPI2\{7F30332B-5577-4495-BA3A-53C0C1445844}",
                @"SOFTWARE\Autodesk\UPI2\{8897137E-1AD7-3EFD-94B4-06FD1237E380}",
                @"SOFTWARE\Autodesk\UPI2\{8A957536-FACE-485E-AB22-A67E8C8F046D}",
                @"SOFTWARE\Autodesk\UPI2\{8F168A1D-EDD1-38EB-B47B-56C06ACC2FCF}",
                @"SOFTWARE\Autodesk\UPI2\{929D3BDF-4C1B-3E93-8EE1-D4D73DA7A7AE}",
                @"SOFTWARE\Autodesk\UPI2\{96F14F65-18B2-4EED-85EA-D3DAC685F4EB}",
                @"SOFTWARE\Autodesk\UPI2\{9B110BD8-976C-441E-86F0-71186DC71651}",
                @"SOFTWARE\Autodesk\UPI2\{A2CF8310-F536-3379-B0B0-26EAC3FE3B35}",
                @"SOFTWARE\Autodesk\UPI2\{A5DA77DE-E4BB-3DE1-AD5E-A07AF014A614}",
                @"SOFTWARE\Autodesk\UPI2\{A70FCC19-B869-3285-8E60-9F591CFE7CA8}",
                @"SOFTWARE\Autodesk\UPI2\{AB188684-AB71-48DF-BC46-FEAAD1F230F2}",
                @"SOFTWARE\Autodesk\UPI2\{B5D230BE-EA90-3E39-B402-60DDC4C1067D}",
                @"SOFTWARE\Autodesk\UPI2\{B6A1B8C7-C06D-3945-8B21-CE1C0707179F}",
                @"SOFTWARE\Autodesk\UPI2\{BB08DB1D-307C-444F-8967-1491B56E526C}",
                @"SOFTWARE\Autodesk\UPI2\{BE4D7B4E-8C16-3A37-AF42-FD4B9BB064BF}",
                @"SOFTWARE\Autodesk\UPI2\{C53FA47A-BB61-3C67-A4C7-FB0AAA947E21}",
                @"SOFTWARE\Autodesk\UPI2\{C6984612-86F8-4E62-A1D2-70188469BDB1}",
                @"SOFTWARE\Autodesk\UPI2\{D5D29CC5-BE42-4613-A296-B5171563EA86}",
                @"SOFTWARE\Autodesk\UPI2\{E4032E63-FE70-3A33-8B93-1997B8A614DA}",
                @"SOFTWARE\Autodesk\UPI2\{E86A57E6-54CE-4355-A39B-9EA48057C5D1}",
                @"SOFTWARE\Autodesk\UPI2\{E8BD4FEE-0D10-3306-A57D-9972D90CEBEE}",
                @"SOFTWARE\Autodesk\UPI2\{F4594B47-72E8-3A22-BA20-B0ED34ADC068}",
                @"SOFTWARE\Autodesk\UPI2\{F5404EF7-05A9-3403-A3D6-9B7A41ABD5DC}",
                @"SOFTWARE\Autodesk\UPI2\{F9F4F372-AB9C-4CFC-B436-D2707D333593}",
                @"SOFTWARE\Autodesk\UPI2\{FD1D3188-485A-40A9-8D09-0E0817E8299B}",
                @"SOFTWARE\Autodesk\UPI2\{14FCED25-7E56-47A9-9ACE-26BFC4FB152A}",
                @"SOFTWARE\Autodesk\UPI2\{5752D348-EB45-4BF3-9682-1D13270DB864}",
                @"SOFTWARE\Autodesk\UPI2\{59E37AD7-97C6-406D-8049-4FDAD03B36E4}",
                @"SOFTWARE\Autodesk\UPI2\{90A4CD03-2B84-4F26-A487-F4F1E41F52FE}",
                @"SOFTWARE\Autodesk\UPI2\{C0CC85B8-38FB-41DA-A39A-A23C87A0D2AC}",
                @"SOFTWARE\Autodesk\UPI2\{CFF51681-5602-48AD-B5E1-A716D1B1E427}",
                @"SOFTWARE\Autodesk\UPI2\{E64EF6FA-C968-333F-956D-95E05D635BFF}"
            };
            // This list deletes the whole 2025 version key read in step 2, along with many UPI2
            // entries. That is what makes the earlier registry reads order-dependent, because the
            // install location, Add-Ons and RCL values all live under that key.
            foreach (string key in regKeys)
            {
                // Every key in this list is deleted from HKLM; the per-user counterparts of some
                // of these paths are handled by the next list.
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // 清理 HKCU Revit 注册表键
            string[] hkcuKeys = new string[]
            {
                @"SOFTWARE\Autodesk\Revit\2025",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2025",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit 2025",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Worksharing Monitor for Autodesk Revit 2025",
                @"SOFTWARE\Autodesk\Revit Precast Tools 2025"
            };
            // The CurrentUser hive belongs to the account the process runs as, so per-user
            // settings are removed only for that one account.
            foreach (string key in hkcuKeys)
            {
                DeleteRegistryKey(RegistryHive.CurrentUser, key);
            }

            // 清理 Uninstall 注册表项
            string[] uninstallKeys = new string[]
            {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F832A036-5F55-38E3-AD40-C7410E47A16F}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{205C6D76-2025-2052-B227-DC6376F702DC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3525735D-7B0B-4784-8328-D0199C7DAE08}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2025-4901-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{774493BA-0F22-407B-8052-02BE7582CAE8}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8DE0455F-2025-4F06-B504-0033CDCC73DE}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B99D13E-2504-4778-0000-411F91D32500}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2504-0010-0000-97E7D7D02500}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2025-4904-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2025-4904-BB7C-21929DC2B241}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8DE0455F-2025-4F06-B505-0033CDCC73DE}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B99D13E-2505-4778-0000-411F91D32500}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2505-0010-0000-97E7D7D02500}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2025-4905-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2025-4905-BB7C-21929DC2B241}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{71ED7652-B673-4A5F-8170-7998B8B17E90}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8DE0455F-2025-4F06-B506-0033CDCC73DE}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B99D13E-2506-4778-0000-411F91D32500}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2506-0010-0000-97E7D7D02500}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2025-4906-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2025-4906-BB7C-21929DC2B241}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{006E0C25-2C15-39A8-8590-AA5AD7D395D4}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8DE0455F-2025-4F06-B5F6-0033CDCC73DE}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B99D13E-2503-4778-0000-411F91D32500}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2503-0010-0000-97E7D7D02500}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CCFA008F-5A8C-3392-B5B4-4BBAC0F50A76}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2025-4903-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{03C2DFD9-0158-4602-AA23-5C76CF471599}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0F78E195-F37B-47CD-86D9-D318AA528BBD}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1552E524-5BBC-4264-A2A6-5C0C69F84DE8}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DAE3481-2025-46E6-A564-4C485D16FA1D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2A3DB854-D20C-4CA3-B1A6-5A391AD172BD}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7E12D662-6D53-492A-8CCC-7FA7AA85A104}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{316BA4F8-9957-4CF6-9570-C7857FEE39AA}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{36F122C0-2025-4900-9E78-91681B7731F9}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4477F08B-2501-0010-0000-9A09D8342500}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5063E738-2501-0010-0000-7B7B9AB02500}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{64036440-DAC6-42A3-8C0C-1FB6628D6853}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{686CE2A3-7C33-3AD5-806A-75A6E648117F}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6CB60427-397A-45B2-A62E-AE51F93E8E74}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-2500-0510-0000-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{82AF00E4-2501-0010-0000-FCE0F8702500}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9DA04284-B9CA-344E-8D9E-85DA1467CFD9}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A6F4FFFF-344B-4F9B-99CB-F710FEA348D9}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2501-0010-0000-97E7D7D02500}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AAD23AD5-4F54-4491-B67A-C3284577272D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C3271697-2E65-4C4B-8598-F634FB4490BA}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C430585C-2025-4514-A253-D0C70D33ADD5}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C47ED6EE-21F9-475D-85AE-43BB26CA5C94}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2025-4900-8E9B-D562B70697B6}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0AA00F5-2025-4900-BB7C-21929DC2B241}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D1A1E920-6719-4BF4-8179-450E3E2992F2}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDC99D1B-D114-4812-8117-6A59CAD06CD8}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Generative Design For Revit",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Personal Accelerator for Revit"
            };
            // Entries here are what Windows shows as installed programs. All but the last two are
            // braced GUIDs; the last two are plain names. Both forms are passed to
            // DeleteRegistryKey as ordinary subkey names.
            foreach (string key in uninstallKeys)
            {
                // All of these are per-machine entries under HKLM.
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // 清理 S-1-5-18 用户数据
            string currentUserSid = GetCurrentUserSid();
            // S-1-5-18 is the LocalSystem account, under which Windows Installer records
            // per-machine installs. The last ten entries instead splice in the SID returned by
            // GetCurrentUserSid, so they target records for one user account. Those ten codes are
            // the same ten that the next list removes under both Products and Features in the
            // current user's Installer key.
            string[] userDataKeys = new string[]
            {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\67D6C502520225022B72CD36677F20CD",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC52021094E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D5375253B0B7487438820D91C9D7EA80",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC52024094E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA405201000000797E7D0D5200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D52024094BBC71229D92C2B14",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\AB39447722F0B704082520EB5728AC8E",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B940528774000014F1193D5200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F5540ED8520260F45B400033DCCC37ED",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC52025094E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA505201000000797E7D0D5200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D52025094BBC71229D92C2B14",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B950528774000014F1193D5200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F5540ED8520260F45B500033DCCC37ED",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC52026094E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2567DE17376BF5A4180797898B1BE709",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA605201000000797E7D0D5200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D52026094BBC71229D92C2B14",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B960528774000014F1193D5200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F5540ED8520260F45B600033DCCC37ED",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC52023094E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\266D21E735D6A294C8CCF77AAA581A40",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA305201000000797E7D0D5200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B1D99CDC411D21841871A695AC0DC68D",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E31D99B930528774000014F1193D5200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F5540ED8520260F45B6F0033DCCC37ED",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\029E1A1D91764FB4189754E0E392292F",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\044630466CAD3A24C8C0F16B26D88635",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700520150000007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0C221F6352020094E9871986B177139F",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC52020094E8B95D267B60796B",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1843EAD152026E645A46C484D561AFD1",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\425E2551CBB546242A6AC5C0968FD48E",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\458BD3A2C02D3AC41B6AA593A11D27DB",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\48240AD9AC9BE443D8E958AD4176FC9D",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4E00FA28105201000000CF0E8F075200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA105201000000797E7D0D5200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\591E87F0B73FDC74689D3D81AA25B8DB",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5DA32DAA45F419446BA73C82547772D2",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F00AA0D52020094BBC71229D92C2B14",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\72406BC6A7932B546AE2EA159FE3E847",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7961723C56E2B4C458896F43BF4409AB",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\837E3605105201000000B7B7A90B5200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8F4AB61375996FC459077C58F7EE93AA",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9DFD2C3085102064AA32C567FC745199",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B80F7744105201000000A9908D435200",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C585034C520241542A350D7CD033DA5D",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\EE6DE74C9F12D57458EA34BB62ACC549",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FFFF4F6AB443B9F499BC7F01EF3A849D",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\FF5EDC4656A73384994073E49A646CF8",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\FF5EDC4656A73384995073E49A646CF8",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\FF5EDC4656A73184996173E49A646CF8",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\FF5EDC4656A73384996073E49A646CF8",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\FF5EDC4656A73384991173E49A646CF8",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\FF5EDC4656A73384992173E49A646CF8",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\FF5EDC4656A73384993173E49A646CF8",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\FF5EDC4656A73384994173E49A646CF8",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\FF5EDC4656A73384995173E49A646CF8",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\FF5EDC4656A73384996173E49A646CF8"
            };
            // Some paths carry a per-user SID, but every entry still lives under HKLM, where the
            // UserData tree is kept.
            foreach (string key in userDataKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // 清理 WindowsInstaller 产品
            string[] windowsInstallerKeys = new string[]
            {
                @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384994073E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384995073E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73184996173E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384996073E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384991173E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384992173E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384993173E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384994173E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384995173E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Products\FF5EDC4656A73384996173E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384996173E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384995173E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384994173E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384993173E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384992173E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384991173E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384996073E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384994073E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73384995073E49A646CF8",
                @"SOFTWARE\Microsoft\Installer\Features\FF5EDC4656A73184996173E49A646CF8"
            };
            // These keys hold per-user product and feature registrations, so they are deleted from
            // the CurrentUser hive, unlike the HKLM lists above. Each of the ten codes appears
            // once under Products and once under Features.
            foreach (string key in windowsInstallerKeys)
            {
                DeleteRegistryKey(RegistryHive.CurrentUser, key);
            }

            // 清理 SharedComponents
            string[] sharedComponentKeys = new string[]
            {
                @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{278F16D8-5131-4663-9D5A-630806286A98}",
                @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{7346B4A0-2300-0510-0000-705C0D862004}",
                @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{BAF67399-85CD-4555-9B49-1F80EB921C35}"
            };
            // The WOW6432Node segment is written into the path itself, so these keys are reached
            // in the 32-bit branch by name rather than through registry redirection.
            foreach (string key in sharedComponentKeys)
            {
                // Deleted from HKLM; the path alone selects the 32-bit branch.
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }
            // This message closes the whole run of registry lists from step 5 onward.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
            // No value between 50 and 70 is reported; the registry work reports progress only at
            // its end.
            if (updateProgress != null) updateProgress(70);

            // 步骤9: 清理用户配置/缓存（AppData 中的 Autodesk 目录）
            KillProcess("cer_service.exe");
            // Both processes are ended before the per-user folders below are deleted. On Windows a
            // running process keeps its image and open files locked, so deleting the folders first
            // could leave files behind.
            KillProcess("RevitAccelerator.exe");

            // The folder locations come from the current user's Shell Folders key rather than from
            // an environment variable. Local AppData is the non-roaming folder and AppData is the
            // roaming one.
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string roamingAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

            // If a value is missing or empty, its pair of deletions is skipped entirely. This also
            // keeps Path.Combine from building a relative path, which would resolve against the
            // working directory.
            if (!string.IsNullOrEmpty(localAppData))
            {
                // Path.Combine joins the parts with backslashes. For a Local AppData value of
                // D:\Profile\Local, this call targets D:\Profile\Local followed by the two fixed
                // folder names.
                DeleteDirectory(Path.Combine(localAppData, "Autodesk", "Genuine Autodesk Service"));
                // Only the 2025 subfolder is removed here. The shared-components branch later
                // removes the whole parent folder, which takes other versions' local data with it.
                DeleteDirectory(Path.Combine(localAppData, "Autodesk", "Revit", "Autodesk Revit 2025"));
            }
            // The roaming folder uses the same guard, independently of the local one, so one value
            // can be missing while the other is still used.
            if (!string.IsNullOrEmpty(roamingAppData))
            {
                // Only the per-version add-ins folder is removed; sibling version folders under
                // Addins are left in place.
                DeleteDirectory(Path.Combine(roamingAppData, "Autodesk", "Revit", "Addins", "2025"));
                DeleteDirectory(Path.Combine(roamingAppData, "Autodesk", "Revit", "Autodesk Revit 2025"));
            }
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
            // 80 marks the end of the per-user cleanup.
            if (updateProgress != null) updateProgress(80);

            // 步骤7-8: 清理程序数据残留文件
            KillProcess("GenuineService.exe");
            // One more process is ended before the list below, which includes program and data
            // folders a running process could hold open.
            DeleteDirectory(@"C:\Program Files\NREL\OpenStudio CLI For Revit 2025");
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            // Uninstaller folders are listed for two update levels by exact name; an update level
            // not listed here keeps its folder.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Revit 2025.4.1 Update");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Revit 2025.4.2 Update");
            // From here on the paths are literal C: drive locations, unlike the AppData deletions
            // above, which follow registry values.
            DeleteDirectory(@"C:\ProgramData\Autodesk\AECGD\Revit\Samples 2025");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 15.00");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit\Addins\2025");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Server 2025");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2025");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT 2025");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Structural\Common Data\2025");
            // The base uninstaller folder is removed separately from the two update-level folders
            // above.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Revit 2025");
            DeleteDirectory(@"C:\Program Files\Autodesk\AECGenerativeDesign 2025");
            // This unconditional call is what removes the folder when the shared flag is off. The
            // same path appears again in the shared branch, where it runs only with the flag set.
            DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2025");
            // Only this versioned subfolder is removed unconditionally. The shared branch removes
            // the whole parent folder, including any other versions under it.
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager\1.2.0.30");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\RealDWG Shared 2025");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Schemas 2025");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Shell\2025");
            // The last folder of this run. All of these calls go ahead without checking whether
            // earlier ones succeeded.
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Structural\COM\2025");

            // Logged once the whole list has been attempted; individual folder outcomes are not
            // reported.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
            // 85 separates the unconditional cleanup from the optional shared branch.
            if (updateProgress != null) updateProgress(85);

            // 步骤9(可选): 清理共享组件
            if (cleanSharedComponents)
            {
                // Everything up to this branch's closing log line runs only when the caller passes
                // true. It reaches beyond the 2025 version paths, for example deleting the whole
                // local data folder further down.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 开始清理共享组件（Access / CER / Interoperability / Licensing 等）", DateTime.Now));

                // 停止服务
                StopService("Autodesk CER Service");
                // Services are stopped through the service manager first, and processes are then
                // killed by image name, which also catches processes still running after the stop
                // requests.
                StopService("Autodesk Access Service Host");
                KillProcess("AdskAccessCore.exe");
                KillProcess("AdskAccessUIHost.exe");
                KillProcess("ADPClientService.exe");
                KillProcess("AdskAccessServiceHost.exe");
                KillProcess("AdskAccessService.exe");
                KillProcess("AdskIdentityManager.exe");
                // This process was already ended before the AppData step; here it is killed again,
                // after the service stops above.
                KillProcess("cer_service.exe");

                // Personal Accelerator for Revit 目录及注册表项
                DeleteDirectory(@"C:\Program Files\Autodesk\Personal Accelerator for Revit");
                // The UPI2 keys in this list are deleted only in the shared branch, unlike the
                // UPI2 keys in step 6, which are deleted unconditionally.
                string[] paKeys = new string[]
                {
                    @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}",
                    @"SOFTWARE\Autodesk\UPI2\{1B36B1FA-8429-44C4-81CE-9CF1C21C53F8}",
                    @"SOFTWARE\Autodesk\UPI2\{6215A5C8-CDD9-478C-B699-67FCF4E898BF}",
                    @"SOFTWARE\Autodesk\UPI2\{87B0244C-C5F0-462E-A4C0-293B092070BE}",
                    @"SOFTWARE\Autodesk\UPI2\{48869C51-D6DA-4242-8DFC-951D1E067189}",
                    @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}",
                    @"SOFTWARE\Autodesk\UPI2\{E4BA2A52-14BB-495D-B3E3-66150865AB5D}",
                    @"SOFTWARE\Autodesk\UPI2\{3B3E005A-E881-36F6-8061-5A6502795EFE}",
                    @"SOFTWARE\Autodesk\UPI2\{4D3C08E7-12E9-37D9-87CD-0B06509709C1}",
                    @"SOFTWARE\Autodesk\UPI2\{96913585-1E0D-38D5-9155-92BBCDDCB68D}",
                    @"SOFTWARE\Autodesk\UPI2\{B0E9DCF2-79B6-3E3C-ADAF-4EE7999A06A8}",
                    @"SOFTWARE\Autodesk\UPI2\{B8428A13-7E0C-3428-9F0A-4A772AA7AACC}",
                    @"SOFTWARE\Autodesk\UPI2\{F8AA36A8-02CD-31BF-AA5B-DE5AD3922635}",
                    @"SOFTWARE\Autodesk\UPI2\{FE585ECD-4988-3992-B5C2-CFFC0B93B3C4}"
                };
                foreach (string key in paKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // These uninstall entries are removed only with the flag set. One of them uses a
                // plain name instead of a braced GUID and is passed through like any other subkey
                // name.
                foreach (string key in new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DF18C881-0809-4AEE-ADE8-FED703882418}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{11717AA7-FF24-4865-9D96-F543E36C0584}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA5EA777-523E-4754-9B19-109B356DAE23}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{217D7134-F441-3B94-8AAB-63175C9228A9}"
                })
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // The per-machine UserData records here and the Classes product keys in the next
                // loop list the same six codes in a different order, so each product is cleared
                // from both places.
                foreach (string key in new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\188C81FD9080EEA4DA8EEF7D30884281",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7AA7171142FF5684D9695F343EC65048",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\777AE5AAE3254574B99101B953D6EA32",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4317D712144F49B3A8BA3671C529829A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220"
                })
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // These are the HKLM Classes registrations matching the six UserData records just
                // deleted.
                foreach (string key in new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\4C72DDE18B3A1DF3D92E244E075BB220",
                    @"SOFTWARE\Classes\Installer\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                    @"SOFTWARE\Classes\Installer\Products\188C81FD9080EEA4DA8EEF7D30884281",
                    @"SOFTWARE\Classes\Installer\Products\7AA7171142FF5684D9695F343EC65048",
                    @"SOFTWARE\Classes\Installer\Products\777AE5AAE3254574B99101B953D6EA32",
                    @"SOFTWARE\Classes\Installer\Products\4317D712144F49B3A8BA3671C529829A"
                })
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // 删除目录/文件
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Materials\4");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                // This repeats the unconditional delete from the residue step, so with the flag on
                // the same path is passed to DeleteDirectory twice in one run.
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\ProgramData\Autodesk\CER");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                // This is the parent of the versioned folder removed earlier, so every version
                // under it goes as well.
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");
                // The only registry key in this run of deletions; like the other shared-branch
                // keys, it sits under HKLM.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");

                // Reuses the Local AppData value read earlier. If that value was missing or empty,
                // these three deletions are skipped just like the earlier pair.
                if (!string.IsNullOrEmpty(localAppData))
                {
                    DeleteDirectory(Path.Combine(localAppData, "Autodesk", "ODIS"));
                    // Removes the entire local folder for the product, not only its 2025
                    // subfolder, so local data for any other installed version under it is removed
                    // too.
                    DeleteDirectory(Path.Combine(localAppData, "Autodesk", "Revit"));
                    DeleteDirectory(Path.Combine(localAppData, "Autodesk", "CER"));
                }

                // Licensing 相关
                StopService("AdskLicensingService");
                // Licensing follows the same order as the rest: stop the service, kill the agent
                // process, then delete the program and data folders they could hold open.
                KillProcess("AdskLicensingAgent.exe");
                // This is the only path in the method that uses the x86 Program Files folder.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                // Logged once the branch finishes, whatever the individual calls did.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 共享组件清理完成（Access / CER / Interop / Licensing）", DateTime.Now));
            }
            else
            {
                // With the flag off only this message is written, and the method continues to the
                // same progress update as the shared path.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已跳过共享组件清理（未勾选共享组件选项）", DateTime.Now));
            }
            // Both branches end at 90; this method never reports a higher value.
            if (updateProgress != null) updateProgress(90);

            // The closing log line is written after every step above has been attempted, including
            // skipped optional work.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] ===== Revit 2025 清理完成 =====", DateTime.Now));
        }
    }
}
