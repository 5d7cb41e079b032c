/*
 * Clears what Autodesk Revit 2014 and 2015 leave behind by handing fixed lists of registry keys,
 * folders and files to the class's deletion helpers, with one method per release. Both methods
 * follow the same sequence. They read the install folder from HKLM and pass it on unless it is
 * empty or a root, then clear Start menu and desktop shortcuts, installer and uninstall keys under
 * HKLM and HKCU, per-user folders found through the Explorer Shell Folders values, and fixed
 * ProgramData and Program Files folders. Material library keys and folders are touched only when
 * cleanSharedComponents is true. Either delegate may be null.
 */
using System;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    public partial class RevitCleaner : ICleaner
    {
        #region Revit 2014 清理
        /// <summary>
        /// Runs the Revit 2014 cleanup from start to end in one pass with no return value. Progress
        /// goes 20, 30, 40, 50, 60, 70, 80, 90 through the steps below. cleanSharedComponents
        /// decides whether the 2014 material library entries are also handed to the deletion
        /// helpers.
        /// </summary>
        private void CleanRevit2014(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Each delegate call is guarded by a null check, so a caller may pass null for
            // logMessage or updateProgress and the cleanup still runs, just silently or without
            // progress.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 Revit 2014 =====");

            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2014");

            // The first progress value is 20, not 0. Every later report only raises it, in steps
            // of ten.
            if (updateProgress != null) updateProgress(20);

            // 3. 读取安装目录
            string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Revit\2014\REVIT-05:0804", "InstallationLocation", logMessage);
            // Only a null path is shown as "未找到". An empty string from GetRegistryValue is logged
            // as a blank path, although the check below treats both the same way.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 读取安装目录: {installPath ?? "未找到"}");

            // The install folder is handed to DeleteDirectory only when the registry gave a
            // non-empty path and IsRootDirectory rejects it as a root. A value such as "C:\"
            // therefore falls to the skip branch instead of wiping a whole drive.
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                DeleteDirectory(installPath);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除软件安装目录：{installPath}");
            }
            else
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除");
            }

            if (updateProgress != null) updateProgress(30);

            // 4. 删除开始菜单文件夹
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Revit 2014 - 简体中文 (Simplified Chinese)");
            // The Start menu folder name is fixed to the Simplified Chinese shortcut group, so
            // other language groups are not covered by this step.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");

            if (updateProgress != null) updateProgress(40);

            // 6. 删除桌面图标
            DeleteFile(@"C:\Users\Public\Desktop\Revit 2014 - 简体中文 (Simplified Chinese).lnk");
            // The desktop link is taken from the all-users Public desktop, not the current user's
            // desktop.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");

            if (updateProgress != null) updateProgress(50);

            // 7. 清理安装产品注册表
            string[] installerKeys = {
                @"SOFTWARE\Classes\Installer\Products\0A4B643700410150000007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\0A4B643700411150804007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\2BA2761184D383D4193217E9F59F3333"
            };
            // These installer product keys are removed under HKLM. The same three names reappear
            // below under the S-1-5-18 UserData path, so both places Windows Installer keeps
            // per-machine product data are covered.
            foreach (var key in installerKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

            // 8. 清理卸载项
            string[] uninstallKeys = {
                @"SOFTWARE\Autodesk\Extensions\2014",
                @"SOFTWARE\Autodesk\Revit\2014",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2014",
                @"SOFTWARE\Autodesk\Workflow\4.0",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{11672AB2-3D48-4D38-9123-719E5FF93333}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-1400-0510-0000-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-1400-0511-0804-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2014 - 简体中文 (Simplified Chinese)",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Workflows 2014",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Revit 2014 - 简体中文 (Simplified Chinese)",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700410150000007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700411150804007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2BA2761184D383D4193217E9F59F3333"
            };
            // The install path was read at the start, before this loop reaches
            // SOFTWARE\Autodesk\Revit\2014, the key that the InstallationLocation value sits
            // under. Reading it any later could find nothing to read.
            foreach (var key in uninstallKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // 9. 清理HKCU注册表
            string[] userKeys = {
                @"SOFTWARE\Autodesk\Revit\2014",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit 2014 - 简体中文 (Simplified Chinese)"
            };
            foreach (var key in userKeys)
            {
                // These two keys sit in HKCU, so only the account running the cleaner has its
                // Revit 2014 settings and shortcut entries touched.
                DeleteRegistryKey(RegistryHive.CurrentUser, key);
            }
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");

            // Progress 60 marks the end of the registry work. File system cleanup of the user
            // profile follows.
            if (updateProgress != null) updateProgress(60);

            // 获取用户文件夹路径
            string userLocal = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // Both user folders come from the Explorer Shell Folders values of HKCU, so they point
            // at the profile of whoever runs this code. Either may come back null or empty, and
            // each is checked on its own below.
            string userAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

            // 10. 删除用户Autodesk文件夹
            if (!string.IsNullOrEmpty(userLocal))
            {
                // 10.1 删除 Autodesk Revit 2014 文件夹
                string revitFolder = Path.Combine(userLocal, @"Autodesk\Revit\Autodesk Revit 2014");
                DeleteDirectory(revitFolder);
            }
            // When the AppData value is missing, all three roaming folders below are skipped
            // together. The Local AppData folder above does not depend on this check.
            if (!string.IsNullOrEmpty(userAppData))
            {
                // 10.2 删除 Autodesk Revit 2014 文件夹
                DeleteDirectory(Path.Combine(userAppData, @"Autodesk\Revit\Autodesk Revit 2014"));
                // 10.3 删除 Addins 文件夹
                string addinsFolder = Path.Combine(userAppData, @"Autodesk\Revit\Addins\2014");
                DeleteDirectory(addinsFolder);
                // 10.4 删除 RVT 文件夹
                string rvtFolder = Path.Combine(userAppData, @"Autodesk\Autodesk\RVT\2014");
                // The relative part here nests Autodesk twice, so the folder handed over is
                // AppData\Autodesk\Autodesk\RVT\2014 as written.
                DeleteDirectory(rvtFolder);
            }
            // The step-8 message is written whether or not either user folder value was found.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

            if (updateProgress != null) updateProgress(70);

            // 11. 删除ProgramData下的Autodesk文件夹（2014）
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit\Addins\2014");
            // From here on, the paths are fixed strings on drive C and are not derived from the
            // Shell Folders values or the install path.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Server 2014");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT\2014");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT 2014");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Structural\Common Data\2014");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Workflows\4.0");
            // A single WorkflowHost config file is removed here rather than a folder, so
            // DeleteFile is used instead of DeleteDirectory.
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\WorkflowHost2014.syncfg");

            // 12. 删除程序文件夹下的相关文件夹（2014）
            DeleteDirectory(@"C:\Program Files\Autodesk\Workflows Application 2014");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2014");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Shell\2014");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Structural\COM\2014");
            // The step-9 message is written after both the ProgramData and Program Files groups
            // have been handed over.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

            if (updateProgress != null) updateProgress(80);

            // 13. 删除共享组件（2014 材质库）
            if (cleanSharedComponents)
            {
                // The material library entries are shared components. This block only runs when
                // the caller sets cleanSharedComponents, and otherwise the else branch just logs
                // the skip.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 开始清理共享组件（2014 材质库）");

                // 安装产品注册表键（2014 材质库相关）
                string[] installer2014MatKeys = {
                    @"SOFTWARE\Classes\Installer\Products\F1CC92C5F81203C449A81160C6CA95BF",
                    @"SOFTWARE\Classes\Installer\Products\0123FB15528B2904E8D0666D9819E620",
                    @"SOFTWARE\Classes\Installer\Products\91B9F446264AC994FBD403A0CBA2821B",
                    @"SOFTWARE\Classes\Installer\Products\E4D3360A2FA5E3E47AA0EFC9B28D9A85"
                };
                // The four material library product names follow the same pattern as the main
                // program. They are removed under Classes\Installer\Products here, and the same
                // names appear again under UserData\S-1-5-18 further down.
                foreach (var key in installer2014MatKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // 卸载项
                string[] uninstallMatKeys = {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5C29CC1F-218F-4C30-948A-11066CAC59FB}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{644F9B19-A462-499C-BF4D-300ABC2A28B1}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{51BF3210-B825-4092-8E0D-66D689916E02}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{644F9B19-A462-499C-BF4D-300ABC2A28B1}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A0633D4E-5AF2-4E3E-A70A-FE9C2BD8A958}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2014",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2014",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2014",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2014"
                };
                // The uninstall entries for the material library live under WOW6432Node, the
                // 32-bit registry view on 64-bit Windows. This matches the Program Files (x86)
                // folders removed at the end of the block.
                foreach (var key in uninstallMatKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // UserData 注册表
                string[] userDataMatKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F1CC92C5F81203C449A81160C6CA95BF",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0123FB15528B2904E8D0666D9819E620",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\91B9F446264AC994FBD403A0CBA2821B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E4D3360A2FA5E3E47AA0EFC9B28D9A85"
                };
                // These reuse the four product names from the installer list above, now under the
                // LocalSystem SID S-1-5-18 that Windows Installer uses for per-machine installs.
                foreach (var key in userDataMatKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // 删除文件夹（2014 材质库）
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2014");
                // Only the 2014 material folder and the UPI2014Base texture folder are named, so
                // material libraries of other releases under the same Materials parent are left
                // alone.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2014Base");

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2014 材质库相关已移除）");
            }
            else
            {
                // The skip message keeps step 10 in the log even when shared components are left
                // in place.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 已跳过共享组件清理（未勾选共享组件选项）");
            }

            // The method stops at 90 and never reports 100 itself.
            if (updateProgress != null) updateProgress(90);

            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] ===== Revit 2014 清理完成 =====");
        }
        #endregion

        #region Revit 2015 清理
        /// <summary>
        /// Runs the Revit 2015 cleanup in the same order as the 2014 method. It also ends the
        /// AdAppMgr.exe process, clears Application Manager and BIM 360 add-in leftovers, and
        /// removes one product registered under the current user's SID rather than S-1-5-18.
        /// Progress goes 20, 30, 40, 60, 70, 80, 90.
        /// </summary>
        private void CleanRevit2015(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 Revit 2015 =====");
            
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2015");

            // As in the 2014 method, progress starts at 20 and each delegate call is guarded
            // against null.
            if (updateProgress != null) updateProgress(20);

            // 3. 读取安装目录
            string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Revit\2015\REVIT-05:0804", "InstallationLocation", logMessage);
            // Only the release segment of the key path differs from the 2014 lookup. A null result
            // logs as "未找到".
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 读取安装目录: {installPath ?? "未找到"}");

            // This uses the same guard as in 2014: an empty path or a root returned by the
            // registry is never handed to DeleteDirectory.
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                DeleteDirectory(installPath);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除软件安装目录：{installPath}");
            }
            else
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除");
            }

            if (updateProgress != null) updateProgress(30);

            // 4. 删除开始菜单文件夹
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Revit 2015 - 简体中文 (Simplified Chinese)");
            // The Application Manager Start menu group is cleared alongside the Revit shortcuts.
            // It sits under the shared Autodesk group, not under a 2015-specific name.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");

            // 6. 删除桌面图标
            DeleteFile(@"C:\Users\Public\Desktop\Revit 2015 - 简体中文 (Simplified Chinese).lnk");
            // The desktop link comes from the all-users Public desktop, the same as for 2014.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");

            // 5. 结束AdAppMgr.exe进程
            KillProcess("AdAppMgr.exe");

            // 获取用户文件夹路径
            string userLocal = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);

            // The AdAppMgr.exe process is ended just above this check, so it can no longer hold
            // files in its per-user .AdskAppManager folder when that folder is handed to
            // DeleteDirectory.
            if (!string.IsNullOrEmpty(userLocal))
            {
                string appManagerFolder = Path.Combine(userLocal, @"Autodesk\.AdskAppManager");
                DeleteDirectory(appManagerFolder);
            }

            // Progress goes from 40 straight to 60 in this method, with no 50 step.
            if (updateProgress != null) updateProgress(40);

            // 7. 清理安装产品注册表
            string[] installerKeys = {
                @"SOFTWARE\Classes\Installer\Products\0A4B643700510150000007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\0A4B643700511150804007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\0D03014900510140000018B83BA859CF",
                @"SOFTWARE\Classes\Installer\Products\8F6DD09A2D063084FA6F9746007EE3B1"
            };
            // These four product names match the four UserData\S-1-5-18 entries near the end of
            // the uninstall list below.
            foreach (var key in installerKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

            // 8. 清理卸载项
            string[] uninstallKeys = {
                @"SOFTWARE\Autodesk\Extensions\2015",
                @"SOFTWARE\Autodesk\Revit\2015",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2015",
                @"SOFTWARE\Autodesk\Workflow\5.0",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{37E1C3A1-7DBF-4250-9314-46167B68383D}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-1500-0510-0000-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-1500-0511-0804-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{941030D0-1500-0410-0000-818BB38A95FC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A90DD6F8-60D2-4803-AFF6-796400E73E1B}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Revit 2015 Add-in 64 bit",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2015 - 简体中文 (Simplified Chinese)",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Content Libraries 2015 - 简体中文 (Simplified Chinese)",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Workflows 2015",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Revit 2015 - 简体中文 (Simplified Chinese)",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Revit Content Libraries 2015 - 简体中文 (Simplified Chinese)",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700510150000007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700511150804007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0D03014900510140000018B83BA859CF",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8F6DD09A2D063084FA6F9746007EE3B1",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + GetCurrentUserSid() + @"\Products\1A3C1E73FBD7052439416461B78683D3"
            };
            // Every key in this list is removed under HKLM. That includes the UserData path built
            // from GetCurrentUserSid(), which targets a product recorded under the running user's
            // SID instead of S-1-5-18. The SID is looked up while the array is built, before the
            // loop starts.
            foreach (var key in uninstallKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }

            // 9. 清理HKCU注册表
            string[] userKeys = {
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2015",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit 2015 - 简体中文 (Simplified Chinese)",
                @"SOFTWARE\Microsoft\Installer\Features\1A3C1E73FBD7052439416461B78683D3",
                @"SOFTWARE\Microsoft\Installer\Products\1A3C1E73FBD7052439416461B78683D3"
            };
            foreach (var key in userKeys)
            {
                // The last two HKCU keys carry the same product name as the SID-based UserData key
                // above. Together they clear that per-user install from both the machine-wide and
                // the user hive.
                DeleteRegistryKey(RegistryHive.CurrentUser, key);
            }
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");

            // Progress 60 marks the end of the registry work, as in the 2014 method.
            if (updateProgress != null) updateProgress(60);

            // userLocal is read again from the same Shell Folders value, after the registry loops
            // and just before the user folder cleanup that uses it.
            userLocal = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string userAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

            // 10. 删除用户Autodesk文件夹
            if (!string.IsNullOrEmpty(userLocal))
            {
                // 10.1 删除 Autodesk Revit 2015 文件夹
                DeleteDirectory(Path.Combine(userLocal, @"Autodesk\Revit\Autodesk Revit 2015"));
                // 10.2 删除 Autodesk RVT用户dat文件
                DeleteDirectory(Path.Combine(userLocal, @"Autodesk\Revit\.AdskAppManager"));
            }
            // A missing AppData value skips all three roaming folders at once. The Local AppData
            // folders above are decided separately.
            if (!string.IsNullOrEmpty(userAppData))
            {
                // 10.3 删除 addins 文件夹
                DeleteDirectory(Path.Combine(userAppData, @"Autodesk\Revit\Addins\2015"));
                // 10.4 删除 Autodesk Revit 2015 文件夹
                DeleteDirectory(Path.Combine(userAppData, @"Autodesk\Revit\Autodesk Revit 2015"));
                // 10.5 删除 Autodesk RVT用户dat文件
                DeleteDirectory(Path.Combine(userAppData, @"Autodesk\RVT\2015"));
            }
            // The step-8 message is written whether or not either user folder value was found.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

            if (updateProgress != null) updateProgress(70);

            // 11. 删除ProgramData下的Autodesk文件夹（2015）
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit\Addins\2015");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Server 2015");
            // The CADManagerCtrlUtility entry is a single XML file, so DeleteFile is used for it.
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\RVT_2015.xml");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT\2015");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT 2015");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Structural\Common Data\2015");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Workflows\5.0");

            // 12. 删除程序文件夹下的相关文件夹（2015）
            DeleteDirectory(@"C:\Program Files\Autodesk\BIM360GlueAddins\Revit2015Addin");
            DeleteDirectory(@"C:\Program Files\Autodesk\Workflows Application 2015");
            // The shared AppManager folder is handed over from both Program Files and Program
            // Files (x86), matching the Application Manager uninstall key that sits under
            // WOW6432Node.
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\AppManager");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2015");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Shell\2015");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Structural\COM\2015");
            DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
            // The step-9 message is written after every fixed ProgramData and Program Files path
            // has been passed on.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

            // Progress 80 is reported before the shared-component check, whichever way it goes.
            if (updateProgress != null) updateProgress(80);

            // 13. 删除共享组件（2015 材质库）
            if (cleanSharedComponents)
            {
                // This block only runs when cleanSharedComponents is true. It mirrors the 2014
                // material library block with the 2015 names.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 开始清理共享组件（2015 材质库）");

                // 安装产品注册表键（2015 材质库相关）
                string[] installer2015MatKeys = {
                    @"SOFTWARE\Classes\Installer\Products\5369CBF465CA8734F8ED4C3DDE706218",
                    @"SOFTWARE\Classes\Installer\Products\9D6646F9CFE601A49B137CD2A1F37136",
                    @"SOFTWARE\Classes\Installer\Products\B07F2EBA49D89E44AA400FBD5360D326",
                    @"SOFTWARE\Classes\Installer\Products\F337F724C6D4CB543942BE4713403C12"
                };
                foreach (var key in installer2015MatKeys)
                {
                    // The same four names reappear below under UserData\S-1-5-18, so both
                    // per-machine installer locations are covered.
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // 卸载项
                string[] uninstall2015MatKeys = {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4FBC9635-AC56-4378-8FDE-C4D3ED072681}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{427F733F-4D6C-45BC-9324-EB743104C321}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{9F6466D9-6EFC-4A10-B931-C72D1A3F1763}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{ABE2F70B-8D94-44E9-AA04-F0DB35063D62}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2015",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2015",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2015",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2015"
                };
                foreach (var key in uninstall2015MatKeys)
                {
                    // These uninstall entries are under WOW6432Node, matching the Program Files
                    // (x86) material folders removed at the end of the block.
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // UserData 注册表
                string[] userData2015MatKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5369CBF465CA8734F8ED4C3DDE706218",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D6646F9CFE601A49B137CD2A1F37136",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B07F2EBA49D89E44AA400FBD5360D326",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F337F724C6D4CB543942BE4713403C12"
                };
                foreach (var key in userData2015MatKeys)
                {
                    // These UserData keys reuse the four product names from the installer list of
                    // this block.
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // 删除文件夹（2015 材质库）
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2015");
                // Only the 2015 material folder and the UPI2015Base texture folder are named, so
                // other releases' material libraries are not touched.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2015Base");

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2015 材质库相关已移除）");
            }
            else
            {
                // The skip is logged as step 10 so the log keeps the same numbering either way.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 已跳过共享组件清理（未勾选共享组件选项）");
            }

            // As in the 2014 method, the last progress value reported here is 90.
            if (updateProgress != null) updateProgress(90);

            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] ===== Revit 2015 清理完成 =====");
        }
        #endregion
    }
}
