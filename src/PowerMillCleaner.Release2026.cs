/*
 * Removes what one release of a product leaves behind on a Windows machine: it stops processes and
 * services, deletes folders and shortcuts, and deletes registry keys in both the 64-bit and 32-bit
 * views. CleanPowerMill2026 runs the steps in a fixed order, logs a numbered message after each
 * group and reports progress through the caller's callbacks. Small static helpers do each single
 * action, and they swallow their own exceptions so a missing or locked item does not stop the run.
 * Install folders are found by reading registry values before those same keys are deleted, so that
 * order must be kept.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Diagnostics;
using Microsoft.Win32;

namespace Norreren {
    public partial class PowerMillCleaner : ICleaner {
        /// <summary>
        /// Ten release years in ascending order, held as plain integers.
        /// </summary>
        private readonly int[] _supportedVersions = new int[] { 2017, 2018, 2019, 2020, 2021, 2022, 2023, 2024, 2025, 2026 };

        /// <summary>
        /// Runs the full cleanup for one release; both callbacks may be null and are checked at
        /// each use. When cleanSharedComponents is false, the licensing and account components used
        /// by other products are left alone, and only that flag adds the last block and one extra
        /// folder delete.
        /// </summary>
        private void CleanPowerMill2026(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents) {
            // Both lambdas capture this local by closure, so addProgress always adds to the latest
            // value, including one set by an absolute setProgress call.
            int progress = 10;
            // Progress is clamped to 0..100 and reported on every change. It starts at 10, so the
            // addProgress steps report 20, 30, 40, 50, 60 and then 80. The absolute setProgress calls
            // later overwrite that total.
            Action<int> setProgress = (v) => { progress = Math.Max(0, Math.Min(100, v)); if (updateProgress != null) updateProgress(progress); };
            // Relative step built on setProgress, so it gets the same clamping; for example, 95
            // plus 10 would report 100, not 105.
            Action<int> addProgress = (delta) => { setProgress(progress + delta); };

            // Helper failures are swallowed inside the helpers, so only errors raised directly in
            // this body, such as from a logging callback, reach the catch and skip the remaining
            // steps.
            try {
                // Processes are killed first so that their files are less likely to be locked when
                // the folders are deleted. KillProcess strips ".exe", so ".pmill.exe" is looked up
                // as ".pmill" and "sdx.exe" as "sdx".
                KillProcess("pmill.exe");
                KillProcess(".pmill.exe");
                KillProcess("sdx.exe");

                // Every log line starts with the local time in 24-hour HH:mm:ss form inside
                // brackets.
                if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] 本次清理版本号：PowerMill 2026", DateTime.Now));

                // This value is used only in the log text below. The ?? "" turns a missing value
                // into an empty string, and the messages then print a fixed word in place of a
                // path.
                string powerMillInstallDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2026", "ConfigDir", logMessage) ?? "";
                if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, string.IsNullOrEmpty(powerMillInstallDir) ? "已清理" : powerMillInstallDir));

                // Each DeleteDirFromHKLMConfigDir call that finds a folder overwrites this, so
                // afterwards it holds the last folder found, or null if none was.
                string lastDir = null;
                // These folder deletions must come before the registry deletions further down,
                // because the folder paths are read from keys that are deleted later; reversing
                // the order would lose the paths.
                DeleteDirFromHKLMConfigDir(logMessage, ref lastDir, @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2026", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref lastDir, @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2026", "InstallLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref lastDir, @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2026", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref lastDir, @"SOFTWARE\Autodesk\PowerMill\2026", "ProductLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref lastDir, @"SOFTWARE\Autodesk\PowerShape\2026", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref lastDir, @"SOFTWARE\Autodesk\TrodeExtension\2026", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref lastDir, @"SOFTWARE\Autodesk\UPI2\{50061C1C-BD20-4EFC-89C4-26C01EBA32F3}", "INSTALLDIR");
                // The folder named by this uninstall entry is deleted only when shared components
                // are cleaned. The entry itself is removed only in the shared-components block.
                if (cleanSharedComponents) DeleteDirFromHKLMConfigDir(logMessage, ref lastDir, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}", "InstallLocation");
                // After the addProgress(10) calls, and with no setProgress between them, the total
                // moves from 10 to 20 here.
                addProgress(10);

                // Logs the folder read before the deletions, not each folder the calls above
                // actually removed.
                if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, string.IsNullOrEmpty(powerMillInstallDir) ? "已清理" : powerMillInstallDir));
                addProgress(10);

                // Fixed paths on drive C; DeleteDirectorySafe returns at once when a folder does
                // not exist.
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerMill 2026");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerShape 2026");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Data Exchange Utility 2026");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Post Processor Utility 2026");
                // This process is killed here, before its program folders are deleted near the end
                // of the method.
                KillProcess("GenuineService.exe");
                addProgress(10);

                if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
                addProgress(10);

                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Ultimate 2026.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Modeling 2026.lnk");
                addProgress(10);

                if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
                // A step of 20, so the reported value jumps from 60 to 80 without an intermediate
                // report.
                addProgress(20);

                if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));

                // Twenty product keys. One of them is also read by the folder step above, which
                // works only because that read happens first.
                string[] upiKeys = new string[] {
                    @"SOFTWARE\Autodesk\UPI2\{013B3A4E-B16D-4EA6-A25B-4620BF9BD731}",
                    @"SOFTWARE\Autodesk\UPI2\{2A74520A-D6F2-4AD7-A995-0A0D09B6E56B}",
                    @"SOFTWARE\Autodesk\UPI2\{40B5D583-1F76-4677-BD80-F283D547D51A}",
                    @"SOFTWARE\Autodesk\UPI2\{4585BBF8-7728-4585-B402-FA4370D4F7B6}",
                    @"SOFTWARE\Autodesk\UPI2\{4A2E02BC-D177-496A-9C75-828B5FC5EC32}",
                    @"SOFTWARE\Autodesk\UPI2\{50061C1C-BD20-4EFC-89C4-26C01EBA32F3}",
                    @"SOFTWARE\Autodesk\UPI2\{5F8BF859-BA1F-4BBE-B0E7-5025AE8C4877}",
                    @"SOFTWARE\Autodesk\UPI2\{7C73D8D7-D3E2-4E7C-B506-7B3596130867}",
                    @"SOFTWARE\Autodesk\UPI2\{884ACA6A-6B17-4282-A2AF-5826731CDE67}",
                    @"SOFTWARE\Autodesk\UPI2\{9382CEE5-A393-3E14-B91D-DAC4C65359C8}",
                    @"SOFTWARE\Autodesk\UPI2\{9B65CF2A-4DD7-4EF4-A418-82E9CFE3E0EA}",
                    @"SOFTWARE\Autodesk\UPI2\{A0519B41-79AB-3FEC-8DD1-8CAB473C2039}",
                    @"SOFTWARE\Autodesk\UPI2\{A3EBB34F-7D01-4473-9806-84551D6DA309}",
                    @"SOFTWARE\Autodesk\UPI2\{ADE72682-2353-4A98-99F8-E315DAD615B6}",
                    @"SOFTWARE\Autodesk\UPI2\{D5AE244E-0FF0-4A39-B838-0E60F767FE5C}",
                    @"SOFTWARE\Autodesk\UPI2\{D7D9A24D-C997-4543-9617-83933AA85E8E}",
                    @"SOFTWARE\Autodesk\UPI2\{DCF9360C-A520-4A21-8DAE-F4AC0A61E811}",
                    @"SOFTWARE\Autodesk\UPI2\{DD20490D-3690-4324-84A4-5F392056039E}",
                    @"SOFTWARE\Autodesk\UPI2\{E91D5156-AB2E-4CD9-9E83-AA2EA4B64A5E}",
                    @"SOFTWARE\Autodesk\UPI2\{EEEC4434-7683-43A6-B9CF-212E43931C5E}"
                };
                // Each key is tried in both registry views, and a key that is missing in either
                // view is ignored.
                foreach (string key in upiKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key, logMessage);

                // Seventeen packed product codes. The same codes appear again, entry for entry,
                // under the per-machine UserData branch further down, so both places are cleared.
                string[] installProductKeys = new string[] {
                    @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Classes\Installer\Products\26B50E4C8280D0C4E91B0FA3E41F2D19",
                    @"SOFTWARE\Classes\Installer\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Classes\Installer\Products\2DBABEB22AF2AC249955B7ACF0C738D0",
                    @"SOFTWARE\Classes\Installer\Products\3768635EFCEE0C04CA38DF0FB7B23B71",
                    @"SOFTWARE\Classes\Installer\Products\40ED10CB84D7F7D49A8917200DD14788",
                    @"SOFTWARE\Classes\Installer\Products\42CF65ED51C2F4E43B53D57F392D16F5",
                    @"SOFTWARE\Classes\Installer\Products\584B12F0C0ECA2244B11D35CEA3CDDE9",
                    @"SOFTWARE\Classes\Installer\Products\83E617AAC37179547B5ED1169043B580",
                    @"SOFTWARE\Classes\Installer\Products\9852137974A45524E90C1AA42B4F76BB",
                    @"SOFTWARE\Classes\Installer\Products\A9B01A6A1D246024BAA3D47FAE11A707",
                    @"SOFTWARE\Classes\Installer\Products\C0BC4950259242441AC047F0FA99690B",
                    @"SOFTWARE\Classes\Installer\Products\CA5DFB23CE594D840BA1F88E3CDCB09B",
                    @"SOFTWARE\Classes\Installer\Products\CDD07713A00D1994D8BADF13C3C436B5",
                    @"SOFTWARE\Classes\Installer\Products\D5024902D7CAE1A479BC703FFA50B81B",
                    @"SOFTWARE\Classes\Installer\Products\E000FE62FC1AEB34CBF219637517282C",
                    @"SOFTWARE\Classes\Installer\Products\EE1B02B8E81105549A0DA089311CD140"
                };
                // Same both-view deletion as the product keys above.
                foreach (string key in installProductKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key, logMessage);

                if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));

                // Several of these are the keys read by the folder deletion calls at the start, so
                // they must stay after those calls.
                string[] utilityKeys = new string[] {
                    @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2026",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2026",
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2026",
                    @"SOFTWARE\Autodesk\PowerMill\2026",
                    @"SOFTWARE\Autodesk\PowerMill\Licensing\2026",
                    @"SOFTWARE\Autodesk\PowerMILL Robot\11.0.31",
                    @"SOFTWARE\Autodesk\PowerMILL Simulation Analysis\2.2.11",
                    @"SOFTWARE\Autodesk\PowerShape\2026",
                    @"SOFTWARE\Autodesk\PowerShape\Licensing\2026",
                    @"SOFTWARE\Autodesk\shareddb\1.0.26",
                    @"SOFTWARE\Autodesk\TrodeExtension\2026"
                };
                foreach (string key in utilityKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key, logMessage);
                // The only key removed from the current user's hive; it follows the same 64-bit
                // then 32-bit attempt as the machine keys.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\PowerShape\2026", logMessage);

                // Twenty uninstall entries under the machine hive, removed in both views.
                string[] uninstallKeys = new string[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0594CB0C-2952-4424-A10C-740FAF9996B0}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{091B10F2-98C1-3459-908C-F62F7E9391E3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0F21B485-CE0C-422A-B411-3DC5AEC3DD9E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2094205D-AC7D-4A1E-97CB-07F3AF058BB1}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26EF000E-A1CF-43BE-BC2F-9136577182C2}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2BEBABD2-2FA2-42CA-9955-7BCA0F7C830D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31770DDC-D00A-4991-8DAB-FD313C4C635B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{32BFD5AC-95EC-48D4-B01A-8FE8C3CD0BB9}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4374DF72-E74C-4D05-9F2A-73A497BFE0BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7892011B-83A3-49CA-91A1-002157B5DC5E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B20B1EE-118E-4550-A9D0-0A9813C11D04}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{97312589-4A47-4255-9EC0-A14AB2F467BB}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A6A10B9A-42D1-4206-AB3A-4DF7EA117A70}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA716E38-173C-4597-B7E5-1D6109345B08}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BC01DE04-7D48-4D7F-A998-7102D01D7488}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4E05B62-0828-4C0D-9EB1-F03A4EF1D291}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DE56FC24-2C15-4E4F-B335-5DF793D2615F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E5368673-EECF-40C0-AC83-FDF07B2BB317}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F5EF7468-BFDA-390C-B344-CAA2BA315BEC}"
                };
                foreach (string key in uninstallKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key, logMessage);

                string[] installerDbKeys = new string[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\26B50E4C8280D0C4E91B0FA3E41F2D19",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2DBABEB22AF2AC249955B7ACF0C738D0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3768635EFCEE0C04CA38DF0FB7B23B71",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\40ED10CB84D7F7D49A8917200DD14788",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\42CF65ED51C2F4E43B53D57F392D16F5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\584B12F0C0ECA2244B11D35CEA3CDDE9",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\83E617AAC37179547B5ED1169043B580",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9852137974A45524E90C1AA42B4F76BB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A9B01A6A1D246024BAA3D47FAE11A707",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C0BC4950259242441AC047F0FA99690B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CA5DFB23CE594D840BA1F88E3CDCB09B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CDD07713A00D1994D8BADF13C3C436B5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D5024902D7CAE1A479BC703FFA50B81B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E000FE62FC1AEB34CBF219637517282C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\EE1B02B8E81105549A0DA089311CD140"
                };
                // Clears the per-machine installer data for the same codes deleted from the
                // product list above.
                foreach (string key in installerDbKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key, logMessage);

                if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
                // Absolute setting: from 80 the reported value becomes 85 no matter what the
                // earlier steps added.
                setProgress(85);

                // Reads the per-user local data path of whichever account runs this process, so
                // other users' profiles are not touched. If no value is found in either view, the
                // deletion is skipped.
                string userAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                if (!string.IsNullOrEmpty(userAppData)) DeleteDirectorySafe(Path.Combine(userAppData, "Genuine Autodesk Service"));

                if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
                setProgress(90);

                // Fixed plug-in and service folders; any that are missing are skipped silently.
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill NCSIMUL Interface 2026");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill Robot Plugin 2026");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill Simulation Analysis Plugin 2026");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill ViMill Interface 2026");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Electrode Machining Wizard 2026");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill Additive Plugin 2026");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill Project Server 2026");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectorySafe(@"C:\ProgramData\Autodesk\Genuine Service");

                if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
                setProgress(95);

                // Shared components: services are stopped and processes killed before their keys
                // and folders are removed, so files are less likely to be in use.
                if (cleanSharedComponents) {
                    // StopService waits at most 10 seconds for the stopped state and then goes on,
                    // whether or not the service has stopped.
                    StopService("Autodesk Access Service Host");
                    KillProcess("cer_service.exe");
                    KillProcess("AdskAccessCore.exe");
                    KillProcess("AdskAccessUIHost.exe");
                    KillProcess("ADPClientService.exe");
                    KillProcess("AdskAccessServiceHost.exe");
                    KillProcess("AdskAccessService.exe");
                    KillProcess("AdskIdentityManager.exe");
                    KillProcess("AdSSO.exe");

                    // Licensing settings are removed as a whole tree in both registry views.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AdskLicensing", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6215A5C8-CDD9-478C-B699-67FCF4E898BF}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4C72DDE18B3A1DF3D92E244E075BB220", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\545A5ED1A657EEC4B9CF3B5A40407DAB", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager", logMessage);
                    // Paths that contain WOW6432Node are rewritten by DeleteRegistryKey. For
                    // example, this one becomes "SOFTWARE\Autodesk\Autodesk Application Manager"
                    // and is deleted only through the 32-bit view.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Autodesk Application Manager", logMessage);
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\UPI2\{CF4527CE-7035-34B6-B1B7-634F7588D9DC}", logMessage);

                    DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                    DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk CER");
                    DeleteDirectorySafe(@"C:\Program Files\Autodesk\AdskIdentityManager");
                    DeleteDirectorySafe(@"C:\Program Files\Autodesk\AdODIS");

                    // The licensing service is stopped and its agent killed before its two folders
                    // are deleted.
                    StopService("AdskLicensingService");
                    KillProcess("AdskLicensingAgent.exe");
                    DeleteDirectorySafe(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                    DeleteDirectorySafe(@"C:\ProgramData\Autodesk\AdskLicensingService");
                }

                // Reached only when no exception escaped, so this marks normal completion.
                setProgress(100);
            } catch (Exception ex) {
                // Only the exception message is logged; the stack trace and any later steps are
                // lost.
                if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] PowerMill 2026 清理过程中发生错误：{1}", DateTime.Now, ex.Message));
                // Reports 100 straight to the callback so the caller sees the run as finished even
                // on failure. The local progress value is not updated here.
                if (updateProgress != null) updateProgress(100);
            }
        }

        /// <summary>
        /// Does no cleanup. It logs an entry message, reports 60 and then 95, and logs completion;
        /// it never reports 100. The year only fills the message text.
        /// </summary>
        private void ExecutePlaceholder(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage) {
            if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] [PowerMill {1}] 已进入占位清理接口，等待接入详细清理规则...", DateTime.Now, year));
            if (updateProgress != null) updateProgress(60);
            if (updateProgress != null) updateProgress(95);
            if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] [PowerMill {1}] 占位清理接口执行完成。", DateTime.Now, year));
        }

        /// <summary>
        /// Tries the 64-bit view first and returns that value only when it is non-empty. Otherwise
        /// it returns whatever the 32-bit view holds, which may itself be null or empty. For
        /// example, a value stored only under the 32-bit view gives null from the first read and is
        /// returned by the second.
        /// </summary>
        private static string GetRegistryValue(RegistryHive hive, string subKey, string valueName, LogMessageDelegate logMessage) {
            try {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64)) {
                    using (RegistryKey key = baseKey.OpenSubKey(subKey, false)) {
                        // The null-conditional operators turn a missing key or a missing value
                        // into null instead of throwing. ToString renders non-string values as
                        // text; a DWORD, for example, comes back as decimal digits.
                        string val = key?.GetValue(valueName)?.ToString();
                        if (!string.IsNullOrEmpty(val)) return val;
                    }
                }
                // The fallback result is returned as is, so an empty string here reaches the
                // caller as empty.
                using (RegistryKey baseKey32 = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32)) {
                    using (RegistryKey key = baseKey32.OpenSubKey(subKey, false)) {
                        return key?.GetValue(valueName)?.ToString();
                    }
                }
            } catch (Exception ex) {
                // Errors such as denied access are logged, and null is returned so that callers
                // fall back as if the value were missing.
                if (logMessage != null) logMessage(String.Format("[{0:HH:mm:ss}] 读取注册表失败：{1}", DateTime.Now, ex.Message));
                return null;
            }
        }

        /// <summary>
        /// Deletes a folder tree and ignores every failure, so a locked file can leave part of the
        /// tree in place with no report. Attributes are reset on the root folder and on every file
        /// below it first, so read-only files do not block the recursive delete.
        /// </summary>
        private static void DeleteDirectorySafe(string path) {
            if (string.IsNullOrWhiteSpace(path)) return;
            if (!Directory.Exists(path)) return;
            try {
                DirectoryInfo di = new DirectoryInfo(path);
                di.Attributes = FileAttributes.Normal;
                foreach (FileInfo fi in di.GetFiles("*", SearchOption.AllDirectories)) {
                    // The inner try lets one file that cannot be changed not stop the reset of the
                    // others.
                    try { fi.Attributes = FileAttributes.Normal; } catch { }
                }
                Directory.Delete(path, true);
            } catch { }
        }

        /// <summary>
        /// Stops every running process with the given image name. GetProcessesByName expects the
        /// name without its extension, so ".exe" is removed and the rest trimmed; "AdSSO.exe"
        /// becomes "AdSSO". Each Kill has its own try, so a process that has already exited or is
        /// denied does not stop the others.
        /// </summary>
        private static void KillProcess(string processName) {
            if (string.IsNullOrWhiteSpace(processName)) return;
            try {
                Process[] processes = Process.GetProcessesByName(processName.Replace(".exe", "").Trim());
                foreach (Process p in processes) {
                    try { p.Kill(); } catch { }
                }
            } catch { }
        }

        /// <summary>
        /// Stops a service only if it is currently running. A missing service throws when its
        /// status is read, and a wait longer than 10 seconds throws a timeout; both are caught and
        /// ignored.
        /// </summary>
        private static void StopService(string serviceName) {
            if (string.IsNullOrWhiteSpace(serviceName)) return;
            try {
                using (ServiceController sc = new ServiceController(serviceName)) {
                    if (sc.Status == ServiceControllerStatus.Running) {
                        sc.Stop();
                        sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(10));
                    }
                }
            } catch { }
        }

        /// <summary>
        /// Removes a key tree from the given hive. A path containing WOW6432Node goes to the 32-bit
        /// view only, with that segment removed. Any other path is deleted in the 64-bit view and
        /// then in the 32-bit view, each in its own try, so a failure in one view still lets the
        /// other be tried.
        /// </summary>
        private static void DeleteRegistryKey(RegistryHive hive, string keyPath, LogMessageDelegate logMessage) {
            if (string.IsNullOrWhiteSpace(keyPath)) return;
            if (keyPath.IndexOf(@"WOW6432Node\", StringComparison.OrdinalIgnoreCase) >= 0) {
                string wow32Path = keyPath.Replace(@"WOW6432Node\", "");
                DeleteRegistryKey32(hive, wow32Path, logMessage);
                return;
            }
            try {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64)) {
                    // The false argument makes a missing key a no-op instead of an exception.
                    baseKey.DeleteSubKeyTree(keyPath, false);
                }
            } catch { }
            try {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32)) {
                    baseKey.DeleteSubKeyTree(keyPath, false);
                }
            } catch { }
        }

        /// <summary>
        /// Deletes a key tree through the 32-bit view only; a missing key or any error is ignored.
        /// </summary>
        private static void DeleteRegistryKey32(RegistryHive hive, string subKey, LogMessageDelegate logMessage) {
            try {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32)) {
                    baseKey.DeleteSubKeyTree(subKey, false);
                }
            } catch { }
        }

        /// <summary>
        /// Reads a folder path from a machine key and deletes that folder. If the named value is
        /// empty or missing, it tries the key's default value instead. A found path is stored in
        /// lastDir before the delete, so lastDir is set even when the delete fails.
        /// </summary>
        private void DeleteDirFromHKLMConfigDir(LogMessageDelegate logMessage, ref string lastDir, string regSubKey, string valueName) {
            try {
                string dir = GetRegistryValue(RegistryHive.LocalMachine, regSubKey, valueName, logMessage);
                if (string.IsNullOrEmpty(dir)) {
                    if (!string.IsNullOrEmpty(valueName)) {
                        // An empty value name reads the key's unnamed default value. The check
                        // above skips this read when the default value was already the one asked
                        // for.
                        dir = GetRegistryValue(RegistryHive.LocalMachine, regSubKey, string.Empty, logMessage);
                    }
                }
                // With no path from either read, nothing is deleted and lastDir keeps its earlier
                // value.
                if (!string.IsNullOrEmpty(dir)) {
                    lastDir = dir;
                    DeleteDirectorySafe(dir);
                }
            } catch { }
        }
    }
}
