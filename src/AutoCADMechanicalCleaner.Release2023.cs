/*
 * Removes what one release of a CAD application leaves on a Windows machine: its install folder,
 * shortcuts, file associations, Windows Installer and Uninstall registry entries, per-user and
 * machine-wide data folders and, when asked, shared components such as the licensing and identity
 * services. The single method runs a fixed sequence of helper calls from the partial class
 * (GetRegistryValue, IsRootDirectory, DeleteDirectory, DeleteFile, DeleteRegistryKey, KillProcess,
 * StopService). It reports through two optional callbacks, one taking a percentage that rises from
 * 10 to 100 and one taking timestamped log text. The install location is read from the registry
 * before the key holding it is deleted, and processes and services are stopped before the folders
 * they use are removed. Exceptions are caught and logged, after which progress is still set to
 * 100.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Mechanical 2023/2026 清理工具
    /// </summary>
    public partial class AutoCADMechanicalCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole cleanup on the calling thread. Either delegate may be null, in which case
        /// each report or log line is skipped. cleanSharedComponents decides whether the last
        /// block, which also touches the licensing, identity and download services, runs after the
        /// release-specific steps.
        /// </summary>
        private void CleanAutoCADMechanical2023(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer try covers every step, so an exception from any helper skips the remaining
            // steps and jumps to the catch at the end. Steps that already ran are not undone.
            try
            {
                if (logMessage != null)
                {
                    // Every log line starts with a [HH:mm:ss] prefix in 24-hour local time, so a
                    // step at 2:05:09 PM appears as [14:05:09].
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Mechanical 2023");
                }

                // 初始化进度
                if (updateProgress != null)
                {
                    // Progress is a plain percentage sent in fixed steps: 10 before any deletion,
                    // then 20 through 90 after each group of deletions, 95 after the public
                    // documents and 100 at the end.
                    updateProgress(10);
                }

                // 获取并删除软件安装目录
                string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.2\ACAD-6105:804", "AcadLocation", logMessage);
                // The install location has to be read here, before the registry loop further down
                // deletes the key that holds it. DeleteDirectory is only called when a non-empty
                // path came back and IsRootDirectory rejects it as a root, so a value such as C:\
                // is never passed on.
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                {
                    DeleteDirectory(installPath);
                }
                if (!string.IsNullOrEmpty(installPath) && logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installPath}");
                }

                if (updateProgress != null)
                {
                    updateProgress(20);
                }

                // 删除开始菜单快捷方式
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Mechanical 2023 - 简体中文 (Simplified Chinese)");
                // The companion desktop app's Start menu folder is removed together with the
                // release's own folder.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                KillProcess("GenuineService.exe");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                }

                if (updateProgress != null)
                {
                    updateProgress(30);
                }

                // 删除桌面快捷方式
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Mechanical 2023 - 简体中文 (Simplified Chinese).lnk");
                // Desktop shortcuts are only removed from the Public desktop, which every user
                // sees. Shortcuts on per-user desktops are left in place.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                }

                if (updateProgress != null)
                {
                    updateProgress(40);
                }

                // 删除文件关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.6105.804");
                // Both keys sit at the root of HKEY_CLASSES_ROOT, where Windows keeps the
                // file-type and ProgID registrations that open-with associations use.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.24");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");
                }

                if (updateProgress != null)
                {
                    updateProgress(50);
                }

                // 清理注册表 - Installer Products 相关键
                string[] locationKeys = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\2BA8C392AF95E6C47A70EE47758D5F76",
                    @"SOFTWARE\Classes\Installer\Products\37BAFE4CA89D67633A8F41F27CE8E03F",
                    @"SOFTWARE\Classes\Installer\Products\50173589BCCF77548A938261DF7EB5D5",
                    @"SOFTWARE\Classes\Installer\Products\9E57E3B8AAF3A6441BF1B9876D01B6A3",
                    @"SOFTWARE\Classes\Installer\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101600001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101640801520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501600001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501600001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501640801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501640801220FCF3A3907BD7"
                };

                // Each of the eleven keys is a Windows Installer product code in packed form. The
                // same eleven suffixes appear again under the LocalSystem UserData branch below,
                // and both copies are deleted so that neither registration remains.
                foreach (string key in locationKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                if (logMessage != null)
                {
                    // One log line covers this whole group of product keys.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                }

                if (updateProgress != null)
                {
                    updateProgress(60);
                }

                // HKLM\SOFTWARE\Autodesk 相关键
                string[] autodeskKeys = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.2",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2023",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Inventor Interoperability\RegistryVersion27.0",
                    @"SOFTWARE\Autodesk\UPI2\{0B0857DB-14CB-4DC8-BED2-57AE4B9DDC92}",
                    @"SOFTWARE\Autodesk\UPI2\{19D3B984-2235-3502-B419-4D91718C93E1}",
                    @"SOFTWARE\Autodesk\UPI2\{1BB0FCC3-FC77-4155-BD66-73696974E1E5}",
                    @"SOFTWARE\Autodesk\UPI2\{320D5FC7-C5A7-43B6-812A-3D40823B95CE}",
                    @"SOFTWARE\Autodesk\UPI2\{6C8197A8-2A2D-4A6B-88D3-00AB43776BBE}",
                    @"SOFTWARE\Autodesk\UPI2\{89D9326A-2506-3DAC-8592-2DBCBDC6BC22}",
                    @"SOFTWARE\Autodesk\UPI2\{9366CC0E-5E6D-4964-8601-2B2E29D98F98}",
                    @"SOFTWARE\Autodesk\UPI2\{98537105-FCCB-4577-A839-2816FDE75B5D}",
                    @"SOFTWARE\Autodesk\UPI2\{A7FC4F52-3F9A-4DF4-B6EC-8896FAE944E3}",
                    @"SOFTWARE\Autodesk\UPI2\{C50ACB5F-0533-497C-8B92-1A71BAD83A1E}",
                    @"SOFTWARE\Autodesk\UPI2\{EA11E008-B335-4878-A2DA-541EA8CC864B}",
                    @"SOFTWARE\Autodesk\UPI2\{F815CE6C-72F6-4C11-91AE-DBE4B7101B37}"
                };

                // These keys are deleted only after the install path was read, because R24.2 is
                // the parent of the key queried at the start.
                foreach (string key in autodeskKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // HKCU\SOFTWARE\Autodesk 相关键
                string[] hkcuKeys = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.2",
                    @"SOFTWARE\Autodesk\Autodesk Mechanical\Desktop\27",
                    @"SOFTWARE\Autodesk\Inventor Interoperability\RegistryVersion27.0"
                };

                // CurrentUser maps to the hive of the account running the tool, so only that
                // account's copies are removed. Other users' profiles keep theirs.
                foreach (string key in hkcuKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall 相关键
                string[] uninstallKeys = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0804-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6105-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6105-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6105-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6105-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2B8E195A-0082-4B8F-9284-0FCCB6017C23}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5AB49421-ADA1-4512-9E47-0AE9906F6A28}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B3E75E9-3FAA-446A-B11F-9B78D6106B3A}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{98537105-FCCB-4577-A839-2816FDE75B5D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E0D25A78-4949-3096-AEB9-3C9627EFF1E1}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E2B54F9E-FF26-47AE-9AE1-D7AFBC32DE0C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Mechanical 2023 - 简体中文 (Simplified Chinese)"
                };

                // Deleting Uninstall entries removes the products from the installed-programs list
                // without running any uninstaller. The list includes both GUID-named entries and
                // one entry named by its display text.
                foreach (string key in uninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // HKLM\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall 相关键
                string[] wow64Keys = new[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{293C8AB2-59FA-4C6E-A707-EE7457D8F567}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4EF1F1D4-E74F-45A8-AF89-95907847D484}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{DE8DA5A8-C311-4F2B-B1C3-27A8BC154154}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };

                // WOW6432Node is addressed by explicit path. This is the 32-bit registry view,
                // where entries from 32-bit installers such as the desktop app are kept.
                foreach (string key in wow64Keys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products 相关键
                string[] productsKeys = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2BA8C392AF95E6C47A70EE47758D5F76",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\37BAFE4CA89D67633A8F41F27CE8E03F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50173589BCCF77548A938261DF7EB5D5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9E57E3B8AAF3A6441BF1B9876D01B6A3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101600001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101640801520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501600001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501600001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501640801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501640801220FCF3A3907BD7"
                };

                // S-1-5-18 is the LocalSystem SID, under which per-machine Windows Installer
                // installs record product data. The suffixes match the Classes\Installer\Products
                // list above one for one.
                foreach (string key in productsKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // HKCU\SOFTWARE\Microsoft\Installer\Products 相关键
                string[] installerProducts = new[]
                {
                    @"SOFTWARE\Microsoft\Installer\Products\12494BA51ADA2154E974A09E09F6A682",
                    @"SOFTWARE\Microsoft\Installer\Products\4D1F1FE4F47E8A54FA98590987744D48",
                    @"SOFTWARE\Microsoft\Installer\Products\8A5AD8ED113CB2F41B3C728ACB511445",
                    @"SOFTWARE\Microsoft\Installer\Products\A591E8B22800F8B42948F0CC6B10C732"
                };

                // These are per-user installer registrations. The four packed codes here match the
                // Features list below, so the product record and feature record of each per-user
                // install are removed together.
                foreach (string key in installerProducts)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                // HKCU\SOFTWARE\Microsoft\Installer\Features 相关键
                string[] installerFeatures = new[]
                {
                    @"SOFTWARE\Microsoft\Installer\Features\12494BA51ADA2154E974A09E09F6A682",
                    @"SOFTWARE\Microsoft\Installer\Features\4D1F1FE4F47E8A54FA98590987744D48",
                    @"SOFTWARE\Microsoft\Installer\Features\8A5AD8ED113CB2F41B3C728ACB511445",
                    @"SOFTWARE\Microsoft\Installer\Features\A591E8B22800F8B42948F0CC6B10C732"
                };

                foreach (string key in installerFeatures)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                // This single log line and the jump from 60 to 70 cover every registry group since
                // the product keys.
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                }

                if (updateProgress != null)
                {
                    updateProgress(70);
                }

                // 关闭相关进程
                KillProcess("AutodeskDesktopApp.exe");
                // The desktop app, its manager service and the service process are killed after
                // their registry data is gone and before their folders under the user profile and
                // Program Files (x86) are deleted, so the running programs do not hold those files
                // open.
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("GenuineService.exe");

                // 获取用户配置文件目录
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Shell Folders gives the current user's Local and Roaming AppData paths. If a
                // lookup yields null, the ?? string.Empty fallback below keeps Path.Combine from
                // throwing, and the combined path is then just the relative part, for example
                // Autodesk\Autodesk Desktop App.
                string roamingAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // 删除 Local 目录下的配置文件
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2023"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                // Only the release-specific ODIS subfolder is removed here. The whole ODIS folder
                // under ProgramData is only deleted in the shared-components block.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ODIS\AutoCAD_2023"));

                // 删除 Roaming 目录下的配置文件
                DeleteDirectory(Path.Combine(roamingAppData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2023"));
                // ApplicationPlugins under Roaming is removed as a whole, not per plug-in.
                DeleteDirectory(Path.Combine(roamingAppData ?? string.Empty, @"Autodesk\ApplicationPlugins"));
                DeleteDirectory(Path.Combine(roamingAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(roamingAppData ?? string.Empty, @"Autodesk\Inventor Interoperability 2023"));

                if (logMessage != null)
                {
                    // Both profile locations belong only to the account running the tool, as with
                    // the CurrentUser registry keys.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                }

                if (updateProgress != null)
                {
                    updateProgress(80);
                }

                // 清理 ProgramData 下的文件和目录
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Mechanical 2023");
                // The machine-wide paths in this group are fixed to drive C: rather than read from
                // the environment or the registry.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.09");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Mechanical 2023 - 简体中文 (Simplified Chinese)");
                // Only the one configuration file is deleted; the CADManagerCtrlUtility folder
                // itself stays.
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD Mechanical 2023.xml");

                // 清理 Program Files (x86) 下的目录
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                // Only two bundles are removed from the shared ApplicationPlugins folder under
                // Program Files (x86). Other plug-ins installed there remain.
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

                // 清理公共文档
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Mechanical 2023");

                if (updateProgress != null)
                {
                    // 95 marks the end of the release-specific steps. When cleanSharedComponents
                    // is false, progress goes straight from here to 100.
                    updateProgress(95);
                }

                // 清理共享组件（如果用户选择了清理共享组件）
                if (cleanSharedComponents)
                {
                    if (logMessage != null)
                    {
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2023版本共享组件");
                    }

                    // The inner try keeps shared-component errors apart: an exception here is
                    // logged with its own message, and control still reaches the final 100 instead
                    // of the outer catch.
                    try
                    {
                        // 停止 Autodesk Access Service Host 服务
                        StopService("Autodesk Access Service Host");
                        // The service is stopped first, then the processes are killed, and only
                        // then are their folders under Program Files and ProgramData deleted
                        // further down.
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("AdskIdentityManager.exe");

                        // 删除 HKLM\SOFTWARE\Autodesk 相关键
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        // Besides ODIS, these UPI2 entries under HKLM are deleted. One of them was
                        // also in the release-specific UPI2 list.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{88003D19-C1C3-402D-A162-42D9B924266C}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{EA11E008-B335-4878-A2DA-541EA8CC864B}");

                        // 删除注册表
                        string[] componentKeys = new[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\37BAFE4CA89D67633A8F41F27CE8E03F",
                            @"SOFTWARE\Classes\Installer\Products\91D300883C1CD2041A26249D9B4262C6",
                            @"SOFTWARE\Classes\Installer\Products\195331E8DF0B0BD46BE0BF95C3FA270B",
                            @"SOFTWARE\Classes\Installer\Products\49A465B374AB24E4CA6D5B3C251912B0"
                        };

                        // These packed product codes cover the shared packages and are deleted
                        // from the machine-wide Classes\Installer branch.
                        foreach (string key in componentKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }

                        // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products 相关键
                        string[] managerProducts = new[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\91D300883C1CD2041A26249D9B4262C6",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195331E8DF0B0BD46BE0BF95C3FA270B",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\49A465B374AB24E4CA6D5B3C251912B0"
                        };

                        // The LocalSystem UserData list holds three of the four codes from the
                        // list above.
                        foreach (string key in managerProducts)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }

                        // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall 相关键
                        string[] hklmUninstallKeys = new[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{88003D19-C1C3-402D-A162-42D9B924266C}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager"
                        };

                        // These Uninstall entries include the identity manager, named by display
                        // text, next to GUID-named entries.
                        foreach (string key in hklmUninstallKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }

                        // HKLM\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall 相关键
                        string[] wow64UninstallKeys = new[]
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3B564A94-BA47-4E42-ACD6-B5C35291210B}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8E133591-B0FD-4DB0-B60E-FB593CAF72B0}"
                        };

                        foreach (string key in wow64UninstallKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }

                        // 清理文件
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        // Only the release-specific material libraries are deleted, namely the
                        // 2023 folder and the UPI2023Base textures. Other versions' materials
                        // stay.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2023");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2023Base");

                        // AdskLicensingService
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                        if (logMessage != null)
                        {
                            // This line is only written when every shared-component step finished
                            // without an exception.
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理2023版本共享组件");
                        }
                    }
                    catch (Exception ex)
                    {
                        if (logMessage != null)
                        {
                            // The message names only the shared-component stage, which keeps it
                            // apart from the outer catch's message.
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                        }
                    }
                }

                if (updateProgress != null)
                {
                    // This is reached both after a normal run and after an error caught in the
                    // shared-component block.
                    updateProgress(100);
                }
            }
            catch (Exception ex)
            {
                // Reached when anything outside the inner try throws. The steps after the failing
                // call are skipped, the exception text is logged with the release named, and
                // progress is set to 100 just as on success.
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Mechanical 2023 异常：{ex.Message}");
                }
                if (updateProgress != null)
                {
                    updateProgress(100);
                }
            }
        }
    }
}
