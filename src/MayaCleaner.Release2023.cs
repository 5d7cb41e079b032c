/*
 * Performs the 2023-release cleanup as one straight sequence of numbered steps. It reads the
 * install location and the user folder paths from the registry. It then deletes the install
 * directory, shortcuts, registry keys and leftover folders, and optionally stops and removes
 * shared services. Each step logs a timestamped line through logMessage and pushes progress
 * through updateProgress at fixed points from 20 to 90. Both delegates are called with ?., so
 * either may be null. The work is done by the class's helpers, and their failure behaviour decides
 * whether one missing item stops the run.
 */
using System;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.ServiceProcess; // 引入ServiceProcess
using System.Windows.Forms;
using Microsoft.Win32; // 正确引入Microsoft.Win32命名空间
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using System.Collections.Concurrent;

namespace Norreren
{
    /// <summary>
    /// Maya清理器类，用于清理Maya相关安装文件和注册表信息
    /// </summary>
    public partial class MayaCleaner : ICleaner
    {
        #region Maya清理方法
        /// <summary>
        /// 清理Maya 2023软件
        /// </summary>
        /// <param name="updateProgress">更新进度的委托</param>
        /// <param name="logMessage">记录日志的委托</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        private void CleanMaya2023(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 1. 读取安装目录
            string installPath = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Maya\2023\Setup\InstallPath",
                "MAYA_INSTALL_LOCATION", logMessage);
            // GetRegistryValue may return null when the value is absent. The log then shows the
            // not-found placeholder instead of an empty path. Progress jumps straight to 20 after
            // this single read.
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installPath ?? "未找到"}");
            updateProgress?.Invoke(20);

            // 2. 删除安装目录（若存在且非根目录）
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                // Guarded by the check above: a null or empty path is skipped. A value that
                // IsRootDirectory classes as a drive root, for example C:\, is not handed to the
                // delete, so a damaged registry value does not reach a whole volume.
                DeleteDirectory(installPath);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{installPath}");
            }
            else
            {
                // The missing-value case and the root-path case share this one message, so the log
                // does not say which of the two occurred.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }

            // 3. 终止正在运行的进程
            KillProcess("GenuineService.exe");
            // This line is written unconditionally; nothing here checks whether a matching process
            // was actually running.
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已终止相关进程");
            updateProgress?.Invoke(25);

            // 4. 删除程序文件夹
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已删除Genuine Service目录");

            // 5. 清理开始菜单快捷方式
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Maya 2023");
            // Shortcut folders are removed as whole directories, so every shortcut inside them
            // goes too, not only the ones for this release.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Allegorithmic");
            // The AppData value under the current user's Shell Folders key holds the roaming
            // application-data path. It is read once here and reused for the quick-launch shortcut
            // in step 6 and the per-user settings folder in step 9.
            string appData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            DeleteDirectory(Path.Combine(appData ?? "", @"Microsoft\Windows\Start Menu\Programs\Arnold for Maya 2023"));
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理开始菜单相关信息");

            // 6. 删除桌面与快速启动图标
            DeleteFile(@"C:\Users\Public\Desktop\Maya 2023.lnk");
            // Desktop shortcuts are removed from the all-users Public desktop, and both file names
            // are tried.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2023.lnk");
            DeleteFile(Path.Combine(appData ?? "", @"Microsoft\Internet Explorer\Quick Launch\Maya 2023.lnk"));
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理桌面软件关联图标和快速启动栏图标");
            updateProgress?.Invoke(40);

            // 7. 删除注册表主程序键
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4F1D6F9F07D5AC149A67C7B7693D2EBB");
            // These thirteen Installer\Products keys use the same thirteen identifiers, in the
            // same order, that step 8 removes again under the S-1-5-18 UserData branch. When one
            // is added or dropped here, the matching line there needs the same change.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\50173589BCCF77548A938261DF7EB5D5");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\52986E1973B1153419166A93DCA2CD2A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\B1C664ECF8717F94E9E1D932F752FCAA");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E247A4DDE3E17AC4E86E45984CDC17F6");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\248A4EB936A0E114EAFC388309BD0C8C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D2E55B9DA1FD7D8458C6F703B1E81377");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\1F05B803C14DC134FB0A7A8F9A356E87");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2019A1766003E224B9FAEC6128054393");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C67E77FC8A720964BAF68018D2A21F64");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7243C1BF803E9A641BD67D59637C0CD4");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\974F6FD5BD38085418DD82F4B2625154");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\BBF680664E418EA4C8069FB2C8A68B7C");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理主程序注册表关联信息");

            // 8. 删除安装位置注册表
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2023");
            // The machine-wide key is under LocalMachine and the per-user key is under
            // CurrentUser. Only the account running this cleaner has its user key removed.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya2023");
            // The first UPI2 identifier here also appears as an Uninstall key further down, so
            // both registrations for it are cleared.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{98537105-FCCB-4577-A839-2816FDE75B5D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{A6228B2C-BEEE-4978-AA33-3AE46A47DC8C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{69624FDA-DE97-4415-9AB3-9E8781EB6394}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{9D69BBDA-E12A-4273-8BEC-D7214088C28C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{12A380DF-82F2-4DD3-9E4D-0E8E7BB14EA8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{8E473E5E-D540-4F1D-983F-B8BEA59798D8}");
            // The default (unnamed) value of MtoA2023 is read by passing an empty value name and
            // is used as a directory path. A null result becomes an empty string. This read must
            // stay before the next line, which deletes the key the value comes from.
            DeleteDirectory(GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\MtoA2023", "", logMessage) ?? "");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\MtoA2023");
            // This Uninstall entry is per-user, unlike the machine-wide Uninstall keys that
            // follow.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MtoA2023");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0006A2CC-3C5D-3444-B4BD-43E7699C356F}");
            // The _is1 suffix is part of the key name and must be matched exactly; the key is not
            // a bare GUID.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{08e4ee07-8eba-4878-8697-37b9238bfcdf}_is1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{91E68925-1B37-4351-9161-A639CD2ADCA2}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{98537105-FCCB-4577-A839-2816FDE75B5D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CE466C1B-178F-49F7-9E1E-9D237F25CFAA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DD4A742E-1E3E-4CA7-8EE6-5489C4CD716F}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F9F6D1F4-5D70-41CA-A976-7C7B96D3E2BB}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9BE4A842-0A63-411E-AECF-833890DBC0C8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D9B55E2D-DF1A-48D7-856C-7F301B8E3177}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EFC50B32-11A0-36E6-9413-9D52570EAF85}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{308B50F1-D41C-431C-BFA0-A7F8A953E678}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{671A9102-3006-422E-9BAF-CE1682503439}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AD38A7AE-D88A-33C5-9487-E07032807E4B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CF77E76C-27A8-4690-AB6F-08812D2AF146}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5DF6F479-83DB-4580-81DD-284F2B261545}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DA66134E-803F-32C7-AB31-F1167D447C1B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FB1C3427-E308-46A9-B16D-D79536C7C04D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5CECF903-6629-38E1-B76F-565BA4E72E74}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{66086FBB-14E4-4AE8-8C60-F92B8C6AB8C7}");
            // S-1-5-18 is the LocalSystem SID, the branch where per-machine installs register
            // their product data; these keys pair one-for-one with those in step 7.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4F1D6F9F07D5AC149A67C7B7693D2EBB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50173589BCCF77548A938261DF7EB5D5");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\52986E1973B1153419166A93DCA2CD2A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B1C664ECF8717F94E9E1D932F752FCAA");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E247A4DDE3E17AC4E86E45984CDC17F6");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\248A4EB936A0E114EAFC388309BD0C8C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D2E55B9DA1FD7D8458C6F703B1E81377");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1F05B803C14DC134FB0A7A8F9A356E87");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2019A1766003E224B9FAEC6128054393");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C67E77FC8A720964BAF68018D2A21F64");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7243C1BF803E9A641BD67D59637C0CD4");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\974F6FD5BD38085418DD82F4B2625154");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BBF680664E418EA4C8069FB2C8A68B7C");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件安装位置注册表信息");
            updateProgress?.Invoke(60);

            // 9. 删除软件用户配置信息文件
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // Local AppData is the non-roaming per-user folder, read from the same Shell Folders
            // key as AppData. A null result is turned into an empty string before Path.Combine.
            DeleteDirectory(Path.Combine(localAppData ?? "", "Genuine Autodesk Service"));
            // Only the 2023 subfolder is removed, so settings kept for other releases under the
            // same parent remain.
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\MAYA\2023"));
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 9. 已清理软件用户配置信息文件");
            updateProgress?.Invoke(70);

            // 10. 删除其他残留文件
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
            // These paths are fixed to drive C: and the default Program Files locations. An
            // install placed elsewhere is reached only through the registry-derived path in step
            // 2.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Maya 2023");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service");
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            DeleteDirectory(@"C:\Program Files\Autodesk\PyMEL for Maya 2023");
            DeleteDirectory(@"C:\Program Files\Autodesk\Bifrost\Maya2023");
            DeleteDirectory(@"C:\Program Files\Autodesk\MayaUSD\Maya2023");
            DeleteDirectory(@"C:\Program Files\Allegorithmic\Adobe Substance 3D for Maya\2023");
            DeleteDirectory(@"C:\Program Files\Autodesk\Backburner");
            // This folder is removed from both the 64-bit and the x86 Program Files trees.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 10. 已清理程序数据残留文件");
            updateProgress?.Invoke(80);

            // 可选清理共享组件
            if (cleanSharedComponents)
            {
                // Services are stopped before their processes are killed and before their folders
                // are deleted. A running service can keep its executables and data open, which
                // would block the directory deletes that follow.
                StopService("Autodesk Access Service Host");
                KillProcess("AdskAccessCore.exe");
                KillProcess("AdskAccessUIHost.exe");
                KillProcess("ADPClientService.exe");
                KillProcess("AdskAccessServiceHost.exe");
                KillProcess("AdskAccessService.exe");
                KillProcess("AdskIdentityManager.exe");
                // Everything in this block runs only when cleanSharedComponents is true. With
                // false, these services, processes, keys and folders are left untouched.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                // WOW6432Node is the 32-bit registry view on 64-bit Windows, so the ODIS key is
                // deleted in both views.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\ODIS");

                // The licensing service follows the same order as above: stop the service, kill
                // the agent, then delete its two folders.
                StopService("AdskLicensingService");
                KillProcess("AdskLicensingAgent.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                // Step 11 is logged only when the flag is set; otherwise the log ends at step 10.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 11. 已清理共享组件及相关服务");
            }
            // Progress ends at 90 in both branches; this method never reports 100.
            updateProgress?.Invoke(90);
        }
        #endregion
    }
}
