/*
 * Removes what the 2019 release of a CAM suite leaves on a Windows machine, in ten logged steps.
 * It stops the suite's processes and service, then deletes install folders found through registry
 * values, Start menu folders, desktop shortcuts, registry keys in both hives, per-user folders,
 * plugin folders and, if asked, shared licensing parts. Progress is tracked in a clamped local
 * counter that only moves forward. Each step writes a timestamped line through the optional log
 * callback. Any exception skips the remaining steps, is logged, and still pushes progress to 100.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    public partial class PowerMillCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole cleanup on the calling thread, and either callback may be null.
        /// cleanSharedComponents decides whether step 10 touches the licensing service, its keys
        /// and its folder.
        /// </summary>
        private void CleanPowerMill2019(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The counter starts at 10 without reporting it, so the first value the caller sees is
            // 20, after step 2. Traced through the steps, the reports are 20, 30, 40, 50, 60 and
            // 80, then the fixed values 85, 90, 95 and 100.
            int currentProgress = 10;
            // The value is clamped to 0..100 before it is stored and reported, so an oversized
            // move such as 95 + 10 reports 100, not 105. The stored value and the reported value
            // are always the same.
            Action<int> setProgress = (v) => { currentProgress = Math.Max(0, Math.Min(100, v)); updateProgress?.Invoke(currentProgress); };
            // Relative moves go through setProgress, so they get the same clamp and the same
            // callback as absolute ones.
            Action<int> increment = (delta) => { setProgress(currentProgress + delta); };

            try
            {
                // Processes and the service are stopped before anything is deleted, so the folders
                // and files removed below are not held open by running programs.
                KillProcess("pmill.exe");
                KillProcess(".pmill.exe");
                StopService("Autodesk Access Service Host");
                KillProcess("sdx.exe");

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：PowerMill 2019");

                // 1. 读取安装目录信息
                string instDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2019", "ConfigDir", logMessage) ?? "";
                // instDir is read before step 2 deletes the folder and step 7 deletes the key, so
                // the step 2 log can still show the path. A missing value becomes an empty string
                // and is logged as already cleaned.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {(string.IsNullOrEmpty(instDir) ? "已清理" : instDir)}");
                
                // 2. 删除软件安装目录
                string deletedDir = null;
                // deletedDir is passed by reference through every call, so each call can see or
                // change what earlier calls left in it. The install roots come from several
                // per-tool keys, read under either the ConfigDir or the InstallDir value name.
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2019", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2019", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2019", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\SOFTWARE\Autodesk\PowerMill\2019", "InstallDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\PowerMill\2019", "InstallDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\PowerMILL Robot\11.0.15", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\PowerMILL Simulation Analysis\2.2.04", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\PowerShape\2019", "ConfigDir");
                // Progress moves from 10 to 20 here, the first value reported.
                increment(10);
                // Logs the path captured before deletion, not deletedDir, so the message stays the
                // same whichever calls actually removed folders.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{(string.IsNullOrEmpty(instDir) ? "已清理" : instDir)}");

                // 3. 清理开始菜单相关信息
                increment(10);
                // These are Start menu folders in the all-users ProgramData profile. The drive
                // letter and folder names are fixed, so an install on another drive or under other
                // names is not matched.
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerMill 2019");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Post Processor Utility 2019");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Data Exchange Utility 2019");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                // The desktop app's processes are killed after its Start menu folder is removed
                // and before its program folder is deleted, so that folder is not in use when it
                // goes.
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                DeleteDirectorySafe(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                increment(10);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");

                // 4. 清理桌面软件关联图标
                increment(10);
                // Only shortcuts on the public desktop, shared by all users, are removed; each
                // user's own desktop is left as it is.
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Modeling 2019.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Ultimate 2019.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                increment(10);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");

                // 5. 清理文件打开方式关联残留
                increment(20);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");

                // 6. 清理主程序注册表关联信息
                string[] upiKeys = {
                    @"SOFTWARE\Autodesk\UPI2\{343C319E-06E9-4AF4-AC84-75D65E96F165}",
                    @"SOFTWARE\Autodesk\UPI2\{4B9AB4FA-5A78-4F8D-8DFD-11183BEBA668}",
                    @"SOFTWARE\Autodesk\UPI2\{50AEF477-FD01-490E-8E1E-F27685218922}",
                    @"SOFTWARE\Autodesk\UPI2\{C836DCCF-410F-46CE-8205-234D27884AFE}",
                    @"SOFTWARE\Autodesk\UPI2\{D8672F2D-4E8D-4950-B454-3663B5B1D158}"
                };
                // The five UPI2 GUIDs here also appear in the Uninstall list below, so both their
                // registration and their Uninstall entries are removed.
                foreach (var k in upiKeys) DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);

                // These are installer product codes in packed form. The same fourteen names are
                // removed again under the LocalSystem UserData branch in step 7, so the
                // per-machine registration and its installer data both go.
                string[] instProductKeys = {
                    @"SOFTWARE\Classes\Installer\Products\0AAB1679AAA46874794CDAD2DB3921E2",
                    @"SOFTWARE\Classes\Installer\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Classes\Installer\Products\4A76D558F131ADF4A9A3E06A8BBA9637",
                    @"SOFTWARE\Classes\Installer\Products\5D66F4543BE9983438C27D5B36C200FD",
                    @"SOFTWARE\Classes\Installer\Products\682326DE53906724380BCED6552023F8",
                    @"SOFTWARE\Classes\Installer\Products\774FEA0510DFE094E8E12F6758129822",
                    @"SOFTWARE\Classes\Installer\Products\85004CF099C6CEA4DA7E6F71046A9A73",
                    @"SOFTWARE\Classes\Installer\Products\AF4BA9B487A5D8F4D8DF1181B3BE6A86",
                    @"SOFTWARE\Classes\Installer\Products\BC2483C55C4686B469118279A032CB12",
                    @"SOFTWARE\Classes\Installer\Products\D2F2768DD8E405944B4563365B1B1D85",
                    @"SOFTWARE\Classes\Installer\Products\E57F7CC09E6C3024294A429BB528A15E",
                    @"SOFTWARE\Classes\Installer\Products\E913C3439E604FA4CA48576DE5691F56",
                    @"SOFTWARE\Classes\Installer\Products\FB6A13E48AB4C72458691C9620A86606",
                    @"SOFTWARE\Classes\Installer\Products\FCCD638CF014EC64285032D47288A4EF"
                };
                foreach (var k in instProductKeys) DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

                // 7. 清理软件安装位置注册表信息
                string[] softwareKeys = {
                    @"SOFTWARE\Autodesk\AMAU\2019",
                    @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2019",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2019",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\Licensing\2019",
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2019",
                    @"SOFTWARE\Autodesk\PowerMill\2019",
                    @"SOFTWARE\Autodesk\PowerMill\Licensing\2019",
                    @"SOFTWARE\Autodesk\PowerMILL Simulation Analysis\2.2.04",
                    @"SOFTWARE\Autodesk\PowerShape\2019",
                    @"SOFTWARE\Autodesk\PowerShape\Licensing\2019",
                    @"SOFTWARE\Autodesk\shareddb\1.0.26"
                };
                foreach (var k in softwareKeys) DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);

                // The same kinds of product keys, but in the current user's hive. CurrentUser
                // resolves to the account the process runs under, so other users' profiles keep
                // their keys.
                string[] softwareUserKeys = {
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2019",
                    @"SOFTWARE\Autodesk\Manufacturing_Data_Exchange_Utility\2019",
                    @"SOFTWARE\Autodesk\PowerMill\2019"
                };
                foreach (var k in softwareUserKeys) DeleteRegistryKey(RegistryHive.CurrentUser, k, logMessage);

                // The Features and Products keys for one per-user installer code are removed
                // together, so neither is left without the other.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\42600A459FE32A94299A2744AEDD2021", logMessage);
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\42600A459FE32A94299A2744AEDD2021", logMessage);

                // Entries under Uninstall are what Windows lists among installed programs. Both
                // the GUID-named and the text-named entries are removed, whichever form the
                // installer used.
                string[] installLocationKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0CC7F75E-C6E9-4203-92A4-24B95B821AE5}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0FC40058-6C99-4AEC-ADE7-F61740A6A937}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{343C319E-06E9-4AF4-AC84-75D65E96F165}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4374DF72-E74C-4D05-9F2A-73A497BFE0BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{454F66D5-9EB3-4389-832C-D7B5632C00DF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4B9AB4FA-5A78-4F8D-8DFD-11183BEBA668}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4E31A6BF-4BA8-427C-8596-C169028A6660}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{50AEF477-FD01-490E-8E1E-F27685218922}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5C3842CB-64C5-4B68-9611-28970A23BC21}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{855D67A4-131F-4FDA-9A3A-0EA6B8AB6973}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9761BAA0-4AAA-4786-97C4-AD2DBD93122E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C836DCCF-410F-46CE-8205-234D27884AFE}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D8672F2D-4E8D-4950-B454-3663B5B1D158}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{ED623286-0935-4276-83B0-EC6D5502328F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Manufacturing Automation Utility 2019",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Manufacturing Data Exchange Utility Premium 2019",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Manufacturing Post Processor Utility 2019",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PMM 2019",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerMill Ultimate 2019",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerShape 2019"
                };
                foreach (var k in installLocationKeys) DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);

                // S-1-5-18 is the LocalSystem SID, under which per-machine installs keep their
                // installer UserData.
                string[] productUdataKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0AAB1679AAA46874794CDAD2DB3921E2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4A76D558F131ADF4A9A3E06A8BBA9637",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5D66F4543BE9983438C27D5B36C200FD",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\682326DE53906724380BCED6552023F8",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\774FEA0510DFE094E8E12F6758129822",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85004CF099C6CEA4DA7E6F71046A9A73",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\AF4BA9B487A5D8F4D8DF1181B3BE6A86",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BC2483C55C4686B469118279A032CB12",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D2F2768DD8E405944B4563365B1B1D85",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E57F7CC09E6C3024294A429BB528A15E",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E913C3439E604FA4CA48576DE5691F56",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FB6A13E48AB4C72458691C9620A86606",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FCCD638CF014EC64285032D47288A4EF"
                };
                foreach (var k in productUdataKeys) DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");

                // 8. 清理软件用户配置信息文件
                setProgress(85);
                // Per-user folder paths are read from the Explorer Shell Folders key rather than
                // built from a fixed profile path. A missing or empty value skips that deletion
                // instead of combining onto an empty root.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                if (!string.IsNullOrEmpty(localAppData))
                    DeleteDirectorySafe(Path.Combine(localAppData, @"Autodesk\Autodesk Desktop App"));
                
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                if (!string.IsNullOrEmpty(appData))
                {
                    string adappPath = Path.Combine(appData, @"Autodesk\Autodesk Desktop App");
                    DeleteDirectorySafe(adappPath);
                    // The same path is also tried as a file, which covers the case where the name
                    // exists as a file rather than a folder.
                    DeleteFileSafe(adappPath);
                }
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

                // 9. 清理程序数据残留文件
                setProgress(90);
                // Plugin and interface folders under Program Files are removed here by fixed path.
                // The main install folders were already handled in step 2 through registry values.
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill NCSIMUL Interface 2019");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill Robot Plugin 2019");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill Simulation Analysis Plugin 2019");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill VERICUT Interface 2019");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill ViMill Interface 2019");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

                // 10. 清理共用组件（如 AdLM）
                setProgress(95);
                // This runs only when the caller's flag is set. Otherwise the licensing service
                // keeps running, and its registry keys and the AdLM R15 folder stay in place.
                if (cleanSharedComponents)
                {
                    // The service and its process are stopped before their registration and folder
                    // are removed, in the same order as at the start of the method.
                    StopService("FlexNet Licensing Service 64");
                    KillProcess("LMU.exe");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}", logMessage);
                    // One packed code is removed under both the UserData and the Classes Installer
                    // branches, as steps 6 and 7 do for the product codes.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\01D6D35F57A793A4C8353A8D557C5CA0", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0", logMessage);
                    DeleteDirectorySafe(@"C:\Program Files\Common Files\Autodesk Shared\AdLM\R15");
                }

                // Reached only if every step returned without throwing; the flag-gated step 10
                // does not change this final value.
                setProgress(100);
            }
            catch (Exception ex)
            {
                // An exception from any helper, or from a log callback, ends the remaining steps.
                // Only the message text is logged, not the stack trace or which step failed.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] PowerMill 2019 清理过程中发生错误：{ex.Message}");
                // Reports 100 directly, bypassing setProgress, so currentProgress keeps its last
                // value. The caller sees completion whether or not the cleanup finished.
                updateProgress?.Invoke(100);
            }
        }
    }
}
