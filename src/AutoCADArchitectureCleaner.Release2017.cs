/*
 * Removes what one 2017 product release leaves on a Windows machine: its install and companion
 * folders (paths read from the registry), Start menu and public desktop shortcuts,
 * file-association keys, Windows Installer product, feature and uninstall entries in both the
 * machine and current-user hives, two running processes, per-user profile folders and shared
 * program data. The single method works through these groups in a fixed order. It reports percent
 * progress through the optional updateProgress callback and timestamped lines through the optional
 * logMessage callback. It relies on the class's DeleteDirectory, DeleteFile, DeleteRegistryKey,
 * GetRegistryValue, IsRootDirectory and KillProcess helpers. An outer try/catch turns any
 * exception into a log line plus a final 100 report, and an inner one keeps shared-component
 * failures from skipping that report.
 */
using System;
using System.IO;
using System.Security.Principal;

namespace Norreren {
    /// <summary>
    /// AutoCAD Architecture专用清理器
    /// </summary>
    public partial class AutoCADArchitectureCleaner : ICleaner
    {
        /// <summary>
        /// 清理AutoCAD Architecture 2017残留
        /// </summary>
        private void CleanAutoCADArchitecture2017(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Every step runs inside this one try block, so an exception from any helper abandons
            // all remaining steps. The catch at the end still logs and reports 100, so a caller
            // watching progress always sees completion.
            try
            {
                // Each log line starts with the local time in 24-hour hours, minutes and seconds,
                // so a call at 2:05:09 PM yields "[14:05:09] …". Both callbacks may be null, and
                // every call site checks before invoking.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Architecture 2017");

                // Progress values are percentages: 10 marks the start, then 20 through 90 in steps
                // of ten, then 95 and 100.
                if (updateProgress != null)
                    updateProgress(10);
                
                // 1. 安全删除软件安装目录
                string installPath = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R21.0\ACAD-0004:804", "AcadLocation", logMessage);
                // Deletion runs only when a non-empty value was found and IsRootDirectory reports
                // false, so a missing value or one naming a drive root leaves the disk untouched.
                // This read has to come before the install-location pass below, which deletes the
                // key it comes from.
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                {
                    DeleteDirectory(installPath);
                }

                // 删除ReCap 360安装目录
                string recapPath = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360\R3.0\ProductSpecific", "InstallLocation", logMessage);
                // Uses the same guard as the install directory. This value's parent key is also
                // removed in the install-location pass below, so it too must be read first.
                if (!string.IsNullOrEmpty(recapPath) && !IsRootDirectory(recapPath))
                {
                    DeleteDirectory(recapPath);
                }

                if (!string.IsNullOrEmpty(installPath) && logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installPath}");

                // 20 marks the end of the registry-derived directory deletions.
                if (updateProgress != null)
                    updateProgress(20);

                // 按照卸载脚本删除开始菜单项目
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2017 - 简体中文 (Simplified Chinese)");
                // The all-users Start menu location is written out literally. Single shortcut
                // files go through DeleteFile, while whole menu folders go through
                // DeleteDirectory.
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 360");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                if (updateProgress != null)
                    updateProgress(30);

                // 按照卸载脚本删除桌面快捷方式
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2017 (美国公制) - 简体中文 (Simplified Chinese).lnk");
                // The shortcuts sit on the public desktop shared by all accounts, so one pass
                // covers every user's desktop view.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 360.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                if (updateProgress != null)
                    updateProgress(40);

                // 按照卸载脚本删除文件关联
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot,
                    @"acad.0004.804");
                // ClassesRoot subkeys are given relative to the hive root: one for the program
                // identifier and one for the drawing file type.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot,
                    @"AutoCAD.Drawing.21");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");
                if (updateProgress != null)
                    updateProgress(50);

                // 按照卸载脚本清理安装组件注册表信息
                string[] installerProducts = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\D2088577684938849972CCCA63A6B34A",
                    @"SOFTWARE\Classes\Installer\Products\0E76A672BE1772845B7FA2FC20CBA1B5",
                    @"SOFTWARE\Classes\Installer\Products\448F00685AA9E2146B2F9F6CBCFC2D86",
                    @"SOFTWARE\Classes\Installer\Products\9407F0F5000033011020376AADD3F76A",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100000001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100040801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400000001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400000001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400000001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400000001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400040801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400040801220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400040801420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4"
                };

                // There are fourteen packed Windows Installer product codes under the machine-wide
                // Classes\Installer\Products key. Twelve of them reappear below under the
                // LocalSystem user's UserData key, because Windows Installer records each product
                // in both places.
                foreach (string regPath in installerProducts)
                {
                    // Each key is removed from the LocalMachine hive. Keys that are already absent
                    // flow through DeleteRegistryKey like any other entry.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, regPath);
                }

                // 清理主程序注册表信息
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");

                // 60 is reported once the association and installer-product keys are done.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                if (updateProgress != null)
                    updateProgress(60);

                // 按照卸载脚本清理软件安装位置注册表信息
                string[] installLocationPaths = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R21.0",
                    @"SOFTWARE\Autodesk\AutoCAD Architecture 2017 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\79",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2017",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App"
                };

                // The first key here is the one the install path was read from at the top, which
                // is why that read comes first.
                foreach (string regPath in installLocationPaths)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, regPath);
                }

                // The current user's hive repeats three of the machine-wide subkey paths. Only the
                // account running the cleaner is affected.
                string[] userInstallLocationPaths = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R21.0",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2017",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360"
                };

                foreach (string regPath in userInstallLocationPaths)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, regPath);
                }

                // 清理Windows安装程序卸载注册表信息
                string[] uninstallPaths = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{276A67E0-71EB-4827-B5F7-2ACF02BC1A5B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0804-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5F0F7049-0000-1033-0102-73A6DA3D7FA6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7758802D-9486-4883-9927-CCAC366A3BA4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 7.2.3.1800",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Architecture 2017 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2017 Add-in 64 bit",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360"
                };

                // There are sixteen Uninstall entries, mixing braced product-code GUID keys and
                // plain display-name keys. Windows lists programs under both forms.
                foreach (string regPath in uninstallPaths)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, regPath);
                }

                string[] wow64UninstallPaths = new[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{063925DB-9D8C-48E2-8F04-1B7038B6C783}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{27C15055-713B-4D0E-881F-19598A2DFD59}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8600F844-9AA5-412E-B6F2-F9C6CBCFD268}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C0954809-F5DC-426C-847E-8409DE14E4C0}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };

                // On 64-bit Windows, WOW6432Node is where 32-bit installers' entries land. Opening
                // the LocalMachine hive with an explicit WOW6432Node path reaches them directly.
                foreach (string regPath in wow64UninstallPaths)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, regPath);
                }

                // 清理安装产品注册表
                string[] installProductPaths = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E76A672BE1772845B7FA2FC20CBA1B5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\448F00685AA9E2146B2F9F6CBCFC2D86",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9407F0F5000033011020376AADD3F76A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100000001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100040801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400000001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400000001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400000001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400000001520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400040801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400040801220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400040801420FCF3A3907BD7"
                };

                // S-1-5-18 is the well-known LocalSystem SID, under which per-machine
                // installations keep their Installer UserData product records.
                foreach (string regPath in installProductPaths)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, regPath);
                }

                // 清理特定用户产品注册表
                string currentUserSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // The SID is the process token's user in string form (for example
                // "S-1-5-21-…-1001"). When User is null, the empty fallback makes this block skip,
                // so no path is built with a missing SID segment.
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // These three per-user product records live in the LocalMachine hive under the
                    // user's SID. Their Products and Features counterparts below are in the
                    // CurrentUser hive.
                    string[] userSpecificProducts = new[]
                    {
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\55051C72B317E0D488F19195A8D2DF95",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\9084590CCD5FC62448E74890ED414E0C",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\BD529360C8D92E84F840B107836B7C38"
                    };

                    foreach (string regPath in userSpecificProducts)
                    {
                        // Uses LocalMachine rather than CurrentUser, because Installer's UserData
                        // tree is stored machine-wide even for per-user data.
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, regPath);
                    }
                }

                // 清理安装程序产品注册表
                string[] installerProductPaths = new[]
                {
                    @"SOFTWARE\Microsoft\Installer\Products\55051C72B317E0D488F19195A8D2DF95",
                    @"SOFTWARE\Microsoft\Installer\Products\9084590CCD5FC62448E74890ED414E0C",
                    @"SOFTWARE\Microsoft\Installer\Products\BD529360C8D92E84F840B107836B7C38"
                };

                // These are the same three codes as the SID block, but this loop runs even when
                // the SID could not be read.
                foreach (string regPath in installerProductPaths)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, regPath);
                }

                // 清理安装功能注册表
                string[] installerFeaturePaths = new[]
                {
                    @"SOFTWARE\Microsoft\Installer\Features\55051C72B317E0D488F19195A8D2DF95",
                    @"SOFTWARE\Microsoft\Installer\Features\9084590CCD5FC62448E74890ED414E0C",
                    @"SOFTWARE\Microsoft\Installer\Features\BD529360C8D92E84F840B107836B7C38"
                };

                // The Features keys for the same three codes are removed last, completing the
                // per-user Installer registration cleanup.
                foreach (string regPath in installerFeaturePaths)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, regPath);
                }

                // 70 is reported once every registry pass except the optional shared-component one
                // is done.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                if (updateProgress != null)
                    updateProgress(70);

                // 按照卸载脚本强制结束程序进程
                KillProcess("AdAppMgrSvc.exe");
                // Process termination comes before the folder deletions below, since Windows
                // generally refuses to delete files a running process still holds open.
                KillProcess("AutodeskDesktopApp.exe");

                // 按照卸载脚本删除用户文件夹残留
                string localAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Both folders are read from the current user's Shell Folders key, so profile
                // cleanup reaches only the account running the cleaner.
                string appData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // 删除残留的指定目录
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ACA 2017"));
                // The null fallback keeps Path.Combine from throwing ArgumentNullException when a
                // Shell Folders value could not be read.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\ACA 2017"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                // 80 is reported after the per-user roaming and local profile folders.
                if (updateProgress != null)
                    updateProgress(80);

                // 按照卸载脚本删除程序数据残留
                DeleteDirectory(@"C:\ProgramData\Autodesk\ACA 2017");
                // All program-data and Program Files paths are literal. They include shared
                // Autodesk-wide folders such as the 32-bit ApplicationPlugins directory, and these
                // are removed whether or not cleanSharedComponents is set.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2017");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap 360");
                DeleteDirectory(@"C:\ProgramData\Autodesk\BIM 360");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\AutoCAD2017Addin.bundle");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.03");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2017 2017");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                // 90 is reported after program data; only the public-documents folder and the
                // optional shared step remain.
                if (updateProgress != null)
                    updateProgress(90);

                // 清理公共文档
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Architecture 2017");

                // When cleanSharedComponents is false, progress jumps straight from 95 to 100.
                if (updateProgress != null)
                    updateProgress(95);

                // 清理2017版本共享组件（如果用户选择）
                if (cleanSharedComponents)
                {
                    // The shared-component pass runs only when the caller passes true. It covers
                    // material-library registrations and folders tied to the 2017 release.
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2017版本共享组件");

                    // This inner try catches its own failures, logs them with a separate message
                    // and then continues to the final 100 report. Those failures never reach the
                    // outer catch.
                    try
                    {
                        // 清理2017版本的UPI2共享材料库
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine,
                            @"SOFTWARE\Autodesk\UPI2\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}");

                        // 清理2017材料库安装注册表
                        string[] materialInstallerPaths = new[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4",
                            @"SOFTWARE\Classes\Installer\Products\537F9BF8C46D1994D819C4DDBAA1DBEE",
                            @"SOFTWARE\Classes\Installer\Products\14DE2DE85544D94499C357C13009989B",
                            @"SOFTWARE\Classes\Installer\Products\34CBFBF32889AF349B97D2359876743B"
                        };

                        // The first of these four codes is also in the main installer-products
                        // list, so that key is targeted on every run. The other three are removed
                        // only with the flag.
                        foreach (string path in materialInstallerPaths)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, path);
                        }

                        string[] materialUserPaths = new[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F85EF6BE67582724BBC9B6749DDEAFD4",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\537F9BF8C46D1994D819C4DDBAA1DBEE",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\14DE2DE85544D94499C357C13009989B",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\34CBFBF32889AF349B97D2359876743B"
                        };

                        foreach (string regPath in materialUserPaths)
                        {
                            // These are the LocalSystem UserData records for the same four
                            // material-library codes, mirroring the Classes\Installer pairing used
                            // in the main pass.
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, regPath);
                        }

                        // 清理2017材料库卸载信息
                        string[] material2017UninstallPaths = new[]
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2017",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2017",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2017"
                        };

                        // The three material-library Uninstall entries are keyed by display name
                        // under the 32-bit view.
                        foreach (string regPath in material2017UninstallPaths)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, regPath);
                        }

                        // 清理2017材料库文件夹
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2017");
                        // Both folders sit under the 32-bit Common Files tree, one for the 2017
                        // library and one for its base textures.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Base");

                        if (logMessage != null)
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理2017版本共享组件");
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged; the type and stack trace are
                        // dropped.
                        if (logMessage != null)
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }

                // On the normal path this is the final report, reached whether the shared pass
                // ran, was skipped or failed inside its own try.
                if (updateProgress != null)
                    updateProgress(100);

            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown, so a caller cannot tell failure from success except
                // through the log line. Any steps after the throwing call are silently skipped.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Architecture 2017 异常：{ex.Message}");
                if (updateProgress != null)
                    updateProgress(100);
            }
        }
    }
}
