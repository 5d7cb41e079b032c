/*
 * Removes the files, shortcuts, registry keys and background processes left by an AutoCAD
 * Mechanical 2020 installation, as one private step of the partial AutoCADMechanicalCleaner class.
 * The method runs ten numbered stages in a fixed order, using the class's helpers
 * GetRegistryValue, DeleteDirectory, DeleteFile, DeleteRegistryKey, KillProcess and StopService.
 * After each stage it reports a rising percentage through updateProgress and a timestamped line
 * through logMessage, and either delegate may be null. The install folder is read from the
 * registry before the keys that hold it are deleted. Shared components are touched only when the
 * caller passes cleanSharedComponents as true.
 */
using Microsoft.Win32;
using System;
using System.Windows.Forms;
using System.IO;
using System.ServiceProcess;

namespace Norreren
{
    public partial class AutoCADMechanicalCleaner : ICleaner
    {
        // 清理 AutoCAD Mechanical 2020
        private void CleanAutoCADMechanical2020(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // An exception not caught by the inner shared-component block ends the whole run here:
            // the remaining stages are skipped, the message is logged, and progress still jumps to
            // 100 so the caller's progress display finishes.
            try
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Mechanical 2020");
                // Progress values are fixed per stage rather than computed from work done: 10, 20
                // and so on up to 90, then 95 before the optional shared-component stage, then
                // 100.
                updateProgress?.Invoke(10);

                // 1. 获取并删除软件安装目录
                string acadLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R23.1\ACAD-3005:804", "AcadLocation", logMessage);
                // The install path must be read before stage 6 deletes the
                // SOFTWARE\Autodesk\AutoCAD\R23.1 key, which is the parent of the key holding
                // AcadLocation; with the order reversed there would be nothing to read. The
                // directory is removed only when the value is non-empty and IsRootDirectory
                // returns false for it.
                if (!string.IsNullOrEmpty(acadLocation) && !IsRootDirectory(acadLocation))
                {
                    DeleteDirectory(acadLocation);
                }
                if (!string.IsNullOrEmpty(acadLocation) && logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{acadLocation}");

                updateProgress?.Invoke(20);

                // 2. 清理开始菜单相关信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Mechanical 2020 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Licensing");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");

                updateProgress?.Invoke(30);

                // 3. 清理桌面软件关联图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Mechanical 2020 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

                updateProgress?.Invoke(40);

                // 4. 清理文件打开方式关联残留
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.3005.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.23");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");

                updateProgress?.Invoke(50);

                // 5. 清理主程序注册表关联信息
                string [] mainProgramRegistryPaths = new string[] {
                @"SOFTWARE\Classes\Installer\Products\FEE98B82100300001020FCF3A3907BD7",
                @"SOFTWARE\Classes\Installer\Products\FEE98B82100340801120FCF3A3907BD7",
                @"SOFTWARE\Classes\Installer\Products\FEE98B82400300001520FCF3A3907BD7",
                @"SOFTWARE\Classes\Installer\Products\FEE98B82500300001020FCF3A3907BD7",
                @"SOFTWARE\Classes\Installer\Products\FEE98B82500300001320FCF3A3907BD7",
                @"SOFTWARE\Classes\Installer\Products\FEE98B82500340801120FCF3A3907BD7",
                @"SOFTWARE\Classes\Installer\Products\FEE98B82500340801220FCF3A3907BD7"
            };
                // Each key is deleted on its own, and the list is plain data, so supporting
                // another key for this release only means editing the array. The same key names
                // reappear under UserData\S-1-5-18\Products further down.
                foreach (var path in mainProgramRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

                updateProgress?.Invoke(60);

                // 6. 清理软件安装位置注册表信息
                string [] installLocationRegistryPaths = new string[] {
                @"SOFTWARE\Autodesk\AutoCAD\R23.1",
                @"SOFTWARE\Autodesk\AutoCAD Mechanical 2020",
                "SOFTWARE\\Autodesk\\AutoCAD Mechanical 2020\u007F- 简体中文(Simplified Chinese)",
                @"SOFTWARE\Autodesk\Autodesk Desktop App",
                @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion24.0",
                @"SOFTWARE\Autodesk\VaultQualified 2014",
                @"SOFTWARE\Autodesk\UPI2\{28B89EEF-3001-0000-0102-CF3F3A09B77D}",
                @"SOFTWARE\Autodesk\UPI2\{28B89EEF-3001-0804-1102-CF3F3A09B77D}",
                @"SOFTWARE\Autodesk\UPI2\{28B89EEF-3004-0000-5102-CF3F3A09B77D}",
                @"SOFTWARE\Autodesk\UPI2\{28B89EEF-3005-0000-0102-CF3F3A09B77D}",
                @"SOFTWARE\Autodesk\UPI2\{28B89EEF-3005-0000-3102-CF3F3A09B77D}",
                @"SOFTWARE\Autodesk\UPI2\{28B89EEF-3005-0804-1102-CF3F3A09B77D}",
                @"SOFTWARE\Autodesk\UPI2\{28B89EEF-3005-0804-2102-CF3F3A09B77D}"
            };
                foreach (var path in installLocationRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                // The same version keys also exist per user, so they are deleted from
                // HKEY_CURRENT_USER as well; this reaches only the account that runs the cleaner,
                // not other users' hives.
                string [] installLocationCurrentUserPaths = new string[] {
                @"SOFTWARE\Autodesk\AutoCAD\R23.1",
                @"SOFTWARE\Autodesk\Autodesk Mechanical\Desktop\24",
                @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion24.0"
            };
                foreach (var path in installLocationCurrentUserPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, path);
                }

                // These are Uninstall entries in the native registry view.
                // {26FB18F7-B553-430D-94F6-C2389A91235F} is also listed again under WOW6432Node
                // below, so both views lose it.
                string [] uninstallRegistryPaths = new string[] {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26FB18F7-B553-430D-94F6-C2389A91235F}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0000-0102-CF3F3A09B77D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0804-1102-CF3F3A09B77D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0000-5102-CF3F3A09B77D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3005-0000-0102-CF3F3A09B77D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3005-0000-3102-CF3F3A09B77D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3005-0804-1102-CF3F3A09B77D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3005-0804-2102-CF3F3A09B77D}",
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\AutoCAD Mechanical 2020\u007F- 简体中文(Simplified Chinese)"
            };
                foreach (var path in uninstallRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                // Keys under WOW6432Node are addressed by their literal path, reaching the 32-bit
                // registry view alongside the native keys removed above.
                string [] wow6432NodeRegistryPaths = new string[] {
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{093769E2-0281-4626-88B1-43180365CCDF}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{317D67F2-9027-4E85-9ED1-ADF4D765AE02}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{26FB18F7-B553-430D-94F6-C2389A91235F}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{D0194D24-57D6-4FC8-9B80-3B60BFEBA23A}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App",
                @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3001-0000-0102-CF3F3A09B77D}",
                @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3001-0804-1102-CF3F3A09B77D}",
                @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3004-0000-5102-CF3F3A09B77D}",
                @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3005-0000-0102-CF3F3A09B77D}",
                @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3005-0000-3102-CF3F3A09B77D}",
                @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3005-0804-1102-CF3F3A09B77D}",
                @"SOFTWARE\WOW6432Node\Autodesk\UPI2\{082F51CE-D023-4939-AAF9-8869A6F64686}"
            };
                foreach (var path in wow6432NodeRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                // S-1-5-18 is the LocalSystem account's SID, under which Windows Installer keeps
                // per-machine product data. These key names match the Classes\Installer\Products
                // list of stage 5, so each product is removed from both places.
                string [] userDataPaths = new string[] {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100300001020FCF3A3907BD7",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100340801120FCF3A3907BD7",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400300001520FCF3A3907BD7",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500300001020FCF3A3907BD7",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500300001320FCF3A3907BD7",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500340801120FCF3A3907BD7",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500340801220FCF3A3907BD7"
            };
                foreach (var path in userDataPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                // These Installer Products and Features keys are deleted from HKEY_CURRENT_USER,
                // not LocalMachine. The two lists use identical key names, one per subtree, and
                // should be edited together.
                string [] installerProductsPaths = new string[] {
                @"SOFTWARE\Microsoft\Installer\Products\2E96739018206264881B34813056CCFD",
                @"SOFTWARE\Microsoft\Installer\Products\2F76D713720958E4E91DDA4F7D56EA20",
                @"SOFTWARE\Microsoft\Installer\Products\42D4910D6D758CF4B908B306FBBE2AA3",
                @"SOFTWARE\Microsoft\Installer\Products\7F81BF62355BD034496F2C83A91932F5"
            };
                foreach (var path in installerProductsPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, path);
                }

                string [] installerFeaturesPaths = new string[] {
                @"SOFTWARE\Microsoft\Installer\Features\2E96739018206264881B34813056CCFD",
                @"SOFTWARE\Microsoft\Installer\Features\2F76D713720958E4E91DDA4F7D56EA20",
                @"SOFTWARE\Microsoft\Installer\Features\42D4910D6D758CF4B908B306FBBE2AA3",
                @"SOFTWARE\Microsoft\Installer\Features\7F81BF62355BD034496F2C83A91932F5"
            };
                foreach (var path in installerFeaturesPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, path);
                }

                // A single log line covers all six registry lists of stage 6.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

                updateProgress?.Invoke(70);

                // 7. 清理软件用户配置信息文件
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("GenuineService.exe");

                // Profile folders are read from the current user's Shell Folders key rather than
                // hard-coded, so relocated AppData folders are followed.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // Path.Combine throws on null, so a null lookup result is replaced with an empty
                // string; without this, the exception would reach the outer catch and skip every
                // later stage.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2020"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2020"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Inventor Server for AutoCAD 2020"));

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                updateProgress?.Invoke(80);

                // 8. 清理程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2020");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Mechanical 2020");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.06");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");

                // The profile path is built as C:\Users\<login name> instead of coming from the
                // registry. An empty name skips the delete, which would otherwise target
                // C:\Users\\Autodesk\Genuine Service.
                string currentUser = Environment.UserName;
                if (!string.IsNullOrEmpty(currentUser))
                {
                    DeleteDirectory($@"C:\Users\{currentUser}\Autodesk\Genuine Service");
                }

                // Plugin bundles for this release are removed from the 32-bit Program Files
                // folder.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager 2020.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps 2020.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                updateProgress?.Invoke(90);

                // 9. 清理公用文档文件
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Mechanical 2020");

                // 95 marks the end of the product-specific stages; the optional stage 10 reports
                // no progress of its own.
                updateProgress?.Invoke(95);

                // 10. 清理2020版本共享组件
                if (cleanSharedComponents)
                {
                    // The inner try keeps shared-component failures apart from the rest: an
                    // exception here is logged, and the run still reaches 100 through the normal
                    // path rather than through the outer catch.
                    if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2020版本共享组件");
                    try
                    {
                        // 10.1 卸载程序
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}");

                        // These three key names reappear in sharedComponentPaths2 in a different
                        // order, so both lists must change together.
                        string [] sharedComponentPaths1 = new string[] {
                        @"SOFTWARE\Classes\Installer\Products\15A2139B5B14D974F9277E44A8D298FA",
                        @"SOFTWARE\Classes\Installer\Products\889679E0357E18C4DB6934C43E501B67",
                        @"SOFTWARE\Classes\Installer\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5"
                    };
                        foreach (var path in sharedComponentPaths1)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, path);
                        }

                        string [] sharedComponentPaths2 = new string[] {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\15A2139B5B14D974F9277E44A8D298FA",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\889679E0357E18C4DB6934C43E501B67"
                    };
                        foreach (var path in sharedComponentPaths2)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, path);
                        }

                        string [] sharedComponentPaths3 = new string[] {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}"
                    };
                        foreach (var path in sharedComponentPaths3)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, path);
                        }

                        // Material Library entries for 2020 are removed both by GUID-named key and
                        // by display-name key in the 32-bit Uninstall view.
                        string [] sharedComponentPaths4 = new string[] {
                        @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{B9312A51-41B5-479D-9F72-E7448A2D89AF}",
                        @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{0E976988-E753-4C81-BD96-434CE305B176}",
                        @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2020",
                        @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2020"
                    };
                        foreach (var path in sharedComponentPaths4)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, path);
                        }

                        // These folders sit in shared locations such as Common Files, which is why
                        // they are removed only when cleanSharedComponents is true.
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2020");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2020Base");

                        // 10.2 清理Autodesk许可证
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                        if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理2020版本共享组件");
                    }
                    catch (Exception ex)
                    {
                        if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }

                // This is reached only when no uncaught exception occurred; on the failure path
                // the outer catch sets 100 instead.
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Mechanical 2020 异常：{ex.Message}");
                updateProgress?.Invoke(100);
            }
        }
    }
}
