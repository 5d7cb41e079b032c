/*
 * Removes what is left of an AutoCAD Architecture 2021 install in eleven fixed steps. It clears
 * the install folder named in the registry, Start menu folders, public desktop shortcuts and
 * file-association keys. It then clears Windows Installer and Uninstall registry entries, per-user
 * settings folders, program data and public documents, and optionally a set of shared 2021
 * components. Each step calls the class's DeleteDirectory, DeleteFile, DeleteRegistryKey,
 * GetRegistryValue and KillProcess helpers and then reports progress through the optional
 * delegates, rising from 10 to 100. Paths are read from the registry before the keys or folders
 * they point into are deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Architecture 2021 卸载清理实现
    /// </summary>
    public partial class AutoCADArchitectureCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole 2021 cleanup. Either delegate may be null, since every call to them is
        /// checked first, so a caller can pass null to run without logging or progress.
        /// cleanSharedComponents only controls step 11, and steps 1 to 10 run either way. Every
        /// exception is caught inside this method.
        /// </summary>
        private void CleanAutoCADArchitecture2021(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // An exception that escapes any step skips all later steps and lands in the catch at
            // the end. That catch logs ex.Message and still reports 100, so a progress display is
            // not left partly filled.
            try
            {
                // 第1轮：初始化
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Architecture 2021");
                }
                if (updateProgress != null)
                {
                    // Progress milestones are 10 after setup, then 10 more per step up to 90 after
                    // step 9, 95 after step 10 and 100 at the end. Step 10 reports progress but
                    // writes no log line.
                    updateProgress(10);
                }

                // 第2轮：清理程序安装目录
                string cadRootPath = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.0\ACAD-4104:804", "AcadLocation", logMessage);
                // The folder is deleted only when a non-empty path came back and IsRootDirectory
                // returns false for it. A missing or empty value skips this deletion.
                if (!string.IsNullOrEmpty(cadRootPath) && !IsRootDirectory(cadRootPath))
                {
                    DeleteDirectory(cadRootPath);
                }
                // This message depends only on the path being non-empty. It does not check the
                // root test above or whether DeleteDirectory succeeded.
                if (!string.IsNullOrEmpty(cadRootPath) && logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{cadRootPath}");
                }
                if (updateProgress != null)
                {
                    updateProgress(20);
                }

                // 第3轮：清理开始菜单相关信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2021 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                }
                if (updateProgress != null)
                {
                    updateProgress(30);
                }

                // 第4轮：清理桌面程序关联图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2021 (美国公制) - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                }
                if (updateProgress != null)
                {
                    updateProgress(40);
                }

                // 第5轮：清理文件打开方式关联信息
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, @"acad.4104.804");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, @"AutoCAD.Drawing.24");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");
                }
                if (updateProgress != null)
                {
                    updateProgress(50);
                }

                // 第6轮：清理主程序注册表
                var classesInstallerProducts = new List<string>
                {
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101400001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101440801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401400001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401400001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401400001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401400001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401440801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401440801220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401440801420FCF3A3907BD7"
                };
                // Each key in the list is deleted on its own in the LocalMachine hive. The same
                // nine key names are deleted again under the S-1-5-18 UserData branch further
                // down.
                foreach (var k in classesInstallerProducts)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, k);
                }
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                }
                if (updateProgress != null)
                {
                    updateProgress(60);
                }

                // 第7轮：清理软件安装位置注册表
                var autodeskHklm = new List<string>
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.0",
                    @"SOFTWARE\Autodesk\AutoCAD Architecture 2021 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\83",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App"
                };
                // This removes the HKLM R24.0 tree that step 2 read the install path from, along
                // with the product, content browser and desktop app keys.
                foreach (var k in autodeskHklm)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, k);
                }
                var autodeskHkcu = new List<string>
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.0"
                };
                // The same R24.0 path is also removed from HKEY_CURRENT_USER, which only reaches
                // the account this process runs under.
                foreach (var k in autodeskHkcu)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, k);
                }

                // User can be null, so the SID falls back to an empty string. The SID is used
                // below to build the per-user Installer UserData paths.
                string currentSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // These Uninstall entries sit in the native HKLM view: ten are named by GUID and
                // one by display name.
                var uninstallHklm = new List<string>
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0804-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A9005AC0-4AD8-4E84-B1F7-EE38BB6BCC2D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Architecture 2021 - 简体中文 (Simplified Chinese)"
                };
                foreach (var k in uninstallHklm)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, k);
                }
                // These paths spell out WOW6432Node, the branch that holds 32-bit Uninstall
                // entries on 64-bit Windows. They are still deleted through the LocalMachine hive
                // like the lists above.
                var uninstallHklm64 = new List<string>
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2CBD494D-0A3E-4CB3-AFB3-8CE1734613B0}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{54A00624-3EF9-49A2-92A9-7244EADD0212}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{DB92FEA7-F78C-469E-B138-E2303220F0C4}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                foreach (var k in uninstallHklm64)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, k);
                }

                // S-1-5-18 is the LocalSystem SID. These keys are the per-machine Installer
                // UserData records for the same nine key names removed from
                // Classes\Installer\Products above.
                var installerUserDataS18 = new List<string>
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101400001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101440801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401400001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401400001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401400001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401400001520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401440801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401440801220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401440801420FCF3A3907BD7"
                };
                foreach (var k in installerUserDataS18)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, k);
                }

                // With an empty SID the built path would collapse to "...\UserData\\Products\...",
                // so the whole block is skipped instead of deleting keys under that path.
                if (!string.IsNullOrEmpty(currentSid))
                {
                    // These four key names differ from the nine above. The same four are removed
                    // again from the current user's Installer Products and Features keys below.
                    var installerUserDataCurrent = new List<string>
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentSid + @"\Products\0CA5009A8DA448E41B7FEE83BBB6CCD2",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentSid + @"\Products\42600A459FE32A94299A2744AEDD2021",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentSid + @"\Products\7AEF29BDC87FE9641B832E0323020F4C",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentSid + @"\Products\D494DBC2E3A03BC4FA3BC81E3764310B"
                    };
                    foreach (var k in installerUserDataCurrent)
                    {
                        // The per-user UserData branch is stored under HKLM, so the hive here is
                        // LocalMachine even though the path carries the current user's SID.
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, k);
                    }
                }

                // These are the current user's Installer Products records for the same four key
                // names, deleted from HKEY_CURRENT_USER.
                var installerProductsHkcu = new List<string>
                {
                    @"SOFTWARE\Microsoft\Installer\Products\0CA5009A8DA448E41B7FEE83BBB6CCD2",
                    @"SOFTWARE\Microsoft\Installer\Products\42600A459FE32A94299A2744AEDD2021",
                    @"SOFTWARE\Microsoft\Installer\Products\7AEF29BDC87FE9641B832E0323020F4C",
                    @"SOFTWARE\Microsoft\Installer\Products\D494DBC2E3A03BC4FA3BC81E3764310B"
                };
                foreach (var k in installerProductsHkcu)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, k);
                }

                // These are the matching Features keys for the same four names, also deleted in
                // HKEY_CURRENT_USER. The log line after this loop covers all of step 7.
                var installerFeaturesHkcu = new List<string>
                {
                    @"SOFTWARE\Microsoft\Installer\Features\0CA5009A8DA448E41B7FEE83BBB6CCD2",
                    @"SOFTWARE\Microsoft\Installer\Features\42600A459FE32A94299A2744AEDD2021",
                    @"SOFTWARE\Microsoft\Installer\Features\7AEF29BDC87FE9641B832E0323020F4C",
                    @"SOFTWARE\Microsoft\Installer\Features\D494DBC2E3A03BC4FA3BC81E3764310B"
                };
                foreach (var k in installerFeaturesHkcu)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, k);
                }
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                }
                if (updateProgress != null)
                {
                    updateProgress(70);
                }

                // 第8轮：清理软件用户配置信息文件
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("AutodeskDesktopApp.exe");

                // Both paths come from the current user's Explorer Shell Folders key, which stores
                // expanded absolute paths. Both are read before any of the folders under them are
                // deleted.
                string localAppDataPath = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appDataPath = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // A null lookup becomes an empty string because Path.Combine throws
                // ArgumentNullException on a null argument. With an empty first part the result is
                // only the relative subpath, for example "Autodesk\ACA 2021".
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\ACA 2021"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\ACA 2021"));
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                }
                if (updateProgress != null)
                {
                    updateProgress(80);
                }

                // 第9轮：清理程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\ACA 2021");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2021");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.06");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager 2020.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps 2020.bundle");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                }
                if (updateProgress != null)
                {
                    updateProgress(90);
                }

                // 第10轮：清理公用文档
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Architecture 2021");
                if (updateProgress != null)
                {
                    updateProgress(95);
                }

                // 第11轮：清理2021版本共享组件
                if (cleanSharedComponents)
                {
                    if (logMessage != null)
                    {
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2021版本共享组件");
                    }
                    // A failure in any shared-component deletion is logged with its own message
                    // and swallowed, so control still reaches the final 100 report instead of the
                    // outer catch. Deletions in this block that come after the failing one are
                    // skipped. Steps 1 to 10 are already done by this point.
                    try
                    {
                        // These three keys sit under HKLM UPI2, and two of their GUIDs also appear
                        // as Uninstall keys further down this block.
                        var sharedUpi = new List<string>
                        {
                            @"SOFTWARE\Autodesk\UPI2\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                            @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}",
                            @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4117-0804-1102-CF3F3A09B77D}"
                        };
                        foreach (var k in sharedUpi)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, k);
                        }

                        var sharedInstallerProductsHklm = new List<string>
                        {
                            @"SOFTWARE\Classes\Installer\Products\06DF4776B4D775D4EB6572200AC77910",
                            @"SOFTWARE\Classes\Installer\Products\285DAFE61C682BA4795C02070D9BE080",
                            @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450",
                            @"SOFTWARE\Classes\Installer\Products\D90EF0F7D52E95C41AAABD7151F33C35"
                        };
                        foreach (var k in sharedInstallerProductsHklm)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, k);
                        }

                        // These are the same four key names as the shared
                        // Classes\Installer\Products list above, in a different order. The order
                        // has no effect because each delete runs on its own.
                        var sharedInstallerUserDataS18 = new List<string>
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D90EF0F7D52E95C41AAABD7151F33C35",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\06DF4776B4D775D4EB6572200AC77910",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\285DAFE61C682BA4795C02070D9BE080"
                        };
                        foreach (var k in sharedInstallerUserDataS18)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, k);
                        }

                        var sharedUninstallHklm = new List<string>
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}"
                        };
                        foreach (var k in sharedUninstallHklm)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, k);
                        }

                        // This branch is the WOW6432Node Uninstall list for the shared material
                        // libraries, named by GUID and by display name.
                        var sharedUninstallHklm64 = new List<string>
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6774FD60-7D4B-4D57-BE56-2702A07C9701}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6EFAD582-86C1-4AB2-97C5-2070D0B90E08}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2021",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2021"
                        };
                        foreach (var k in sharedUninstallHklm64)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, k);
                        }

                        // These folders span Program Files, Program Files (x86) and ProgramData on
                        // drive C:, and none of them come from registry lookups.
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2021");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2021Base");
                        if (logMessage != null)
                        {
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理2021版本共享组件");
                        }
                    }
                    catch (Exception shEx)
                    {
                        if (logMessage != null)
                        {
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{shEx.Message}");
                        }
                    }
                }

                // This runs after step 10, or after step 11 when the flag is set, whether or not
                // the shared-component cleanup failed.
                if (updateProgress != null)
                {
                    updateProgress(100);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not the exception type or stack trace.
                // Steps that finished before the failure stay done.
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Architecture 2021 异常：{ex.Message}");
                }
                if (updateProgress != null)
                {
                    updateProgress(100);
                }
            }
        }
    }
}
