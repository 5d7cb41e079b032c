/*
 * Removes what is left of an AutoCAD Mechanical 2021 Simplified Chinese install. It works through
 * fixed steps: the install folder found through the registry, Start menu folders, public desktop
 * shortcuts, file-association keys, Windows Installer and uninstall registry keys in the machine
 * and current-user hives, background processes, and per-user and ProgramData folders. Each group
 * of steps ends with a timestamped log line and a progress report. The progress values rise in
 * fixed steps from 10 to 100. When cleanSharedComponents is true, it also removes the 2021 shared
 * components, such as the licensing service files and material libraries. Both callbacks are
 * optional, and every call to them is null-checked.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Management;

namespace Norreren
{
    // AutoCAD Mechanical 清理器类
    public partial class AutoCADMechanicalCleaner : ICleaner
    {
        // 清理 AutoCAD Mechanical 2021（支持可选共享组件清理）
        private void CleanAutoCADMechanical2021(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // This outer try covers the whole sequence. An exception that reaches it skips every
            // step after the one that threw. The catch below still logs the error and reports 100.
            try
            {
                // logMessage may be null. Every log call in this method is guarded the same way,
                // so the cleanup runs the same with or without a logger.
                if (logMessage != null)
                {
                    // Every log line starts with the current time in 24-hour HH:mm:ss form, then
                    // the message text.
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Mechanical 2021", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    // Progress values are fixed milestones per step, not a measure of work done.
                    // They only grow: 10, 20, up to 90, then 95 and 100.
                    updateProgress(10);
                }

                // 清理软件安装目录
                string acadLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.0\ACAD-4105:804", "AcadLocation", logMessage);
                // The folder is deleted only when the AcadLocation value was found and
                // IsRootDirectory rejects it as a root. This keeps a value that points at a drive
                // root from being passed to DeleteDirectory.
                if (!string.IsNullOrEmpty(acadLocation) && !IsRootDirectory(acadLocation))
                {
                    DeleteDirectory(acadLocation);
                }
                // This message depends only on a location having been read. It is also written
                // when the root check skipped the deletion.
                if (!string.IsNullOrEmpty(acadLocation) && logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, acadLocation));
                }

                if (updateProgress != null)
                {
                    // Milestone 20, after the install-folder step.
                    updateProgress(20);
                }

                // 清理开始菜单相关信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Mechanical 2021 - 简体中文 (Simplified Chinese)");
                // Both Start menu folders sit under the all-users ProgramData path on drive C.
                // Per-user Start menu folders are not touched here.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    // Milestone 30, after the Start menu step.
                    updateProgress(30);
                }

                // 清理桌面软件关联的图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Mechanical 2021 - 简体中文 (Simplified Chinese).lnk");
                // These shortcuts are on the Public desktop, so they are the ones every user of
                // the machine sees.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(40);
                }

                // 清理文件文件打开方式的关联残留
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.4105.804");
                // These classes-root keys are the program ID and the drawing document class.
                // Removing them drops the file-open associations that the install registered.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.24");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理文件文件打开方式关联残留", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    // Milestone 50, after the file-association step.
                    updateProgress(50);
                }

                // 清理主程序注册表关联的信息
                string[] installerProductsKeys = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101400001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101440801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401400001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501400001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501400001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501440801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501440801220FCF3A3907BD7"
                };
                // Windows Installer keeps product codes in packed form. The first group is
                // reversed, the next two groups are reversed, and the rest is swapped pairwise.
                // For example, {28B89EEF-4101-0000-0102-CF3F3A09B77D} becomes FEE98B82 1014 0000
                // 1020 FCF3A3907BD7, which is the first key here. These seven keys match the seven
                // UPI2 and Uninstall GUIDs below.
                foreach (var key in installerProductsKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    // Milestone 60, after the Installer\Products keys.
                    updateProgress(60);
                }

                // 清理软件安装位置的注册表信息
                string[] autocad2021MechInstallLocations = new string[]
                {
                    // AutoCAD Mechanical 2021
                    @"SOFTWARE\Autodesk\AutoCAD\R24.0",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2021",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2021 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion25.0",
                    @"SOFTWARE\Autodesk\VaultQualified 2014",
                    @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4101-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4101-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4104-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4105-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4105-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4105-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4105-0804-2102-CF3F3A09B77D}"
                };
                string[] autocad2021MechInstallLocationsUser = new string[]
                {
                    // AutoCAD Mechanical 2021
                    @"SOFTWARE\Autodesk\AutoCAD\R24.0",
                    @"SOFTWARE\Autodesk\Autodesk Mechanical\Desktop\25",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion25.0"
                };
                // The HKLM list deletes the whole R24.0 branch. That branch includes the
                // ACAD-4105:804 subkey where AcadLocation was read. So the install folder has to
                // be looked up before this loop runs.
                foreach (var key in autocad2021MechInstallLocations)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // The same R24.0 path is also deleted under HKEY_CURRENT_USER. This removes
                // per-user settings only for the account running the cleaner.
                foreach (var key in autocad2021MechInstallLocationsUser)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                // 清理卸载信息注册表项
                string[] autocad2021MechProgramFiles = new string[]
                {
                    // AutoCAD Mechanical 2021
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4105-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4105-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4105-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4105-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A9005AC0-4AD8-4E84-B1F7-EE38BB6BCC2D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Mechanical 2021 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2CBD494D-0A3E-4CB3-AFB3-8CE1734613B0}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{54A00624-3EF9-49A2-92A9-7244EADD0212}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{DB92FEA7-F78C-469E-B138-E2303220F0C4}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                // These Uninstall entries are the ones shown in the installed-programs list. Some
                // paths name the WOW6432Node branch directly, to reach entries written by 32-bit
                // installers.
                foreach (var key in autocad2021MechProgramFiles)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // 清理 Windows Installer 注册表项
                string[] autocad2021MechInstallerFiles = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101400001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101440801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401400001520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501400001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501400001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501440801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501440801220FCF3A3907BD7"
                };
                // S-1-5-18 is the LocalSystem SID, under which Windows Installer records
                // per-machine installs. The packed codes are the same seven used for
                // Installer\Products above.
                foreach (var key in autocad2021MechInstallerFiles)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // These are per-user packed product codes. For example,
                // 0CA5009A8DA448E41B7FEE83BBB6CCD2 unpacks to
                // {A9005AC0-4AD8-4E84-B1F7-EE38BB6BCC2D}, which also appears in the Uninstall list
                // above.
                string[] autocad2021MechInstallerFilesUser = new string[]
                {
                    @"SOFTWARE\Microsoft\Installer\Products\0CA5009A8DA448E41B7FEE83BBB6CCD2",
                    @"SOFTWARE\Microsoft\Installer\Products\42600A459FE32A94299A2744AEDD2021",
                    @"SOFTWARE\Microsoft\Installer\Products\7AEF29BDC87FE9641B832E0323020F4C",
                    @"SOFTWARE\Microsoft\Installer\Products\D494DBC2E3A03BC4FA3BC81E3764310B"
                };
                foreach (var key in autocad2021MechInstallerFilesUser)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                // The Features keys use the same four packed codes as the Products list just
                // above. Both are removed, so no half-registered product is left for this user.
                string[] autocad2021MechInstallFeatures = new string[]
                {
                    @"SOFTWARE\Microsoft\Installer\Features\0CA5009A8DA448E41B7FEE83BBB6CCD2",
                    @"SOFTWARE\Microsoft\Installer\Features\42600A459FE32A94299A2744AEDD2021",
                    @"SOFTWARE\Microsoft\Installer\Features\7AEF29BDC87FE9641B832E0323020F4C",
                    @"SOFTWARE\Microsoft\Installer\Features\D494DBC2E3A03BC4FA3BC81E3764310B"
                };
                foreach (var key in autocad2021MechInstallFeatures)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }                
                // The AppDataLow branch holds low-integrity per-user data. Its R24.0 key is
                // separate from the HKCU R24.0 key deleted earlier.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R24.0");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    // Milestone 70, after all registry cleanup.
                    updateProgress(70);
                }

                // 强制关闭占用程序的后台进程（避免手动关闭时，残留引起不必要的一些问题）
                KillProcess("AdAppMgrSvc.exe");
                // These processes are ended before the user-folder and program-folder deletions
                // below. This way their files are less likely to be held open while being deleted.
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("GenuineService.exe");
                
                // The Explorer Shell Folders values give the current user's local and roaming
                // AppData paths. Both are read from HKEY_CURRENT_USER, so only the running
                // account's folders are found.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // 清理软件用户配置信息文件目录
                DeleteDirectory(System.IO.Path.Combine(localAppData ?? string.Empty, "Autodesk\\AutoCAD Mechanical 2021"));
                // A missing value is turned into an empty string because Path.Combine throws
                // ArgumentNullException on null. Each combined path is then passed to
                // DeleteDirectory.
                DeleteDirectory(System.IO.Path.Combine(localAppData ?? string.Empty, "Autodesk\\Autodesk Desktop App"));
                DeleteDirectory(System.IO.Path.Combine(localAppData ?? string.Empty, "Autodesk\\Genuine Autodesk Service"));
                DeleteDirectory(System.IO.Path.Combine(appData ?? string.Empty, "Autodesk\\AutoCAD Mechanical 2021"));
                DeleteDirectory(System.IO.Path.Combine(appData ?? string.Empty, "Autodesk\\Autodesk Desktop App"));
                DeleteDirectory(System.IO.Path.Combine(appData ?? string.Empty, "Autodesk\\Inventor Server for AutoCAD 2021"));
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    // Milestone 80, after the user profile folders.
                    updateProgress(80);
                }

                // 清理程序数据的残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2021");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Mechanical 2021");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.07");
                // Local AppData is read again here rather than reusing localAppData. Unlike the
                // calls above, this deletion is skipped when the value is null or empty.
                string genuineServiceLocalAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                if (!string.IsNullOrEmpty(genuineServiceLocalAppData))
                {
                    DeleteDirectory(System.IO.Path.Combine(genuineServiceLocalAppData, "Programs\\Autodesk\\Genuine Service"));
                }
                // These are hard-coded paths under the 32-bit Program Files folder on drive C.
                // They hold the desktop app and the AppManager and FeaturedApps plugin bundles.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager 2020-2021.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps 2020-2021.bundle");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    // Milestone 90, after the ProgramData and Program Files leftovers.
                    updateProgress(90);
                }

                // Removes the product folder under the Public Documents folder shared by all
                // users.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Mechanical 2021");

                if (updateProgress != null)
                {
                    // Milestone 95 is reported before the optional shared-component step, so the
                    // last 5 percent covers that step.
                    updateProgress(95);
                }

                // 根据选项决定是否清理共享组件
                if (cleanSharedComponents)
                {
                    // 清理共享组件
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2021版本共享组件", DateTime.Now));
                    }
                    // This inner try keeps a failure in shared-component cleanup apart. Its
                    // exception is logged with its own message and does not reach the outer catch,
                    // so the method still goes on to report 100 normally.
                    try
                    {
                        // 清理注册表项
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}");

                        // Packed product codes for the shared components. For example,
                        // 060BB159053139C4DB389D665CD10450 unpacks to
                        // {951BB060-1350-4C93-BD83-D966C51D4005}, the same GUID as the UPI2 key
                        // just removed and the first Uninstall entry below.
                        string[] autocad2021MechSharedComponentsFiles = new string[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\06DF4776B4D775D4EB6572200AC77910",
                            @"SOFTWARE\Classes\Installer\Products\285DAFE61C682BA4795C02070D9BE080",
                            @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450"
                        };
                        foreach (var key in autocad2021MechSharedComponentsFiles)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        string[] autocad2021MechSharedComponentsInstallerFiles = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\06DF4776B4D775D4EB6572200AC77910",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\285DAFE61C682BA4795C02070D9BE080"
                        };
                        // The same three packed codes, removed from the LocalSystem Installer
                        // UserData branch, as was done for the main product.
                        foreach (var key in autocad2021MechSharedComponentsInstallerFiles)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        string[] autocad2021MechSharedComponentsProgramFiles = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6774FD60-7D4B-4D57-BE56-2702A07C9701}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6EFAD582-86C1-4AB2-97C5-2070D0B90E08}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2021",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2021"
                        };
                        // The shared components' Uninstall entries, including the 2021 Material
                        // Library ones. These are registered in both the native and WOW6432Node
                        // views.
                        foreach (var key in autocad2021MechSharedComponentsProgramFiles)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        //清理文件目录
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2021");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2021Base");
                        // The licensing service is stopped and its agent process ended before the
                        // AdskLicensing folders are deleted. The order matters because files in
                        // use by a running service or process may not be deletable.
                        StopService(@"AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                        if (logMessage != null)
                        {
                            logMessage(string.Format("[{0:HH:mm:ss}] 已清理2021版本共享组件", DateTime.Now));
                        }
                    }
                    catch (Exception ex)
                    {
                        if (logMessage != null)
                        {
                            logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                        }
                    }
                }

                // 100 is reported both when shared components are skipped and after they are
                // processed, including when that step failed inside its own try.
                if (updateProgress != null)
                {
                    updateProgress(100);
                }
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Mechanical 2021 异常：{1}", DateTime.Now, ex.Message));
                }
                // In the failure path, progress is still set to 100 so a caller waiting for
                // completion sees the run finish. The log message is the only sign that the run
                // failed.
                if (updateProgress != null)
                {
                    updateProgress(100);
                }
            }
        }
    }
}
