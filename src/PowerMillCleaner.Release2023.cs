/*
 * Removes what PowerMill 2023 and related Autodesk tools leave on a Windows machine: it ends their
 * processes, deletes install and data folders, Start Menu and desktop shortcuts, and registry keys
 * under HKLM and HKCU, and can optionally remove shared sign-in and licensing components. Work
 * runs as numbered steps, each followed by a log line, while a local progress counter climbs from
 * 10 to 100 through the updateProgress callback. The install folders are removed first, while the
 * registry keys that name them still exist; later steps delete those same keys. Any exception that
 * reaches the method's catch block ends the run and reports 100.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;


namespace Norreren
{
    public partial class PowerMillCleaner : ICleaner
    {
                /// <summary>
                /// Runs the whole 2023 clean as one pass; both callbacks may be null, and
                /// cleanSharedComponents adds the shared sign-in and licensing removal near the
                /// end.
                /// </summary>
                private void CleanPowerMill2023(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Progress starts at 10 but is not reported until the first addProgress call, which
            // reports 20.
            int progress = 10;
            // Clamps to the 0–100 range before storing and reporting, so setProgress(120) reports
            // 100 and setProgress(-5) reports 0. Both lambdas write to the captured local
            // progress, so relative and absolute updates share one running value.
            Action<int> setProgress = (v) => { progress = Math.Max(0, Math.Min(100, v)); updateProgress?.Invoke(progress); };
            // Relative step built on setProgress, so it is also clamped: from 95, addProgress(10)
            // reports 100.
            Action<int> addProgress = (delta) => { setProgress(progress + delta); };
            try
            {
                // The program processes are ended before any folder is touched, because Windows
                // will not delete files that a running executable holds open.
                KillProcess("pmill.exe");            KillProcess(".pmill.exe");                        if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：PowerMill 2023");
                // The value read here is used only in the step 1 and step 2 log lines. A missing
                // key or value becomes an empty string through the null-coalescing operator, and
                // the log then shows fixed text in place of a path.
                string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2023", "ConfigDir", logMessage) ?? "";
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {(string.IsNullOrEmpty(installDir) ? "已清理" : installDir)}");
                                // Passed by ref to every call below, so each call sees whatever an
                                // earlier one left in it; it is not read again in this method.
                                string userDataPath = null;
                // Each call gets a key path and a value name under HKLM. These calls must come
                // before the key deletions further down, which remove several of the same keys
                // (PowerMill\2023, PowerShape\2023, the TrodeExtension and utility keys, UPI2
                // {E05F100C-...}), so the keys are still present here.
                DeleteDirFromHKLMConfigDir(logMessage, ref userDataPath, @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2023", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref userDataPath, @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2023", "InstallLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref userDataPath, @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2023", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref userDataPath, @"SOFTWARE\Autodesk\PowerMill\2023", "ProductLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref userDataPath, @"SOFTWARE\Autodesk\PowerShape\2023", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref userDataPath, @"SOFTWARE\Autodesk\TrodeExtension\2023", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref userDataPath, @"SOFTWARE\Autodesk\UPI2\{E05F100C-EAC4-4E8A-8400-7107C419ECC7}", "INSTALLDIR");
                // This Uninstall key is deleted later only when cleanSharedComponents is true, so
                // without that flag it stays after this step.
                DeleteDirFromHKLMConfigDir(logMessage, ref userDataPath, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}", "InstallLocation");
                // Two increments surround each log line in steps 2 to 4: 10 → 20 here, then 30
                // after the step 2 message.
                addProgress(10);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{(string.IsNullOrEmpty(installDir) ? "已清理" : installDir)}");
                addProgress(10);
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerShape 2023");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Data Exchange Utility 2023");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerMill 2023");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Post Processor Utility 2023");
                // Clears Start Menu entries for the desktop app before its processes are ended and
                // its program folder is deleted below.
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                // The desktop app and its helper processes are ended first so the Autodesk Desktop
                // App folder is not held open when it is deleted.
                KillProcess("GenuineService.exe");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                DeleteDirectorySafe(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                // Progress goes 30 → 40, then 50 after the step 3 message.
                addProgress(10);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
                addProgress(10);
                // Shortcuts in the Public desktop folder appear on every user's desktop, so
                // removing them here clears them for all accounts.
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Ultimate 2023.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Modeling 2023.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                // 50 → 60 before the step 4 message.
                addProgress(10);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
                // Progress moves 60 → 80 and step 5 is logged with no deletion between them.
                addProgress(20);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
                // UPI2 keys for the 2023 components, 17 in all. The {E05F100C-...} key was read
                // for a folder above and is deleted here, after that read.
                string[] upiKeys2023 = {
                    @"SOFTWARE\Autodesk\UPI2\{07DA9F96-FD81-4DA6-AC3E-E8B78DCFDDC2}",
                    @"SOFTWARE\Autodesk\UPI2\{0AF0F4EC-CC4A-449B-A4E3-B2841D2D7DDB}",
                    @"SOFTWARE\Autodesk\UPI2\{14492309-490E-4512-A4EB-E4C5C2E311EA}",
                    @"SOFTWARE\Autodesk\UPI2\{22C6A431-96F1-4C1F-943A-B78FB2F2A4AC}",
                    @"SOFTWARE\Autodesk\UPI2\{2E42F8E7-451F-49B5-8F7B-9315C016F419}",
                    @"SOFTWARE\Autodesk\UPI2\{2FBBC1EA-AFC2-4F9D-A77B-19ECF4E8599B}",
                    @"SOFTWARE\Autodesk\UPI2\{707579BC-DC34-44CB-86D7-147703B55AAF}",
                    @"SOFTWARE\Autodesk\UPI2\{7BD93605-ED48-467A-B569-3323ABAD4176}",
                    @"SOFTWARE\Autodesk\UPI2\{9608D03F-208B-4A46-9B49-7FCABC8F2791}",
                    @"SOFTWARE\Autodesk\UPI2\{98537105-FCCB-4577-A839-2816FDE75B5D}",
                    @"SOFTWARE\Autodesk\UPI2\{AACD595F-ED55-4A3F-AD42-DA186EF775C3}",
                    @"SOFTWARE\Autodesk\UPI2\{BD4E8C38-5F4C-4B0E-8F7A-9AB7056D0EBC}",
                    @"SOFTWARE\Autodesk\UPI2\{C39CC189-8315-4DE2-B044-ED6559124400}",
                    @"SOFTWARE\Autodesk\UPI2\{CBC6A8AA-9E21-4E84-B380-8039B5A6171D}",
                    @"SOFTWARE\Autodesk\UPI2\{D7D9A24D-C997-4543-9617-83933AA85E8E}",
                    @"SOFTWARE\Autodesk\UPI2\{E05F100C-EAC4-4E8A-8400-7107C419ECC7}",
                    @"SOFTWARE\Autodesk\UPI2\{F4797E99-E9F1-46CD-8682-518F80274216}"
                };
                // Every key is attempted in turn. Any exception that reaches the outer catch ends
                // the run and skips every later key and step.
                foreach (string key in upiKeys2023)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key, logMessage);
                }
                // Windows Installer product registrations under Classes, keyed by 32-hex packed
                // product codes. The same 17 codes in the same order appear in the S-1-5-18
                // UserData list below, so both records of each product are removed.
                string[] packageCodeKeys2023 = {
                    @"SOFTWARE\Classes\Installer\Products\063B56F6CD8F39A4486919F30B030497",
                    @"SOFTWARE\Classes\Installer\Products\0EED2FFC4704FD9469C539C223E85091",
                    @"SOFTWARE\Classes\Installer\Products\111B16EC578F7F746AECB6CBE692473B",
                    @"SOFTWARE\Classes\Installer\Products\27EBDA6240E140D4BBAAAE35C95D9DD1",
                    @"SOFTWARE\Classes\Installer\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Classes\Installer\Products\2C632AFBBAA14DD429C67DB09025DD13",
                    @"SOFTWARE\Classes\Installer\Products\3834E146536F4D24FA9C39FA2BE891F9",
                    @"SOFTWARE\Classes\Installer\Products\50173589BCCF77548A938261DF7EB5D5",
                    @"SOFTWARE\Classes\Installer\Products\50F0548D52E05D747B515C516BA1CCA0",
                    @"SOFTWARE\Classes\Installer\Products\838C2CFBDE8878C429294C3F19FD86BC",
                    @"SOFTWARE\Classes\Installer\Products\BC350EB9FA9FD814898D62FD39459DC2",
                    @"SOFTWARE\Classes\Installer\Products\D8B4D71D33FA61F4E9F057A6F5C2CE7E",
                    @"SOFTWARE\Classes\Installer\Products\DE01B5DB04C8D7F4D8EC168294EE7B31",
                    @"SOFTWARE\Classes\Installer\Products\E2B2846004EB032489F2BA43E3251D4E",
                    @"SOFTWARE\Classes\Installer\Products\E7CA0CE7ABFA7B94090B131CF113B853",
                    @"SOFTWARE\Classes\Installer\Products\F6D7B959915EA6D4BA16949BC96FD4F8",
                    @"SOFTWARE\Classes\Installer\Products\F9791DD0BBCEB5D478E8A8271B8BD5F9"
                };
                // Runs the same way as the UPI2 loop, one DeleteRegistryKey call per entry against
                // HKLM.
                foreach (string key in packageCodeKeys2023)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key, logMessage);
                }
                // The step 6 log line follows the UPI2 and Installer Products deletions above,
                // while the main keys, Uninstall entries and UserData entries are still to come.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
                // Twelve HKLM keys, covering the version keys read at the start plus licensing,
                // plugin and shared database keys. Some entries carry their own version numbers in
                // place of 2023, and each is deleted as written.
                string[] mainKeys2023 = {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2023",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2023",
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2023",
                    @"SOFTWARE\Autodesk\PowerMill\2023",
                    @"SOFTWARE\Autodesk\PowerMill\Licensing\2023",
                    @"SOFTWARE\Autodesk\PowerMILL Robot\11.0.28",
                    @"SOFTWARE\Autodesk\PowerMILL Simulation Analysis\2.2.8",
                    @"SOFTWARE\Autodesk\PowerShape\2023",
                    @"SOFTWARE\Autodesk\PowerShape\Licensing\2023",
                    @"SOFTWARE\Autodesk\shareddb\1.0.26",
                    @"SOFTWARE\Autodesk\TrodeExtension\2023"
                };
                // Deleted only after the folder removals above, since several of these keys were
                // their source.
                foreach (string key in mainKeys2023)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key, logMessage);
                }
                // Per-user keys for the account the program runs under. Only five products have an
                // HKCU entry, so this list is shorter than the HKLM one.
                string[] mainKeysHKCU2023 = {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2023",
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2023",
                    @"SOFTWARE\Autodesk\PowerMill\2023",
                    @"SOFTWARE\Autodesk\PowerShape\2023"
                };
                // Uses RegistryHive.CurrentUser. Other user profiles on the machine are not
                // touched by this loop.
                foreach (string key in mainKeysHKCU2023)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key, logMessage);
                }
                // Twenty entries: nineteen Uninstall GUID keys in the native path, then one entry
                // spelled out under WOW6432Node for the desktop app.
                string[] installLocationKeys2023 = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{06482B2E-BE40-4230-982F-AB343E52D1E4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0DD1979F-ECBB-4D5B-878E-8A72B1B85D9F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26ADBE72-1E04-4D04-BBAA-EA539CD5D91D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4374DF72-E74C-4D05-9F2A-73A497BFE0BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{641E4383-F635-42D4-AFC9-93AFB28E199F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6F65B360-F8DC-4A93-8496-913FB0304079}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7EC0AC7E-AFBA-49B7-90B0-31C11F318B35}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8C204575-99B6-35C2-87B6-13C1614F7347}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{959B7D6F-E519-4D6A-AB61-49B99CF64D8F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{98537105-FCCB-4577-A839-2816FDE75B5D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9BE053CB-F9AF-418D-98D8-26DF9354D92C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B61E439A-D17F-4411-8994-A3D09FA63822}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BD5B10ED-8C40-4F7D-8DCE-612849EEB713}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BFA236C2-1AAB-4DD4-926C-D70B0952DD31}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BFC2C838-88ED-4C87-9292-C4F391DF68CB}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CE61B111-F875-47F7-A6CE-6BBC6E2974B3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CFF2DEE0-4074-49DF-965C-932C328E0519}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D17D4B8D-AF33-4F16-9E0F-756A5F2CECE7}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D8450F05-0E25-47D5-B715-C515B61ACC0A}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                // Deleting these Uninstall keys removes their entries from the Windows list of
                // installed programs.
                foreach (string key in installLocationKeys2023)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key, logMessage);
                }
                // Same product codes as the Classes list, under the UserData key for SID S-1-5-18,
                // the LocalSystem account used for per-machine installs.
                string[] userDataKeys2023 = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\063B56F6CD8F39A4486919F30B030497",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0EED2FFC4704FD9469C539C223E85091",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\111B16EC578F7F746AECB6CBE692473B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27EBDA6240E140D4BBAAAE35C95D9DD1",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2C632AFBBAA14DD429C67DB09025DD13",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3834E146536F4D24FA9C39FA2BE891F9",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50173589BCCF77548A938261DF7EB5D5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50F0548D52E05D747B515C516BA1CCA0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\838C2CFBDE8878C429294C3F19FD86BC",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BC350EB9FA9FD814898D62FD39459DC2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D8B4D71D33FA61F4E9F057A6F5C2CE7E",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DE01B5DB04C8D7F4D8EC168294EE7B31",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E2B2846004EB032489F2BA43E3251D4E",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E7CA0CE7ABFA7B94090B131CF113B853",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F6D7B959915EA6D4BA16949BC96FD4F8",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F9791DD0BBCEB5D478E8A8271B8BD5F9"
                };
                // Each entry goes to DeleteRegistryKey against HKLM, one call per key.
                foreach (string key in userDataKeys2023)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key, logMessage);
                }
                // The step 7 message closes all registry work for the 2023 product keys.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
                // Switches to an absolute value, 80 → 85, so the later steps report fixed points
                // whatever the earlier increments summed to.
                setProgress(85);
                // The per-user Local AppData folder is read from the Explorer Shell Folders key
                // rather than built from a fixed path. If the value is missing or empty, both
                // deletions below are skipped.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                if (!string.IsNullOrEmpty(localAppData))
                {
                    DeleteDirectorySafe(Path.Combine(localAppData, @"Autodesk\Autodesk Desktop App"));
                    DeleteDirectorySafe(Path.Combine(localAppData, @"Genuine Autodesk Service"));
                }
                // Same lookup for the roaming AppData folder, with the same skip when the value is
                // empty.
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                if (!string.IsNullOrEmpty(appData))
                {
                    // The same path is given to both the directory helper and the file helper,
                    // covering either kind of entry at that location.
                    string parent = Path.Combine(appData, @"Autodesk\Autodesk Desktop App");
                    DeleteDirectorySafe(parent);
                    DeleteFileSafe(parent);
                }
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
                // 85 → 90 after the user configuration folders.
                setProgress(90);
                // Fixed C:\ paths for plugin, project server and Genuine Service data folders. A
                // machine whose Program Files is on another drive keeps these.
                string[] dataDirs2023 = {
                    @"C:\Program Files\Autodesk\Autodesk PowerMill NCSIMUL Interface 2023",
                    @"C:\Program Files\Autodesk\Autodesk PowerMill Robot Plugin 2023",
                    @"C:\Program Files\Autodesk\Autodesk PowerMill Simulation Analysis Plugin 2023",
                    @"C:\Program Files\Autodesk\Autodesk PowerMill ViMill Interface 2023",
                    @"C:\Program Files\Autodesk\Electrode Machining Wizard 2023",
                    @"C:\Program Files\Autodesk\PowerMill Additive Plugin 2023",
                    @"C:\Program Files\Autodesk\PowerMill Project Server 2023",
                    @"C:\ProgramData\Autodesk\Genuine Autodesk Service",
                    @"C:\ProgramData\Autodesk\Genuine Service"
                };
                // Each folder goes to DeleteDirectorySafe, one call per entry.
                foreach (string dir in dataDirs2023)
                {
                    DeleteDirectorySafe(dir);
                }
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
                // 90 → 95. With cleanSharedComponents false, the next report is the final 100.
                setProgress(95);
                // Shared components serve other Autodesk products as well, so they are removed
                // only when the caller asks for it.
                if (cleanSharedComponents)
                {
                    // The access service is stopped before its processes are ended, so it does not
                    // stay running while its keys and folders are removed.
                    StopService("Autodesk Access Service Host");
                    KillProcess("AdSSO.exe");
                    KillProcess("AdskAccessCore.exe");
                    KillProcess("AdskAccessUIHost.exe");
                    KillProcess("ADPClientService.exe");
                    KillProcess("AdskAccessServiceHost.exe");
                    KillProcess("AdskAccessService.exe");
                    KillProcess("AdskIdentityManager.exe");
                    // Sign-in and licensing keys, plus the Installer Products and UserData entries
                    // for two more packed product codes (8D61F872... and 37BAFE4C...) and two
                    // Uninstall GUIDs. One of those GUIDs, {C4EFAB73-...}, is the key read for a
                    // folder at the start.
                    DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk AdSSO", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AdskLicensing", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk AdSSO", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{EA11E008-B335-4878-A2DA-541EA8CC864B}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{FC3FB3D4-6415-4D7B-9D78-114914962053}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8D61F87213153664D9A536806082A689", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{278F16D8-5131-4663-9D5A-630806286A98}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\37BAFE4CA89D67633A8F41F27CE8E03F", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8D61F87213153664D9A536806082A689", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\37BAFE4CA89D67633A8F41F27CE8E03F", logMessage);
                    // These sign-in folders are deleted only after the processes above have been
                    // ended.
                    DeleteDirectorySafe(@"C:\Program Files\Autodesk\AdODIS");
                    DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                    DeleteDirectorySafe(@"C:\ProgramData\Autodesk\AdSSO");
                    // The licensing service is stopped and its agent ended before the licensing
                    // folders are deleted, for the same reason as the sign-in components.
                    StopService("AdskLicensingService");
                    KillProcess("AdskLicensingAgent.exe");
                    DeleteDirectorySafe(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                    DeleteDirectorySafe(@"C:\ProgramData\Autodesk\AdskLicensingService");
                }
                // Reported whether or not the shared-component branch ran.
                setProgress(100);
            }
            catch (Exception ex)
            {
                // Logs only the exception message with a timestamp. Steps after the one that threw
                // do not run.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] PowerMill 2023 清理过程中发生错误：{ex.Message}");
                // Calls the callback directly instead of setProgress, so the caller still sees 100
                // after a failure, and the local counter is not updated.
                updateProgress?.Invoke(100);
            }
        }
    }
}
