/*
 * Removes what is left on a Windows machine after the 2019 release of the mechanical package and
 * its companion apps: install folders, Start Menu groups, desktop shortcuts, file-type
 * registrations, Windows Installer and uninstall registry keys, per-user profile folders and
 * shared data. The one method runs eleven stages in a fixed order and reports 10, 20, … 95, then
 * 100 through the progress callback, with one log line per stage. Path lookups, deletions and
 * process termination go through the class's shared helpers. The shared-component stage only runs
 * when the caller asks for it.
 */
namespace Norreren
{
    using System;
    using System.IO;

    // AutoCAD Mechanical 清理类
    public partial class AutoCADMechanicalCleaner : ICleaner
    {
        #region AUTODESK FILES AND REGISTRY CLEANUP
        // 清理 AutoCAD Mechanical 2019
        private void CleanAutoCADMechanical2019(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer catch means the first exception ends every later stage at once. Each
            // callback is invoked with ?., so a null progress or log delegate is allowed.
            try
            {
                // 记录当前版本
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Mechanical 2019");

                // 阶段 1: 初始化 (10%)
                updateProgress?.Invoke(10);

                // 清理 AutoCAD
                string autocadInstallPath = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R23.0\ACAD-2005:804", "AcadLocation", logMessage);
                // The install path is read from the registry before any registry key is deleted.
                // Stage 6 removes the whole R23.0 key, so this lookup would return nothing if it
                // ran afterwards.
                if (!string.IsNullOrEmpty(autocadInstallPath) && !IsRootDirectory(autocadInstallPath))
                {
                    // A path that is empty or is a drive root never reaches DeleteDirectory. The
                    // same guard wraps the two lookups below.
                    DeleteDirectory(autocadInstallPath);
                }

                // 清理 Recap360
                string recap360InstallPath = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R5.0\ProductSpecific", "InstallLocation", logMessage);
                // Read from HKLM for the capture app's product key. The value is deleted here, and
                // its parent key is removed later in stage 6.
                if (!string.IsNullOrEmpty(recap360InstallPath) && !IsRootDirectory(recap360InstallPath))
                {
                    DeleteDirectory(recap360InstallPath);
                }

                // 清理 ReCapPhoto
                string recapPhotoInstallPath = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap Photo\R1.0\ProductSpecific", "InstallLocation", logMessage);
                // Same pattern as above, for the photo variant's ProductSpecific key.
                if (!string.IsNullOrEmpty(recapPhotoInstallPath) && !IsRootDirectory(recapPhotoInstallPath))
                {
                    DeleteDirectory(recapPhotoInstallPath);
                }

                // 记录程序安装目录信息
                if (!string.IsNullOrEmpty(autocadInstallPath))
                {
                    // Only the main install path gets a log line. The two companion paths are
                    // removed silently. The message depends only on the path being non-empty, not
                    // on the root check above.
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{autocadInstallPath}");
                }

                // 阶段 2: 开始菜单清理 (20%)
                updateProgress?.Invoke(20);
                // Fixed all-users Start Menu folders on drive C:. The localized folder names must
                // match the installed language exactly, or nothing is removed.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Mechanical 2019 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap Photo");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");

                // 阶段 3: 桌面图标清理 (30%)
                updateProgress?.Invoke(30);
                // Shortcuts on the Public desktop, so they are removed for every user. Per-user
                // desktops are not touched.
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Mechanical 2019 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap Photo.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

                // 阶段 4: 文件关联清理 (40%)
                updateProgress?.Invoke(40);
                // Both names are top-level keys under HKEY_CLASSES_ROOT. They remove the ProgID
                // registrations that link drawing files to this release.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "acad.2005.804");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "AutoCAD.Drawing.23");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");

                // 阶段 5: 主程序注册表清理 (50%)
                updateProgress?.Invoke(50);
                // Eleven Windows Installer product entries under HKLM\SOFTWARE\Classes. Ten of
                // them are repeated in the S-1-5-18 list below. The first one is repeated in the
                // shared-component stage, so it is removed here even when cleanSharedComponents is
                // false.
                var installProducts = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0",
                    @"SOFTWARE\Classes\Installer\Products\019FDE050000330110203E1D81ECE2AE",
                    @"SOFTWARE\Classes\Installer\Products\0C9AF4E0000033011020B1A3F7513D70",
                    @"SOFTWARE\Classes\Installer\Products\C83CB8444562DC84BB345FA97358A4E3",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100200001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100240801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400200001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82500200001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82500200001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82500240801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82500240801220FCF3A3907BD7"
                };
                // The keys are deleted one at a time in array order. One failing key raises into
                // the outer catch and stops the rest of the run.
                foreach (var product in installProducts)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, product);
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

                // 阶段 6: 软件安装位置注册表清理 (60%)
                updateProgress?.Invoke(60);
                // Eight vendor keys under HKLM. Deleting the R23.0 key here is why the install
                // location had to be read first, at the top of the method.
                var softwareKeys = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R23.0",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2019",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2019 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360",
                    @"SOFTWARE\Autodesk\Autodesk ReCap Photo",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD 2019",
                    @"SOFTWARE\Autodesk\VaultQualified 2014"
                };
                foreach (var key in softwareKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }
                // These are per-user keys under HKCU. They only affect the account running the
                // process, not other profiles on the machine.
                var softwareKeysHKCU = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R23.0",
                    @"SOFTWARE\Autodesk Mechanical\Desktop\23",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360",
                    @"SOFTWARE\Autodesk\Autodesk ReCap Photo",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD 2019"
                };
                foreach (var key in softwareKeysHKCU)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, key);
                }
                // Thirteen entries in the 64-bit uninstall list, keyed both by GUID and by display
                // name. Removing them stops the products showing in the installed-programs list.
                var uninstallKeys = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0E4FA9C0-0000-1033-0102-1B3A7F15D307}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2001-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2001-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2004-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2005-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2005-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2005-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2005-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{50EDF910-0000-1033-0102-E3D118CE2EEA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Mechanical 2019 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap Photo"
                };
                foreach (var key in uninstallKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }
                // The WOW6432Node path is given literally, so these four are the 32-bit uninstall
                // entries, reached through the LocalMachine hive.
                var uninstallKeysWoW6432Node = new[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{448BC38C-2654-48CD-BB43-F59A37854A3E}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{79F5747D-A961-4CCD-88B0-41F004D79AEB}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C1BF29A7-2D9E-4E8D-A3C1-02F6B20B8AB7}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                foreach (var key in uninstallKeysWoW6432Node)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }

                // 查询当前用户 SID，处理 Installer 相关键
                string currentUserSid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // GetCurrent().User can be null, and the ?? turns that into an empty string. In
                // that case all four groups below are skipped, including the S-1-5-18 group, which
                // does not use the SID at all.
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // 批量处理 LocalMachine 下 UserData\S-1-5-18 的 Products 键
                    foreach (var key in new[]
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\019FDE050000330110203E1D81ECE2AE",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0C9AF4E0000033011020B1A3F7513D70",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C83CB8444562DC84BB345FA97358A4E3",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100200001020FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100240801120FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400200001520FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500200001020FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500200001320FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500240801120FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500240801220FCF3A3907BD7"
                    })
                    {
                        // S-1-5-18 is the well-known LocalSystem SID, under which per-machine
                        // installs keep their Installer UserData. The list matches stage 5's
                        // product list minus its first entry.
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                    }

                    // 批量处理 LocalMachine 下 UserData\currentSid 的 Products 键
                    foreach (var key in new[]
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\7A92FB1CE9D2D8E43A1C206F2BB0A87B",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\D7475F97169ADCC4880B140F407DA9BE"
                    })
                    {
                        // The SID is joined into the path between UserData\ and \Products. For
                        // example, SID S-1-5-21-1-2-3-1001 gives
                        // …\UserData\S-1-5-21-1-2-3-1001\Products\7A92…. These are per-user
                        // installs for the account that runs the cleaner.
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                    }

                    // 批量处理 CurrentUser 下 Installer\Products 键
                    foreach (var key in new[]
                    {
                        @"SOFTWARE\Microsoft\Installer\Products\7A92FB1CE9D2D8E43A1C206F2BB0A87B",
                        @"SOFTWARE\Microsoft\Installer\Products\D7475F97169ADCC4880B140F407DA9BE"
                    })
                    {
                        // These are the same two product codes as the SID-scoped group above. Here
                        // they are removed from the HKCU side of the Installer registration.
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, key);
                    }

                    // 批量处理 CurrentUser 下 Installer\Features 键
                    foreach (var key in new[]
                    {
                        @"SOFTWARE\Microsoft\Installer\Features\7A92FB1CE9D2D8E43A1C206F2BB0A87B",
                        @"SOFTWARE\Microsoft\Installer\Features\D7475F97169ADCC4880B140F407DA9BE"
                    })
                    {
                        // Feature keys for the same two products. With Products and UserData
                        // already removed, nothing is left for these two under this user.
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, key);
                    }
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

                // 阶段 7: 残留进程和配置文件清理 (70%)
                updateProgress?.Invoke(70);
                // The two desktop-app processes are ended before their folders are deleted, so
                // files they have open do not block the deletions in stages 7 and 8.
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("AutodeskDesktopApp.exe");
                // The folder locations come from the current user's Explorer Shell Folders values,
                // not from environment variables. If a value is null, ?? string.Empty below turns
                // it into an empty base for Path.Combine.
                string cmLocalAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string cmAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // Path.Combine with an empty first argument returns just the relative second part.
                // It is not rooted at the profile in that case.
                DeleteDirectory(Path.Combine(cmLocalAppData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2019"));
                DeleteDirectory(Path.Combine(cmLocalAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(cmAppData ?? string.Empty, @"Autodesk\AMECH_PP\2019"));
                DeleteDirectory(Path.Combine(cmAppData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2019"));
                DeleteDirectory(Path.Combine(cmAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(cmAppData ?? string.Empty, @"Autodesk\Inventor Server for AutoCAD 2019 2019"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                // 阶段 8: 公共文件和程序数据清理 (80%)
                updateProgress?.Invoke(80);
                // Machine-wide data under ProgramData and Program Files, deleted whatever the
                // install path lookup found. The Program Files folders are the desktop app, sync
                // service and plugin bundles.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AMECH_PP\2019");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2019");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Mechanical 2019");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.05");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                // 阶段 9: 用户文档数据清理 (90%)
                updateProgress?.Invoke(90);
                // Only the public documents folder is removed. Each user's own Documents folder is
                // left alone.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Mechanical 2019");

                // 阶段 10: 共享资源清理 (95%)
                updateProgress?.Invoke(95);
                // The caller decides here whether to remove the shared components. Without the
                // flag the stage is skipped, but progress still reports 95 and then 100.
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理2019版本共享组件");
                    // The inner try keeps a failure here from reaching the outer handler. Such a
                    // failure is logged with its own message, and the method still goes on to
                    // report 100.
                    try
                    {
                        foreach (var key in new[]
                            {
                                @"SOFTWARE\Classes\Installer\Products\C2EE96F843CD6474B974571141B74D0B",
                                @"SOFTWARE\Classes\Installer\Products\B1C4AAA3AD15D784183A2443BD9B8A9F",
                                @"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0"
                            })
                        {
                            // Three Installer product entries. The third is also in stage 5's list
                            // and is normally already gone by now.
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                        }
                        foreach (var key in new[]
                            {
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\01D6D35F57A793A4C8353A8D557C5CA0",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C2EE96F843CD6474B974571141B74D0B",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B1C4AAA3AD15D784183A2443BD9B8A9F"
                            })
                        {
                            // The LocalSystem UserData copies of the same three product codes,
                            // matching the pattern used in stage 6.
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                        }
                        foreach (var key in new[]
                            {
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}"
                            })
                        {
                            // A single 64-bit uninstall entry, kept in a one-element array so it
                            // uses the same loop form as its neighbors.
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                        }
                        foreach (var key in new[]
                            {
                                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8F69EE2C-DC34-4746-9B47-7511147BD4B0}",
                                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3AAA4C1B-51DA-487D-81A3-4234DBB9A8F9}",
                                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2019",
                                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2019"
                            })
                        {
                            // Two GUID-keyed and two name-keyed 32-bit uninstall entries for the
                            // 2019 material libraries.
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                        }
                        // Only the 2019 subfolders are removed. Material folders for other years
                        // stay in place.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2019");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Base");

                        // This log line is reached only when every shared-component deletion above
                        // finished without throwing.
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理2019版本共享组件");
                    }
                    catch (Exception ex)
                    {
                        // Only the message text is logged. The stack trace and the exception type
                        // are dropped.
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }

                // 阶段 11: 清理完成 (100%)
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // Logs which release failed, so the message can be told apart from the other
                // release-specific cleaners in this partial class.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Mechanical 2019 异常：{ex.Message}");
                // Sets progress to 100 even after a failure, so the progress display is never left
                // at an intermediate value.
                updateProgress?.Invoke(100);
            }
        }
        #endregion
    }
}
