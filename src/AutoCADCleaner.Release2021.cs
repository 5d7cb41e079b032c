/*
 * Removes AutoCAD 2021 Simplified Chinese leftovers from a Windows machine with a fixed sequence
 * of deletions: registry keys, directories, shortcut files, processes and one service. The work
 * goes through helper methods of the partial AutoCADCleaner class. An optional first block clears
 * components shared with other products. Nine numbered steps follow in order, and each ends with a
 * log line and a progress value sent through the caller's delegates. The install path is read from
 * the registry before step 7 deletes the key that holds it. Per-user paths come from the current
 * user's Shell Folders values and SID, so only the profile of the account running the process is
 * cleaned.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Management;
using System.ServiceProcess;

namespace Norreren
{
    /// <summary>
    /// AutoCAD 清理器
    /// </summary>
    public partial class AutoCADCleaner : ICleaner
    {
        /// <summary>
        /// 清理 AutoCAD 2021
        /// </summary>
        /// <param name="updateProgress">进度更新回调</param>
        /// <param name="logMessage">日志记录回调</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        public void CleanAutoCAD2021(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The shared block covers licensing, sign-on and material library pieces. It runs only
            // when the caller opts in, while every numbered step after it runs regardless of this
            // flag.
            if (cleanSharedComponents)
            {
                // Every log line carries an HH:mm:ss timestamp prefix built from the local clock
                // at the moment of the call.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理2021版本共享组件");

                // The try covers only the shared block. If one call throws, the remaining shared
                // deletions are skipped, the message is logged, and the main cleanup below still
                // runs. Exceptions that escape helpers in the numbered steps are not caught in
                // this method.
                try
                {
                    // 清理 UPI2 材质库注册表 - 所有 SKU
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                    // The first of these UPI2 keys is removed again under the Uninstall hive a few
                    // lines below. Both places must be cleared for the component to stop appearing
                    // as registered.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}"); // Autodesk Material Library Base Resolution Image Library 2021
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4117-0804-1102-CF3F3A09B77D}"); // Autodesk Material Library 2021

                    // 清理 Installer Products 注册表
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\06DF4776B4D775D4EB6572200AC77910");
                    // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer
                    // records per-machine installs. The same packed code is removed from
                    // Classes\Installer\Products just above.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\06DF4776B4D775D4EB6572200AC77910");
                    // WOW6432Node is the registry view used by 32-bit programs on 64-bit Windows.
                    // Uninstall entries written by 32-bit installers live there rather than in the
                    // native Uninstall key.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6774FD60-7D4B-4D57-BE56-2702A07C9701}");

                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2021"); // Autodesk Material Library 2021
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\285DAFE61C682BA4795C02070D9BE080"); // Autodesk Material Library 2021
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\285DAFE61C682BA4795C02070D9BE080"); // Autodesk Material Library 2021
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6EFAD582-86C1-4AB2-97C5-2070D0B90E08}"); // Autodesk Material Library 2021

                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2021"); // Autodesk Material Library Base Resolution Image Library 2021
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450"); // Autodesk Material Library Base Resolution Image Library 2021
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D90EF0F7D52E95C41AAABD7151F33C35"); // Autodesk Material Library Base Resolution Image Library 2021
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D90EF0F7D52E95C41AAABD7151F33C35"); // Autodesk Material Library Base Resolution Image Library 2021
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450"); // Autodesk Material Library Base Resolution Image Library 2021
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}"); // Autodesk Material Library Base Resolution Image Library 2021

                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}");
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理2021版本材质库注册表");

                    // 清理进程
                    KillProcess("AdSSO.exe");

                    // 清理文件夹
                    DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2021");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2021Base");

                    // 共享授权组件
                    StopService("AdskLicensingService");
                    KillProcess("AdskLicensingAgent.exe");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除2021版本共享组件目录");
                }
                catch (Exception ex)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2021共享组件清理异常：{ex.Message}");
                }
                // The value 15 is reported even when the try block failed partway, because the
                // call sits after the catch. When the flag is false, the first report the caller
                // sees is 25.
                updateProgress?.Invoke(15);
            }

            // 1. 读取软件安装目录
            string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.0\ACAD-4101:804", "AcadLocation", logMessage);
            // A null result is logged with fixed placeholder text instead of a path. A missing
            // value is therefore reported as a normal outcome, not an error.
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installPath ?? "已清理"}");

            // 2. 删除软件安装目录（排除根目录）
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                DeleteDirectory(installPath);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{installPath}");
            }
            else
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }
            updateProgress?.Invoke(25);

            // 3. 清理开始菜单相关信息
            StopService("AdAppMgrSvc");
            KillProcess("AutodeskDesktopApp.exe");
            KillProcess("AdAppMgrSvc.exe");
            KillProcess("GenuineService.exe");
            // Start Menu folders under ProgramData are shown to all users. The per-user Start Menu
            // is not touched by this method.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD 2021 - 简体中文 (Simplified Chinese)");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
            updateProgress?.Invoke(35);

            // 4. 清理桌面软件关联图标
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2021 - 简体中文 (Simplified Chinese).lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
            updateProgress?.Invoke(45);

            // 5. 清理文件打开方式关联残留
            DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.4101.804");
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.24");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
            updateProgress?.Invoke(55);

            // 6. 清理主程序注册表关联信息
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101400001020FCF3A3907BD7");
            // These Installer Products entries use packed product codes. The same five codes are
            // removed again under UserData\S-1-5-18 in step 7, and both locations must go for
            // Windows Installer to forget the product.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101400001320FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101440801120FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101440801220FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82401400001520FCF3A3907BD7");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            updateProgress?.Invoke(65);

            // 7. 清理软件安装位置注册表信息
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4101-0000-0102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4101-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4101-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4101-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-4104-0000-5102-CF3F3A09B77D}");

            // Deleting this key also removes the AcadLocation value read in step 1, which is why
            // step 1 has to come first.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD 2021 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            // Only the current user's hive is cleared. Settings under other users' profiles
            // remain.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R24.0");

            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0000-0102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0000-5102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A9005AC0-4AD8-4E84-B1F7-EE38BB6BCC2D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2021 - 简体中文 (Simplified Chinese)");

            // These entries sit in the 32-bit registry view, while the ones above it are in the
            // native 64-bit Uninstall key. Each view has to be cleaned on its own.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2CBD494D-0A3E-4CB3-AFB3-8CE1734613B0}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{54A00624-3EF9-49A2-92A9-7244EADD0212}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{DB92FEA7-F78C-469E-B138-E2303220F0C4}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");

            // 清理 MSI 产品注册表（安装程序必要信息）
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101400001020FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101400001320FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101440801120FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101440801220FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401400001520FCF3A3907BD7");

            // 获取当前用户 SID
            string sid = GetCurrentUserSid();
            // The same four packed codes are removed here under HKLM UserData for this SID, and
            // then from the current user's Installer Products and Features keys below. Per-user
            // installs are recorded in all three places.
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\0CA5009A8DA448E41B7FEE83BBB6CCD2");
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\42600A459FE32A94299A2744AEDD2021");
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\7AEF29BDC87FE9641B832E0323020F4C");
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\D494DBC2E3A03BC4FA3BC81E3764310B");

            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\0CA5009A8DA448E41B7FEE83BBB6CCD2");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\42600A459FE32A94299A2744AEDD2021");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\7AEF29BDC87FE9641B832E0323020F4C");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\D494DBC2E3A03BC4FA3BC81E3764310B");

            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\0CA5009A8DA448E41B7FEE83BBB6CCD2");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\42600A459FE32A94299A2744AEDD2021");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\7AEF29BDC87FE9641B832E0323020F4C");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\D494DBC2E3A03BC4FA3BC81E3764310B");

            // AppDataLow holds settings written by low-integrity processes. It is a separate
            // branch, so it is cleared on its own.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R24.0");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            updateProgress?.Invoke(75);

            // 8. 清理软件用户配置信息文件
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

            // Each group is skipped when its base path is null or empty. Without that check,
            // Path.Combine would produce a relative path or throw.
            if (!string.IsNullOrEmpty(localAppData))
            {
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\AutoCAD 2021"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Genuine Autodesk Service"));
            }

            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, @"Autodesk\AutoCAD 2021"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\ADPSDK\ACD\2021"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Inventor Server for AutoCAD 2021"));
            }
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            updateProgress?.Invoke(85);

            // 9. 清理程序数据残留文件
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2021");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.07");

            // 清理 Genuine Service
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Programs\Autodesk\Genuine Service"));

            // 清理其他残留
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            // Plugin bundles in this ApplicationPlugins folder are named for the 2020-2021 range
            // and are removed as part of the 2021 cleanup.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager 2020-2021.bundle");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps 2020-2021.bundle");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            // The last progress value sent here is 95, not 100. Any final completion report has to
            // come from the caller.
            updateProgress?.Invoke(95);
        }
    }
}
