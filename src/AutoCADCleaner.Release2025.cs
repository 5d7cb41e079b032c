/*
 * Removes the processes, registry keys, shortcuts and folders left by an AutoCAD 2025
 * installation, as one private step of AutoCADCleaner. The method runs a fixed sequence. An
 * optional shared-component pass comes first, covering services, processes, licensing and identity
 * keys, and shared folders. Then come the install folder named in the registry, Start menu and
 * desktop entries, class keys, Windows Installer and uninstall records, per-user profile folders,
 * and ProgramData and Program Files leftovers. Progress goes through the optional callback at
 * fixed values from 15 to 95, and a timestamped line goes to the optional log callback after each
 * group.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD软件安装检测和清理库
    /// </summary>
    public partial class AutoCADCleaner : ICleaner
    {
        #region 清理功能实现

        /// <summary>
        /// 清理 AutoCAD 2025
        /// </summary>
        private void CleanAutoCAD2025(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // When this is false the whole shared pass is skipped, including its progress report
            // of 15, so the first value the caller receives is 25.
            if (cleanSharedComponents)
            {
                // Either callback may be null: every log and progress call in this method has its
                // own null check.
                if (logMessage != null)
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 开始清理2025版本共享组件", DateTime.Now));
                // An exception inside this block is caught and logged below, and the calls after
                // the one that threw are not run. Execution still goes on to the progress report
                // and the per-version steps; outside this block the method has no try/catch, so
                // exceptions from later calls reach the caller.
                try
                {
                    // 停止服务
                    StopService("Autodesk Access Service Host");
                    // Services are stopped and their processes ended before the shared folders are
                    // deleted, because Windows keeps the files of a running executable locked.
                    StopService("AdskLicensingService");
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已停止相关服务", DateTime.Now));

                    // 结束进程
                    KillProcess("AdskAccessCore.exe");
                    KillProcess("AdskAccessUIHost.exe");
                    KillProcess("ADPClientService.exe");
                    KillProcess("AdskAccessServiceHost.exe");
                    KillProcess("AdskAccessService.exe");
                    KillProcess("AdskIdentityManager.exe");
                    KillProcess("AdskLicensingAgent.exe");
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已结束相关进程", DateTime.Now));

                    // 清理Autodesk Access/Identity Manager注册表
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理Autodesk Access/Identity Manager注册表", DateTime.Now));

                    // 清理Autodesk许可服务注册表
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Licensing");
                    // This Uninstall key is deleted again in step 6, so it is removed even when
                    // the shared pass is skipped.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7B66591E-A260-34D2-B2AD-8FDC4EA76CE8}");
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理Autodesk许可服务注册表", DateTime.Now));

                    // 删除共享组件目录
                    DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                    // These folders are deleted only after the processes above have been ended,
                    // for the locking reason given at the start of the block.
                    DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已删除2025版本共享组件目录", DateTime.Now));
                }
                catch (Exception ex)
                {
                    // Only ex.Message is logged, not the exception type or stack trace.
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 2025共享组件清理异常：{1}", DateTime.Now, ex.Message));
                }

                // 进度更新
                if (updateProgress != null)
                    updateProgress.Invoke(15);
            }

            // 步骤1：从注册表获取软件安装目录
            var installPath = GetRegistryValue(
                RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\AutoCAD\R25.0\ACAD-8101:804",
                "AcadLocation",
                logMessage
            );
            // The value is read here because step 6 deletes the whole R25.0 key that holds it;
            // moving this read later would leave installPath empty and the install folder in
            // place. A null result is logged as "已清理" instead of a path.
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installPath ?? "已清理"));
            // The folder is deleted only for a non-empty value for which IsRootDirectory returns
            // false. Otherwise the else branch only writes a log line and nothing is deleted.
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                DeleteDirectory(installPath);
                if (logMessage != null)
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, installPath));
            }
            else
            {
                if (logMessage != null)
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            }

            // 进度更新
            if (updateProgress != null)
                updateProgress.Invoke(25);

            // 步骤2：结束相关进程
            KillProcess("AcQMod.exe");
            // These processes are ended outside the shared pass, so they are handled whatever
            // cleanSharedComponents is.
            KillProcess("cer_service.exe");
            KillProcess("GenuineService.exe");

            // This is the all-users Start menu folder under ProgramData; per-user Start menu
            // folders are not touched in this method.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD 2025 - 简体中文 (Simplified Chinese)");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));

            // 进度更新
            if (updateProgress != null)
                updateProgress.Invoke(35);

            // 步骤3：清理桌面关联部分
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2025 - 简体中文 (Simplified Chinese).lnk");
            // Both the localized and the plain shortcut name are tried on the Public desktop;
            // per-user desktops are not touched here.
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2025.lnk");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));

            // 进度更新
            if (updateProgress != null)
                updateProgress.Invoke(45);

            // 步骤4：清理文件打开方式关联部分
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.8101.804");
            // Only these two class keys are removed under HKEY_CLASSES_ROOT; no file extension key
            // is deleted in this method.
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.25");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));

            // 进度更新
            if (updateProgress != null)
                updateProgress.Invoke(55);

            // 步骤5：清理主程序关联部分
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\48240AD9AC9BE443D8E958AD4176FC9D");
            // The six product identifiers in this step are the same six deleted under the S-1-5-18
            // UserData Products keys in step 6, so the two lists are kept identical.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\58F934DF46DA5E3BF95C44A48E8CFAB7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101800001320FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101840801220FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FFFF4F6AB443B9F499BC7F01EF3A849D");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));

            // 进度更新
            if (updateProgress != null)
                updateProgress.Invoke(65);

            // 步骤6：清理软件安装位置注册表部分
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{12B2F794-9BD0-3D08-89D3-97AD0572A229}");
            // Each UPI2 subkey is named by a fixed identifier in braces, and each one is deleted
            // as a whole key.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{3FCC887F-561D-4D4B-A02B-4419C4C3675A}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{49B29509-57BA-366F-84CE-27D1E6D14B83}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{4B0B8A50-1760-322C-9DB7-C504ADA3880C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{51BC20D4-AABE-3DC9-BA09-693BC04CA7F1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5752D348-EB45-4BF3-9682-1D13270DB864}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6B0CEC3E-4E4D-40E8-9BEA-D1F3708ED5B8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7CC052EC-4D63-3033-BD4E-5FFFAC669F0D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{88711936-A089-3C91-988F-441E050F3E46}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{AB188684-AB71-48DF-BC46-FEAAD1F230F2}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E141F225-EF21-3CEF-BC97-FDEC03189517}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F2FB2079-20E5-392B-A1E6-2D80943A9E8A}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F9F4F372-AB9C-4CFC-B436-D2707D333593}");
            // This is the key the install path was read from in step 1, which is why that read
            // happens before any deletion here.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R25.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD Activity Insights");
            // The release key is removed from the current user's hive and its AppDataLow branch,
            // so only the account running the cleaner is covered.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R25.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8101-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8101-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{568C3A13-A622-4B87-91DE-419F5FA8E1E1}");
            // The same Uninstall key appears in the shared pass; repeating it here removes it when
            // that pass is off.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7B66591E-A260-34D2-B2AD-8FDC4EA76CE8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9DA04284-B9CA-344E-8D9E-85DA1467CFD9}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A6F4FFFF-344B-4F9B-99CB-F710FEA348D9}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E03EC70C-079C-4B5D-86D1-75759A46ED71}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{34C63AAE-C047-3E7B-BFB4-6B640F07EDE8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{10353BA7-FCF5-305B-8F9E-3144427A25D3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{32EABC4A-8955-3E40-882D-0B03ACB88F33}");
            // These three keys are addressed through WOW6432Node, the branch where 64-bit Windows
            // keeps registry entries of 32-bit programs.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FD439F85-AD64-B3E5-9FC5-444AE8C8AF7B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{1C1EB2C3-A7AE-4675-ADEF-F5359C77DA0E}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{B2600780-CE8A-4778-A8C5-D92A730DF487}");
            // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer records
            // per-machine installations.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\48240AD9AC9BE443D8E958AD4176FC9D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\58F934DF46DA5E3BF95C44A48E8CFAB7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101800001320FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101840801220FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FFFF4F6AB443B9F499BC7F01EF3A849D");
            // The SID is placed into the key paths below as it stands. A null value interpolates
            // as an empty string, which would make the path read UserData\\Products and name a
            // different key.
            var userSid = GetCurrentUserSid();
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{userSid}\Products\0870062BA8EC87748A5C9DA237D04F78");
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{userSid}\Products\31A3C865226A78B419ED14F9F58A1E1E");
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{userSid}\Products\3C2BE1C1EA7A5764DAFE5F53C977ADE0");
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{userSid}\Products\C07CE30EC970D5B4681D5757A964DE17");
            // The four identifiers here match the four in the SID paths above and the Features
            // list below, so all three lists carry the same entries.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\0870062BA8EC87748A5C9DA237D04F78");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\31A3C865226A78B419ED14F9F58A1E1E");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\3C2BE1C1EA7A5764DAFE5F53C977ADE0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\C07CE30EC970D5B4681D5757A964DE17");
            // Features keys hold the per-user feature state for the same four products whose
            // Products keys were just deleted.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\0870062BA8EC87748A5C9DA237D04F78");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\31A3C865226A78B419ED14F9F58A1E1E");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\3C2BE1C1EA7A5764DAFE5F53C977ADE0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\C07CE30EC970D5B4681D5757A964DE17");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));

            // 进度更新
            if (updateProgress != null)
                updateProgress.Invoke(75);

            // 步骤7：清理软件用户配置文件
            var localAppData = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Local AppData",
                logMessage
            );
            // Both folders come from the current user's Shell Folders key, which nothing in this
            // method deletes, so these reads do not depend on the order of the steps before them.
            var appData = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "AppData",
                logMessage
            );
            if (!string.IsNullOrEmpty(localAppData))
            {
                // The second arguments are relative, so Path.Combine appends them to the profile
                // folder instead of replacing it.
                DeleteDirectory(Path.Combine(localAppData, "Autodesk\\AutoCAD 2025"));
                DeleteDirectory(Path.Combine(localAppData, "Autodesk\\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppData, "Autodesk\\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppData, "Autodesk\\ODIS\\AutoCAD_2024"));
                DeleteDirectory(Path.Combine(localAppData, "Autodesk\\ODIS\\AutoCAD_2025_-_简体中文_Simplified_Chinese"));
            }
            // Each profile folder is checked on its own, so a missing Local AppData value does not
            // stop the Roaming AppData folders from being deleted.
            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, "Autodesk\\Autodesk Save to Web and Mobile.bundle"));
                DeleteDirectory(Path.Combine(appData, "Autodesk\\AutoCAD 2025"));
            }
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));

            // 进度更新
            if (updateProgress != null)
                updateProgress.Invoke(85);

            // 步骤8：清理程序数据残留
            KillProcess("AdskAccessCore.exe");
            // When cleanSharedComponents is false, this is the first point at which these Access
            // processes are ended before the Program Files and ProgramData folders below are
            // deleted. AdskLicensingAgent.exe is ended only in the shared pass.
            KillProcess("AdskAccessUIHost.exe");
            KillProcess("ADPClientService.exe");
            KillProcess("AdskAccessServiceHost.exe");
            KillProcess("AdskAccessService.exe");
            KillProcess("AdskIdentityManager.exe");

            // These locations are fixed paths on drive C, unlike the profile folders above, which
            // come from the registry.
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2025");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 15.00");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD 2025 - 简体中文 (Simplified Chinese)");
            // Only this one file is deleted; the CADManagerCtrlUtility folder and anything else in
            // it stay.
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD 2025.xml");
            // These Program Files folders are deleted after the processes above have been ended,
            // for the same file-locking reason as in the shared pass.
            DeleteDirectory(@"C:\Program Files\Autodesk\AutoCAD Activity Insights");
            DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
            // The last progress value this method reports is 95; it never reports 100.
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));

            // 进度更新
            if (updateProgress != null)
                updateProgress.Invoke(95);
        }
        #endregion
    }
}
