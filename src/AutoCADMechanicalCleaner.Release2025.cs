/*
 * Removes what an AutoCAD Mechanical 2025 installation leaves behind: its install folder, Start
 * menu and desktop entries, file associations, installer and Autodesk registry keys, and per-user
 * and machine-wide data folders. When cleanSharedComponents is set, it also removes the Access,
 * identity and licensing components. The steps run in a fixed order inside one try block, and each
 * group ends with a timestamped log line and a progress value rising from 10 to 100. The work
 * itself is handed to helpers of the partial class: GetRegistryValue, DeleteDirectory, DeleteFile,
 * DeleteRegistryKey, KillProcess and StopService.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Mechanical 版本清理器
    /// </summary>
    public partial class AutoCADMechanicalCleaner : ICleaner
    {
        #region 私有方法
        
        /// <summary>
        /// 清理 AutoCAD Mechanical 2025 相关内容
        /// </summary>
        private void CleanAutoCADMechanical2025(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // An exception from any step skips every later step and falls to the outer catch,
            // which logs it and still completes the progress; steps already done stay done.
            try
            {
                // Both delegates are optional, and every call is guarded by a null check, so the
                // method runs silently when the host passes null for either.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Mechanical 2025", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(10);
                // 删除安装目录
                string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R25.0\ACAD-8105:804", "AcadLocation",  logMessage);
                // The path is read before anything is deleted because its parent key,
                // SOFTWARE\Autodesk\AutoCAD\R25.0, is removed later. The root check keeps a value
                // such as C:\ from wiping a whole drive, and an empty value skips the deletion.
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                    DeleteDirectory(installPath);
                if (!string.IsNullOrEmpty(installPath) && logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, installPath));
                if (updateProgress != null)
                    updateProgress(20);
                // 开始菜单
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\AutoCAD Mechanical 2025 - 简体中文 (Simplified Chinese)");
                // The Autodesk Access Start menu folder is removed even when shared components are
                // not cleaned; the Access service and its files are handled only in the optional
                // block below.
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk Access");
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(30);
                // 桌面快捷方式
                DeleteFile("C:\\Users\\Public\\Desktop\\AutoCAD Mechanical 2025 - 简体中文 (Simplified Chinese).lnk");
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(40);
                // 文件关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.8105.804");
                // These are class keys directly under HKEY_CLASSES_ROOT, the hive that holds the
                // open-with associations for file types.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.25");
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理文件文件打开方式关联残留", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(50);
                // 安装注册表
                var productKeys = new[] {
                    @"SOFTWARE\Classes\Installer\Products\48240AD9AC9BE443D8E958AD4176FC9D",
                    @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501800001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82501840801220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FFFF4F6AB443B9F499BC7F01EF3A849D"
                };
                // The same five packed product codes appear again under UserData\S-1-5-18\Products
                // in uninstallKeys below, so both places that record them are cleared.
                foreach (var key in productKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(60);
                // 注册表
                var autodeskKeys = new[] {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.0",
                    @"SOFTWARE\Autodesk\AutoCAD Activity Insights",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2025 Shared",
                    @"SOFTWARE\Autodesk\ObjectDBX\R25.0",
                    @"SOFTWARE\Autodesk\VaultQualified 2014",
                    @"SOFTWARE\Autodesk\UPI2\{12B2F794-9BD0-3D08-89D3-97AD0572A229}",
                    @"SOFTWARE\Autodesk\UPI2\{260AEED2-A8D3-34AB-A6B7-07A1304625FC}",
                    @"SOFTWARE\Autodesk\UPI2\{2C3AF226-32F7-3A8C-A905-5FCFAFE8256E}",
                    @"SOFTWARE\Autodesk\UPI2\{49B29509-57BA-366F-84CE-27D1E6D14B83}",
                    @"SOFTWARE\Autodesk\UPI2\{4B0B8A50-1760-322C-9DB7-C504ADA3880C}",
                    @"SOFTWARE\Autodesk\UPI2\{51BC20D4-AABE-3DC9-BA09-693BC04CA7F1}",
                    @"SOFTWARE\Autodesk\UPI2\{5752D348-EB45-4BF3-9682-1D13270DB864}",
                    @"SOFTWARE\Autodesk\UPI2\{5E9368A8-0C25-4646-9D1B-77394918D651}",
                    @"SOFTWARE\Autodesk\UPI2\{5F96E6B2-3B7F-3F9F-91F7-3427E094C595}",
                    @"SOFTWARE\Autodesk\UPI2\{629D05D6-F28B-340B-A35B-1D5F58BA2185}",
                    @"SOFTWARE\Autodesk\UPI2\{7CC052EC-4D63-3033-BD4E-5FFFAC669F0D}",
                    @"SOFTWARE\Autodesk\UPI2\{88711936-A089-3C91-988F-441E050F3E46}",
                    @"SOFTWARE\Autodesk\UPI2\{AB188684-AB71-48DF-BC46-FEAAD1F230F2}",
                    @"SOFTWARE\Autodesk\UPI2\{C5684F17-DC45-4DC8-837B-42A46FE55E75}",
                    @"SOFTWARE\Autodesk\UPI2\{E141F225-EF21-3CEF-BC97-FDEC03189517}",
                    @"SOFTWARE\Autodesk\UPI2\{F2FB2079-20E5-392B-A1E6-2D80943A9E8A}",
                    @"SOFTWARE\Autodesk\UPI2\{F9F4F372-AB9C-4CFC-B436-D2707D333593}"
                };
                // The first entry is the parent of the key the install path was read from, so the
                // read at the top must stay ahead of this loop.
                foreach (var key in autodeskKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // The same R25.0 path is repeated for HKEY_CURRENT_USER, because per-user settings
                // live in a separate hive from the machine-wide keys above. Only the account
                // running the cleaner is affected.
                var hkcuKeys = new[] {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.0",
                    @"SOFTWARE\Autodesk\Autodesk Mechanical\Desktop\29",
                    @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.0"
                };
                foreach (var key in hkcuKeys)
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                // This list mixes three kinds of HKEY_LOCAL_MACHINE entries: native Uninstall
                // entries, WOW6432Node entries from the 32-bit registry view, and the LocalSystem
                // (S-1-5-18) UserData copies of the codes in productKeys. They all share one hive,
                // so a single loop covers them.
                var uninstallKeys = new[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8105-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8105-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3CB969A9-51E8-3BE6-917F-935D3ACCC692}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{568C3A13-A622-4B87-91DE-419F5FA8E1E1}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9DA04284-B9CA-344E-8D9E-85DA1467CFD9}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A6F4FFFF-344B-4F9B-99CB-F710FEA348D9}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E03EC70C-079C-4B5D-86D1-75759A46ED71}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{1C1EB2C3-A7AE-4675-ADEF-F5359C77DA0E}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{B2600780-CE8A-4778-A8C5-D92A730DF487}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\48240AD9AC9BE443D8E958AD4176FC9D",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501800001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82501840801220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FFFF4F6AB443B9F499BC7F01EF3A849D"
                };
                foreach (var key in uninstallKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // The same four packed codes are repeated in featureKeys, so each code loses both
                // its Products key and its Features key in HKEY_CURRENT_USER.
                var installKeys = new[] {
                    @"SOFTWARE\Microsoft\Installer\Products\0870062BA8EC87748A5C9DA237D04F78",
                    @"SOFTWARE\Microsoft\Installer\Products\31A3C865226A78B419ED14F9F58A1E1E",
                    @"SOFTWARE\Microsoft\Installer\Products\3C2BE1C1EA7A5764DAFE5F53C977ADE0",
                    @"SOFTWARE\Microsoft\Installer\Products\C07CE30EC970D5B4681D5757A964DE17"
                };
                foreach (var key in installKeys)
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                var featureKeys = new[] {
                    @"SOFTWARE\Microsoft\Installer\Features\0870062BA8EC87748A5C9DA237D04F78",
                    @"SOFTWARE\Microsoft\Installer\Features\31A3C865226A78B419ED14F9F58A1E1E",
                    @"SOFTWARE\Microsoft\Installer\Features\3C2BE1C1EA7A5764DAFE5F53C977ADE0",
                    @"SOFTWARE\Microsoft\Installer\Features\C07CE30EC970D5B4681D5757A964DE17"
                };
                foreach (var key in featureKeys)
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(70);
                // 杀进程
                KillProcess("GenuineService.exe");
                // These two processes are ended before the Genuine Service and Autodesk CER
                // folders under Program Files are deleted further down, since Windows does not let
                // the file of a running executable be deleted.
                KillProcess("cer_service.exe");
                // 用户数据
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Shell Folders gives the current user's local and roaming profile folders. The
                // results are coalesced below because a lookup may yield null.
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // Path.Combine throws on a null argument, so a missing value becomes an empty
                // string. The result is then only the relative part, for example Autodesk\AutoCAD
                // Mechanical 2025.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2025"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2025 Language Pack - 简体中文 (Simplified Chinese)"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ODIS\AutoCAD_2025"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ODIS\AutoCAD_Mechanical_2025_-_简体中文_Simplified_Chinese"));
                // Only this folder comes from the roaming profile; the six above come from the
                // local one.
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2025"));
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(80);
                // 全局数据
                DeleteDirectory("C:\\ProgramData\\Autodesk\\AutoCAD Mechanical 2025");
                // From here on the targets are machine-wide folders under ProgramData and Program
                // Files, shared by every account, unlike the profile folders above.
                DeleteFile("C:\\ProgramData\\Autodesk\\CADManagerCtrlUtility\\AutoCAD Mechanical 2025.xml");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Genuine Autodesk Service");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Geospatial Coordinate Systems 15.00");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Uninstallers\\Autodesk AutoCAD Mechanical 2025 - 简体中文 (Simplified Chinese)");
                DeleteDirectory("C:\\Program Files\\Autodesk\\AutoCAD Activity Insights");
                DeleteDirectory("C:\\Program Files\\Autodesk\\Autodesk CER");
                DeleteDirectory("C:\\Program Files\\Autodesk\\Genuine Service");
                DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Interoperability Engine Manager\\1.2.0.30");
                DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\ApplicationPlugins\\Autodesk AppManager.bundle");
                DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\ApplicationPlugins\\Autodesk FeaturedApps.bundle");
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(90);
                // Public Documents gets its own progress step, 95, between the machine data at 90
                // and the optional shared block.
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\AutoCAD Mechanical 2025");
                if (updateProgress != null)
                    updateProgress(95);
                // 共享组件
                if (cleanSharedComponents)
                {
                    // Unlike every step above, this block runs only when the caller sets the flag.
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2025版本共享组件", DateTime.Now));
                    // This inner try keeps a failure here away from the outer catch. The error is
                    // logged with its own message, and the method still goes on to report 100,
                    // with all earlier steps already done.
                    try
                    {
                        // Each service is stopped before its processes are killed and its folders
                        // deleted. A killed process of a still-running service could be started
                        // again, and a running executable keeps its file from being deleted.
                        StopService("Autodesk Access Service Host"); // 停止Autodesk Access Service Host服务
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("AdskIdentityManager.exe");

                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                        DeleteDirectory("C:\\Program Files\\Autodesk\\AdODIS");
                        DeleteDirectory("C:\\Program Files\\Autodesk\\AdskIdentityManager");

                        // The licensing group follows the same stop, kill, delete order as the
                        // Access group above.
                        StopService("AdskLicensingService"); // 停止AdskLicensingService服务
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\AdskLicensing");
                        DeleteDirectory("C:\\ProgramData\\Autodesk\\AdskLicensingService");

                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 已清理2025版本共享组件", DateTime.Now));
                    }
                    catch (Exception exception)
                    {
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, exception.Message));
                    }
                }
                // This line is reached whether the optional block was skipped, succeeded or
                // failed, so a normal run always ends at 100.
                if (updateProgress != null)
                    updateProgress(100);
            }
            catch (Exception exception)
            {
                // The catch also reports 100 after a failure, so a host waiting for completion
                // sees the run end. The log line carries only the exception message, not its stack
                // trace.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Mechanical 2025 异常：{1}", DateTime.Now, exception.Message));
                if (updateProgress != null)
                    updateProgress(100);
            }
        }
        #endregion
    }
}
