/*
 * Removes the leftovers of the 2021 edition of the product on the local machine: its install
 * folder, Start Menu and desktop shortcuts, file associations, installer and uninstall registry
 * entries, per-user settings and program data. The work runs as numbered steps in a fixed order,
 * and each step finishes by writing a timestamped log line and raising the progress value. The
 * install path is read from the registry first because later steps delete the key that holds it.
 * Shared components are removed only when the caller's flag is set, inside their own try block.
 * The deletions themselves go through helpers of the partial class.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Electrical 2021专用清理器
    /// </summary>
    public partial class AutoCADElectricalCleaner : ICleaner
    {
        /// <summary>
        /// AutoCAD Electrical 2021版本清理方法
        /// </summary>
        private void CleanAutoCADElectrical2021(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer try covers every step, so the first exception from any helper skips all
            // later steps and goes straight to the catch at the end.
            try
            {
                // Each log line starts with the local time in 24-hour HH:mm:ss form. The
                // null-conditional calls let either delegate be null without failing.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Electrical 2021");
                // Progress on the normal path only rises, through 10, 30, 40, 50, 60, 70, 75, 85
                // and 90.
                updateProgress?.Invoke(10);

                // 读取注册表中的安装目录路径
                string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.0\ACAD-4107:804", "AcadLocation", logMessage);
                // A null result is logged as "未找到" (not found). Step 2 below then skips the
                // deletion.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installPath ?? "未找到"}");

                // 2. 删除软件安装目录
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                {
                    // The success message below is written after DeleteDirectory returns, whatever
                    // that helper did with the folder.
                    DeleteDirectory(installPath);
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{installPath}");
                }
                else
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除");
                }
                // Progress moves to 30 on both branches, so a skipped install folder does not
                // stall the progress bar.
                updateProgress?.Invoke(30);

                // 3. 清理开始菜单相关信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Electrical 2021 - 简体中文 (Simplified Chinese)");
                // These two Start Menu folders are fixed absolute paths under C:\ProgramData. They
                // are not built from environment variables.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
                updateProgress?.Invoke(40);

                // 4. 清理桌面软件关联图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Electrical 2021 - 简体中文 (Simplified Chinese).lnk");
                // Only the shortcuts in the Public desktop are removed. Shortcuts on the current
                // user's own desktop are not touched here.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
                updateProgress?.Invoke(50);

                // 5. 清理文件打开方式关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.4107.804");
                // These keys sit directly under HKEY_CLASSES_ROOT, where file extensions and
                // document types are registered.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.24");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
                updateProgress?.Invoke(60);

                // 6. 清理主程序注册表关联信息
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101400001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101440801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82401400001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701400001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701400001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701400001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701440801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701440801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701440801620FCF3A3907BD7");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
                updateProgress?.Invoke(70);

                // 7. 清理软件安装位置注册表信息
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD Electrical 2021 - 简体中文 (Simplified Chinese)");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion25.0");
                // These nine braced codes are the same nine, in the same order, as the Uninstall
                // keys removed just below. The loop handles the UPI2 entries, and the Uninstall
                // entries are written out one by one.
                string[] upiCodes = new[] {
                    "{28B89EEF-4101-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-4101-0804-1102-CF3F3A09B77D}",
                    "{28B89EEF-4104-0000-5102-CF3F3A09B77D}",
                    "{28B89EEF-4107-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-4107-0000-3102-CF3F3A09B77D}",
                    "{28B89EEF-4107-0000-5102-CF3F3A09B77D}",
                    "{28B89EEF-4107-0804-1102-CF3F3A09B77D}",
                    "{28B89EEF-4107-0804-2102-CF3F3A09B77D}",
                    "{28B89EEF-4107-0804-6102-CF3F3A09B77D}"
                };
                foreach (var code in upiCodes)
                {
                    // The verbatim interpolated string keeps the backslashes literal while
                    // inserting each code between the fixed UPI2 prefix and the end of the path.
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Autodesk\UPI2\{code}");
                }
                // The same version subtree is removed from HKEY_CURRENT_USER. Only the account
                // running the cleaner is affected, not other users' hives.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R24.0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion25.0");
                // 卸载注册表键
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0000-0102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0804-1102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0000-5102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4107-0000-0102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4107-0000-3102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4107-0000-5102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4107-0804-1102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4107-0804-2102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4107-0804-6102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A9005AC0-4AD8-4E84-B1F7-EE38BB6BCC2D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Electrical 2021 - 简体中文 (Simplified Chinese)");
                // Keys under WOW6432Node belong to the 32-bit registry view on 64-bit Windows, so
                // 32-bit components are removed from there.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2CBD494D-0A3E-4CB3-AFB3-8CE1734613B0}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{54A00624-3EF9-49A2-92A9-7244EADD0212}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{DB92FEA7-F78C-469E-B138-E2303220F0C4}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");
                // Microsoft Installer注册表键
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101400001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101440801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401400001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701400001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701400001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701400001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701440801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701440801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701440801620FCF3A3907BD7");
                // WindowsIdentity.GetCurrent returns the identity of this process. If it has no
                // User SID, the value becomes an empty string.
                string sid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // When no SID is available, the four per-user installer product keys are skipped
                // and cleanup continues with the HKCU entries.
                if (!string.IsNullOrEmpty(sid))
                {
                    // The SID is placed into the UserData path. Only products registered to the
                    // account running the cleaner are removed here.
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\0CA5009A8DA448E41B7FEE83BBB6CCD2");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\42600A459FE32A94299A2744AEDD2021");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\7AEF29BDC87FE9641B832E0323020F4C");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\D494DBC2E3A03BC4FA3BC81E3764310B");
                }
                // HKCU下的Installer注册表键
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\0CA5009A8DA448E41B7FEE83BBB6CCD2");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\42600A459FE32A94299A2744AEDD2021");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\7AEF29BDC87FE9641B832E0323020F4C");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\D494DBC2E3A03BC4FA3BC81E3764310B");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\0CA5009A8DA448E41B7FEE83BBB6CCD2");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\42600A459FE32A94299A2744AEDD2021");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\7AEF29BDC87FE9641B832E0323020F4C");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\D494DBC2E3A03BC4FA3BC81E3764310B");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R24.0");
                // The step 7 message comes only after every registry deletion since the step 6
                // message. A throw in the middle leaves this line unlogged.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
                updateProgress?.Invoke(75);

                // 结束相关进程
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("GenuineService.exe");

                // 8. 清理软件用户配置信息
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // Path.Combine throws on a null argument, so the "?? string.Empty" stops a missing
                // value from aborting everything through the outer catch. With an empty first
                // argument the call returns just the relative part.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD Electrical 2021"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                // The roaming AppData folders mirror the local ones above. Here the third folder
                // is the 2021 server component, not the licensing-check service.
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\AutoCAD Electrical 2021"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Inventor Server for AutoCAD 2021"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
                updateProgress?.Invoke(85);

                // 9. 清理程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2021");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Electrical 2021");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.07");
                // The local AppData value is read again for this step. Unlike step 8, an empty
                // result here skips the folder instead of combining with an empty string.
                string localAppData2 = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                if (!string.IsNullOrEmpty(localAppData2))
                {
                    DeleteDirectory(Path.Combine(localAppData2, @"Programs\Autodesk\Genuine Service"));
                }
                // These 32-bit Program Files folders are deleted by fixed path. The two plug-in
                // bundles carry a version range in their names and are removed whichever release
                // installed them.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager 2020-2021.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps 2020-2021.bundle");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Electrical 2021");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Acade 2021");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
                // The normal path ends here at 90. Nothing on the success route raises progress
                // further.
                updateProgress?.Invoke(90);

                // 共享组件清理（cleanSharedComponents为true时执行）
                if (cleanSharedComponents)
                {
                    // This message is logged only when the caller asks for shared components.
                    // Otherwise the method returns after step 9 without further logging.
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理 2021 版本共享组件");
                    // The inner try keeps a failure in shared cleanup from reaching the outer
                    // catch. Such a failure is logged with its own message, and progress stays at
                    // 90.
                    try
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}");
                        // The three product codes in these Classes\Installer keys are repeated
                        // under UserData\S-1-5-18 below, in a different order. The braced code
                        // above also recurs in the Uninstall key.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\06DF4776B4D775D4EB6572200AC77910");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\285DAFE61C682BA4795C02070D9BE080");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\06DF4776B4D775D4EB6572200AC77910");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\285DAFE61C682BA4795C02070D9BE080");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6774FD60-7D4B-4D57-BE56-2702A07C9701}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6EFAD582-86C1-4AB2-97C5-2070D0B90E08}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2021");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2021");
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2021");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2021Base");
                        // The service is stopped and its agent process ended before their
                        // directories are deleted, so running binaries do not hold those files
                        // open.
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理 2021 版本共享组件");
                    }
                    catch (Exception sharedEx)
                    {
                        // Only the exception message is logged. The stack trace and exception type
                        // are dropped.
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{sharedEx.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in any numbered step ends up here. The remaining steps are skipped and
                // the message names the exception.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Electrical 2021 异常：{ex.Message}");
                // Progress is set to 100 only on this failure path. A run that succeeds leaves it
                // at 90.
                updateProgress?.Invoke(100);
            }
        }
    }
}
