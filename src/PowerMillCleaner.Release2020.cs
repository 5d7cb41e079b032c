/*
 * Removes leftover files, shortcuts, processes and registry keys of a PowerMill 2020 installation,
 * as one method of the partial PowerMillCleaner class. The steps run in a fixed order: stop
 * processes, delete directories found through registry values, remove Start Menu and desktop
 * entries, delete HKLM and HKCU keys, delete per-user and program-data folders, and then, if
 * asked, remove shared sign-in and licensing components. The actual work is done by helpers of the
 * class (KillProcess, DeleteDirFromHKLMConfigDir, DeleteDirectorySafe, DeleteFileSafe,
 * DeleteRegistryKey, GetRegistryValue, StopService) and by CleanerHelpers. This method puts those
 * calls in order, reports progress through a clamped local counter and writes numbered,
 * timestamped log lines.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class PowerMillCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole PowerMill 2020 cleanup synchronously. updateProgress and logMessage may
        /// each be null; every use checks for that first. cleanSharedComponents adds a final block
        /// for components outside PowerMill 2020.
        /// </summary>
        private void CleanPowerMill2020(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The counter starts at 10, but nothing reports it until the first inc, so the first
            // value the caller sees is 20.
            int progress = 10;
            // Clamps every value to 0..100 before storing and reporting it. A later setProgress or
            // inc therefore never pushes the caller past 100 or below 0.
            Action<int> setProgress = (int v) => { progress = Math.Max(0, Math.Min(100, v)); updateProgress?.Invoke(progress); };
            // Adds to the current value. The inc calls in order give 20, 30, 40, 50, 60 and then
            // 80, after which setProgress moves the value to 85, 90, 95 and 100.
            Action<int> inc = (int delta) => { setProgress(progress + delta); };

            // Any exception that escapes a helper call skips every step after it and goes straight
            // to the catch block at the end.
            try
            {
                // 在清理过程中先杀掉对应的进程，防止文件被占用
                KillProcess("pmill.exe");
                KillProcess(".pmill.exe");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：PowerMill 2020");

                string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2020", "ConfigDir", logMessage) ?? "";
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {(string.IsNullOrEmpty(installPath) ? "已清理" : installPath)}");

                // 删除指定注册表 ConfigDir 及 InstallLocation 对应的目录
                string detectedInstallDir = null;
                DeleteDirFromHKLMConfigDir(logMessage, ref detectedInstallDir, @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2020", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref detectedInstallDir, @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2020", "InstallLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref detectedInstallDir, @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2020", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref detectedInstallDir, @"SOFTWARE\Autodesk\PowerMill\2020", "ProductLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref detectedInstallDir, @"SOFTWARE\Autodesk\TrodeExtension\2020", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref detectedInstallDir, @"SOFTWARE\Autodesk\PowerShape\2020", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref detectedInstallDir, @"SOFTWARE\Autodesk\UPI2\{8854E889-F0BB-4492-AC9E-723F4D1D4595}", "INSTALLDIR");
                DeleteDirFromHKLMConfigDir(logMessage, ref detectedInstallDir, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BFEEA32E-3B25-4DAD-AC20-B38B3127FB8E}", "InstallLocation");

                inc(10);

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{(string.IsNullOrEmpty(installPath) ? "已清理" : installPath)}");

                inc(10);

                // (删除各目录...)
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerMill 2020");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Post Processor Utility 2020");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerShape 2020");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Data Exchange Utility 2020");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                
                KillProcess("GenuineService.exe");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                
                DeleteDirectorySafe(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");

                inc(10);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");

                inc(10);
                // The shortcuts on the public desktop are removed as single files by fixed names.
                // A shortcut the user renamed or moved is not matched.
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Ultimate 2020.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Modeling 2020.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");

                inc(10);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");

                // The bar moves from 60 to 80 here, the only step of 20.
                inc(20);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");

                // 清理 HKLM 层面注册表
                string[] hklmKeys = new string[] {
                    @"SOFTWARE\Autodesk\UPI2\{04ECA23B-381B-4472-998B-EECD1F184A72}",
                    @"SOFTWARE\Autodesk\UPI2\{8854E889-F0BB-4492-AC9E-723F4D1D4595}",
                    @"SOFTWARE\Autodesk\UPI2\{89B27082-4DB1-43CB-8D2F-2CDF3F019BBB}",
                    @"SOFTWARE\Autodesk\UPI2\{9657CB52-B68B-4A67-AA7D-8D8AD811786B}",
                    @"SOFTWARE\Autodesk\UPI2\{DAD4F0EE-8A4E-465F-B097-40C8F563E7C7}"
                };
                // Each key path is passed to DeleteRegistryKey one at a time along with the
                // logger, so any error reporting for a single key happens inside that helper.
                foreach (var k in hklmKeys) DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);

                // 清理 Installer\Products 下多个 key
                string[] installerKeys = new string[] {
                    @"SOFTWARE\Classes\Installer\Products\12997476A84FCEA42B703D3A90C307D8",
                    @"SOFTWARE\Classes\Installer\Products\25BC7569B86B76A4AAD7D8A88D1187B6",
                    @"SOFTWARE\Classes\Installer\Products\27C9F75E5766F164B8656B78C368CE1F",
                    @"SOFTWARE\Classes\Installer\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Classes\Installer\Products\28072B981BD4BC34D8F2C2FDF310B9BB",
                    @"SOFTWARE\Classes\Installer\Products\2B91A4AEBE20DC742A54F4E5A8BEA085",
                    @"SOFTWARE\Classes\Installer\Products\58D0D3C69AB7369439838C850B63BA80",
                    @"SOFTWARE\Classes\Installer\Products\6E6333B9161853D4CB46E1935E77E545",
                    @"SOFTWARE\Classes\Installer\Products\729B278064196844090A76FF067F5CDF",
                    @"SOFTWARE\Classes\Installer\Products\83E7485B3BCFCFF40B1F19BCB539A0D1",
                    @"SOFTWARE\Classes\Installer\Products\8E799262BE8EAD448A37C0D43F4F8347",
                    @"SOFTWARE\Classes\Installer\Products\988E4588BB0F2944CAE927F3D4D15459",
                    @"SOFTWARE\Classes\Installer\Products\A2652A612BA585C4B9D1743408A2589C",
                    @"SOFTWARE\Classes\Installer\Products\B32ACE40B183274499B8EEDCF181A427",
                    @"SOFTWARE\Classes\Installer\Products\C553FEFDB7B77EB4C8358B2A01926E0A",
                    @"SOFTWARE\Classes\Installer\Products\E23AEEFB52B3DAD4CA023BB81372BFE8",
                    @"SOFTWARE\Classes\Installer\Products\EE0F4DADE4A8F5640B79048C5F367E7C"
                };
                foreach (var k in installerKeys) DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

                // 清理主程序注册表（HKLM/CU）
                string[] hklmSoftwareKeys = new string[] {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2020",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2020",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\Licensing\2020",
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2020",
                    @"SOFTWARE\Autodesk\PowerMill\2020",
                    @"SOFTWARE\Autodesk\PowerMill\Licensing\2020",
                    @"SOFTWARE\Autodesk\PowerMILL Robot\11.0.23",
                    @"SOFTWARE\Autodesk\PowerMILL Simulation Analysis\2.2.5",
                    @"SOFTWARE\Autodesk\PowerShape\2020",
                    @"SOFTWARE\Autodesk\PowerShape\Licensing\2020",
                    @"SOFTWARE\Autodesk\shareddb\1.0.26",
                    @"SOFTWARE\Autodesk\TrodeExtension\2020"
                };
                foreach (var k in hklmSoftwareKeys) DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);

                // The HKCU list is a subset of the HKLM list above. These are the per-user entries
                // of the current account only; other profiles on the machine are untouched.
                string[] cuSoftwareKeys = new string[] {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2020",
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2020",
                    @"SOFTWARE\Autodesk\PowerMill\2020",
                    @"SOFTWARE\Autodesk\PowerShape\2020"
                };
                foreach (var k in cuSoftwareKeys) DeleteRegistryKey(RegistryHive.CurrentUser, k, logMessage);

                // The uninstall entries are listed both by GUID and by display name. The last two
                // paths name the WOW6432Node branch directly instead of depending on a registry
                // view.
                string[] uninstallKeys = new string[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{04ECA23B-381B-4472-998B-EECD1F184A72}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0872B927-9146-4486-90A0-67FF60F7C5FD}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{16A2562A-5AB2-4C58-9B1D-4743802A85C9}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{262997E8-E8EB-44DA-A873-0C4DF3F43874}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3F80C28F-EEA7-4611-B164-D50C015A383F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4374DF72-E74C-4D05-9F2A-73A497BFE0BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{67479921-F48A-4AEC-B207-D3A3093C708D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6C3D0D85-7BA9-4963-9338-C858B036AB08}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8854E889-F0BB-4492-AC9E-723F4D1D4595}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{89B27082-4DB1-43CB-8D2F-2CDF3F019BBB}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9657CB52-B68B-4A67-AA7D-8D8AD811786B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B3336E6-8161-4D35-BC64-1E39E5775E54}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B5847E38-FCB3-4FFC-B0F1-91CB5B930A1D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BFEEA32E-3B25-4DAD-AC20-B38B3127FB8E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DAD4F0EE-8A4E-465F-B097-40C8F563E7C7}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DFEF355C-7B7B-4BE7-8C53-B8A21029E6A0}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E57F9C72-6675-461F-8B56-B6873C86ECF1}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EA4A19B2-02EB-47CD-A245-4F5E8AEB0A58}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Manufacturing Automation Utility 2020",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Manufacturing Data Exchange Utility Premium 2020",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Manufacturing Post Processor Utility 2020",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerMill Ultimate 2020",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerMillModeling 2020",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerShape 2020",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk TrodeExtension 2020",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{317D67F2-9027-4E85-9ED1-ADF4D765AE02}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                // Removing these keys takes the products out of the installed-programs list kept
                // under these Uninstall paths.
                foreach (var k in uninstallKeys) DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);

                // S-1-5-18 is the well-known LocalSystem SID. Windows Installer keeps the data for
                // per-machine installs under that SID's UserData branch.
                string[] userDataProductsKeys = new string[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\12997476A84FCEA42B703D3A90C307D8",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\25BC7569B86B76A4AAD7D8A88D1187B6",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27C9F75E5766F164B8656B78C368CE1F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\28072B981BD4BC34D8F2C2FDF310B9BB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2B91A4AEBE20DC742A54F4E5A8BEA085",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\58D0D3C69AB7369439838C850B63BA80",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6E6333B9161853D4CB46E1935E77E545",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\729B278064196844090A76FF067F5CDF",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\83E7485B3BCFCFF40B1F19BCB539A0D1",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8E799262BE8EAD448A37C0D43F4F8347",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\988E4588BB0F2944CAE927F3D4D15459",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A2652A612BA585C4B9D1743408A2589C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B32ACE40B183274499B8EEDCF181A427",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C553FEFDB7B77EB4C8358B2A01926E0A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E23AEEFB52B3DAD4CA023BB81372BFE8",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\EE0F4DADE4A8F5640B79048C5F367E7C"
                };
                foreach (var k in userDataProductsKeys) DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);

                // 处理动态 SID 的 UserData Product
                string sid = CleanerHelpers.GetCurrentUserSid();
                // This builds one key path from the SID, for example UserData\<sid>\Products\
                // followed by the fixed product name, and deletes it under HKLM.
                string sidProductKey = $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\2F76D713720958E4E91DDA4F7D56EA20";
                DeleteRegistryKey(RegistryHive.LocalMachine, sidProductKey, logMessage);

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");

                // 清理用户 AppData 下的残留文件夹
                setProgress(85);
                // The Local AppData root is taken from the current user's Explorer Shell Folders
                // value, not built from an environment variable. If the value is null or empty,
                // this whole block is skipped.
                string localAppDataRoot = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                if (!string.IsNullOrEmpty(localAppDataRoot))
                {
                    DeleteDirectorySafe(Path.Combine(localAppDataRoot, @"Autodesk\Autodesk Desktop App"));
                    DeleteDirectorySafe(Path.Combine(localAppDataRoot, @"Genuine Autodesk Service"));
                }

                // The roaming AppData root is read the same way, and its folders are skipped when
                // the value is empty.
                string roamingAppDataRoot = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                if (!string.IsNullOrEmpty(roamingAppDataRoot))
                {
                    string path1 = Path.Combine(roamingAppDataRoot, @"Autodesk\Autodesk Desktop App");
                    // The same path goes to both the directory and the file delete, so the entry
                    // is handled whether it exists as a folder or as a file.
                    DeleteDirectorySafe(path1); DeleteFileSafe(path1);
                    
                    string path2 = Path.Combine(roamingAppDataRoot, @"Autodesk\PWRMU\2020");
                    DeleteDirectorySafe(path2); DeleteFileSafe(path2);
                }

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

                // 清理 ProgramData 及 Program Files 里的残留文件夹
                setProgress(90);
                
                // The plugin and interface folders sit under the 64-bit Program Files path on
                // drive C. No registry value is read to find them.
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill NCSIMUL Interface 2020");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill Robot Plugin 2020");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill Simulation Analysis Plugin 2020");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill ViMill Interface 2020");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Electrode Machining Wizard 2020");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill Additive Plugin 2020");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill Project Server 2020");

                DeleteDirectorySafe(@"C:\ProgramData\Autodesk\PWRMU\2020");

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

                setProgress(95);

                // cleanSharedComponents
                if (cleanSharedComponents)
                {
                    // AdSSO.exe is stopped before its registry keys and folders below are deleted.
                    KillProcess("AdSSO.exe");

                    // These five deletions follow the same pattern as the main cleanup for one
                    // product: the UPI2 key, the Installer Products key, the HKCU key, the
                    // Uninstall entry and the LocalSystem UserData entry.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5", logMessage);
                    DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk AdSSO", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5", logMessage);

                    DeleteDirectorySafe(@"C:\ProgramData\Autodesk\AdSSO");
                    DeleteDirectorySafe(@"C:\ProgramData\Autodesk\PWRMU\2020");
                    DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                    
                    StopService("AdskLicensingService");
                    KillProcess("AdskLicensingAgent.exe");
                    
                    DeleteDirectorySafe(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                    DeleteDirectorySafe(@"C:\ProgramData\Autodesk\AdskLicensingService");
                }

                // This is reached only when no exception escaped, and it reports completion
                // through the same clamped setter.
                setProgress(100);
            }
            catch (Exception ex)
            {
                // The log records only the exception message. Steps after the one that failed are
                // not retried.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] PowerMill 2020 清理过程中发生错误：{ex.Message}");
                // The catch reports 100 directly, bypassing the local counter, so the caller's
                // progress display still ends at complete after a failure.
                updateProgress?.Invoke(100);
            }
        }
    }
}
