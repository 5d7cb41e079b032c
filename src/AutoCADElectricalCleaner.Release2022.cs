/*
 * Removes an AutoCAD Electrical 2022 installation and its leftovers in a fixed sequence. It reads
 * the install folder from the product's HKLM key and deletes it, then clears Start menu and
 * desktop shortcuts, file-type associations, Windows Installer and uninstall registrations, the
 * product's machine and user registry trees, profile folders, and ProgramData and Program Files
 * residue. Each stage reports a rising percentage through updateProgress and writes a timestamped
 * line through logMessage; either delegate may be null. Shared sign-in and licensing components
 * are handled last, and only when cleanSharedComponents is true. All file, registry, process and
 * service work goes through helper methods of the partial class.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    public partial class AutoCADElectricalCleaner : ICleaner
    {
        #region AutoCAD Electrical 2022 专属方法
        /// <summary>
        /// AutoCAD Electrical 2022 完整深度清理实现
        /// 执行顺序：主程序 → 2022 共享组件
        /// </summary>
        private void CleanAutoCADElectrical2022(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // One try wraps every stage, so an exception from any step skips all later stages and
            // goes to the outer catch. The shared-component block has its own try, so its failures
            // never reach that catch.
            try
            {
                // Every log and progress call is guarded by a null check, so a caller may pass
                // null for either delegate.
                if (logMessage != null)
                {
                    // The {0:HH:mm:ss} format gives a 24-hour time stamp such as [14:05:09]; every
                    // message in this method uses the same prefix.
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Electrical 2022", DateTime.Now));
                }
                if (updateProgress != null)
                {
                    // Progress rises through 10, 30, 40, 50, 60, 70, 75, 85 and 90 as the stages
                    // complete.
                    updateProgress(10);
                }

                // 1. 读取安装目录
                string acadLocation = GetRegistryValue(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R24.1\ACAD-5107:804", "AcadLocation", logMessage);
                // The value is read before step 6 deletes the whole R24.1 key that holds
                // AcadLocation. Running those steps in the other order would leave the install
                // folder unknown.
                if (logMessage != null)
                {
                    // A null result is logged as 未找到 instead of an empty path.
                    logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, acadLocation ?? "未找到"));
                }

                // Deletion is skipped when the value is null or empty, or when IsRootDirectory
                // rejects it. This stops a registry value holding a bare drive root such as C:\
                // from being passed to DeleteDirectory.
                if (!string.IsNullOrEmpty(acadLocation) && !IsRootDirectory(acadLocation))
                {
                    DeleteDirectory(acadLocation);
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, acadLocation));
                    }
                }
                else
                {
                    if (logMessage != null)
                    {
                        // This one message covers both skip cases, an absent value and a root
                        // path, without telling them apart.
                        logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除", DateTime.Now));
                    }
                }

                if (updateProgress != null)
                {
                    updateProgress(30);
                }

                // 2. 开始菜单清理
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Electrical 2022 - 简体中文 (Simplified Chinese)");
                // Start-menu entries are taken from the all-users ProgramData folder, so only
                // shortcuts stored there are removed by these three calls.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Content Migration Utility for AutoCAD Electrical.lnk");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(40);
                }

                // 3. 桌面快捷方式
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Electrical 2022 - 简体中文 (Simplified Chinese).lnk");
                // Shortcuts are removed from the Public desktop, whose items Windows shows on
                // every user's desktop.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Content Migration Utility for AutoCAD Electrical.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(50);
                }

                // 4. 文件关联清理
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.5107.804");
                // Both keys are deleted directly under HKEY_CLASSES_ROOT, the merged view of the
                // machine and current-user Software\Classes keys where Windows looks up how file
                // types open.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.25");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(60);
                }

                // 5. Installer 残留清理
                string[] installerProductIds_System = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\600BE97855A43784B85C12382B5B0E5F",
                    @"SOFTWARE\Classes\Installer\Products\62A06A0270154080184C2DE568DFC96A",
                    @"SOFTWARE\Classes\Installer\Products\969CFD8CE14270749AB3808C88122DB2",
                    @"SOFTWARE\Classes\Installer\Products\E6923AAD701512641862A3BDCF5E941B",
                    @"SOFTWARE\Classes\Installer\Products\F7D9DDE3503EB5840A5EF7D6428A0739",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101500001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101540801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82701500001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82701500001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82701500001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82701540801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82701540801220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82701540801620FCF3A3907BD7"
                };
                // Keys under Classes\Installer\Products are named by Windows Installer's packed
                // product codes rather than brace GUIDs. The same thirteen codes are deleted again
                // from the S-1-5-18 UserData tree in step 7, because per-machine installs are
                // recorded in both places.
                foreach (string key in installerProductIds_System)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(70);
                }

                // 6. Autodesk 主程序注册表
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.1");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion26.0");
                // Only these brace GUIDs under Autodesk\UPI2 are deleted, so other entries under
                // UPI2 stay in place. {C8DFC969-241E-4707-A93B-08C88821D22B} is also removed from
                // the Uninstall list below.
                string[] upiGuids_System = new string[]
                {
                    "{27401A23-9582-4E03-B9AE-5838C742CD2C}",
                    "{5D18BE3D-624B-4DA5-9903-6ED90021320D}",
                    "{67DE990F-9572-4563-B3B5-065662A97683}",
                    "{8A58DAFC-4200-4A03-85BA-FAA10551C4DC}",
                    "{8B2FEFDE-8D9A-4236-A1E6-18F83CE67575}",
                    "{8D9B3800-1FDB-4AFE-B79E-1CF22CAF887C}",
                    "{AA94B568-5901-4325-A780-5398A6303FF3}",
                    "{C4C32EDA-0CAB-4E39-838C-3B4B48DBB8A9}",
                    "{C8DFC969-241E-4707-A93B-08C88821D22B}",
                    "{ED4F277E-4B10-4568-9787-DD5F0902A8C0}",
                    "{FAC6D454-07CE-40DA-84EE-7FAA20A34082}"
                };
                foreach (string guid in upiGuids_System)
                {
                    // This literal is not verbatim, so its backslashes are doubled, unlike the
                    // @-strings elsewhere.
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\" + guid);
                }

                // These HKCU deletions mirror the machine keys above in the profile of the account
                // running this process, because user settings are stored apart from machine
                // settings.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R24.1");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Content Migration Utility for AutoCAD Electrical Language Pack - 简体中文 (Simplified Chinese)");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion26.0");
                // Deleting these machine-wide 64-bit uninstall entries only removes the registry
                // records. No uninstaller is run by these calls.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{192B349F-C3F7-4BBE-B49E-00DD4BD28373}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1C66A0B0-784E-4777-97B3-93F843D1C8CF}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{20A60A26-5107-0804-81C4-D25E86FD9CA6}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5101-0000-0102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5101-0804-1102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5107-0000-0102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5107-0000-3102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5107-0000-5102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5107-0804-1102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5107-0804-2102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5107-0804-6102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{297C9F07-D496-3808-A7E1-D94E61938464}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{879EB006-4A55-4873-8BC5-2183B2B5E0F5}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C8DFC969-241E-4707-A93B-08C88821D22B}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DAA3296E-5107-4621-8126-3ADBFCE549B1}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Electrical 2022 - 简体中文 (Simplified Chinese)");
                // WOW6432Node is the 32-bit registry view, so entries for 32-bit installers, such
                // as Autodesk Desktop App, are removed here and would not be found under the
                // 64-bit path above.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3EDD9D7F-E305-485B-A0E5-7F6D24A87093}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{46EA8955-D629-4B3E-AAF0-D136031D7C95}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{9C2E49CB-F671-47EC-8093-CC1A8749A92A}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");

                // 7. 安装位置注册表
                string[] sharedComponents = new string[]
                {
                    @"{28B89EEF-5101-0000-0102-CF3F3A09B77D}",
                    @"{28B89EEF-5101-0804-1102-CF3F3A09B77D}",
                    @"{28B89EEF-5107-0000-0102-CF3F3A09B77D}",
                    @"{28B89EEF-5107-0000-3102-CF3F3A09B77D}",
                    @"{28B89EEF-5107-0000-5102-CF3F3A09B77D}",
                    @"{28B89EEF-5107-0804-1102-CF3F3A09B77D}",
                    @"{28B89EEF-5107-0804-6102-CF3F3A09B77D}",
                    @"{6256584F-B04B-41D4-8A59-44E70940C473}",
                    @"{B9F5BDED-021C-4926-8518-4FA7114B7040}",
                    @"{DAA3296E-5107-4621-8126-3ADBFCE549B1}"
                };
                // Each code is appended to the 32-bit Autodesk SharedComponents path. Several
                // codes match Uninstall entries deleted above, for example
                // {DAA3296E-5107-4621-8126-3ADBFCE549B1}.
                foreach (string component in sharedComponents)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Autodesk\\Installer\\SharedComponents\\" + component);
                }

                // 系统账户 S-1-5-18 下的安装包产品清单
                string[] systemAccountMsiProducts = new string[]
                {
                    "600BE97855A43784B85C12382B5B0E5F",
                    "62A06A0270154080184C2DE568DFC96A",
                    "969CFD8CE14270749AB3808C88122DB2",
                    "E6923AAD701512641862A3BDCF5E941B",
                    "F7D9DDE3503EB5840A5EF7D6428A0739",
                    "FEE98B82101500001020FCF3A3907BD7",
                    "FEE98B82101540801120FCF3A3907BD7",
                    "FEE98B82701500001020FCF3A3907BD7",
                    "FEE98B82701500001320FCF3A3907BD7",
                    "FEE98B82701500001520FCF3A3907BD7",
                    "FEE98B82701540801120FCF3A3907BD7",
                    "FEE98B82701540801220FCF3A3907BD7",
                    "FEE98B82701540801620FCF3A3907BD7"
                };
                foreach (string product in systemAccountMsiProducts)
                {
                    // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer
                    // keeps UserData for per-machine installations.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + product);
                }

                // 微软安装包产品清单注册表（当前用户 SID）
                string userSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // The SID comes from the identity of the running process, so an elevated run under
                // another account targets that account's UserData. User can be null; the empty
                // fallback then skips this whole block.
                if (!string.IsNullOrEmpty(userSid))
                {
                    // These four packed codes differ from the thirteen above and match the HKCU
                    // Installer Products and Features entries removed next, which are the per-user
                    // registrations.
                    string[] systemUserDataMsiKeys = new string[]
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\0B0A66C1E4877774793B398F341D8CFC",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\5598AE64926DE3B4AA0F1D6330D1C759",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\BC94E2C9176FCE740839CCA178949AA2",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\F943B2917F3CEBB44BE900DDB42D3837"
                    };
                    foreach (string key in systemUserDataMsiKeys)
                    {
                        // The per-user UserData branch still lives in HKLM; only the SID segment
                        // of the path selects the user.
                        DeleteRegistryKey(RegistryHive.LocalMachine, key);
                    }
                }

                string[] userMsiKeys = new string[]
                {
                    @"Products\0B0A66C1E4877774793B398F341D8CFC",
                    @"Products\5598AE64926DE3B4AA0F1D6330D1C759",
                    @"Products\BC94E2C9176FCE740839CCA178949AA2",
                    @"Products\F943B2917F3CEBB44BE900DDB42D3837",
                    @"Features\0B0A66C1E4877774793B398F341D8CFC",
                    @"Features\5598AE64926DE3B4AA0F1D6330D1C759",
                    @"Features\BC94E2C9176FCE740839CCA178949AA2",
                    @"Features\F943B2917F3CEBB44BE900DDB42D3837"
                };
                // Each entry is joined to HKCU Software\Microsoft\Installer, so every code loses
                // both its Products key and its Features key, for example
                // Products\0B0A66C1E4877774793B398F341D8CFC and
                // Features\0B0A66C1E4877774793B398F341D8CFC.
                foreach (string subKey in userMsiKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\" + subKey);
                }

                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(75);
                }

                // 8. 进程 & 配置清理
                KillProcess("AdAppMgrSvc.exe");
                // These processes are ended before the folder deletions below, so their files
                // under AppData and Program Files are not held open.
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("GenuineService.exe");
                // Both profile roots are read from the current user's Shell Folders key, so the
                // locations recorded for this profile are used instead of a fixed drive path.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // The ?? string.Empty fallback keeps Path.Combine from throwing on a null value.
                // With an empty first part, Path.Combine returns the second part unchanged.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD Electrical 2022"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                // The same pattern is applied to roaming AppData, clearing the product, desktop
                // app and Inventor Server 2022 settings folders.
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\AutoCAD Electrical 2022"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Inventor Server for AutoCAD 2022"));
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(85);
                }

                // 9. 原始文件残留
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2022");
                // Machine-wide residue is addressed by fixed C:\ paths, so these calls only reach
                // data on drive C.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Electrical 2022");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.08");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Electrical 2022 - 简体中文 (Simplified Chinese)");
                // Only the two 2022 XML files are deleted from CADManagerCtrlUtility; the folder
                // itself and any other files in it are kept.
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD 2022.xml");
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD Electrical 2022.xml");
                DeleteDirectory(@"C:\Program Files\Autodesk\Content Migration Utility for AutoCAD Electrical");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Electrical 2022");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Acade 2022");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(90);
                }

                // ==============================================
                // 【共享组件：下放到最后】
                // ==============================================
                if (cleanSharedComponents)
                {
                    // This stage runs after all product-specific cleanup and only when
                    // cleanSharedComponents is true. When it is false, the method ends with
                    // progress at 90.
                    if (logMessage != null)
                    {
                        logMessage(string.Format("[{0:HH:mm:ss}] 开始清理 2022 版本共享组件", DateTime.Now));
                    }

                    // AdSSO ODIS 共享组件
                    try
                    {
                        // The service is stopped first and any remaining processes are then
                        // killed. This releases their executables before their folders under
                        // Program Files and ProgramData are deleted.
                        StopService("Autodesk Access Service Host");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("AdskIdentityManager.exe");
                        // {B9F5BDED-021C-4926-8518-4FA7114B7040} is the same code removed from
                        // SharedComponents in step 7, and it is also removed from the 64-bit
                        // Uninstall key below.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B9F5BDED-021C-4926-8518-4FA7114B7040}");
                        // These three packed codes are deleted from both
                        // Classes\Installer\Products and the LocalSystem UserData tree, the same
                        // two-place pattern used for the main product.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\86A1229A0DA551245BF4BCD5ABF42BC7");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F4856526B40B4D14A895447E90044C37");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\DEDB5F9BC12062945881F47A11B40704");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DEDB5F9BC12062945881F47A11B40704");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\86A1229A0DA551245BF4BCD5ABF42BC7");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F4856526B40B4D14A895447E90044C37");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B9F5BDED-021C-4926-8518-4FA7114B7040}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                        // {6256584F-B04B-41D4-8A59-44E70940C473} also appears in the
                        // SharedComponents list of step 7.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6256584F-B04B-41D4-8A59-44E70940C473}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A9221A68-5AD0-4215-B54F-CB5DBA4FB27C}");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        // Only the 2022 materials folder and its UPI2022Base textures are removed
                        // from the shared Materials tree.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2022");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2022Base");

                        // Licensing Service 2022
                        StopService("AdskLicensingService");
                        // The licensing service follows the same order as the access service: stop
                        // the service, end the agent, then delete its program and data folders.
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                        // This message is written only when every call in the block returned
                        // without throwing.
                        if (logMessage != null)
                        {
                            logMessage(string.Format("[{0:HH:mm:ss}] 已清理 2022 版本共享组件", DateTime.Now));
                        }
                    }
                    catch (Exception shEx)
                    {
                        // A failure here is logged and not rethrown, so it never reaches the outer
                        // catch, and progress stays at 90.
                        if (logMessage != null)
                        {
                            logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, shEx.Message));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the product stages ends here, and the log line carries only
                // ex.Message, not the stack trace.
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Electrical 2022 异常：{1}", DateTime.Now, ex.Message));
                }

                // Progress is set to 100 only on this path, so the caller sees completion even
                // though the remaining stages were skipped.
                if (updateProgress != null)
                {
                    updateProgress(100);
                }
            }
        }
        #endregion
    }
}
