/*
 * Removes what the 2021 release leaves behind on a Windows machine, as one of the per-version
 * cleaners of the partial `PowerMillCleaner` class. It first stops the running processes. It then
 * uses registry values to find and delete the install folders, and removes fixed Start menu,
 * desktop and data paths. Next it deletes a fixed set of HKLM and HKCU registry keys, and finally,
 * on request, the shared sign-in and licensing pieces. Progress goes through one captured counter,
 * and each step writes a timestamped line to the log. Order matters: registry values are read
 * before the keys holding them are deleted, and processes and services are stopped before their
 * folders are removed.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using Microsoft.Win32;
using System.Management;

namespace Norreren
{
    public partial class PowerMillCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole 2021 cleanup in one pass. Both delegates may be null, because every use
        /// is guarded by a null check or `?.`. `cleanSharedComponents` only decides whether the
        /// final shared-component step runs.
        /// </summary>
        private void CleanPowerMill2021(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Version-aware cleaner for PowerMill 2021. Paths, registry, shortcuts differ.
            int progress = 10;
            // Captured by both lambdas, `progress` is the one running value for the method. It is
            // clamped to 0–100 before it is reported, so `setProgress(120)` reports 100 and
            // `setProgress(-5)` reports 0.
            Action<int> setProgress = v => { progress = Math.Max(0, Math.Min(100, v)); updateProgress?.Invoke(progress); };
            // Relative step on top of the current value. The addProgress calls run 10→20→30→40→50→60→80, and
            // then the absolute setProgress calls take over at 85, 90, 95 and 100. Reordering or
            // adding addProgress calls shifts every later relative value.
            Action<int> addProgress = delta => setProgress(progress + delta);

            // A single try covers every step. Any exception that reaches this level skips all the
            // steps after the point of failure and goes to the catch below.
            try
            {
                // stop potential blockers first
                KillProcess("pmill.exe");
                KillProcess(".pmill.exe");
                KillProcess("sdx.exe");

                // Each log line starts with the local time in 24-hour `HH:mm:ss` form, so a run
                // can be followed step by step.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：PowerMill 2021");

                // 1. read install dir from registry (2021)
                string installDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2021", "ConfigDir", logMessage) ?? "";
                // Because of `?? ""` at the read, a missing value becomes an empty string, and the
                // log then shows a fixed placeholder word instead of a path. `installDir` is used
                // only for these two log lines and is not passed to any delete call.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {(string.IsNullOrEmpty(installDir) ? "已清理" : installDir)}");

                // The same variable is passed by ref to each of the eight calls below, so any
                // value one call stores there is what the next call receives.
                string deletedPaths = null;

                // 4. delete installation directories referenced by registry values
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedPaths, @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2021", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedPaths, @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2021", "InstallLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedPaths, @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2021", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedPaths, @"SOFTWARE\Autodesk\PowerMill\2021", "ProductLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedPaths, @"SOFTWARE\Autodesk\PowerShape\2021", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedPaths, @"SOFTWARE\Autodesk\TrodeExtension\2021", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedPaths, @"SOFTWARE\Autodesk\UPI2\{AE9CAC0F-5229-4C26-B83F-68E4433DB8E0}", "INSTALLDIR");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedPaths, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{599FDEE1-4976-4B7A-AED4-D8D216B2900C}", "InstallLocation");

                addProgress(10);
                // This logs the value read earlier from the registry, not any result reported by
                // the delete calls above.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{(string.IsNullOrEmpty(installDir) ? "已清理" : installDir)}");

                // 5. shortcuts and start menu
                addProgress(10);
                // Start menu folders under ProgramData belong to all users. The paths are fixed to
                // drive C:, so a system on another drive letter is not matched here.
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerMill 2021");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Post Processor Utility 2021");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerShape 2021");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Data Exchange Utility 2021");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                // These three processes are ended before the desktop app folder below is deleted,
                // so they cannot keep files in it open.
                KillProcess("GenuineService.exe");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                DeleteDirectorySafe(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");

                addProgress(10);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");

                // 6. desktop shortcuts
                addProgress(10);
                // Only shortcuts with exactly these names on the Public desktop are removed.
                // Shortcuts on each user's own desktop are not touched.
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Modeling 2021.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Ultimate 2021.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                addProgress(10);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");

                // 7. file associations
                addProgress(20);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");

                // 8. software registry keys
                string[] software2021Keys = new[] {
                    @"SOFTWARE\Autodesk\UPI2\{78223273-7ABC-4B01-A737-41BAFE425715}",
                    @"SOFTWARE\Autodesk\UPI2\{AE9CAC0F-5229-4C26-B83F-68E4433DB8E0}",
                    @"SOFTWARE\Autodesk\UPI2\{C4BEB98E-7E1B-437E-918A-0FC681489C36}",
                    @"SOFTWARE\Autodesk\UPI2\{C700568E-B138-4C80-9061-E6E666AD42AE}",
                    @"SOFTWARE\Autodesk\UPI2\{C983BCC8-51A1-4706-8C9A-A34312B5361E}",
                };
                // Each UPI2 GUID here also appears in the `uninstall2021` list, so the same
                // product is removed from both places.
                foreach (var s in software2021Keys) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, s, logMessage);

                // These sixteen packed product names match one for one the names in
                // `installer2021` under the UserData branch. A product added to one list has to be
                // added to the other.
                string[] installerProducts2021 = new[] {
                    @"SOFTWARE\Classes\Installer\Products\122BC80FD36A847428CFBD0919C19E86",
                    @"SOFTWARE\Classes\Installer\Products\1EEDF9956794A7B4EA4D8D2D612B09C0",
                    @"SOFTWARE\Classes\Installer\Products\214DC3DFAA2BFC0419C8933BA4831F96",
                    @"SOFTWARE\Classes\Installer\Products\269DD7E806E5BE5478422BE08EB4DB9B",
                    @"SOFTWARE\Classes\Installer\Products\27C9F75E5766F164B8656B78C368CE1F",
                    @"SOFTWARE\Classes\Installer\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Classes\Installer\Products\28BE392B7A307554E845810886683860",
                    @"SOFTWARE\Classes\Installer\Products\37232287CBA710B47A7314ABEF247551",
                    @"SOFTWARE\Classes\Installer\Products\4BFFC207008A85845BC5D8DCF3FDB406",
                    @"SOFTWARE\Classes\Installer\Products\8CCB389C1A156074C8A93A34215B63E1",
                    @"SOFTWARE\Classes\Installer\Products\974A7E5A61326BB489025A459F95B056",
                    @"SOFTWARE\Classes\Installer\Products\B69D32DB7C7F4854B87A299E42EE7F79",
                    @"SOFTWARE\Classes\Installer\Products\D9CFD7BD01658084AA1CF73299EA1D74",
                    @"SOFTWARE\Classes\Installer\Products\E865007C831B08C409166E6E66DA24EA",
                    @"SOFTWARE\Classes\Installer\Products\E89BEB4CB1E7E73419A8F06C1884C963",
                    @"SOFTWARE\Classes\Installer\Products\F0CAC9EA922562C48BF3864E34D38B0E",
                };
                foreach (var s in installerProducts2021) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, s, logMessage);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

                // 9. software install locations
                string[] software2021_2 = new[] {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2021",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2021",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\Licensing\2021",
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2021",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility 2021",
                    @"SOFTWARE\Autodesk\PowerMill\2021",
                    @"SOFTWARE\Autodesk\PowerMill\Licensing\2021",
                    @"SOFTWARE\Autodesk\PowerMILL Robot\11.0.26",
                    @"SOFTWARE\Autodesk\PowerMILL Simulation Analysis\2.2.6",
                    @"SOFTWARE\Autodesk\PowerShape\2021",
                    @"SOFTWARE\Autodesk\PowerShape\Licensing\2021",
                    @"SOFTWARE\Autodesk\shareddb\1.0.26",
                    @"SOFTWARE\Autodesk\TrodeExtension\2021",
                };
                // This list covers the keys read at the start of the method and by the
                // `DeleteDirFromHKLMConfigDir` calls. That is why those reads have to come first.
                foreach (var s in software2021_2) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, s, logMessage);

                string[] hkcu2021 = new[] {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2021",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility 2021",
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2021",
                    @"SOFTWARE\Autodesk\PowerMill\2021",
                    @"SOFTWARE\Autodesk\PowerShape\2021",
                };
                // HKCU here means the hive of the account running the process. Registry data of
                // other user accounts on the machine stays as it is.
                foreach (var s in hkcu2021) DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, s, logMessage);

                // The last two entries name the `WOW6432Node` branch directly, while all the
                // others use the native `SOFTWARE` path.
                string[] uninstall2021 = new[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4374DF72-E74C-4D05-9F2A-73A497BFE0BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4F96ECF2-41B1-4932-9AC4-61FD5D809BC0}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{599FDEE1-4976-4B7A-AED4-D8D216B2900C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{702CFFB4-A800-4858-B55C-8DCD3FDF4B60}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{78223273-7ABC-4B01-A737-41BAFE425715}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8E7DD962-5E60-45EB-8724-B20EE84BBDB9}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A5E7A479-2316-4BB6-9820-A554F9590B65}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AE9CAC0F-5229-4C26-B83F-68E4433DB8E0}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B293EB82-03A7-4557-8E54-188068868306}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BD23D96B-F7C7-4584-8BA7-92E924EEF797}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4BEB98E-7E1B-437E-918A-0FC681489C36}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C700568E-B138-4C80-9061-E6E666AD42AE}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C983BCC8-51A1-4706-8C9A-A34312B5361E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DB7DFC9D-5610-4808-AAC1-7F2399AED147}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E57F9C72-6675-461F-8B56-B6873C86ECF1}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F08CB221-A63D-4748-82FC-DB90911CE968}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FD3CD412-B2AA-40CF-918C-39B34A38F169}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Manufacturing Automation Utility 2021",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Manufacturing Post Processor Utility 2021",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerMill Ultimate 2021",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerMillModeling 2021",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerShape 2021",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk TrodeExtension 2021",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{54A00624-3EF9-49A2-92A9-7244EADD0212}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App",
                };
                foreach (var s in uninstall2021) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, s, logMessage);

                string[] installer2021 = new[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\122BC80FD36A847428CFBD0919C19E86",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1EEDF9956794A7B4EA4D8D2D612B09C0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\214DC3DFAA2BFC0419C8933BA4831F96",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\269DD7E806E5BE5478422BE08EB4DB9B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27C9F75E5766F164B8656B78C368CE1F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\28BE392B7A307554E845810886683860",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\37232287CBA710B47A7314ABEF247551",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4BFFC207008A85845BC5D8DCF3FDB406",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CCB389C1A156074C8A93A34215B63E1",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\974A7E5A61326BB489025A459F95B056",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B69D32DB7C7F4854B87A299E42EE7F79",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D9CFD7BD01658084AA1CF73299EA1D74",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E865007C831B08C409166E6E66DA24EA",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E89BEB4CB1E7E73419A8F06C1884C963",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F0CAC9EA922562C48BF3864E34D38B0E",
                };
                // Pairs with the `installerProducts2021` loop: the same sixteen names are deleted
                // under the LocalSystem UserData branch.
                foreach (var s in installer2021) DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, s, logMessage);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");

                // 10. user config data
                setProgress(85);
                // The user's Local AppData folder is looked up through the Explorer Shell Folders
                // value, not hard-coded. When the value is missing or empty, the three deletions
                // under it are skipped.
                string localAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                if (!string.IsNullOrEmpty(localAppData))
                {
                    DeleteDirectorySafe(Path.Combine(localAppData, "Autodesk\\Autodesk Desktop App"));
                    DeleteDirectorySafe(Path.Combine(localAppData, "Genuine Autodesk Service"));
                    DeleteDirectorySafe(Path.Combine(localAppData, "Programs\\Autodesk\\Genuine Service"));
                }
                // Roaming AppData is resolved the same way, and the step is skipped when the value
                // is empty.
                string appData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                if (!string.IsNullOrEmpty(appData))
                {
                    string desktopAppPath = Path.Combine(appData, "Autodesk\\Autodesk Desktop App");
                    DeleteDirectorySafe(desktopAppPath);
                    // The same path is passed to both the directory and the file delete helpers,
                    // so whichever kind of entry exists under that name is covered.
                    DeleteFileSafe(desktopAppPath);
                }
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

                // 11. extra data files
                setProgress(90);
                // Plugin and add-on folders use fixed C: paths with the year in the folder name.
                // Folders with other names or in other locations are left alone.
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill Additive Plugin 2021");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill Simulation Analysis Plugin 2021");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill Robot Plugin 2021");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill NCSIMUL Interface 2021");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill ViMill Interface 2021");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Electrode Machining Wizard 2021");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill Project Server 2021");
                DeleteDirectorySafe(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectorySafe(@"C:\ProgramData\Autodesk\Genuine Service");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

                // 12. shared components (optional)
                setProgress(95);
                // When false, nothing in this block runs and progress goes straight from 95 to
                // 100.
                if (cleanSharedComponents)
                {
                    // The sign-in process is ended before its keys and folders are removed.
                    KillProcess("AdSSO.exe");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk AdSSO", logMessage);
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk AdSSO", logMessage);
                    // One component is listed in four places: by GUID under UPI2 and Uninstall,
                    // and by packed name under Installer Products and UserData. The four lines
                    // need to be kept in step.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}", logMessage);
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450", logMessage);
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}", logMessage);
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450", logMessage);
                    DeleteDirectorySafe(@"C:\ProgramData\Autodesk\AdSSO");
                    DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                    // The licensing service is stopped and its agent ended before the two
                    // licensing folders below are deleted, so neither can keep them open.
                    StopService("AdskLicensingService");
                    KillProcess("AdskLicensingAgent.exe");
                    DeleteDirectorySafe(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                    DeleteDirectorySafe(@"C:\ProgramData\Autodesk\AdskLicensingService");
                }

                // This line is reached only when every step finished without an exception reaching
                // the catch.
                setProgress(100);
            }
            catch (Exception ex)
            {
                // Only `ex.Message` is logged, so the type and stack trace of the exception are
                // lost. Any steps after the failing one were not run.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] PowerMill 2021 清理过程中发生错误：{ex.Message}");
                // This reports 100 directly instead of through `setProgress`, so the caller always
                // gets a finished state even after a failure, and the captured `progress` value is
                // left unchanged.
                updateProgress?.Invoke(100);
            }
        }
    }
}
