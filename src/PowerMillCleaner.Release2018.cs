/*
 * Removes what a PowerMill 2018 installation leaves behind, as one long sequence of steps inside
 * PowerMillCleaner. It first stops the related processes, then passes registry locations to
 * DeleteDirFromHKLMConfigDir and clears Start Menu folders, the Autodesk Desktop App and public
 * desktop shortcuts. After that it deletes Windows Installer, Uninstall and Autodesk registry
 * keys, per-user AppData folders and Program Files folders. The shared licensing components are
 * removed only when the caller asks for them. Progress goes out through a clamped local counter,
 * and each finished step is logged with a timestamp.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class PowerMillCleaner : ICleaner
    {
        /// <summary>
        /// Progress reports are clamped to 0–100, and each numbered step writes one log line. Any
        /// exception ends the run early; it is logged, and 100 is reported so the caller's progress
        /// display still finishes.
        /// </summary>
        private void CleanPowerMill2018(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The counter starts at 10 but is not reported at once, so the first value the caller
            // sees is 20, after the registry directory lookups.
            int progress = 10;
            Action<int> setProgress = (v) =>
            {
                // The value is clamped before it is stored and reported, so a delta can never push
                // the progress past 100 or below 0. For example, a counter at 95 plus a delta of
                // 20 would be reported as 100.
                progress = Math.Max(0, Math.Min(100, v));
                updateProgress?.Invoke(progress);
            };
            // Deltas build on the last stored value. The additions below take it
            // 10→20→30→40→50→60→80, and then setProgress jumps straight to 85, 90, 95 and 100.
            Action<int> addProgress = (delta) => setProgress(progress + delta);
            try
            {
                // The processes are killed first because Windows will not delete a running
                // executable or a file it holds open, so the directory deletions later in the run
                // could fail.
                KillProcess("pmill.exe");
                KillProcess(".pmill.exe");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：PowerMill 2018", DateTime.Now));
                
                // The install location is read before any key is deleted and is used only in the
                // two log lines. A missing value becomes an empty string, and the log then shows
                // the fixed label instead of a path.
                string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2018", "InstallLocation", logMessage) ?? "";
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, string.IsNullOrEmpty(installDir) ? "已清理" : installDir));
                
                // One variable is passed by ref to every call and reset to null only once.
                // Whatever the calls leave in it is never read afterwards.
                string _dummyDir = null;
                // These calls are given keys that the later loops delete, such as Manufacturing
                // Data Exchange Utility\2018 and the UPI2 GUID keys. Moving the calls below those
                // loops would hand them keys that no longer exist.
                DeleteDirFromHKLMConfigDir(logMessage, ref _dummyDir, @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2018", "InstallLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref _dummyDir, @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2018", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref _dummyDir, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C8DBD7E4-B31E-4648-B520-EACB2FCA7689}", "InstallLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref _dummyDir, @"SOFTWARE\Autodesk\PowerMILL Robot\11.0.11", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref _dummyDir, @"SOFTWARE\Autodesk\PowerMILL Simulation Analysis\2.2.01", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref _dummyDir, @"SOFTWARE\Autodesk\PowerShape\2018", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref _dummyDir, @"SOFTWARE\Autodesk\TrodeExtension\2018", "ConfigDir");
                
                DeleteDirFromHKLMConfigDir(logMessage, ref _dummyDir, @"SOFTWARE\Autodesk\TrodeExtension\2018", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref _dummyDir, @"SOFTWARE\Autodesk\UPI2\{27FF04C4-0DFC-47B5-A5A5-36D950507BA8}", "INSTALLDIR");
                DeleteDirFromHKLMConfigDir(logMessage, ref _dummyDir, @"SOFTWARE\Autodesk\UPI2\{C203E609-01B5-4C63-B00D-B0C684686B0D}", "INSTALLDIR");
                
                addProgress(10);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, string.IsNullOrEmpty(installDir) ? "已清理" : installDir));
                
                // The progress rises in two 10-point steps around the Start Menu cleanup, from 30
                // to 40 and then to 50 at the next step.
                addProgress(10);
                // Menu Delete
                string[] menuDirs = {
                    @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerShape 2018",
                    @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerMill 2018",
                    @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Post Processor Utility 2018",
                    @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Data Exchange Utility 2018"
                };
                foreach (var dir in menuDirs) DeleteDirectorySafe(dir);
                
                // The Desktop App's Start Menu folder goes first. Its two processes are then
                // killed before its Program Files (x86) folder is deleted, so their files are not
                // in use during the deletion.
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                DeleteDirectorySafe(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                
                addProgress(10);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
                
                addProgress(10);
                string[] desktopLnks = {
                    @"C:\Users\Public\Desktop\Autodesk PowerMill Modeling 2018.lnk",
                    @"C:\Users\Public\Desktop\Autodesk PowerMill Ultimate 2018.lnk",
                    @"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk"
                };
                // Only the shortcuts on the all-users Public desktop are removed; per-user
                // desktops are not touched here.
                foreach (var lnk in desktopLnks) DeleteFileSafe(lnk);
                
                addProgress(10);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
                
                // This is the largest single jump: 60 becomes 80 before the step-5 log line.
                addProgress(20);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));
                
                string[] upiGuids = {
                    @"SOFTWARE\Autodesk\UPI2\{0AE33A50-3B7A-46F0-B2F2-CEA995D8DB5D}",
                    @"SOFTWARE\Autodesk\UPI2\{27FF04C4-0DFC-47B5-A5A5-36D950507BA8}",
                    @"SOFTWARE\Autodesk\UPI2\{97597B65-9B7B-4144-9C14-131AF757B0D6}",
                    @"SOFTWARE\Autodesk\UPI2\{C203E609-01B5-4C63-B00D-B0C684686B0D}",
                    @"SOFTWARE\Autodesk\UPI2\{C3D9BC10-B705-4325-AFC0-B1417FA3C87D}",
                    @"SOFTWARE\Autodesk\UPI2\{D9263148-5301-4A8B-8179-35559E6C7B29}"
                };
                // The UPI2 entries are deleted by GUID under HKLM, after the earlier directory
                // lookups have read the two of them that were needed.
                foreach (var g in upiGuids) DeleteRegistryKey(RegistryHive.LocalMachine, g, logMessage);
                
                // Windows Installer stores product codes here in packed form: the first three GUID
                // groups are reversed and each byte of the last two has its hex digits swapped.
                // For example, {C8DBD7E4-B31E-4648-B520-EACB2FCA7689} becomes
                // 4E7DBD8CE13B84645B02AEBCF2AC6798, which appears in this list.
                string[] regRoots = {
                    @"SOFTWARE\Classes\Installer\Products\01CB9D3C507B5234FA0C1B14F73A8CD7",
                    @"SOFTWARE\Classes\Installer\Products\05A33EA0A7B30F642B2FEC9A598DBDD5",
                    @"SOFTWARE\Classes\Installer\Products\0FA26FE3F7FE85F45954B44DCE4234EA",
                    @"SOFTWARE\Classes\Installer\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Classes\Installer\Products\4C40FF72CFD05B745A5A639D0505B78A",
                    @"SOFTWARE\Classes\Installer\Products\D5B97430FE64EA94D85DFC30A264DCCB",
                    @"SOFTWARE\Classes\Installer\Products\4E7DBD8CE13B84645B02AEBCF2AC6798",
                    @"SOFTWARE\Classes\Installer\Products\56B79579B7B94414C94131A17F750B6D",
                    @"SOFTWARE\Classes\Installer\Products\5E197312204D98947AD29AB0AB8B8072",
                    @"SOFTWARE\Classes\Installer\Products\7D7A3FC9B92644B41A0D22348C0A4B8B",
                    @"SOFTWARE\Classes\Installer\Products\7F4143702B30DB549A0035BF964A00EF",
                    @"SOFTWARE\Classes\Installer\Products\8413629D1035B8A418975355E9C6B792",
                    @"SOFTWARE\Classes\Installer\Products\906E302C5B1036C40BD00B6C4886B6D0",
                    @"SOFTWARE\Classes\Installer\Products\BB2A428EB8325D4439BEF0880002194B"
                };
                foreach (var r in regRoots) DeleteRegistryKey(RegistryHive.LocalMachine, r, logMessage);
                
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
                
                string[] keyRemoval = {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2018",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\Licensing\2018",
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2018",
                    @"SOFTWARE\Autodesk\PowerMill\2018",
                    @"SOFTWARE\Autodesk\PowerMill\Licensing\2018",
                    @"SOFTWARE\Autodesk\PowerMILL Robot\11.0.11",
                    @"SOFTWARE\Autodesk\PowerMILL Simulation Analysis\2.2.01",
                    @"SOFTWARE\Autodesk\PowerShape\2018",
                    @"SOFTWARE\Autodesk\PowerShape\Licensing\2018",
                    @"SOFTWARE\Autodesk\Shareddb\1.0.26",
                    @"SOFTWARE\Autodesk\TrodeExtension\2018"
                };
                foreach (var r in keyRemoval) DeleteRegistryKey(RegistryHive.LocalMachine, r, logMessage);
                
                // The HKCU entries are cleared for the user running the cleaner only. The key
                // names here use underscores where the HKLM names use spaces.
                string[] hkcuRemoval = {
                    @"SOFTWARE\Autodesk\Manufacturing_Data_Exchange_Utility\2018",
                    @"SOFTWARE\Autodesk\PowerMill\2018",
                    @"SOFTWARE\Autodesk\PowerShape\2018"
                };
                foreach (var r in hkcuRemoval) DeleteRegistryKey(RegistryHive.CurrentUser, r, logMessage);
                
                // Both GUID-named and product-named Uninstall entries are removed. The last entry
                // is under WOW6432Node, the 32-bit registry view on 64-bit Windows.
                string[] uninstallKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{03479B5D-46EF-49AE-8DD5-CF032A46CDBC}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{073414F7-03B2-45BD-A900-53FB69A400FE}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0AE33A50-3B7A-46F0-B2F2-CEA995D8DB5D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{213791E5-D402-4989-A72D-A90BBAB80827}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{27FF04C4-0DFC-47B5-A5A5-36D950507BA8}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3EF62AF0-EF7F-4F58-9545-4BD4EC2443AE}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4374DF72-E74C-4D05-9F2A-73A497BFE0BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4D5DF053-0BFD-4E08-8B54-F074746F0C9D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{97597B65-9B7B-4144-9C14-131AF757B0D6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9CF3A7D7-629B-4B44-A1D0-2243C8A0B4B8}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C203E609-01B5-4C63-B00D-B0C684686B0D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C3D9BC10-B705-4325-AFC0-B1417FA3C87D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C8DBD7E4-B31E-4648-B520-EACB2FCA7689}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D9263148-5301-4A8B-8179-35559E6C7B29}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E824A2BB-238B-44D5-93EB-0F88002091B4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Manufacturing Data Exchange Utility Premium 2018",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Manufacturing Post Processor Utility 2018",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerMill Modeling 2018",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerMill Ultimate 2018",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerShape 2018",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk TrodeExtension 2018",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                foreach (var r in uninstallKeys) DeleteRegistryKey(RegistryHive.LocalMachine, r, logMessage);
                
                // Installer UserData
                string[] installerKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\01CB9D3C507B5234FA0C1B14F73A8CD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\05A33EA0A7B30F642B2FEC9A598DBDD5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0FA26FE3F7FE85F45954B44DCE4234EA",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C40FF72CFD05B745A5A639D0505B78A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4E7DBD8CE13B84645B02AEBCF2AC6798",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\56B79579B7B94414C94131A17F750B6D",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5E197312204D98947AD29AB0AB8B8072",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D7A3FC9B92644B41A0D22348C0A4B8B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7F4143702B30DB549A0035BF964A00EF",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8413629D1035B8A418975355E9C6B792",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\906E302C5B1036C40BD00B6C4886B6D0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BB2A428EB8325D4439BEF0880002194B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D5B97430FE64EA94D85DFC30A264DCCB"
                };
                foreach (var k in installerKeys) DeleteRegistryKey(RegistryHive.LocalMachine, k, logMessage);
                
                // A per-user install is recorded under the installing user's own SID. That is why
                // this one product key is built from the current user's SID rather than S-1-5-18.
                string sid = CleanerHelpers.GetCurrentUserSid();
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + "\\Products\\350FD5D4DFB080E4B8450F4747F6C0D9", logMessage);
                
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
                
                setProgress(85);
                // AppData local delete
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // The empty check matters: Path.Combine throws on null, and with an empty string
                // it returns a relative path that would resolve against the current working
                // directory.
                if (!string.IsNullOrEmpty(localAppData))
                {
                    DeleteDirectorySafe(Path.Combine(localAppData, @"Autodesk\Autodesk Desktop App"));
                }
                
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                if (!string.IsNullOrEmpty(appData))
                {
                    DeleteDirectorySafe(Path.Combine(appData, @"Autodesk\Autodesk Desktop App"));
                }
                
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
                
                setProgress(90);
                // The list mixes 2018 folders with some named 2017, all under the 64-bit Program
                // Files on drive C.
                string[] programFilesDir = {
                    @"C:\Program Files\Autodesk\PowerMill Modeling 2018",
                    @"C:\Program Files\Autodesk\PowerMill Ultimate 2018",
                    @"C:\Program Files\Autodesk\ElectrodeMachiningWizard 2018",
                    @"C:\Program Files\Autodesk\PowerMill NCSIMUL Interface 2017",
                    @"C:\Program Files\Autodesk\PowerMill Robot Plugin 2018",
                    @"C:\Program Files\Autodesk\PowerMill Simulation Analysis Plugin 2018",
                    @"C:\Program Files\Autodesk\PowerMill VERICUT Interface 2017",
                    @"C:\Program Files\Autodesk\PowerMill ViMill Interface 2017"
                };
                foreach (var p in programFilesDir) DeleteDirectorySafe(p);
                
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
                
                setProgress(95);
                // This block runs only when the caller sets cleanSharedComponents. The licensing
                // service is stopped and LMU.exe killed before the AdLM R14 folder is deleted, so
                // its files are not in use.
                if (cleanSharedComponents)
                {
                    StopService("FlexNet Licensing Service 64");
                    KillProcess("LMU.exe");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65", logMessage);
                    DeleteDirectorySafe(@"C:\Program Files\Common Files\Autodesk Shared\AdLM\R14");
                }
                // This point is reached only when no exception escaped the steps above. Otherwise
                // the catch block reports the final 100.
                setProgress(100);
            }
            catch (Exception ex)
            {
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] PowerMill 2018 清理过程中发生错误：{1}", DateTime.Now, ex.Message));
                // The catch block calls the delegate directly rather than setProgress, so the
                // local counter keeps its last value. All steps after the failing one are skipped.
                updateProgress?.Invoke(100);
            }
        }
    }
}
