/*
 * Removes what one desktop CAD product leaves behind after install for three releases: install and
 * data folders, shortcuts, file-type ProgIDs, installer and uninstall registry entries, and
 * per-user settings. The 2025 and 2026 methods each run one hard-coded sequence inline. They read
 * the install folder and the user's shell folders from the registry, stop a service and some
 * processes, then delete through helper methods the partial class defines elsewhere. The 2027
 * method fills a ReleaseResidues description and hands it to CleanRelease. All three take the same
 * progress and log callbacks plus a flag that gates some shared components. Order matters inside
 * the inline methods: each registry value is read before the key holding it is deleted, and
 * processes are stopped before their folders are removed.
 */
using System;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Plant 3D 清理器特定实现 - 第二部分：版本特定代码
    /// 此文件包含Plant3D 2025和2026版本的清理逻辑
    /// </summary>
    public partial class Plant3DCleaner
    {
        #region Plant3D 2025 清理逻辑

        /// <summary>
        /// Runs the cleanup for the 2025 edition as one fixed sequence, reporting progress in steps
        /// of ten from 10 to 100. Any exception escaping a step ends every later step, because
        /// everything runs in one try block. The catch still reports 100, so the caller always sees
        /// the run finish.
        /// </summary>
        private void CleanPlant3D2025(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // No exception leaves this method. The caller learns of a failure only through the log
            // callback, and the method returns normally in both cases.
            try
            {
                // Both callbacks are optional. A null callback silences that channel without
                // affecting the cleanup. Each message starts with a local time stamp, e.g.
                // "[14:05:09] ...".
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Plant3D 2025");
                // Progress 10 is reported before any deletion, right after the edition message, so
                // the display moves as soon as the run starts.
                if (updateProgress != null)
                    updateProgress(10);

                // 获取 Autodesk 软件安装参数
                string? acadLocation = GetRegistryValue(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R25.0\ACAD-8117:804",
                    "AcadLocation", logMessage);

                // AcadLocation is read from the registry, so it is checked before a recursive
                // delete. A null or empty value skips this step and logs nothing. A drive root is
                // refused so a bad value cannot wipe a whole volume.
                if (!string.IsNullOrEmpty(acadLocation) && !IsRootDirectory(acadLocation))
                {
                    // The install folder is read from the release key under R25.0, which the step
                    // after progress 60 deletes as part of R25.0. The read must therefore stay
                    // ahead of that step, or there would be no value left to read.
                    DeleteDirectory(acadLocation);
                    // This message is logged only when the guarded delete was reached. If it is
                    // missing from the log, the registry value was absent, empty or a drive root.
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{acadLocation}");
                }

                // Progress 20 is reported whether or not an install folder was found.
                if (updateProgress != null)
                    updateProgress(20);

                // 删除开始菜单快捷方式目录
                string startMenuShortcutPath = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2025 - 简体中文 (Simplified Chinese)";
                // The path is fixed, on drive C: and in the all-users Start menu folder under
                // ProgramData, not looked up at run time. Only a folder with exactly this name is
                // targeted.
                DeleteDirectory(startMenuShortcutPath);
                // The message follows unconditionally once the call returns, so it records that
                // the step ran, not that a folder existed.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");

                // Progress 30 follows the Start menu step whatever it found.
                if (updateProgress != null)
                    updateProgress(30);

                // 删除桌面快捷方式文件
                string desktopShortcutPath = @"C:\Users\Public\Desktop\AutoCAD Plant 3D 2025 - 简体中文 (Simplified Chinese).lnk";
                // Only the Public desktop shortcut, which is shown to every user, is targeted.
                // Shortcuts on an individual user's own desktop are not touched.
                DeleteFile(desktopShortcutPath);
                // As with the Start menu step, this message is logged once the call returns.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

                // Progress 40 marks the end of the shortcut steps.
                if (updateProgress != null)
                    updateProgress(40);

                // 删除DWG文件关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.8117.804");
                // This ProgID is the same one removed by the 2026 cleanup, so cleaning either
                // edition removes it for both.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.25");
                // One message covers both ProgID deletes, so the log does not show which of the
                // two keys existed.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");

                // Progress 50 is reported before the crash-reporting service is stopped and the
                // installer keys are removed.
                if (updateProgress != null)
                    updateProgress(50);

                // 停止相关服务
                StopService("Autodesk CER Service");

                // 删除安装程序注册信息
                string[] installerProducts = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Classes\Installer\Products\58F934DF46DA5E3BF95C44A48E8CFAB7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711800001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711840801220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FFFF4F6AB443B9F499BC7F01EF3A849D"
                };

                // The keys are deleted one at a time. If one deletion throws, the remaining keys
                // and all later steps are skipped.
                foreach (string productPath in installerProducts)
                {
                    // These keys are opened under HKLM\SOFTWARE\Classes rather than ClassesRoot.
                    // ClassesRoot is the merged view of the machine and user class keys, so this
                    // targets only the machine-wide copy. The same five codes are removed again
                    // under the S-1-5-18 UserData key further down.
                    DeleteRegistryKey(RegistryHive.LocalMachine, productPath);
                }

                // Logged once after the whole product loop, not once per key.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

                // Progress 60 is reported before the configuration and UPI2 keys are deleted.
                if (updateProgress != null)
                    updateProgress(60);

                // 删除配置信息注册表
                string[] configRegPaths = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.0",
                    @"SOFTWARE\Autodesk\AutoCAD Activity Insights",
                    @"SOFTWARE\Autodesk\AutoCAD Plant3D Report Migrator"
                };

                // R25.0 is the parent of the key the install folder was read from at the start.
                // That is why the read comes first in the method.
                foreach (string regPath in configRegPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                }

                // 清理UPI2配置信息
                string[] upiIds = new[]
                {
                    "{12B2F794-9BD0-3D08-89D3-97AD0572A229}",
                    "{16F1C310-8EFB-3142-82E4-7EAD8E3C0A73}",
                    "{22EFD6FA-4125-4448-A5DD-073F29BCF435}",
                    "{3DE27E04-4725-3836-85BB-23F41B561861}",
                    "{49B29509-57BA-366F-84CE-27D1E6D14B83}",
                    "{4B0B8A50-1760-322C-9DB7-C504ADA3880C}",
                    "{51BC20D4-AABE-3DC9-BA09-693BC04CA7F1}",
                    "{523E86EE-B51A-31FF-89FF-FFE9E22964D7}",
                    "{5752D348-EB45-4BF3-9682-1D13270DB864}",
                    "{678A9502-495D-3E77-AC0D-E1173F6C3EE5}",
                    "{715D423A-BC58-3DB2-A526-89659E412EBF}",
                    "{737F7082-4225-31A9-95CE-9102A2C08885}",
                    "{7CC052EC-4D63-3033-BD4E-5FFFAC669F0D}",
                    "{8128188D-026B-341E-B0DD-A41C6A1F089D}",
                    "{88711936-A089-3C91-988F-441E050F3E46}",
                    "{93EE9C2B-33D2-3D00-873B-9AC57576F700}",
                    "{A3142CC3-A08C-39A5-915D-5646B3002D0E}",
                    "{A5657443-9695-3B49-88BD-B5E72455FE53}",
                    "{DBC8E601-99BB-3E86-937D-9135ED92A3AA}",
                    "{E141F225-EF21-3CEF-BC97-FDEC03189517}",
                    "{E871AC41-8DB2-4D9B-8068-F2C9D42988FA}",
                    "{F2FB2079-20E5-392B-A1E6-2D80943A9E8A}",
                    "{F9F4F372-AB9C-4CFC-B436-D2707D333593}"
                };

                // Each id already carries its braces, and the interpolation adds only the prefix.
                // For example, "{12B2F794-9BD0-3D08-89D3-97AD0572A229}" becomes
                // SOFTWARE\...\UPI2\{12B2F794-9BD0-3D08-89D3-97AD0572A229}.
                foreach (string upiId in upiIds)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Autodesk\UPI2\{upiId}");
                }

                // 清理HKCU配置信息
                string[] hkcuPaths = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.0",
                    @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.0"
                };

                // The AppDataLow key in HKCU is the low-integrity per-user store, so both the
                // normal and the low-integrity copies of the version settings are cleared.
                foreach (string hkcuPath in hkcuPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, hkcuPath);
                }

                // 清理卸载程序注册表
                string[] uninstallPaths = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8117-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8117-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{568C3A13-A622-4B87-91DE-419F5FA8E1E1}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A22F9D0C-D365-3098-8171-AA2BBA85E10E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A6F4FFFF-344B-4F9B-99CB-F710FEA348D9}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E03EC70C-079C-4B5D-86D1-75759A46ED71}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EEA3E862-C4DD-3E94-9350-93E942B1B5C4}"
                };

                // Entries under the Uninstall key make up the installed-programs list. Deleting
                // them removes the listings without running any uninstaller.
                foreach (string uninstallPath in uninstallPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, uninstallPath);
                }

                // 清理WOW6432Node路径（32位程序在64位系统上）
                // 64位操作系统下，HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node 存储 32 位程序配置
                string[] wow6432Paths = new[]
                {
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-8117-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{A6F4FFFF-344B-4F9B-99CB-F710FEA348D9}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{FD439F85-AD64-B3E5-9FC5-444AE8C8AF7B}"
                };

                // Only this group of registry keys depends on the flag. Every other registry step
                // in this method runs on every call.
                if (cleanSharedComponents)
                {
                    foreach (string wowPath in wow6432Paths)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, wowPath);
                    }
                }

                // 清理WOW6432Node下的卸载程序注册表
                string[] wowUninstallPaths = new[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{1C1EB2C3-A7AE-4675-ADEF-F5359C77DA0E}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{B2600780-CE8A-4778-A8C5-D92A730DF487}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FD439F85-AD64-B3E5-9FC5-444AE8C8AF7B}"
                };

                // These 32-bit uninstall entries are deleted whatever the flag says. One of their
                // ids, {FD439F85-AD64-B3E5-9FC5-444AE8C8AF7B}, also appears in the flag-gated
                // SharedComponents list above.
                foreach (string wowUninstallPath in wowUninstallPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, wowUninstallPath);
                }

                // 清理UserData下的安装产品信息
                string[] userDataPaths = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\58F934DF46DA5E3BF95C44A48E8CFAB7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711800001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711840801220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FFFF4F6AB443B9F499BC7F01EF3A849D"
                };

                // The S-1-5-18 keys are installer entries recorded under the LocalSystem account,
                // which per-machine installs use. That is why they sit apart from the per-user SID
                // entries below.
                foreach (string userDataPath in userDataPaths)
                {
                    // The codes match the five removed from Classes\Installer\Products after
                    // progress 50, so both installer records of each product go.
                    DeleteRegistryKey(RegistryHive.LocalMachine, userDataPath);
                }

                // 获取当前用户SID
                string currentUserSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // WindowsIdentity.GetCurrent().User can be null. The ?? then gives an empty string
                // and this block is skipped, so no path is built with an empty SID segment such as
                // UserData\\Products.
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // These per-user installer entries live under HKLM UserData, keyed by the SID
                    // of the account running this process. An elevated run under another account
                    // therefore cleans that account's entries, not those of the signed-in user.
                    string[] userSpecificPaths = new[]
                    {
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\0870062BA8EC87748A5C9DA237D04F78",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\31A3C865226A78B419ED14F9F58A1E1E",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\3C2BE1C1EA7A5764DAFE5F53C977ADE0",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\C07CE30EC970D5B4681D5757A964DE17"
                    };

                    // For a SID of the form S-1-5-21-…-1001, each path becomes
                    // ...\Installer\UserData\S-1-5-21-…-1001\Products\<code>, which is still under
                    // HKLM.
                    foreach (string userSpecificPath in userSpecificPaths)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, userSpecificPath);
                    }
                }

                // 清理Microsoft\Installer下的产品信息
                string[] installerMicrosoftPaths = new[]
                {
                    @"SOFTWARE\Microsoft\Installer\Products\0870062BA8EC87748A5C9DA237D04F78",
                    @"SOFTWARE\Microsoft\Installer\Products\31A3C865226A78B419ED14F9F58A1E1E",
                    @"SOFTWARE\Microsoft\Installer\Products\3C2BE1C1EA7A5764DAFE5F53C977ADE0",
                    @"SOFTWARE\Microsoft\Installer\Products\C07CE30EC970D5B4681D5757A964DE17",
                    @"SOFTWARE\Microsoft\Installer\Features\0870062BA8EC87748A5C9DA237D04F78",
                    @"SOFTWARE\Microsoft\Installer\Features\31A3C865226A78B419ED14F9F58A1E1E",
                    @"SOFTWARE\Microsoft\Installer\Features\3C2BE1C1EA7A5764DAFE5F53C977ADE0",
                    @"SOFTWARE\Microsoft\Installer\Features\C07CE30EC970D5B4681D5757A964DE17"
                };

                // The four codes from the per-user block are removed here from the current user's
                // hive, as both a product and a feature record. This loop runs even when no SID
                // was found.
                foreach (string installerPath in installerMicrosoftPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, installerPath);
                }

                // One message covers every registry group since progress 60, including the
                // per-user and HKCU groups.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

                // Progress 70 is reported before any user-profile folder is touched.
                if (updateProgress != null)
                    updateProgress(70);

                // 获取用户目录路径
                string? localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "Local AppData", logMessage);
                // Both folders come from Shell Folders in the current user's hive, so they belong
                // to the profile of the account running the process. A missing value stays null
                // and is replaced with an empty string in the Path.Combine calls below.
                string? appData = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "AppData", logMessage);

                // 停止服务和进程
                StopService("Autodesk CER Service");
                // Processes are ended before any user folder is removed, so files they hold open
                // do not block the deletes that follow.
                KillProcess("AcQMod.exe");
                // This process is ended after its service has been stopped on the line above.
                KillProcess("cer_service.exe");
                // This process is ended on every run, though its profile folder below is removed
                // only when the flag is set.
                KillProcess("GenuineService.exe");

                // 删除用户配置目录
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2025"));

                // The crash-reporting data folder is removed only after its service and process
                // were stopped above.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\CER"));

                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                // Among the user-profile deletes, only this folder depends on the flag.
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));

                // One ODIS folder is named after the base product and one after the language
                // edition. Both use underscores where the shortcut names use spaces and brackets.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ODIS\AutoCAD_2025"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ODIS\AutoCAD_Plant_3D_2025_-_简体中文_Simplified_Chinese"));

                // Local AppData and AppData are separate profile folders, so the roaming copy of
                // the edition folder is removed here on its own.
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2025"));

                // Logged after all user-folder deletes, whichever of them found anything.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                // Progress 80 precedes the single ProgramData delete.
                if (updateProgress != null)
                    updateProgress(80);

                // 删除程序数据目录
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk AutoCAD Plant 3D 2025");

                // The 2025 run removes only the edition's own ProgramData folder. It leaves the
                // shared folders and the uninstaller folder that the 2026 run removes.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                // Progress 90 and 100 are reported back to back with no work between them, so the
                // display goes straight to the end.
                if (updateProgress != null)
                    updateProgress(90);

                if (updateProgress != null)
                    updateProgress(100);
            }
            catch (Exception ex)
            {
                // Reporting 100 here as well means a failed run still ends the progress display
                // instead of leaving it partway. Only the exception message is logged, so the
                // failing step must be inferred from the last message logged before it.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Plant3D 2025 异常：{ex.Message}");
                // On this path the log gets the exception message and progress still reaches 100,
                // so both outcomes look the same to a caller that watches only progress.
                if (updateProgress != null)
                    updateProgress(100);
            }
        }

        #endregion

        #region Plant3D 2026 清理逻辑

        /// <summary>
        /// Runs the cleanup for the 2026 edition. It follows the same order and progress steps as
        /// the 2025 method, but with its own registry keys, installer codes and folders. It also
        /// removes some shared data folders that the 2025 method leaves in place.
        /// </summary>
        private void CleanPlant3D2026(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // No code is shared with the 2025 method. Every list and step is repeated inline, so a
            // change to the step order has to be made in both.
            try
            {
                // The edition name in the first message is the only way the log tells a 2026 run
                // from a 2025 run before any failure.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Plant3D 2026");
                if (updateProgress != null)
                    updateProgress(10);

                // 获取 Autodesk 软件安装参数
                string? acadLocation = GetRegistryValue(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R25.1\ACAD-9117:804",
                    "AcadLocation", logMessage);

                // As in the 2025 method, an empty value or a drive root read from the registry is
                // never passed to the recursive delete.
                if (!string.IsNullOrEmpty(acadLocation) && !IsRootDirectory(acadLocation))
                {
                    // The install folder key sits under R25.1, which the configuration step after
                    // progress 60 deletes. This read has to stay before that step.
                    DeleteDirectory(acadLocation);
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{acadLocation}");
                }

                // Progress 20 is reported whether or not the folder was found.
                if (updateProgress != null)
                    updateProgress(20);

                // 删除开始菜单快捷方式目录
                string startMenuShortcutPath = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2026 - 简体中文 (Simplified Chinese)";
                // The path is fixed under the all-users Start menu on drive C:, like its 2025
                // counterpart, and differs from it only in the year.
                DeleteDirectory(startMenuShortcutPath);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");

                if (updateProgress != null)
                    updateProgress(30);

                // 删除桌面快捷方式文件
                string desktopShortcutPath = @"C:\Users\Public\Desktop\AutoCAD Plant 3D 2026 - 简体中文 (Simplified Chinese).lnk";
                // Only the Public desktop shortcut is removed, not shortcuts on individual users'
                // desktops.
                DeleteFile(desktopShortcutPath);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

                // Progress 40 marks the end of the shortcut steps.
                if (updateProgress != null)
                    updateProgress(40);

                // 删除DWG文件关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.9117.804");
                // This ProgID is also removed by the 2025 cleanup, so running this method removes
                // it for both editions.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.25");
                // One message covers both ProgID deletes.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");

                // Unlike the 2025 method, no service is stopped at this point. The only
                // StopService call in this method comes with the process kills after progress 70.
                if (updateProgress != null)
                    updateProgress(50);

                // 删除安装程序注册信息
                string[] installerProducts = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                    @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Classes\Installer\Products\58F934DF46DA5E3BF95C44A48E8CFAB7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711900001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711940801220FCF3A3907BD7"
                };

                // Each key is deleted in turn. An exception here ends the whole method through the
                // catch below, so later steps do not run.
                foreach (string productPath in installerProducts)
                {
                    // The code 58F934DF46DA5E3BF95C44A48E8CFAB7 is also in the 2025 list, so
                    // either run removes it.
                    DeleteRegistryKey(RegistryHive.LocalMachine, productPath);
                }

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

                // Progress 60 precedes the configuration, UPI2, HKCU and installer-record groups,
                // which share the next single log message.
                if (updateProgress != null)
                    updateProgress(60);

                // 删除配置信息注册表
                string[] configRegPaths = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.1",
                    @"SOFTWARE\Autodesk\AutoCAD Activity Insights"
                };

                // This list has two entries. The report-migrator key that the 2025 run removes is
                // not touched here.
                foreach (string regPath in configRegPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                }

                // 清理UPI2配置信息
                string[] upiIds = new[]
                {
                    "{0E061F8A-C71D-36DB-947A-03136C3BCA42}",
                    "{0F113427-2747-30B7-B810-9EF42BF5B6B3}",
                    "{1BC29CAF-6C37-3860-9C3B-272FBC23709D}",
                    "{21D825D5-C24E-3862-A2BC-3D9D2D08B8EF}",
                    "{3377BF4B-C338-35BB-8C0B-C02E46949340}",
                    "{33587312-EFEC-3ACE-B5DC-E1B14CF49095}",
                    "{3553E4D0-8FA8-3C6B-8B2E-3BE41D857620}",
                    "{6215A5C8-CDD9-478C-B699-67FCF4E898BF}",
                    "{7C73D8D7-D3E2-4E7C-B506-7B3596130867}",
                    "{853DDF59-280A-3FC4-87BC-DB09F904C55C}",
                    "{8A1BA957-FEA0-4178-810E-1D3ED3210FE1}",
                    "{8E237FD3-E6A3-4647-8798-DEF0C184B0FB}",
                    "{8FFF501E-DA4E-3E1F-B592-2421D8A8F820}",
                    "{99DD56DE-EE1F-39BB-902B-BEA0009E45B3}",
                    "{9D45D2AB-F89B-3F4A-AC91-56733590CF68}",
                    "{A5B4D30A-C970-342A-A2B2-CDED525DCF56}",
                    "{AC59A6C2-130B-3B80-8682-EFCC01CBE970}",
                    "{B02C4DD6-9AF8-3489-9AA5-C00F6D74E662}",
                    "{D2C770EE-2ACE-3D69-B932-E761C2A5BA56}",
                    "{D2DFCB2A-8D9D-31F9-8C80-44CA89F45EA1}",
                    "{E5F61A17-9FD7-3BEA-A6D4-DA4BCB9B289C}",
                    "{E77690A2-67CD-3E23-A280-3CFB0CA17862}",
                    "{FCED0DD0-5D92-3D14-827E-B588F156AB0A}",
                    "{FEF3AB6E-6B4F-314E-8D5C-D9186F0793F5}"
                };

                // The path pattern matches the 2025 method. None of these ids appear in the 2025
                // list, so each run removes only its own UPI2 entries.
                foreach (string upiId in upiIds)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Autodesk\UPI2\{upiId}");
                }

                // 清理HKCU配置信息
                string[] hkcuPaths = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.1",
                    @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.1"
                };

                // The normal and AppDataLow copies of the R25.1 settings are both removed from the
                // current user's hive.
                foreach (string hkcuPath in hkcuPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, hkcuPath);
                }

                // 清理卸载程序注册表
                string[] uninstallPaths = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9117-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9117-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5BF7551A-09A6-4BDD-AE1E-048104FB478C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{820DC129-7C8B-36EB-851B-EDCF751CB379}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F67CF5AA-24B6-4904-A243-83D97FCEDF89}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D9184048-6B57-3BAC-A7D1-4752D6AA65AE}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E90A0B84-AF66-3C62-B383-72AB865A1260}"
                };

                // As in the 2025 method, these deletes take listings off the installed-programs
                // list without running an uninstaller.
                foreach (string uninstallPath in uninstallPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, uninstallPath);
                }

                // 清理WOW6432Node路径（32位程序在64位系统上）
                // 64位操作系统下，HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node 存储 32 位程序配置
                string[] wow6432Paths = new[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{0FC454BE-3FA9-40A2-B5F1-C15B3CE740AA}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F96ADB23-C383-463F-AEB6-B91CBD0F2898}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FD439F85-AD64-B3E5-9FC5-444AE8C8AF7B}"
                };

                // Despite the variable name, these are WOW6432Node Uninstall entries, not
                // SharedComponents keys. In this method they are deleted whatever the
                // shared-components flag says.
                foreach (string wowPath in wow6432Paths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, wowPath);
                }

                // 清理UserData下的安装产品信息
                string[] userDataPaths = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\58F934DF46DA5E3BF95C44A48E8CFAB7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711900001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711940801220FCF3A3907BD7"
                };

                // These are the LocalSystem installer entries for this edition. They match the
                // product codes removed from Installer\Products above.
                foreach (string userDataPath in userDataPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, userDataPath);
                }

                // 获取当前用户SID
                string currentUserSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // When no SID is available, only this per-user block is skipped.
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // The paths are built only after the SID check, so each embeds the SID of the
                    // account running the process.
                    string[] userSpecificPaths = new[]
                    {
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\32BDA69F383CF364EA6B9BC1DBF08289",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\A1557FB56A90DDB4EAE1401840BF74C8",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\AA5FC76F6B4240942A34389DF7ECFD98",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\EB454CF09AF32A045B1F1CB5C37E04AA"
                    };

                    foreach (string userSpecificPath in userSpecificPaths)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, userSpecificPath);
                    }
                }

                // 清理Microsoft\Installer下的产品信息
                string[] installerMicrosoftPaths = new[]
                {
                    @"SOFTWARE\Microsoft\Installer\Products\32BDA69F383CF364EA6B9BC1DBF08289",
                    @"SOFTWARE\Microsoft\Installer\Products\A1557FB56A90DDB4EAE1401840BF74C8",
                    @"SOFTWARE\Microsoft\Installer\Products\AA5FC76F6B4240942A34389DF7ECFD98",
                    @"SOFTWARE\Microsoft\Installer\Products\EB454CF09AF32A045B1F1CB5C37E04AA",
                    @"SOFTWARE\Microsoft\Installer\Features\32BDA69F383CF364EA6B9BC1DBF08289",
                    @"SOFTWARE\Microsoft\Installer\Features\A1557FB56A90DDB4EAE1401840BF74C8",
                    @"SOFTWARE\Microsoft\Installer\Features\AA5FC76F6B4240942A34389DF7ECFD98",
                    @"SOFTWARE\Microsoft\Installer\Features\EB454CF09AF32A045B1F1CB5C37E04AA"
                };

                // These are the same four codes as the per-user block, as product and feature
                // records in the current user's hive. This loop runs even without a SID.
                foreach (string installerPath in installerMicrosoftPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, installerPath);
                }

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

                // Progress 70 is reported before the profile folders are resolved and the
                // processes are ended.
                if (updateProgress != null)
                    updateProgress(70);

                // 获取用户目录路径
                string? localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "Local AppData", logMessage);
                // Both values come from the current user's Shell Folders key. A missing one stays
                // null and is replaced with an empty string below.
                string? appData = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "AppData", logMessage);

                // 停止服务和进程
                KillProcess("AcQMod.exe");
                // Here one process is killed before the service is stopped, the reverse of the
                // 2025 order. The service's own process is still killed after the stop.
                StopService("Autodesk CER Service");
                KillProcess("cer_service.exe");
                // This process is ended before its profile folder is deleted two lines below.
                KillProcess("GenuineService.exe");

                // 删除用户配置目录
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2026"));

                // The 2025 method deletes the same path, so either run removes this folder.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                // Unlike the 2025 method, this profile folder is removed whether or not shared
                // components were requested.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));

                // These are the year-specific ODIS folders. They are named like the 2025 ones with
                // only the year changed.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ODIS\AutoCAD_2026"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ODIS\AutoCAD_Plant_3D_2026_-_简体中文_Simplified_Chinese"));

                // This add-in bundle folder is removed only by the 2026 cleanup.
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Save to Web and Mobile.bundle"));
                // This is the roaming copy of the edition folder, separate from the Local AppData
                // one above.
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2026"));

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                // Progress 80 precedes the ProgramData deletes, of which only the shared pair
                // depends on the flag.
                if (updateProgress != null)
                    updateProgress(80);

                // 删除程序数据目录
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk AutoCAD Plant 3D 2026");

                // These shared data folders are removed only by the 2026 cleanup. They are deleted
                // after the service that uses the first one has been stopped above.
                if (cleanSharedComponents)
                {
                    DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 15.01");
                }

                // Removing the uninstaller folder leaves the normal uninstall path for this
                // edition unusable, so this delete comes last, after the registry entries are
                // gone.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Plant 3D 2026 - 简体中文 (Simplified Chinese)");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                // As in the 2025 method, 90 and 100 are reported with no work in between.
                if (updateProgress != null)
                    updateProgress(90);

                if (updateProgress != null)
                    updateProgress(100);
            }
            catch (Exception ex)
            {
                // The catch still reports 100 so the caller's progress display ends. The message
                // names the edition, so a failure can be told apart from a 2025 run.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Plant3D 2026 异常：{ex.Message}");
                // Reporting 100 in the catch as well ends the caller's progress display on a
                // failed run too.
                if (updateProgress != null)
                    updateProgress(100);
            }
        }

        #endregion

        /// <summary>
        /// Removes the 2027 release through the shared CleanRelease steps. Its names follow 2025 and
        /// 2026: R25.0/8117 and R25.1/9117 give R25.2/A117. Component codes that cannot be derived that
        /// way are not listed.
        /// </summary>
        private void CleanPlant3D2027(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The flag comes before the two callbacks here, unlike the parameter order of this
            // method. ProgIds include the same AutoCAD.Drawing.25 entry both inline methods
            // remove. Each UserDirs pair names the Shell Folders value, "Local AppData" or
            // "AppData", that the inline methods read, together with the relative folder joined to
            // it. InstallDirs pairs a key path with the value to read. This method only supplies
            // these lists; which steps run and how progress is reported are decided in
            // CleanRelease.
            CleanRelease(new ReleaseResidues
            {
                Name = "AutoCAD Plant3D 2027",
                Processes = { "AcQMod.exe", "cer_service.exe", "GenuineService.exe" },
                InstallDirs = { (@"SOFTWARE\Autodesk\AutoCAD\R25.2\ACAD-A117:804", "AcadLocation") },
                StartMenu = { @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2027 - 简体中文 (Simplified Chinese)" },
                Shortcuts = { @"C:\Users\Public\Desktop\AutoCAD Plant 3D 2027 - 简体中文 (Simplified Chinese).lnk" },
                ProgIds = { "acad.A117.804", "AutoCAD.Drawing.25" },
                Products = { "FEE98B82711A00001320FCF3A3907BD7", "FEE98B82711A40801220FCF3A3907BD7" },
                MachineKeys =
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A117-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A117-0804-2102-CF3F3A09B77D}"
                },
                UserKeys = { @"SOFTWARE\Autodesk\AutoCAD\R25.2", @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.2" },
                UserDirs =
                {
                    ("Local AppData", @"Autodesk\Autodesk AutoCAD Plant 3D 2027"),
                    ("Local AppData", @"Autodesk\ODIS\AutoCAD_2027"),
                    ("Local AppData", @"Autodesk\ODIS\AutoCAD_Plant_3D_2027_-_简体中文_Simplified_Chinese"),
                    ("AppData", @"Autodesk\Autodesk AutoCAD Plant 3D 2027")
                },
                DataDirs =
                {
                    @"C:\ProgramData\Autodesk\Autodesk AutoCAD Plant 3D 2027",
                    @"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Plant 3D 2027 - 简体中文 (Simplified Chinese)"
                }
            }, cleanSharedComponents, updateProgress, logMessage);
        }

    }
}
