/*
 * Removes what the 2017 release leaves on a machine, in one fixed sequence. It reads the install
 * folder from the machine registry before anything is deleted, removes that folder, and stops a
 * service and two processes. It then deletes start-menu folders, desktop shortcuts, installer
 * product and uninstall registry keys, per-user settings folders and program-data folders. All
 * file, registry, process and service work goes through the class's own helpers; the two delegates
 * only receive progress numbers and timestamped log lines. The cleanSharedComponents flag decides
 * whether one shared product and the material libraries are also removed, followed by the
 * class-wide shared cleanup.
 */
using System;
using System.IO;

namespace Norreren
{
    public partial class MaxCleaner : ICleaner
    {
        /// <summary>
        /// Runs every cleanup step for this version in a fixed order, reporting progress and log
        /// lines along the way. Both delegates may be null, and each call checks for null first.
        /// Progress rises 10, 15, 18, 20, 25, 30, 40, 50, 60, 70, 90 and never reaches 100 here.
        /// Log steps are numbered 1 to 9, and step 10 appears only when cleanSharedComponents is
        /// true.
        /// </summary>
        private void Clean3Dmax2017(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Every log line, this banner included, starts with the local time as [HH:mm:ss],
            // taken from DateTime.Now when that line is built.
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 3ds Max 2017 =====");
            }

            // 动态获取安装目录
            string installDirFrom3dsMax = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\3dsMax\19.0", "Installdir", logMessage);

            if (logMessage != null)
            {
                // When the registry value is absent, the log shows a placeholder, and the deletion
                // step 2 that follows is skipped with no log line of its own.
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {(installDirFrom3dsMax ?? "未找到")}");
            }
            // Progress 10 is reported after the read whether or not a folder was found, so the bar
            // moves even when nothing is deleted next.
            if (updateProgress != null)
            {
                updateProgress(10);
            }

            // 安装目录 - 检查是否为根目录
            if (!string.IsNullOrEmpty(installDirFrom3dsMax) && !IsRootDirectory(installDirFrom3dsMax))
            {
                // This runs only when the registry gave a non-empty path that is not a drive root,
                // so a missing or root value never leads to deleting a whole drive.
                DeleteDirectory(installDirFrom3dsMax);

                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{installDirFrom3dsMax}");
                }
            }

            // 15 follows the install-folder step in both branches, so this value does not show
            // whether the folder was deleted.
            if (updateProgress != null)
            {
                updateProgress(15);
            }

            // 关闭 AdAppMgrSvc 服务
            StopService("AdAppMgrSvc");
            // Stopping the service and then killing the processes both happen before the Desktop
            // App folder is deleted at the next step.
            KillProcess("AdAppMgrSvc");
            KillProcess("AutodeskDesktopApp");

            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已停止AdAppMgrSvc服务并终止相关进程");
            }

            if (updateProgress != null)
            {
                updateProgress(18);
            }

            // 清理 Autodesk Desktop App 组件
            string desktopAppDir = @"C:\Program Files (x86)\Autodesk\Autodesk Desktop App";

            // This removal has no log line of its own, so in the log it falls between step 3 and
            // step 4. The same folder is listed again in the residue step further down, so
            // removing only this call does not keep the folder.
            DeleteDirectory(desktopAppDir);

            if (updateProgress != null)
            {
                updateProgress(20);
            }

            // 清理开始菜单相关信息 - 使用非注册表方法
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 3ds Max 2017");
            // These folders are in the all-users start menu under ProgramData on drive C.
            // Shortcuts in a user's own start menu are not touched by this step.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Desktop App");
            // This folder sits directly under Programs, not inside the vendor subfolder that holds
            // the two folders above.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Backburner 2017.0");

            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");
            }

            if (updateProgress != null)
            {
                updateProgress(25);
            }

            // 删除桌面安装图标 - 两个语言版本
            DeleteFile(@"C:\Users\Public\Desktop\3ds Max 2017.lnk");
            // The two public-desktop shortcuts use fixed C: paths. The two language-specific
            // shortcuts below go to the current user's Desktop folder, read from Shell Folders.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");

            // 动态获取桌面路径
            string desktop = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Desktop", logMessage);
            // The ?? "" keeps Path.Combine from receiving null, which would throw and stop every
            // step that follows.
            DeleteFile(Path.Combine(desktop ?? "", "3ds Max 2017 - Simplified Chinese.lnk"));
            // Reassigning here lets later uses of desktop skip the null guard.
            desktop = desktop ?? "";
            DeleteFile(Path.Combine(desktop, "3ds Max 2017 - English.lnk"));

            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");
            }

            if (updateProgress != null)
            {
                // The steps reported between 30 and 50 work only on the registry; file deletion
                // resumes with the user folders after 50.
                updateProgress(30);
            }

            // 清理注册表项 - 主程序
            string[] registryKeys = {
                @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4",
                @"SOFTWARE\Classes\Installer\Products\056988B4CD250E94BAC95F109B01203E",
                @"SOFTWARE\Classes\Installer\Products\0E617BB000710160000090D72C3F45FD",
                @"SOFTWARE\Classes\Installer\Products\0FAFF4C1BBD7A7F43A686447D7608062",
                @"SOFTWARE\Classes\Installer\Products\43AC761986E43E948829C33479932D3D",
                @"SOFTWARE\Classes\Installer\Products\7CE73B25638D01406046C342CBDE0201",
                @"SOFTWARE\Classes\Installer\Products\AA5F830028482BB4A882F3AED1857D08",
                @"SOFTWARE\Classes\Installer\Products\E71E70B2270ADB34D9CC63B9651C6689",
                @"SOFTWARE\Classes\Installer\Products\F23CEBA6F09B99443B3AFFA800491887",
            };

            // For each Installer\Products key, the last path segment is reused to remove the
            // matching record under UserData\S-1-5-18\Products. For example,
            // "...\Products\F85EF6BE67582724BBC9B6749DDEAFD4" yields
            // "F85EF6BE67582724BBC9B6749DDEAFD4".
            foreach (string key in registryKeys)
            {
                // EndsWith checks the last segment, so only the first entry of the list is
                // affected. With the flag false, continue skips both its Products key and its
                // UserData key. The shared block further down removes the same pair, but only when
                // the flag is true, so with the flag false neither copy is touched.
                if (!cleanSharedComponents && key.EndsWith("F85EF6BE67582724BBC9B6749DDEAFD4"))
                {
                    continue;
                }
                // The Products key is deleted before its UserData twin. Because each pair is
                // handled together in this loop, a key added to the list gets its UserData entry
                // removed with no extra line.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);

                // 额外的UserData注册表项 - 分开删除
                string[] keyParts = key.Split('\\');
                // Split always returns at least one element, so the Length check holds. A key
                // ending in a backslash gives an empty last segment, which the next check skips.
                string productKey = keyParts.Length > 0 ? keyParts[keyParts.Length - 1] : null;
                if (!string.IsNullOrEmpty(productKey))
                {
                    // Only this one fixed UserData tree receives the product segment; no other
                    // user SID under UserData is searched.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine,
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + productKey);
                }
            }

            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            }

            if (updateProgress != null)
            {
                updateProgress(40);
            }

            // 清理注册表项 - 软件安装位置
            DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Application Manager");
            // This group uses DeleteRegistryKey32, while the next group uses DeleteRegistryKey.
            // Keep each key with the helper it already uses, since moving a key between the groups
            // changes which helper handles it.
            DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\backburner\2017.0");
            DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Help\3dsMax\2017");
            // The SharedComponents entry with this GUID is removed on every run. The UPI2 and
            // Uninstall keys carrying the same GUID are removed only in the shared block.
            DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}");
            DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{062F51CE-D023-4939-AAF9-8869A6F64686}");
            DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0038F5AA-8482-4BB2-8A28-3FEA1D58D780}");
            DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Backburner 2017.0");
            DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");

            // 清理其他相关注册表
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\19.0");
            // The 19.0 key removed just above is the one Installdir was read from at the start, so
            // that read has to stay ahead of this group.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion21.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Common\PeoplePower\4.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\RevitEngine\2017");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0BB716E0-1700-0610-0000-097DC2F354DF}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{52B37EC7-D836-0410-0664-3C24BCED2010}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2017");
            // From here the current-user hive is used, so only the account running the cleaner
            // loses these keys. 3dsMax\19.0 and RegistryVersion21.0 are also deleted from the
            // machine hive above; the two hives hold separate copies.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3ds Max 2017");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion21.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\19.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Rx_3dsMax\2017");

            // 清理额外Uninstall项
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-1700-0610-0000-097DC2F354DF}");
            // These uninstall entries are keyed either by a braced GUID or by a display name, and
            // both kinds go through DeleteRegistryKey in the machine hive. Two of the GUIDs also
            // appear under UPI2 above, and both places are cleaned.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1C4FFAF0-7DBB-4F7A-A386-46747D060826}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2B07E17E-A072-43BD-9DCC-369B56C16698}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4B889650-52DC-49E0-AB9C-F501B91002E3}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52B37EC7-D836-0410-0664-3C24BCED2010}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6ABEC32F-B90F-4499-B3A3-FF8A00948178}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9167CA34-4E68-49E3-8892-3C439739D2D3}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2017");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2017 Populate Data");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Civil View for 3ds Max 2017 64-bit");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Server Engine for 3ds Max 2017");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for 3ds Max 2017");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\NVIDIA mental ray and IRay feature plugins for 3ds Max 2017");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\NVIDIA mental ray and IRay rendering plugins for 3ds Max 2017");

            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            }

            if (updateProgress != null)
            {
                updateProgress(50);
            }

            // 清理用户配置和缓存
            string appdataDir = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // Both folders come from the current user's Shell Folders key, so only the user
            // running this tool is cleaned.
            string localAppDataDir = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);

            // Local AppData holds two of the four folders and roaming AppData the other two. The
            // four deletes do not depend on each other, so their order only sets the order of disk
            // work.
            DeleteDirectory(Path.Combine(localAppDataDir ?? "", @"Autodesk\Autodesk Desktop App"));
            // Same pattern as the desktop path: once replaced with "", localAppDataDir can go to
            // Path.Combine without a guard.
            localAppDataDir = localAppDataDir ?? "";
            DeleteDirectory(Path.Combine(localAppDataDir, @"Autodesk\3dsMax\2017 - 64bit"));
            // The roaming folder is named by year alone, unlike the Local AppData folder above,
            // whose name carries a "- 64bit" suffix.
            DeleteDirectory(Path.Combine(appdataDir ?? "", @"Autodesk\3DSMAX\2017"));
            // appdataDir is normalised only after its first use, which carries its own ?? "".
            appdataDir = appdataDir ?? "";
            // The desktop-app folder exists under both roots, so it is removed from Local AppData
            // above and from roaming AppData here.
            DeleteDirectory(Path.Combine(appdataDir, @"Autodesk\Autodesk Desktop App"));

            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            }

            if (updateProgress != null)
            {
                updateProgress(60);
            }

            // 清理其他残留目录
            string currentUserName = GetCurrentUserName();
            // This profile path is built from the user name under C:\Users rather than read from
            // Shell Folders like the AppData paths above.
            DeleteDirectory(@"C:\Users\" + currentUserName + @"\Autodesk\3ds Max 2017");
            // The remaining paths are fixed on drive C under ProgramData, Program Files and
            // Program Files (x86). They do not follow a system installed on another drive.
            DeleteDirectory(@"C:\ProgramData\Autodesk\3dsMax 2017");
            DeleteDirectory(@"C:\ProgramData\Autodesk\3DSMAX\2017");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Civil View\2017");
            // Only this one .syncfg file is removed; the Synergy folder and any other files in it
            // are left.
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2017.19.0.64.syncfg");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2017");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\PeoplePower\4.0");
            // This desktop-app folder was already passed to DeleteDirectory after the service
            // stop; it appears here again as part of the residue set.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            // The Backburner path has no version in it, so the whole folder is removed, not only a
            // 2017 part of it.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");

            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            }

            if (updateProgress != null)
            {
                updateProgress(70);
            }

            // 清理共享安装组件
            if (cleanSharedComponents)
            {
                // Everything in this block removes licensing and material-library records that
                // other products may share, so it runs only when the caller opts in.
                StopService("FlexNet Licensing Service 64");
                // The service is stopped first in this block, before its UPI2, Products, UserData
                // and Uninstall keys are removed.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}");
                // This Products and UserData pair is the one the main loop skipped when the flag
                // was false. With the flag true, the loop has already passed these same two keys
                // once.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F85EF6BE67582724BBC9B6749DDEAFD4");
                // Unlike the SharedComponents entry with this GUID earlier, this Uninstall key
                // goes through DeleteRegistryKey rather than DeleteRegistryKey32.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}");

                // 清理材质库
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\14DE2DE85544D94499C357C13009989B");
                // Each of the four material-library codes appears twice, once as a Products key
                // here and once as a UserData key below, so adding or dropping a code means
                // editing both lists.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\34CBFBF32889AF349B97D2359876743B");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\537F9BF8C46D1994D819C4DDBAA1DBEE");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E700E6BCD107DC24FAE0B49E3CC6F7C7");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\14DE2DE85544D94499C357C13009989B");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\34CBFBF32889AF349B97D2359876743B");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\537F9BF8C46D1994D819C4DDBAA1DBEE");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E700E6BCD107DC24FAE0B49E3CC6F7C7");

                // These uninstall entries go through DeleteRegistryKey32: four by GUID, then four
                // by name.
                DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8FB9F735-D64C-4991-8D91-4CDDAB1ABDEE}");
                DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8ED2ED41-4455-449D-993C-751C039089B9}");
                DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3FBFBC43-9882-43FA-B979-2D53896747B3}");
                DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CB6E007E-701D-42CD-AF0E-4BE9C36C7F7C}");
                DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2017");
                DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2017");
                DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2017");
                DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2017");
                // The 2017 material folder and its three texture folders under the shared
                // Materials tree are removed. Folders for other years beside them stay.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2017");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Base");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017AILBase");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Medium");

                // This is called after the version-specific shared keys and folders above have
                // been removed.
                CleanSharedComponents(logMessage);

                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2017 License Service/材质库等）");
                }
            }

            // Progress 90 is reported whether or not the shared block ran, so it jumps straight
            // from 70 to 90 when that block is skipped.
            if (updateProgress != null)
            {
                updateProgress(90);
            }

            // The closing banner is logged after progress 90 in both branches, so the last log
            // line always follows the last progress report.
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 3ds Max 2017 清理完成 =====");
            }
        }
    }
}
