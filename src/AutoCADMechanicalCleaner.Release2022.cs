/*
 * Removes what AutoCAD Mechanical 2022 leaves behind after uninstall. One partial-class method
 * works through ten numbered steps in a fixed order: the install folder, Start menu and desktop
 * entries, file associations, installer and uninstall registry keys, per-user settings folders,
 * program data, sample documents and, on request, shared Autodesk components. Each step calls the
 * class's helpers to read registry values, delete keys, files and folders, kill processes and stop
 * services, then raises progress through an optional callback. The install path is read before any
 * key is removed, because step 6 deletes the key that holds it. Progress runs 10, 20 … 90, 95 and
 * ends at 100 whether the steps finish or an exception stops them.
 */
using System;
using Microsoft.Win32;
using System.Security.Principal;
using System.IO;

namespace Norreren
{
    public partial class AutoCADMechanicalCleaner : ICleaner
    {
        /// <summary>
        /// Both delegates may be null, and every call to them is null-checked, so the cleanup also
        /// runs with no log or progress display. cleanSharedComponents decides only whether step 10
        /// runs; when it is false, progress goes straight from 95 to 100.
        /// </summary>
        private void CleanAutoCADMechanical2022(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // One try block covers steps 1 to 10. The first exception from any helper skips every
            // later step, logs its message and still reports 100. Deletions made before the
            // failure are not undone.
            try
            {
                if (logMessage != null)
                {
                    // Log lines start with a 24-hour timestamp from the HH:mm:ss pattern, e.g.
                    // [14:05:09], then the Chinese step text.
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Mechanical 2022", DateTime.Now));
                }
                if (updateProgress != null)
                {
                    // 10 is reported before anything is deleted, so a progress bar moves as soon
                    // as the run starts.
                    updateProgress.Invoke(10);
                }

                // 1. 删除软件安装目录
                string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.1\ACAD-5105:804", "AcadLocation", logMessage);
                // The path comes from the AcadLocation value under the R24.1 product key in the
                // machine hive. Step 6 deletes that R24.1 key, so this read must stay ahead of it.
                // An empty or missing value skips the delete, and a path that IsRootDirectory
                // accepts is left in place instead of being passed to DeleteDirectory.
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                {
                    DeleteDirectory(installPath);
                }
                if (!string.IsNullOrEmpty(installPath) && logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, installPath));
                }
                if (updateProgress != null)
                {
                    updateProgress.Invoke(20);
                }

                // 2. 清理开始菜单相关信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Mechanical 2022 - 简体中文 (Simplified Chinese)");
                // Both folders are in the all-users Start menu under ProgramData, so shortcuts in
                // a single user's own Start menu are not touched.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));
                }
                if (updateProgress != null)
                {
                    updateProgress.Invoke(30);
                }

                // 3. 清理桌面软件关联图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Mechanical 2022 - 简体中文 (Simplified Chinese).lnk");
                // Shortcuts on the Public desktop appear on every user's desktop; shortcuts on a
                // user's own desktop stay.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));
                }
                if (updateProgress != null)
                {
                    updateProgress.Invoke(40);
                }

                // 4. 清理文件文件打开方式关联信息
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.5105.804");
                // HKEY_CLASSES_ROOT is the merged view of machine and per-user class
                // registrations, so removing these two entries drops the file-type and open-with
                // links for the product.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.25");
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理文件文件打开方式关联残留", DateTime.Now));
                }
                if (updateProgress != null)
                {
                    updateProgress.Invoke(50);
                }

                // 5. 清理主程序注册表关联信息
                string[] registryKeysToDelete = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Classes\Installer\Products\969CFD8CE14270749AB3808C88122DB2",
                    @"SOFTWARE\Classes\Installer\Products\F7D9DDE3503EB5840A5EF7D6428A0739",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101500001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101540801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501500001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501500001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501540801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501540801220FCF3A3907BD7"
                };
                // The names are fixed strings and must match the registered entries exactly. The
                // same nine names come back under the LocalSystem UserData records later in step
                // 6, and both sets are removed.
                foreach (var key in registryKeysToDelete)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                }
                if (updateProgress != null)
                {
                    updateProgress.Invoke(60);
                }

                // 6. 清理软件安装位置注册表信息
                string[] installRegistryKeys = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.1",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2022",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion26.0",
                    @"SOFTWARE\Autodesk\VaultQualified 2014",
                    @"SOFTWARE\Autodesk\UPI2\{27401A23-9582-4E03-B9AE-5838C742CD2C}",
                    @"SOFTWARE\Autodesk\UPI2\{3DEA4F09-9140-4B85-A417-510FED59ECA3}",
                    @"SOFTWARE\Autodesk\UPI2\{51CE1FC8-44DE-4D64-B176-318AEC425FAF}",
                    @"SOFTWARE\Autodesk\UPI2\{5752D348-EB45-4BF3-9682-1D13270DB864}",
                    @"SOFTWARE\Autodesk\UPI2\{6AF1B9E3-4F3B-415B-94F1-B827A8FC826E}",
                    @"SOFTWARE\Autodesk\UPI2\{A9EB6D1A-E170-455B-B31C-709129A9DBDD}",
                    @"SOFTWARE\Autodesk\UPI2\{AA94B568-5901-4325-A780-5398A6303FF3}",
                    @"SOFTWARE\Autodesk\UPI2\{C8DFC969-241E-4707-A93B-08C88821D22B}"
                };
                // These are the product's own settings trees in the machine hive. The R24.1 entry
                // contains the subkey that step 1 read the install path from, which is why that
                // read comes first.
                foreach (var key in installRegistryKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                string[] userRegistryKeys = new[] {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.1",
                    @"SOFTWARE\Autodesk\Autodesk Mechanical\Desktop\26",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion26.0"
                };
                // The same kind of settings are kept per user. RegistryHive.CurrentUser reaches
                // only the account that runs the cleaner, so other users' profiles keep their
                // copies.
                foreach (var key in userRegistryKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                string[] programRegistryKeys = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{192B349F-C3F7-4BBE-B49E-00DD4BD28373}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1C66A0B0-784E-4777-97B3-93F843D1C8CF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5101-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5101-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5105-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5105-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5105-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5105-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2FC101EC-19D0-3805-BA09-375A6F35E438}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C8DFC969-241E-4707-A93B-08C88821D22B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Mechanical 2022 - 简体中文 (Simplified Chinese)"
                };
                // Entries under CurrentVersion\Uninstall are the ones Windows lists under
                // installed programs, so deleting them takes the product and its parts off that
                // list. The last entry is keyed by display name instead of a GUID.
                foreach (var key in programRegistryKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                string[] installRegistryKeys2 = new[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3EDD9D7F-E305-485B-A0E5-7F6D24A87093}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{46EA8955-D629-4B3E-AAF0-D136031D7C95}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{9C2E49CB-F671-47EC-8093-CC1A8749A92A}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5101-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5101-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5105-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5105-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5105-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{6256584F-B04B-41D4-8A59-44E70940C473}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{B9F5BDED-021C-4926-8518-4FA7114B7040}"
                };
                // WOW6432Node is the 32-bit registry view on 64-bit Windows. This list mixes
                // 32-bit uninstall entries with Autodesk's SharedComponents records, all in the
                // machine hive.
                foreach (var key in installRegistryKeys2)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                string[] pro64RegistryKeys = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\969CFD8CE14270749AB3808C88122DB2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F7D9DDE3503EB5840A5EF7D6428A0739",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101500001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101540801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501500001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501500001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501540801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501540801220FCF3A3907BD7"
                };
                // S-1-5-18 is the well-known LocalSystem SID, and under Installer\UserData it
                // holds the records of per-machine installs. The names match the
                // Classes\Installer\Products list from step 5 one for one.
                foreach (var key in pro64RegistryKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                string[] Usr64RegistryKeys = new[]
                {
                    @"SOFTWARE\Microsoft\Installer\Products\0B0A66C1E4877774793B398F341D8CFC",
                    @"SOFTWARE\Microsoft\Installer\Products\5598AE64926DE3B4AA0F1D6330D1C759",
                    @"SOFTWARE\Microsoft\Installer\Products\BC94E2C9176FCE740839CCA178949AA2",
                    @"SOFTWARE\Microsoft\Installer\Products\F943B2917F3CEBB44BE900DDB42D3837"
                };
                // These are per-user installer product keys. The same four names show up again
                // under Installer\Features in the next loop, so product and feature records are
                // removed together.
                foreach (var key in Usr64RegistryKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                string[] Usr64RegistryKeys2 = new[]
                {
                    @"SOFTWARE\Microsoft\Installer\Features\0B0A66C1E4877774793B398F341D8CFC",
                    @"SOFTWARE\Microsoft\Installer\Features\5598AE64926DE3B4AA0F1D6330D1C759",
                    @"SOFTWARE\Microsoft\Installer\Features\BC94E2C9176FCE740839CCA178949AA2",
                    @"SOFTWARE\Microsoft\Installer\Features\F943B2917F3CEBB44BE900DDB42D3837"
                };
                foreach (var key in Usr64RegistryKeys2)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                // This is the R24.1 settings tree under AppDataLow, a separate per-user location
                // from the R24.1 key removed above.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R24.1");
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                }
                if (updateProgress != null)
                {
                    // 70 marks the end of the registry work. Everything from here on deals with
                    // processes and files.
                    updateProgress.Invoke(70);
                }

                // 7. 清理软件用户配置信息文件
                KillProcess("AdAppMgrSvc.exe");
                // These processes are killed before their AppData folders are deleted, because
                // files a running process holds open cannot be removed.
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("GenuineService.exe");
                // The Shell Folders values give the current user's local and roaming AppData
                // paths. Only that user's settings folders are cleared, not those of other
                // profiles.
                string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // The ?? string.Empty stops Path.Combine from throwing ArgumentNullException when
                // a registry value is missing. Without it, the exception would jump to the outer
                // catch and skip steps 8 to 10. With an empty base, Path.Combine returns only the
                // subpath, e.g. Autodesk\ACA 2022.
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\ACA 2022"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                // The roaming AppData folders are handled separately from the local ones above,
                // since the product keeps settings in both places.
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\ACA 2022"));
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\Inventor Server for AutoCAD 2022"));
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                }
                if (updateProgress != null)
                {
                    updateProgress.Invoke(80);
                }

                // 8. 清理程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2022");
                // These program-data paths are fixed on drive C under ProgramData, unlike the
                // AppData paths in step 7, which are read from the registry.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Mechanical 2022");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.08");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Mechanical 2022 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service");
                // Only this product's XML file is deleted; the rest of the CADManagerCtrlUtility
                // folder stays in place.
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD Mechanical 2022.xml");
                // Program Files and Program Files (x86) are the 64-bit and 32-bit default install
                // roots on drive C. Each folder here is deleted as a whole.
                DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                }
                if (updateProgress != null)
                {
                    updateProgress.Invoke(90);
                }

                // 9. 清理设计文件示例残留
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Mechanical 2022");
                // This clears the sample drawings from Public Documents, which every user shares.
                // Progress moves to 95, which leaves room for the optional step 10.
                if (updateProgress != null)
                {
                    updateProgress.Invoke(95);
                }

                // 10. （可选）清理共享组件
                if (cleanSharedComponents)
                {
                    // Step 10 runs only when the caller asks for it. These components can be
                    // shared with other Autodesk products, so the default run leaves them alone.
                    if (logMessage != null)
                    {
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 开始清理2022版本共享组件", DateTime.Now));
                    }
                    // The inner try keeps a failure here away from the outer catch. It is logged
                    // under its own message, and the method goes on to report 100 as usual. Any
                    // calls after the failing one in this block are skipped.
                    try
                    {
                        // The service is stopped and its host processes are killed before their
                        // registry keys and folders are removed, so the processes no longer hold
                        // the files open during deletion.
                        StopService("Autodesk Access Service Host");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("AdskIdentityManager.exe");

                        // These machine-hive settings keys belong to the shared components. The
                        // UPI2 {B9F5BDED-…} entry matches the SharedComponents and Uninstall
                        // entries with the same GUID elsewhere in this method.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B9F5BDED-021C-4926-8518-4FA7114B7040}");
                        string[] reg64aRegistryKeys = new[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\86A1229A0DA551245BF4BCD5ABF42BC7",
                            @"SOFTWARE\Classes\Installer\Products\F4856526B40B4D14A895447E90044C37",
                            @"SOFTWARE\Classes\Installer\Products\DEDB5F9BC12062945881F47A11B40704"
                        };
                        // The same three product names appear again under the LocalSystem UserData
                        // records in the next loop, so both registrations are removed.
                        foreach (var key in reg64aRegistryKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        string[] reg64RegistryKeys = new[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DEDB5F9BC12062945881F47A11B40704",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\86A1229A0DA551245BF4BCD5ABF42BC7",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F4856526B40B4D14A895447E90044C37"
                        };
                        foreach (var key in reg64RegistryKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }

                        string[] relRegistryKeys = new[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B9F5BDED-021C-4926-8518-4FA7114B7040}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager"
                        };
                        // These uninstall entries sit in the native 64-bit view; the next list
                        // covers the WOW6432Node view.
                        foreach (var key in relRegistryKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        string[] netRegistryKeys = new[]
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6256584F-B04B-41D4-8A59-44E70940C473}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A9221A68-5AD0-4215-B54F-CB5DBA4FB27C}"
                        };
                        // These are uninstall entries in the 32-bit view. The SharedComponents
                        // record for {6256584F-…} was already removed in step 6 whatever the flag,
                        // so only its uninstall entry remains here.
                        foreach (var key in netRegistryKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }

                        // These folders hold the shared component binaries and their data; they
                        // are deleted only after the processes above have been killed.
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        // Only the 2022 material and texture folders are deleted, so material
                        // libraries of other years under Autodesk Shared stay.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2022");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2022Base");

                        // The licensing service and agent are stopped last, just before the
                        // licensing folders are deleted, so their files are not in use. An
                        // exception earlier in this block skips this part entirely.
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                        if (logMessage != null)
                        {
                            // The success message is reached only when every call in the block
                            // returned without an exception.
                            logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理2022版本共享组件", DateTime.Now));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged, with no exception type or stack trace. The
                        // catch swallows the exception, so the method reports 100 as if the step
                        // had ended.
                        if (logMessage != null)
                        {
                            logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                        }
                    }
                }
                // This is reached after a full run and after the inner catch, so progress always
                // closes at 100 unless an earlier exception sent control to the outer catch.
                if (updateProgress != null)
                {
                    updateProgress.Invoke(100);
                }
            }
            catch (Exception ex)
            {
                // The log line names the exception that stopped the run, and progress is still
                // forced to 100 so a progress display ends even though later steps were skipped.
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Mechanical 2022 异常：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null) updateProgress.Invoke(100);
            }
        }
    }
}
