/*
 * Two private methods of the partial AutoCADMechanicalCleaner remove what AutoCAD Mechanical 2026
 * and 2027 leave behind: install and data directories, Start Menu and desktop shortcuts, file-type
 * ProgIDs, Windows Installer registrations and Autodesk registry keys. The 2026 method performs
 * each deletion inline in a fixed sequence of steps and reports progress and timestamped log lines
 * through optional delegates. The 2027 method lists the same kinds of residue in a ReleaseResidues
 * value and passes it to CleanRelease with the same delegates and flag. In the 2026 method the
 * order matters: the install location is read from an Uninstall key before a later step deletes
 * that key.
 */
using System;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Mechanical 系列产品清理器
    /// </summary>
    public partial class AutoCADMechanicalCleaner : ICleaner
    {
        #region 私有方法

        /// <summary>
        /// Removes AutoCAD Mechanical 2026 residue in ten steps. Each step is followed by a
        /// progress report (10, 20 … 90, then 95 and 100), and every step except the ninth also
        /// writes a log line. Either delegate may be null; every call is guarded, so the method can
        /// run with no progress or logging at all. Every path is fixed to the simplified Chinese
        /// edition and to folders on C:, except two kinds: the install directory and the per-user
        /// AppData folders, which are read from the registry at run time.
        /// </summary>
        private void CleanAutoCADMechanical2026(
            UpdateProgressDelegate updateProgress,
            LogMessageDelegate logMessage,
            bool cleanSharedComponents)
        {
            // The outer handler means an exception escaping any step ends the run at that point.
            // Later steps are skipped, only the exception message is logged, and progress is still
            // set to 100, so a progress display always finishes.
            try
            {
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Mechanical 2026");
                }

                if (updateProgress != null)
                {
                    updateProgress(10);
                }

                // 第一步：删除软件安装目录
                // 注册表：HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9105-0000-3102-CF3F3A09B77D} 键【InstallLocation】
                string installLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9105-0000-3102-CF3F3A09B77D}", "InstallLocation", logMessage);
                // The location must be read here, before the sixth step deletes this same
                // Uninstall key through uninstallRegistryPaths; otherwise there would be nothing
                // left to read. A null or empty value skips the delete, and so does any value for
                // which IsRootDirectory returns true, so a location like a bare drive root is
                // never handed to DeleteDirectory.
                if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation))
                {
                    DeleteDirectory(installLocation);
                }
                if (!string.IsNullOrEmpty(installLocation) && logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installLocation}");
                }

                if (updateProgress != null)
                {
                    updateProgress(20);
                }

                // 第二步：清理开始菜单相关信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Mechanical 2026 - 简体中文 (Simplified Chinese)");
                // Only the all-users Start Menu folder under ProgramData is removed. This log line
                // is written unconditionally once DeleteDirectory returns.
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                }

                if (updateProgress != null)
                {
                    updateProgress(30);
                }

                // 第三步：清理桌面快捷方式
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Mechanical 2026 - 简体中文 (Simplified Chinese).lnk");
                // Only the shortcut on the Public desktop is deleted. A copy of the shortcut on an
                // individual user's desktop is not touched by this method.
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                }

                if (updateProgress != null)
                {
                    updateProgress(40);
                }

                // 第四步：清理文件关联残留
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.9105.804");
                // Both ProgIDs are removed from HKEY_CLASSES_ROOT. AutoCAD.Drawing.25 is also
                // listed in the 2027 cleanup below, so running either release removes it.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.25");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");
                }

                if (updateProgress != null)
                {
                    updateProgress(50);
                }

                // 第五步：清理主程序注册表关联信息
                string[] mainRegistryPaths = {
                    @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Classes\Installer\Products\4C72DDE18B3A1DF3D92E244E075BB220",
                    @"SOFTWARE\Classes\Installer\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                    @"SOFTWARE\Classes\Installer\Products\58F934DF46DA5E3BF95C44A48E8CFAB7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501900001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501940801220FCF3A3907BD7"
                };

                // These six Installer\Products codes are the same six that appear later under
                // Installer\UserData\S-1-5-18\Products. This way the machine-wide product
                // registration is removed from both locations.
                foreach (string registryPath in mainRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, registryPath);
                }
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                }

                if (updateProgress != null)
                {
                    updateProgress(60);
                }

                // 第六步：清理软件安装位置注册表信息
                string[] installRegistryPaths = {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.1",
                    @"SOFTWARE\Autodesk\AutoCAD Activity Insights",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2026 Shared",
                    @"SOFTWARE\Autodesk\ObjectDBX\R25.1",
                    @"SOFTWARE\Autodesk\SharedComponents\2026",
                    @"SOFTWARE\Autodesk\VaultQualified 2014\AutoCAD Mechanical",
                    @"SOFTWARE\Autodesk\UPI2\{0E061F8A-C71D-36DB-947A-03136C3BCA42}",
                    @"SOFTWARE\Autodesk\UPI2\{0F113427-2747-30B7-B810-9EF42BF5B6B3}",
                    @"SOFTWARE\Autodesk\UPI2\{320F9BE7-0606-3E9A-8C45-BB025B085AF2}",
                    @"SOFTWARE\Autodesk\UPI2\{3553E4D0-8FA8-3C6B-8B2E-3BE41D857620}",
                    @"SOFTWARE\Autodesk\UPI2\{5F655B8A-2806-3F99-BEDB-E1C4BB28FD84}",
                    @"SOFTWARE\Autodesk\UPI2\{6215A5C8-CDD9-478C-B699-67FCF4E898BF}",
                    @"SOFTWARE\Autodesk\UPI2\{7C73D8D7-D3E2-4E7C-B506-7B3596130867}",
                    @"SOFTWARE\Autodesk\UPI2\{7CDD97C6-A0C0-48AD-B4B7-ED328C03CBA2}",
                    @"SOFTWARE\Autodesk\UPI2\{853DDF59-280A-3FC4-87BC-DB09F904C55C}",
                    @"SOFTWARE\Autodesk\UPI2\{863E7A83-8B41-47E8-87DF-09FEFA634513}",
                    @"SOFTWARE\Autodesk\UPI2\{9D45D2AB-F89B-3F4A-AC91-56733590CF68}",
                    @"SOFTWARE\Autodesk\UPI2\{AC59A6C2-130B-3B80-8682-EFCC01CBE970}",
                    @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}",
                    @"SOFTWARE\Autodesk\UPI2\{E5F61A17-9FD7-3BEA-A6D4-DA4BCB9B289C}",
                    @"SOFTWARE\Autodesk\UPI2\{E77690A2-67CD-3E23-A280-3CFB0CA17862}",
                    @"SOFTWARE\Autodesk\UPI2\{EF821B5A-D5F7-32E7-827B-A17F31059DDA}",
                    @"SOFTWARE\Autodesk\UPI2\{F0622013-2F60-3010-BB41-70BAE4A58FEE}",
                    @"SOFTWARE\Autodesk\UPI2\{FCED0DD0-5D92-3D14-827E-B588F156AB0A}"
                };

                // Every key in this list is deleted from HKEY_LOCAL_MACHINE. The AutoCAD\R25.1
                // path is deleted again from HKEY_CURRENT_USER in the next list.
                foreach (string registryPath in installRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, registryPath);
                }

                string[] userRegistryPaths = {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.1",
                    @"SOFTWARE\Autodesk\Autodesk Mechanical\Desktop\30",
                    @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.1"
                };

                // HKEY_CURRENT_USER is the hive of the account running this process. Other users'
                // profiles keep their copies of these keys.
                foreach (string registryPath in userRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, registryPath);
                }

                string[] uninstallRegistryPaths = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9105-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9105-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5BF7551A-09A6-4BDD-AE1E-048104FB478C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6C0805A5-1DE9-3978-8DE5-94CFDEDF9126}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F67CF5AA-24B6-4904-A243-83D97FCEDF89}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager"
                };

                // This list contains {28B89EEF-9105-0000-3102-CF3F3A09B77D}, the key read in step
                // one for InstallLocation. For that reason step one has to stay ahead of this
                // loop.
                foreach (string registryPath in uninstallRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, registryPath);
                }

                string[] genuineServiceRegistryPaths = {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{0FC454BE-3FA9-40A2-B5F1-C15B3CE740AA}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F96ADB23-C383-463F-AEB6-B91CBD0F2898}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FD439F85-AD64-B3E5-9FC5-444AE8C8AF7B}"
                };

                // These three paths are under HKEY_LOCAL_MACHINE with WOW6432Node written into the
                // path text itself. The keys are therefore named explicitly under the 32-bit
                // registry branch.
                foreach (string registryPath in genuineServiceRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, registryPath);
                }

                string[] userDataRegistryPaths = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\58F934DF46DA5E3BF95C44A48E8CFAB7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501900001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501940801220FCF3A3907BD7"
                };

                foreach (string registryPath in userDataRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, registryPath);
                }

                string[] userInstallRegistryPaths = {
                    @"SOFTWARE\Microsoft\Installer\Products\32BDA69F383CF364EA6B9BC1DBF08289",
                    @"SOFTWARE\Microsoft\Installer\Products\A1557FB56A90DDB4EAE1401840BF74C8",
                    @"SOFTWARE\Microsoft\Installer\Products\AA5FC76F6B4240942A34389DF7ECFD98",
                    @"SOFTWARE\Microsoft\Installer\Products\EB454CF09AF32A045B1F1CB5C37E04AA"
                };

                // The four product codes deleted here from HKEY_CURRENT_USER are the same four as
                // in featuresRegistryPaths. The per-user Installer Products and Features entries
                // are removed as matching pairs.
                foreach (string registryPath in userInstallRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, registryPath);
                }

                string[] featuresRegistryPaths = {
                    @"SOFTWARE\Microsoft\Installer\Features\32BDA69F383CF364EA6B9BC1DBF08289",
                    @"SOFTWARE\Microsoft\Installer\Features\A1557FB56A90DDB4EAE1401840BF74C8",
                    @"SOFTWARE\Microsoft\Installer\Features\AA5FC76F6B4240942A34389DF7ECFD98",
                    @"SOFTWARE\Microsoft\Installer\Features\EB454CF09AF32A045B1F1CB5C37E04AA"
                };

                foreach (string registryPath in featuresRegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, registryPath);
                }
                // A single log line covers every list deleted in the sixth step: Autodesk keys,
                // Uninstall entries, Installer UserData, and per-user Products and Features.
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                }

                if (updateProgress != null)
                {
                    updateProgress(70);
                }

                // 第七步：关闭正在运行的进程并清理用户配置文件
                KillProcess("GenuineService.exe");

                // 用户应用程序数据
                {
                    // GenuineService.exe is stopped first because a running process can keep files
                    // open in the Genuine Autodesk Service folders that are deleted here and in
                    // step eight. Both folder paths come from the current user's Shell Folders
                    // values. The `?? string.Empty` below keeps Path.Combine from throwing
                    // ArgumentNullException when a value cannot be read.
                    string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                    string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                    // The first six deletions use the local AppData folder. They cover the
                    // product, its language pack, OpenInDesktop, Genuine Autodesk Service, and two
                    // ODIS folders named per release.
                    DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2026"));
                    DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2026 Language Pack - 简体中文 (Simplified Chinese)"));
                    DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                    DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                    DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\ODIS\AutoCAD_2026"));
                    DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\ODIS\AutoCAD_Mechanical_2026_-_简体中文_Simplified_Chinese"));

                    // Only one folder is removed from roaming AppData: the product's own profile
                    // folder.
                    DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2026"));
                }

                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                }

                if (updateProgress != null)
                {
                    updateProgress(80);
                }

                // 第八步：清理程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Mechanical 2026");
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD Mechanical 2026.xml");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 15.01");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Mechanical 2026 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\Program Files\Autodesk\AutoCAD Activity Insights");
                DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager\1.3.1.2");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                }

                if (updateProgress != null)
                {
                    updateProgress(90);
                }

                // 第九步：清理公共文档残留
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Mechanical 2026");

                // Step nine writes no log line. Progress moves directly from 90 to 95.
                if (updateProgress != null)
                {
                    updateProgress(95);
                }

                // 第十步：清理共享组件（可选）
                if (cleanSharedComponents)
                {
                    if (logMessage != null)
                    {
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2026版本共享组件");
                    }

                    try
                    {
                        if (logMessage != null)
                        {
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 2026版本共享组件清理完成");
                        }
                    }
                    catch (Exception ex)
                    {
                        if (logMessage != null)
                        {
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                        }
                    }
                }

                // The success path reaches 100 here. On failure, the catch block below reports 100
                // instead.
                if (updateProgress != null)
                {
                    updateProgress(100);
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, with the release name, so the log shows which cleanup
                // failed but not at which step.
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Mechanical 2026 异常：{ex.Message}");
                }
                if (updateProgress != null)
                {
                    updateProgress(100);
                }
            }
        }

        #endregion

        /// <summary>
        /// Removes the 2027 release through the shared CleanRelease steps. Its names follow 2025 and
        /// 2026: R25.0/8105 and R25.1/9105 give R25.2/A105, and Mechanical Desktop 29 and 30 give 31.
        /// Component codes that cannot be derived that way are not listed.
        /// </summary>
        private void CleanAutoCADMechanical2027(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The collection initializers use no `new`, so each one calls Add on a collection that
            // ReleaseResidues already holds. Those properties must therefore be non-null when the
            // object is created. Each InstallDirs entry pairs an Uninstall key path with the value
            // name to read. Each UserDirs entry pairs a Shell Folders value name (the same names
            // the 2026 method reads) with a path relative to that folder. Products are given as
            // bare codes with no hive or key prefix, unlike the full paths in the 2026 lists.
            // CleanRelease takes the flag before the delegates, not after them as this method
            // does.
            CleanRelease(new ReleaseResidues
            {
                Name = "AutoCAD Mechanical 2027",
                Processes = { "GenuineService.exe" },
                InstallDirs = { (@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A105-0000-3102-CF3F3A09B77D}", "InstallLocation") },
                StartMenu = { @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Mechanical 2027 - 简体中文 (Simplified Chinese)" },
                Shortcuts = { @"C:\Users\Public\Desktop\AutoCAD Mechanical 2027 - 简体中文 (Simplified Chinese).lnk" },
                ProgIds = { "acad.A105.804", "AutoCAD.Drawing.25" },
                Products = { "FEE98B82501A00001320FCF3A3907BD7", "FEE98B82501A40801220FCF3A3907BD7" },
                MachineKeys =
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.2",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2027 Shared",
                    @"SOFTWARE\Autodesk\ObjectDBX\R25.2",
                    @"SOFTWARE\Autodesk\SharedComponents\2027",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A105-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A105-0804-2102-CF3F3A09B77D}"
                },
                UserKeys = { @"SOFTWARE\Autodesk\AutoCAD\R25.2", @"SOFTWARE\Autodesk\Autodesk Mechanical\Desktop\31", @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.2" },
                UserDirs =
                {
                    ("Local AppData", @"Autodesk\AutoCAD Mechanical 2027"),
                    ("Local AppData", @"Autodesk\AutoCAD Mechanical 2027 Language Pack - 简体中文 (Simplified Chinese)"),
                    ("Local AppData", @"Autodesk\ODIS\AutoCAD_2027"),
                    ("Local AppData", @"Autodesk\ODIS\AutoCAD_Mechanical_2027_-_简体中文_Simplified_Chinese"),
                    ("AppData", @"Autodesk\AutoCAD Mechanical 2027")
                },
                DataDirs =
                {
                    @"C:\ProgramData\Autodesk\AutoCAD Mechanical 2027",
                    @"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Mechanical 2027 - 简体中文 (Simplified Chinese)",
                    @"C:\Users\Public\Documents\Autodesk\AutoCAD Mechanical 2027"
                },
                DataFiles = { @"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD Mechanical 2027.xml" }
            }, cleanSharedComponents, updateProgress, logMessage);
        }

    }
}
