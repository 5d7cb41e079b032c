/*
 * Removes what an AutoCAD 2020 Simplified Chinese installation leaves on a machine: its install
 * folder, Start menu and desktop shortcuts, file associations, installer and uninstall registry
 * entries, per-user settings folders and program data. It can also remove the shared sign-on,
 * material library and licensing components first. A single method runs these as numbered steps in
 * a fixed order, reports each step through the optional log callback, and raises the optional
 * progress callback in steps of ten from 15 to 95. Helpers of the partial cleaner class do the
 * actual registry, file, process, service and SID work, so this part decides what to remove and in
 * what order. The install directory is read from registry keys that step 7 later deletes.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    public partial class AutoCADCleaner : ICleaner
    {
        /// <summary>
        /// Takes two optional callbacks, each checked for null before every use, and a flag that
        /// adds the shared-component pass in front of the product cleanup. Progress is reported as
        /// absolute percentages, not increments: with the flag off the first report is 25, and the
        /// last is 95, so the caller is left to reach 100. Only the shared-component block has a
        /// try/catch, so an exception thrown by a helper in any later step leaves this method and
        /// the steps after it do not run.
        /// </summary>
        public void CleanAutoCAD2020(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
			// 0. 清理2020共享组件（单点登录组件、材质库、许可组件）
            if (cleanSharedComponents)
            {
                // Every log line is stamped with DateTime.Now in the HH:mm:ss pattern, so messages
                // carry the local time of day but no date.
                if (logMessage != null) { logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2020版本共享组件", DateTime.Now)); }
                // An exception anywhere in this block is logged with its message and swallowed.
                // The shared-component calls after the failing one are skipped, but the product
                // cleanup below still runs and progress still moves to 15.
                try
                {
                    // 1. Autodesk Single Sign On Component
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}");
                    // These remove the same sign-on component's installer product record, its
                    // UserData copy and its Uninstall entry; the Uninstall key name is the same
                    // braced GUID as the UPI2 key just above.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}");
                    
                    if (logMessage != null) { logMessage(string.Format("[{0:HH:mm:ss}] 已清理Autodesk Single Sign On Component注册表", DateTime.Now)); }
                    
					// 2. 材质库部分注冊表
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\15A2139B5B14D974F9277E44A8D298FA");
                    // Each material library package is cleared from the installer product list,
                    // from its UserData copy and from two WOW6432Node Uninstall entries, one named
                    // by braced GUID and one by display name. The same four-key pattern repeats
                    // for the second package below.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\15A2139B5B14D974F9277E44A8D298FA");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{B9312A51-41B5-479D-9F72-E7448A2D89AF}");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2020");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\889679E0357E18C4DB6934C43E501B67");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\889679E0357E18C4DB6934C43E501B67");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{0E976988-E753-4C81-BD96-434CE305B176}");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2020");
                    
                    if (logMessage != null) { logMessage(string.Format("[{0:HH:mm:ss}] 已清理2020版本材质库注册表", DateTime.Now)); }

					// 文件夹目录部分
                    // Autodesk Single Sign On 相关
                    KillProcess("AdSSO.exe");
                    // AdSSO.exe is ended before its folders are deleted, because Windows does not
                    // let a running executable's file be removed.
                    DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                    
					// 材质库
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2020");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2020Base");

                    // 许可组件
                    StopService("AdskLicensingService");
                    // The licensing service and its agent are stopped before their two folders are
                    // deleted, for the same reason: files still in use cannot be removed.
                    KillProcess("AdskLicensingAgent.exe");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                    
                    if (logMessage != null) { logMessage(string.Format("[{0:HH:mm:ss}] 已删除2020版本共享组件目录", DateTime.Now)); }
                }
                catch (Exception ex)
                {
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 2020共享组件清理异常：{1}", DateTime.Now, ex.Message));
                }
                
                // Reported only when the shared pass was requested, and whether or not the block
                // above threw.
                if (updateProgress != null) { updateProgress(15); }
            }
			
            // 1. 读取安装目录
            string installDir = null;
            // Candidate keys are tried in array order, and the loop stops at the first non-empty
            // AcadLocation. Only one key is listed, so more can be appended here without touching
            // the loop.
            string[] paths = { @"SOFTWARE\Autodesk\AutoCAD\R23.1\ACAD-3001:804" };
            foreach (var path in paths)
            {
                installDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, path, "AcadLocation", logMessage);
                if (!string.IsNullOrEmpty(installDir)) break;
            }
            // 卸载信息提取
            if (string.IsNullOrEmpty(installDir))
            {
                // This second source, the Uninstall entry's InstallLocation, is consulted only
                // when the first lookup returned null or empty.
                var uninstallPath = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2020 - 简体中文 (Simplified Chinese)", "InstallLocation", logMessage);
                if (!string.IsNullOrEmpty(uninstallPath))
                {
                    installDir = uninstallPath;
                }
            }
            // 如果还没有找到，尝试标准路径
            if (string.IsNullOrEmpty(installDir))
            {
                // The default install path is the last resort and is accepted only if it exists.
                // When nothing is found, installDir stays null and the directory deletion below is
                // skipped.
                var standardPath = @"C:\Program Files\Autodesk\AutoCAD 2020";
                if (Directory.Exists(standardPath))
                {
                    installDir = standardPath;
                }
            }
            
            // When no directory was found, the log shows a fixed placeholder text instead of a
            // path.
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installDir ?? "已清理"));
            
            // The path comes from the registry, so it is deleted only when it is non-empty and
            // IsRootDirectory does not flag it. For example, an AcadLocation of C:\ would
            // otherwise be handed straight to DeleteDirectory.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                // The message is written once DeleteDirectory returns; its outcome is not checked
                // here.
                if (logMessage != null) { logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, installDir)); }
            }
            else if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            if (updateProgress != null) { updateProgress(25); }
            
            // 结束相关进程
            KillProcess("AutodeskDesktopApp.exe");
            // These processes are ended before the shortcut and folder removals that follow; the
            // Autodesk Desktop App program folder itself is deleted in step 9.
            KillProcess("AdAppMgrSvc.exe");
            KillProcess("GenuineService.exe");

            // 3. 清理开始菜单相关信息
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD 2020 - 简体中文 (Simplified Chinese)");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");

            // Step messages like this one are written after the calls without checking their
            // results, so they record that a step ran, not that anything was actually found and
            // removed.
            if (logMessage != null) { logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now)); }
            if (updateProgress != null) { updateProgress(35); }

            // 4. 清理桌面软件关联图标
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2020 - 简体中文 (Simplified Chinese).lnk");
            // Both the localized and the English name of the desktop app shortcut are tried on the
            // Public desktop.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");

            if (logMessage != null) { logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now)); }
            if (updateProgress != null) { updateProgress(45); }

            // 5. 清理文件打开方式关联残留
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "acad.3001.804");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "AutoCAD.Drawing.23");

            if (logMessage != null) { logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now)); }
            if (updateProgress != null) { updateProgress(55); }

            // 6. 清理主程序注册表关联信息
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100300001020FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100300001320FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100340801120FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100340801220FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82400300001520FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\{28B89EEF-3001-0000-0102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\{28B89EEF-3001-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\{28B89EEF-3001-0804-2102-CF3F3A09B77D}");
  
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Features\FEE98B82100300001020FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Features\FEE98B82100300001320FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Features\FEE98B82100340801120FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Features\FEE98B82100340801220FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Features\FEE98B82400300001520FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Features\{28B89EEF-3001-0000-0102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Features\{28B89EEF-3001-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Features\{28B89EEF-3001-0804-2102-CF3F3A09B77D}");
            
            if (logMessage != null) { logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now)); }
            if (updateProgress != null) { updateProgress(65); }

            // 7. 清理软件安装位置注册表信息
            // UPI2组件
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-3001-0000-0102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-3001-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-3001-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-3001-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-3004-0000-5102-CF3F3A09B77D}");

            
            // Step 1 read AcadLocation from under this R23.1 key, so this deletion has to stay
            // after the install directory lookup. The key is removed from both the machine hive
            // and the current-user hive.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R23.1");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R23.1\ACAD-3001:804");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD 2020 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R23.1");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R23.1\ACAD-3001:804");

            // 卸载信息注册表
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0000-0102-CF3F3A09B77D}");
            // These Uninstall entries use the same five codes as the UPI2 keys above, and
            // {26FB18F7-B553-430D-94F6-C2389A91235F} is removed from both the native and the
            // WOW6432Node Uninstall trees.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0000-5102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26FB18F7-B553-430D-94F6-C2389A91235F}");

            // Step 1 fell back to InstallLocation under this same display-name key, which is
            // another reason that lookup must come first.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2020 - 简体中文 (Simplified Chinese)");

            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{093769E2-0281-4626-88B1-43180365CCDF}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{317D67F2-9027-4E85-9ED1-ADF4D765AE02}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{26FB18F7-B553-430D-94F6-C2389A91235F}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{D0194D24-57D6-4FC8-9B80-3B60BFEBA23A}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");

            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3001-0000-0102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3001-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3001-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3004-0000-5102-CF3F3A09B77D}");

            // 安装程序UserData安装信息
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\169E9DE257106FC42B767B45C1E4965F");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100300001020FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100300001320FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100340801120FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100340801220FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400300001520FCF3A3907BD7");

            // 当前用户 UserData 安装包信息
            string currentUserSid = GetCurrentUserSid();
            // This UserData subtree is named by the SID of the current user instead of the fixed
            // one above. The same four package codes are then removed from HKCU Installer Products
            // and Features, so the three lists need to change together.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\2E96739018206264881B34813056CCFD");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\2F76D713720958E4E91DDA4F7D56EA20");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\42D4910D6D758CF4B908B306FBBE2AA3");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\7F81BF62355BD034496F2C83A91932F5");

            // CurrentUser 安装包及特性信息
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\2E96739018206264881B34813056CCFD");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\2F76D713720958E4E91DDA4F7D56EA20");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\42D4910D6D758CF4B908B306FBBE2AA3");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\7F81BF62355BD034496F2C83A91932F5");

            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\2E96739018206264881B34813056CCFD");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\2F76D713720958E4E91DDA4F7D56EA20");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\42D4910D6D758CF4B908B306FBBE2AA3");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\7F81BF62355BD034496F2C83A91932F5");

            if (logMessage != null) { logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now)); }
            if (updateProgress != null) { updateProgress(75); }

            // 8. 清理软件用户配置信息文件
            string localAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            
            if (!string.IsNullOrEmpty(localAppData))
            {
                // 局部删除：清理AutoCAD 2020和Genuine Autodesk Service
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\AutoCAD 2020"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Genuine Autodesk Service"));
            }
            
            if (!string.IsNullOrEmpty(appData))
            {
                // 局部删除：清理AutoCAD 2020相关的用户配置目录
                DeleteDirectory(Path.Combine(appData, @"Autodesk\AutoCAD 2020"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\ADPSDK\ACD\2020"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Inventor Server for AutoCAD 2020"));
            }

            if (logMessage != null) { logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now)); }
            if (updateProgress != null) { updateProgress(85); }

            // 9. 清理程序数据残留文件清理
            // 只删除AutoCAD 2020、Geospatial 14.06、Autodesk Desktop App等2020版本相关的文件夹，不删除其父目录。
            string userName = Environment.UserName;
            // Every path in this step is fixed to drive C:, unlike the install directory, which
            // was looked up.
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2020");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.06");
            // This folder belongs to the Autodesk Desktop App, whose process was ended before step
            // 3.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            // This per-user path is built from the logon name under C:\Users, not from a profile
            // location read from the registry as in step 8.
            DeleteDirectory($@"C:\Users\{userName}\Autodesk\Genuine Service");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager 2020.bundle");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps 2020.bundle");
            
            // 公共文档文件夹
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD 2020");

            if (logMessage != null) { logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now)); }
            if (updateProgress != null) { updateProgress(95); }
        }
    }

}
