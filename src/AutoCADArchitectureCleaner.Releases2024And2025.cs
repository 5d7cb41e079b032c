/*
 * Removes what is left on disk and in the registry after AutoCAD Architecture 2024 or 2025 has
 * been installed, one release per method. Each method works through a fixed sequence: find and
 * delete the install folder named in the registry, then remove the Start Menu folder, the public
 * desktop shortcut, file-association keys, Windows Installer and uninstall registrations, per-user
 * and machine-wide data folders and, when asked, the shared access and licensing components.
 * Progress is reported through updateProgress in fixed steps from 10 to 100, and each stage is
 * written to logMessage with an HH:mm:ss timestamp. Either delegate may be null, because every
 * call uses `?.`. All real deletion goes through the class helpers (GetRegistryValue,
 * DeleteDirectory, DeleteFile, DeleteRegistryKey, KillProcess, StopService, IsRootDirectory).
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Security.Principal;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Architecture 专用清理实现
    /// </summary>
    public partial class AutoCADArchitectureCleaner : ICleaner
    {
        /// <summary>
        /// Cleans the 2024 release. It runs once per call and keeps no state between calls. An
        /// exception from any step jumps to the outer catch, which skips every later step, logs the
        /// message and still reports 100 so the caller sees the run as finished.
        /// cleanSharedComponents adds the final shared-component stage, which has its own try so
        /// that its failures are only logged.
        /// </summary>
        private void CleanAutoCADArchitecture2024(UpdateProgressDelegate? updateProgress, LogMessageDelegate? logMessage, bool cleanSharedComponents)
        {
            try
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Architecture 2024");
                updateProgress?.Invoke(10);

                // 步骤1：清理软件安装目录
                var installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.3\ACAD-7104:804", "AcadLocation", logMessage);
                // The install path comes from the AcadLocation value of the R24.3 product key. An
                // empty or missing value skips deletion. IsRootDirectory keeps a value such as
                // "C:\" from turning this into a delete of a whole drive.
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                {
                    DeleteDirectory(installPath);
                }
                // Whether this message is written depends only on installPath being non-empty.
                if (!string.IsNullOrEmpty(installPath))
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installPath}");
                updateProgress?.Invoke(20);

                // 步骤2：清理开始菜单关联信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2024 - 简体中文 (Simplified Chinese)");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                updateProgress?.Invoke(30);

                // 步骤3：清理桌面图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2024 (美国公制) - 简体中文 (Simplified Chinese).lnk");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                updateProgress?.Invoke(40);
                // These two HKEY_CLASSES_ROOT keys are the ProgIDs the drawing file types point
                // to. Removing them drops the "open with" association for this release.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.7104.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.24");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");
                updateProgress?.Invoke(50);

                // 步骤5：清理主程序注册表
                string[] productCodes = {
                    @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Classes\Installer\Products\92C8B214CB1F19730AAB94A0050277AF",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401700001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401740801220FCF3A3907BD7"
                };
                // Installer\Products keys are named by the packed form of each MSI product code
                // and are looked up in the LocalMachine hive. The same four packed codes are
                // removed again below under the per-SID UserData branch.
                foreach (var productCode in productCodes) DeleteRegistryKey(RegistryHive.LocalMachine, productCode);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                updateProgress?.Invoke(60);

                // The i64RegistryPaths entries are deleted from LocalMachine, and this R24.3 key
                // is the same key the install path was read from at the top. That read has to
                // happen before this point, because afterwards the value is gone.
                string[] i64RegistryPaths = { @"SOFTWARE\Autodesk\AutoCAD\R24.3", @"SOFTWARE\Autodesk\AutoCAD Activity Insights", @"SOFTWARE\Autodesk\Autodesk Content Browser\86" };
                foreach (var regPath in i64RegistryPaths) DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                // Unlike the array above, the i32RegistryPaths entries are deleted from the
                // CurrentUser hive, so they remove the signed-in user's settings for R24.3 rather
                // than machine-wide data.
                string[] i32RegistryPaths = {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.3",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\86",
                    @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R24.3"
                };
                foreach (var regPath in i32RegistryPaths) DeleteRegistryKey(RegistryHive.CurrentUser, regPath);
                // Removing these Uninstall entries takes the products off the installed-programs
                // list. Most are braced product GUIDs; the last one is a named entry. Its name and
                // the A3158B3E GUID are requested again in the shared-component stage.
                string[] uninstallProductCodes = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7104-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7104-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{34CF1C46-7E0E-3EA9-B442-EE0DE839612A}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{412B8C29-F1BC-3791-A0BA-490A502077FA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager"
                };
                foreach (var productCode in uninstallProductCodes) DeleteRegistryKey(RegistryHive.LocalMachine, productCode);
                // WOW6432Node addresses the 32-bit registry view explicitly, so these two
                // uninstall entries are removed even though the call goes through the 64-bit path
                // form.
                string[] wow6432UninstallKeys = { @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3B564A94-BA47-4E42-ACD6-B5C35291210B}", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8E133591-B0FD-4DB0-B60E-FB593CAF72B0}" };
                foreach (var productCode in wow6432UninstallKeys) DeleteRegistryKey(RegistryHive.LocalMachine, productCode);
                // S-1-5-18 is the well-known LocalSystem SID. These are the per-machine Installer
                // UserData records for the same packed product codes that were removed from
                // Installer\Products above.
                string[] msiProductCodes = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\92C8B214CB1F19730AAB94A0050277AF",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401700001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401740801220FCF3A3907BD7"
                };
                foreach (var productCode in msiProductCodes) DeleteRegistryKey(RegistryHive.LocalMachine, productCode);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                updateProgress?.Invoke(70);

                // These background processes are ended before the user-profile folders below are
                // deleted, presumably so that files they hold open do not block the deletion.
                KillProcess("GenuineService.exe");
                KillProcess("AcEventSync.exe");
                KillProcess("AcQMod.exe");
                // Both profile paths are read from the Explorer Shell Folders values under
                // CurrentUser, so they resolve to the account that runs the cleaner.
                var localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                var appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // When a Shell Folders value is missing, `?? string.Empty` makes Path.Combine
                // return just the relative part, for example "Autodesk\ACA 2024", which then
                // resolves against the process working directory.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk\\ACA 2024"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk\\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk\\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk\\ODIS\\AutoCAD 2024"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk\\ODIS\\AutoCAD_Architecture_2024_-_简体中文_Simplified_Chinese"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, "Autodesk\\ACA 2024"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                updateProgress?.Invoke(80);

                // Machine-wide data under ProgramData, including the per-release coordinate-system
                // data (14.10 for this release) and the uninstaller folder.
                DeleteDirectory(@"C:\ProgramData\Autodesk\ACA 2024");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.10");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD 2024 - 简体中文 (Simplified Chinese)");
                // DeleteFile rather than DeleteDirectory is used here because the target is a
                // single XML file directly under ProgramData\Autodesk.
                DeleteFile(@"C:\ProgramData\Autodesk\AutoCAD Architecture 2024.xml");

                // These Program Files folders are not tied to one release in their names, so any
                // other Autodesk product that uses them loses them too. The two bundle folders sit
                // under the 32-bit Program Files (x86) tree.
                DeleteDirectory(@"C:\Program Files\Autodesk\AutoCAD Activity Insights");
                DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                // Progress goes from 90 to 95 around deleting only the public documents folder;
                // the last 5 is reserved for the optional shared stage.
                updateProgress?.Invoke(90);
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Architecture 2024");
                updateProgress?.Invoke(95);

                // Optional because these access, identity and licensing components belong to every
                // installed Autodesk product, not only this release.
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理2024版本共享组件");
                    // The inner try keeps a failure here from reaching the outer catch. The error
                    // is logged, and progress still reaches 100 on the line after this block.
                    try
                    {
                        // The service is stopped before its host processes are killed and their
                        // folders deleted, so the service control manager does not bring the
                        // process back while the files are being removed.
                        StopService("Autodesk Access Service Host");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("AdskIdentityManager.exe");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        // Both this key and the Identity Manager key below are also in the
                        // uninstallProductCodes list deleted earlier in this method, so these two
                        // calls target keys that were already requested.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");

                        // The licensing service is stopped and its agent killed before the two
                        // licensing folders are deleted, in the same stop, kill and delete order
                        // as the access components above.
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理2024版本共享组件");
                    }
                    catch (Exception ex)
                    {
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }

                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // Because the outer catch is reached from any step, the steps that ran before the
                // failure stay done. Nothing is rolled back.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Architecture 2024 异常：{ex.Message}");
                updateProgress?.Invoke(100);
            }
        }

        /// <summary>
        /// Cleans the 2025 release with the same stage layout, progress values and error handling
        /// as the 2024 method. It adds three things: a second install-path source, per-user
        /// Installer records keyed by the current user's SID, and per-user Installer Products and
        /// Features keys under CurrentUser. It ends fewer processes and deletes fewer Program Files
        /// folders.
        /// </summary>
        private void CleanAutoCADArchitecture2025(UpdateProgressDelegate? updateProgress, LogMessageDelegate? logMessage, bool cleanSharedComponents)
        {
            try
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Architecture 2025");
                updateProgress?.Invoke(10);

                // 清理软件安装目录（尝试两种可能的安装位置）
                var installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8104-0000-3102-CF3F3A09B77D}", "InstallLocation", logMessage);
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                {
                    DeleteDirectory(installPath);
                }
                
                // Second candidate: AllUsersRootFolder under the R25.0 product key. Each candidate
                // is checked on its own for empty and root paths, so one missing value does not
                // stop deletion of the other.
                var installPath2 = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R25.0\ACAD-8104:804", "AllUsersRootFolder", logMessage);
                if (!string.IsNullOrEmpty(installPath2) && !IsRootDirectory(installPath2))
                {
                    DeleteDirectory(installPath2);
                }
                // Only the first candidate is reported in the log, even though both may have been
                // deleted above.
                if (!string.IsNullOrEmpty(installPath))
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installPath}");
                updateProgress?.Invoke(20);

                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2025 - 简体中文 (Simplified Chinese)");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                updateProgress?.Invoke(30);

                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2025 (美国公制) - 简体中文 (Simplified Chinese).lnk");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                updateProgress?.Invoke(40);
                // The ProgIDs for 2025 use the 8104 product number and Drawing.25. Compare 7104
                // and Drawing.24 in the 2024 method.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.8104.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.25");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");
                updateProgress?.Invoke(50);

                // Only three packed product codes are used for 2025. The first is shared with the
                // 2024 list, so cleaning either release removes that registration.
                string[] productCodes = {
                    @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401800001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401840801220FCF3A3907BD7"
                };
                foreach (var productCode in productCodes) DeleteRegistryKey(RegistryHive.LocalMachine, productCode);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                updateProgress?.Invoke(60);

                // As in the 2024 method, the i64RegistryPaths entries go to LocalMachine and the
                // i32RegistryPaths entries go to CurrentUser. The R25.0 key is removed here after
                // installPath2 has already been read from beneath it.
                string[] i64RegistryPaths = { @"SOFTWARE\Autodesk\AutoCAD\R25.0", @"SOFTWARE\Autodesk\Autodesk Content Browser\87" };
                foreach (var regPath in i64RegistryPaths) DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                string[] i32RegistryPaths = {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.0",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\87",
                    @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.0"
                };
                foreach (var regPath in i32RegistryPaths) DeleteRegistryKey(RegistryHive.CurrentUser, regPath);

                // The SID of the account running the process, in string form such as S-1-5-21-….
                // If WindowsIdentity has no User, the value falls back to an empty string, and the
                // per-user Installer block below is skipped.
                var currentUserSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                string[] uninstallProductCodes = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8104-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8104-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{568C467A-0A80-3DF5-8B9A-D2A92A8AD207}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{568A79E4-3106-4A76-BFD1-94C3AF85F473}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{885A1A07-5E9A-4B48-A2A7-991C16D5FBC2}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8F51E0DC-07E0-4505-A56B-D6AE3DDBDAF6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9829660C-1DDE-428F-964D-97885D374D65}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A4BDECB6-5D69-36A0-B999-2FCB01D08E99}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B94100F6-9984-3D50-868C-2221F4F27308}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EA318364-C82E-4D8B-BA81-E38F28DB491C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EB4A0163-8B56-4A14-B63E-60034527D1DF}"
                };
                foreach (var productCode in uninstallProductCodes) DeleteRegistryKey(RegistryHive.LocalMachine, productCode);
                // Three 32-bit uninstall entries are removed for 2025, addressed explicitly
                // through WOW6432Node.
                string[] wow6432UninstallKeys = { @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3EDD9D7F-E305-485B-A0E5-7F6D24A87093}", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{46EA8955-D629-4B3E-AAF0-D136031D7C95}", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{9C2E49CB-F671-47EC-8093-CC1A8749A92A}" };
                foreach (var productCode in wow6432UninstallKeys) DeleteRegistryKey(RegistryHive.LocalMachine, productCode);
                string[] msiProductCodes = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401800001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401840801220FCF3A3907BD7"
                };
                foreach (var productCode in msiProductCodes) DeleteRegistryKey(RegistryHive.LocalMachine, productCode);
                // Per-user MSI installs are recorded under UserData\<SID> in LocalMachine.
                // Building the path needs a real SID, so an empty SID would produce a wrong path;
                // the guard prevents that.
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // The packed codes are interpolated into verbatim strings with `$@`, so the
                    // backslashes stay literal while {currentUserSid} is substituted.
                    var currentUserProductKeys = new[] {
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\0870062BA8EC87748A5C9DA237D04F78",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\31A3C865226A78B419ED14F9F58A1E1",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\3C2BE1C1EA7A5764DAFE5F53C977ADE0",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\C07CE30EC970D5B4681D5757A964DE17"
                    };
                    foreach (var productCode in currentUserProductKeys) DeleteRegistryKey(RegistryHive.LocalMachine, productCode);
                }

                // These Products keys under the CurrentUser hive hold the current user's own
                // Installer registrations. Their codes differ from the UserData codes above, so
                // the two lists are not interchangeable.
                string[] i64MsiProductCodes = {
                    @"SOFTWARE\Microsoft\Installer\Products\0870062BA8DA8334B85C12A73E07DF70",
                    @"SOFTWARE\Microsoft\Installer\Products\31A3A8C29FE3A9224B87A2724D0EDA15",
                    @"SOFTWARE\Microsoft\Installer\Products\6FD759DC0033E8B4182031F1E8DE2EA8",
                    @"SOFTWARE\Microsoft\Installer\Products\C07CE30EC970D5B4681E5757A964DE17"
                };
                foreach (var productCode in i64MsiProductCodes) DeleteRegistryKey(RegistryHive.CurrentUser, productCode);
                // The matching Features keys for the same four packed codes are removed as well,
                // so no per-user feature state is left for a product whose Products key is gone.
                string[] i64MsiFeaturePaths = {
                    @"SOFTWARE\Microsoft\Installer\Features\0870062BA8DA8334B85C12A73E07DF70",
                    @"SOFTWARE\Microsoft\Installer\Features\31A3A8C29FE3A9224B87A2724D0EDA15",
                    @"SOFTWARE\Microsoft\Installer\Features\6FD759DC0033E8B4182031F1E8DE2EA8",
                    @"SOFTWARE\Microsoft\Installer\Features\C07CE30EC970D5B4681E5757A964DE17"
                };
                foreach (var featurePath in i64MsiFeaturePaths) DeleteRegistryKey(RegistryHive.CurrentUser, featurePath);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                updateProgress?.Invoke(70);

                // Only GenuineService.exe is ended before the profile folders are deleted; unlike
                // 2024, AcEventSync.exe and AcQMod.exe are not killed.
                KillProcess("GenuineService.exe");
                var localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                var appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // The same `?? string.Empty` fallback applies: a missing Shell Folders value
                // leaves only the relative path, such as "Autodesk\ACA 2025".
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk\\ACA 2025"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk\\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk\\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk\\ODIS\\AutoCAD 2025"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk\\ODIS\\AutoCAD_Architecture_2025_-_简体中文_Simplified_Chinese"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, "Autodesk\\ACA 2025"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                updateProgress?.Invoke(80);

                DeleteDirectory(@"C:\ProgramData\Autodesk\ACA 2025");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                // The coordinate-system folder for this release is 15.00, and the uninstaller
                // folder name here includes "Architecture".
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 15.00");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Architecture 2025 - 简体中文 (Simplified Chinese)");
                // Unlike 2024, Activity Insights and the Interoperability Engine Manager folder
                // are not deleted, and no XML file is removed from ProgramData.
                DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                updateProgress?.Invoke(90);
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Architecture 2025");
                updateProgress?.Invoke(95);

                // The shared-component stage is identical to the 2024 one apart from its log text,
                // so a change to that list may need to be made in both methods.
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理2025版本共享组件");
                    try
                    {
                        StopService("Autodesk Access Service Host");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("AdskIdentityManager.exe");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");

                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理2025版本共享组件");
                    }
                    catch (Exception ex)
                    {
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }

                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // As in 2024, the outer catch logs the failing step's message and still reports
                // 100, so a partly finished run looks complete to the progress display.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Architecture 2025 异常：{ex.Message}");
                updateProgress?.Invoke(100);
            }
        }
    }
}
