/*
 * Removes an Autodesk Maya 2019 installation and its companion tools in a fixed sequence: stop the
 * AdAppMgrSvc service, end related processes, delete install, start-menu, shortcut, user-profile
 * and program-data paths, then delete registry keys under HKLM, HKCU and HKEY_USERS. The helpers
 * StopService, KillProcess, GetRegistryValue, DeleteDirectory, DeleteFile, DeleteRegistryKey and
 * CleanSharedComponents do the actual work, while CleanMaya2019 supplies the targets and their
 * order. Two registry reads must happen before the keys they read from are deleted. Progress goes
 * to an optional callback in steps from 10 to 100, and each stage writes a timestamped line
 * through an optional logging delegate.
 */
using System;
using Microsoft.Win32;

namespace Norreren
{
    public partial class MayaCleaner : ICleaner
    {
        private void CleanMaya2019(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理 AutoDesk Maya 2019");
            // Progress 10 is reported before any work starts, so a caller sees movement even if
            // StopService blocks.
            if (updateProgress != null) updateProgress(10);

            // 1. 停止服务
            StopService("AdAppMgrSvc");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已停止 AdAppMgrSvc 服务");
            if (updateProgress != null) updateProgress(20);

            // 2. 终止进程
            KillProcess("AutodeskDesktopApp.exe");
            // Processes are ended before the deletions below because Windows refuses to delete
            // files that a running process holds open.
            KillProcess("AdAppMgrSvc.exe");
            KillProcess("GenuineService.exe");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已终止相关进程");
            if (updateProgress != null) updateProgress(30);

            // 3. 删除Maya 2019安装目录
            string mayaInstallPath = GetRegistryValue(RegistryHive.LocalMachine,
                "SOFTWARE\\Autodesk\\Maya\\2019\\Setup\\InstallPath", "MAYA_INSTALL_LOCATION", logMessage);
            // GetRegistryValue may return null, which the log shows with the not-found text
            // instead of an empty path.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 读取安装目录: {mayaInstallPath ?? "未找到"}");
            
            // The install directory is deleted only when the registry read produced a non-empty
            // value and IsRootDirectory does not flag it. If the value read were a drive root, the
            // whole drive would otherwise be passed to DeleteDirectory.
            if (!string.IsNullOrEmpty(mayaInstallPath) && !IsRootDirectory(mayaInstallPath))
            {
                DeleteDirectory(mayaInstallPath);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已删除安装目录：{mayaInstallPath}");
            }
            else
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 安装目录未找到或为根目录，跳过删除");
            }
            if (updateProgress != null) updateProgress(40);

            // 4. 删除Autodesk Desktop App目录
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已删除Autodesk Desktop App目录");

            // 5. 删除Genuine Service目录
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "Local AppData", logMessage);
            // The `?? ""` keeps Path.Combine from throwing ArgumentNullException when the Local
            // AppData value is missing. With an empty first part, Path.Combine returns the second
            // part unchanged.
            DeleteDirectory(System.IO.Path.Combine(localAppData ?? "", @"Programs\Autodesk\Genuine Service"));
            DeleteDirectory(System.IO.Path.Combine(localAppData ?? "", @"Autodesk\Genuine Autodesk Service"));
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已删除Genuine Service目录");
            if (updateProgress != null) updateProgress(50);

            // 6. 清理开始菜单
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Maya 2019");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Backburner");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
            
            // appData is read once here and reused for the Arnold start-menu folder, the Quick
            // Launch shortcut and the user-profile folders in step 9.
            string appData = GetRegistryValue(RegistryHive.CurrentUser,
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "AppData", logMessage);
            DeleteDirectory(System.IO.Path.Combine(appData ?? "", @"Microsoft\Windows\Start Menu\Programs\Arnold for Maya 2019"));
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理开始菜单相关信息");
            if (updateProgress != null) updateProgress(60);

            // 7. 清理快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\Maya 2019.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2019.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
            DeleteFile(System.IO.Path.Combine(appData ?? "", @"Microsoft\Internet Explorer\Quick Launch\Maya 2019.lnk"));
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理桌面软件关联图标");
            if (updateProgress != null) updateProgress(70);

            // 8. 清理注册表
            // 主程序注册表
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\09473657E9288274AA79913806F87BDB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F01EB4DD2E3021468A36765325D2346");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\08573DE4C54F57E4D97EDA6906CE7AE0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7BEA1BD1DBDE1BB478BD627C5267AD24");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9DF76077C0084B8408D3656924DABA5C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0BAB99B394BE1DD4080E99CBBEE9E3DB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E684B71B8541D7F4FBFB91187E6FD07E");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9A65B943BAF1D4D44A98B9092671C079");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 已清理主程序注册表关联信息");

            // 软件安装位置注册表
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2019");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Adlm\Autodesk\Maya\2019");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{D4BE10F2-3E2D-4120-863A-765623D53264}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{1DB1AEB7-EDBD-4BB1-87DB-26C72576DA42}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{77067FD9-800C-48B4-803D-569642ADABC5}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{349B56A9-1FAB-4D4D-A489-9B9062170C97}");

            // Both spellings, Maya2019 and Maya-2019, are removed from the current user's hive.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya2019");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya-2019");

            // An empty value name reads the key's default value. This read must precede the
            // deletion of SOFTWARE\MtoA2019 two lines below, or the directory it names could no
            // longer be found.
            string mtoaInstallDir = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\MtoA2019", "", logMessage);
            // The directory is deleted only for a non-empty value. Unlike the Maya install path,
            // this value is not checked with IsRootDirectory.
            if (!string.IsNullOrEmpty(mtoaInstallDir))
                DeleteDirectory(mtoaInstallDir);
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\MtoA2019");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MtoA2019");
            
            // Uninstall entries under HKLM are removed, so the listed products no longer appear
            // among installed programs.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{75637490-829E-4728-AA97-1983608FB7BD}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D4BE10F2-3E2D-4120-863A-765623D53264}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DB1AEB7-EDBD-4BB1-87DB-26C72576DA42}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4ED37580-F45C-4E75-9DE7-AD9660ECA70E}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{44031174-74BA-4EA9-A9DC-504B76865044}_is1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{77067FD9-800C-48B4-803D-569642ADABC5}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{349B56A9-1FAB-4D4D-A489-9B9062170C97}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3B99BAB0-EB49-4DD1-80E0-99BCEB9E3EBD}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9D6E1762-6C2F-4138-9D08-787666861ED0}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B17B486E-1458-4F7D-BFBF-1981E7F60DE7}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2019");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Bifrost 1.5.7.85 for Maya 2019");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Bifrost 1.5.7.0 for Maya 2019");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Bifrost Extension 2.0.1.0 for Maya 2019");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Bifrost Extension 2.0.5.1 for Maya 2019");
            // WOW6432Node keys are the 32-bit registry view on 64-bit Windows, addressed here
            // directly by path.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{54A00624-3EF9-49A2-92A9-7244EADD0212}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6D88D6DA-B70D-46BE-9393-BC4F7F0D1D60}_is1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{317D67F2-9027-4E85-9ED1-ADF4D765AE02}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Autodesk Application Manager");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\UPI2\{082F51CE-D023-4939-AAF9-8869A6F64686}");
            // S-1-5-18 is the LocalSystem account's SID. Per-machine Windows Installer product
            // data is kept under this UserData branch.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\09473657E9288274AA79913806F87BDB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F01EB4DD2E3021468A36765325D2346");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\08573DE4C54F57E4D97EDA6906CE7AE0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7BEA1BD1DBDE1BB478BD627C5267AD24");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9DF76077C0084B8408D3656924DABA5C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0BAB99B394BE1DD4080E99CBBEE9E3DB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9A65B943BAF1D4D44A98B9092671C079");
            // HKEY_USERS\.DEFAULT is the default profile hive, separate from the current user's
            // HKCU.
            DeleteRegistryKey(RegistryHive.Users, @".DEFAULT\SOFTWARE\Microsoft\Installer\Products\2F76D713720958E4E91DDA4F7D56EA20");
            DeleteRegistryKey(RegistryHive.Users, @".DEFAULT\SOFTWARE\Microsoft\Installer\Products\42600A459FE32A94299A2744AEDD2021");
            // The same product code deleted under .DEFAULT is also deleted from the current user's
            // hive.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\42600A459FE32A94299A2744AEDD2021");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 11. 已清理软件安装位置注册表信息");
            if (updateProgress != null) updateProgress(80);
            
            // 9. 清理用户目录
            DeleteDirectory(System.IO.Path.Combine(appData ?? "", @"Autodesk\MAYA\2019"));
            DeleteDirectory(System.IO.Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Desktop App"));
            DeleteDirectory(System.IO.Path.Combine(localAppData ?? "", @"Autodesk\Genuine Autodesk Service"));
            DeleteDirectory(System.IO.Path.Combine(appData ?? "", @"Autodesk\Autodesk Desktop App"));
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 12. 已清理软件用户配置信息文件");

            // 10. 清理其他残留文件
            DeleteDirectory(@"C:\ProgramData\Autodesk\MC3\INSTALLER\PLATFORMINSTALL\2019");
            DeleteDirectory(@"C:\ProgramData\Autodesk\CLM\LGS\657K1_2019.0.0.F");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Modules\Maya\2019");
            DeleteDirectory(@"C:\Program Files\Autodesk\Bifrost\Maya2019");
            DeleteDirectory(@"C:\Program Files\Allegorithmic\Substance in Maya\2019");
            // This deletes the entire C:\Allegorithmic folder, not a Maya-specific subfolder.
            DeleteDirectory(@"C:\Allegorithmic");
            DeleteDirectory(@"C:\Program Files\Autodesk\Backburner");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 13. 已清理程序数据残留文件");
            if (updateProgress != null) updateProgress(90);

            // 11. 清理公共组件（可选）
            if (cleanSharedComponents)
            {
                CleanSharedComponents(logMessage);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 14. 已清理共享组件");
            }

            // The completion message and progress 100 are sent regardless of whether each earlier
            // deletion succeeded.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] Maya 2019 清理完成");
            if (updateProgress != null) updateProgress(100);
        }
    }
}
