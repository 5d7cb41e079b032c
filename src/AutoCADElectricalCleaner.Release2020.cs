/*
 * Removes what an installation of the 2020 release leaves on a Windows machine: its install
 * folder, Start-menu and desktop shortcuts, file-type associations, installer and uninstall
 * registry entries, running helper processes, per-user and machine-wide data folders and, on
 * request, shared components. The single method runs these steps in a fixed order, calling the
 * class's helpers to read registry values, delete keys, files and folders, end processes and stop
 * a service. It reports through two optional callbacks: a percentage for progress and a
 * timestamped line for the log. An exception from any helper ends the run where it happens and is
 * logged; only the shared-component step has its own catch.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    public partial class AutoCADElectricalCleaner : ICleaner
    {
        /// <summary>
        /// Each callback may be null and is checked before every use, so the method also runs with
        /// no UI attached. On the normal path, progress climbs 10, 30, 40, 50, 60, 70, 75, 85, 90;
        /// the value 100 is sent only from the outer catch. When cleanSharedComponents is false,
        /// only the last step is left out; every step before it runs either way.
        /// </summary>
        private void CleanAutoCADElectrical2020(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents) // 清理AutoCAD Electrical 2020的逻辑
        {
            // Every step from the first log line through the shared-component step sits inside
            // this one block. A throw in, for example, the shortcut step therefore skips every
            // later registry, process and folder step instead of carrying on with them.
            try
            {
                if (logMessage != null) // 检查日志委托是否初始化
                {
                    // The prefix uses the local clock in 24-hour HH:mm:ss form, such as
                    // [14:05:09]; every log line in the method starts with it.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Electrical 2020"); // 记录版本信息
                }

                if (updateProgress != null) // 检查进度委托是否初始化
                {
                    // Ten percent is sent before any work, so a progress bar shows the run has
                    // started even if the very first registry read throws.
                    updateProgress(10); // 更新进度
                }

                // 1. 读取安装目录
                string installLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R23.1\ACAD-3007:804", "AcadLocation", logMessage); // 从注册表读取AutoCAD 2020安装路径（ACAD-3007:804为中文版注册表key）
                // The install path is read here because step 6 deletes the same R23.1 key under
                // HKLM; if that deletion ran first, there would be nothing left to read. In the
                // log line, ?? turns a missing value into the not-found text instead of an empty
                // gap.
                if (logMessage != null) // 检查日志委托
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installLocation ?? "未找到"}"); // 记录路径读取结果
                }

                // Both tests must pass before anything is deleted. A null or empty value, meaning
                // the key or value is absent, and a path that IsRootDirectory reports as a root
                // both go to the else branch. A bare drive letter stored in the registry is
                // therefore never handed to DeleteDirectory.
                if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation)) // 校验路径非空且为非系统根目录
                {
                    // The install folder goes first among the file deletions, before any process
                    // is ended. The log line below is written only if this call returns without
                    // throwing.
                    DeleteDirectory(installLocation); // 递归删除安装目录
                    if (logMessage != null) // 检查日志委托
                    {
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{installLocation}"); // 记录删除操作
                    }
                }
                else // 路径为空或为根目录则跳过，避免误删
                {
                    if (logMessage != null) // 检查日志委托
                    {
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除"); // 记录跳过日志
                    }
                }

                if (updateProgress != null) // 检查进度委托
                {
                    updateProgress(30); // 更新进度至30%
                }

                // 2. 开始菜单快捷方式清理（中文路径+英文文件夹）
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Electrical 2020 - 简体中文 (Simplified Chinese)"); // 删除AutoCAD Electrical开始菜单快捷方式文件夹
                // Start-menu folders are removed only under the all-users ProgramData path. The
                // names are literal, language suffix included, so only a folder with exactly this
                // name is matched.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序"); // 删除Autodesk桌面应用开始菜单文件夹
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Licensing"); // 删除Autodesk授权管理器开始菜单文件夹
                // Each group ends with its log line and then a progress update. A throw inside a
                // group means its line is never written, so the last numbered line in the log
                // shows the last group that finished.
                if (logMessage != null) // 检查日志委托
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息"); // 记录开始菜单清理完成
                }

                if (updateProgress != null) // 检查进度委托
                {
                    updateProgress(40); // 更新进度至40%
                }

                // 3. 桌面快捷方式清理
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Electrical 2020 - 简体中文 (Simplified Chinese).lnk"); // 删除AutoCAD Electrical桌面快捷方式
                // Shortcuts are taken only from the Public desktop, which every account shares; a
                // shortcut on one user's own desktop is outside these paths.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk"); // 删除Autodesk桌面应用桌面快捷方式
                if (logMessage != null) // 检查日志委托
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标"); // 记录桌面快捷方式清理完成
                }

                if (updateProgress != null) // 检查进度委托
                {
                    updateProgress(50); // 更新进度至50%
                }

                // 4. 文件打开方式关联清理
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.3007.804"); // 删除中文版文件关联注册表项
                // The two class keys are removed by name. File-extension keys that may refer to
                // them are not touched in this step.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.23"); // 删除AutoCAD 2020文件关联（AutoCAD.Drawing.23）
                if (logMessage != null) // 检查日志委托
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留"); // 记录文件关联清理完成
                }

                if (updateProgress != null) // 检查进度委托
                {
                    updateProgress(60); // 更新进度至60%
                }

                // 5. 主程序+补丁注册表项清理
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100300001020FCF3A3907BD7");
                // These nine packed product codes are removed again, code for code, under the
                // UserData tree in step 9. When a code is added or dropped here, that list must
                // change with it.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100340801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82400300001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700300001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700300001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700300001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700340801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700340801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700340801620FCF3A3907BD7");
                if (logMessage != null) // 检查日志委托
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息"); // 记录主程序注册表清理完成
                }

                if (updateProgress != null) // 检查进度委托
                {
                    updateProgress(70); // 更新进度至70%
                }

                // 6. 安装目录注册表清理（HKLM64+HKCU64）
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R23.1"); // AutoCAD 2020安装目录注册表
                // The keys removed in this group sit next to the R23.1 key deleted just above.
                // That deletion is what makes the step-1 read impossible if the two steps are
                // swapped.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD Electrical 2020 - 简体中文 (Simplified Chinese)"); // AutoCAD Electrical安装目录注册表
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App"); // Autodesk桌面应用安装目录注册表
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion24.0"); // Inventor Server安装目录注册表
                // There are nine GUIDs, and the loop below makes each one a subkey of the UPI2
                // key. The same nine codes appear one by one in step 7's Uninstall paths, and
                // eight of them appear in sharedList, so a change to this product set touches all
                // three places.
                string[] upiList = { "{28B89EEF-3001-0000-0102-CF3F3A09B77D}", "{28B89EEF-3001-0804-1102-CF3F3A09B77D}", "{28B89EEF-3004-0000-5102-CF3F3A09B77D}", "{28B89EEF-3007-0000-0102-CF3F3A09B77D}", "{28B89EEF-3007-0000-3102-CF3F3A09B77D}", "{28B89EEF-3007-0000-5102-CF3F3A09B77D}", "{28B89EEF-3007-0804-1102-CF3F3A09B77D}", "{28B89EEF-3007-0804-2102-CF3F3A09B77D}", "{28B89EEF-3007-0804-6102-CF3F3A09B77D}" }; // 待清理的UPI注册表Key集合
                foreach (string key in upiList) // 循环处理每个UPI Key
                {
                    // The string is interpolated but not verbatim, so its backslashes are doubled;
                    // each key is appended in its braces form.
                    DeleteRegistryKey(RegistryHive.LocalMachine, $"SOFTWARE\\Autodesk\\UPI2\\{key}"); // 删除UPI注册表项
                }
                // CurrentUser is the hive of the account the process runs as. If the cleaner is
                // started elevated under a different administrator account, that account's
                // settings are removed, not those of the person signed in.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R23.1"); // 删除当前用户AutoCAD注册表
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion24.0"); // 删除当前用户Inventor Server注册表

                // 7. 卸载程序关联注册表
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26FB18F7-B553-430D-94F6-C2389A91235F}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0000-0102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0804-1102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0000-5102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3007-0000-0102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3007-0000-3102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3007-0000-5102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3007-0804-1102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3007-0804-2102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3007-0804-6102-CF3F3A09B77D}");
                // Besides the GUID-named entries, one uninstall entry is keyed by its plain
                // display name.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Electrical 2020 - 简体中文 (Simplified Chinese)");
                // From here on, the keys are under WOW6432Node, where 64-bit Windows stores the
                // uninstall entries of 32-bit installers. The last key in this group is again
                // keyed by name.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{093769E2-0281-4626-88B1-43180365CCDF}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{317D67F2-9027-4E85-9ED1-ADF4D765AE02}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{D0194D24-57D6-4FC8-9B80-3B60BFEBA23A}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");

                // 8. 共享安装表+WOW64
                string[] sharedList = { "{28B89EEF-3001-0000-0102-CF3F3A09B77D}", "{28B89EEF-3001-0804-1102-CF3F3A09B77D}", "{28B89EEF-3004-0000-5102-CF3F3A09B77D}", "{28B89EEF-3007-0000-0102-CF3F3A09B77D}", "{28B89EEF-3007-0000-3102-CF3F3A09B77D}", "{28B89EEF-3007-0000-5102-CF3F3A09B77D}", "{28B89EEF-3007-0804-1102-CF3F3A09B77D}", "{28B89EEF-3007-0804-6102-CF3F3A09B77D}", "{082F51CE-D023-4939-AAF9-8869A6F64686}" };
                // This list is not upiList. It drops {28B89EEF-3007-0804-2102-CF3F3A09B77D} and
                // adds {082F51CE-D023-4939-AAF9-8869A6F64686}, so the two arrays cannot be merged
                // without changing which keys are removed.
                foreach (string sharedKey in sharedList)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $"SOFTWARE\\WOW6432Node\\Autodesk\\Installer\\SharedComponents\\{sharedKey}");
                }

                // 9. MSI安装记录
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100300001020FCF3A3907BD7");
                // UserData\S-1-5-18 is the tree for the well-known LocalSystem SID. The nine codes
                // match the Classes\Installer\Products keys from step 5.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100340801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400300001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700300001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700300001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700300001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700340801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700340801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700340801620FCF3A3907BD7");
                // The ?. and ?? turn a missing SID into an empty string. The next test then skips
                // the four per-user keys instead of building a path with an empty segment.
                string userSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(userSid))
                {
                    // These four codes differ from the nine above. They recur for the fixed SIDs
                    // below and under HKCU Products and Features, so all four lists must change
                    // together.
                    DeleteRegistryKey(RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{userSid}\\Products\\2E96739018206264881B34813056CCFD");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{userSid}\\Products\\2F76D713720958E4E91DDA4F7D56EA20");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{userSid}\\Products\\42D4910D6D758CF4B908B306FBBE2AA3");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{userSid}\\Products\\7F81BF62355BD034496F2C83A91932F5");
                }
                // Two fixed SIDs are cleared in addition to the current one. If the current user's
                // SID equals one of them, the same four keys are requested twice.
                string[] userSids = new string[] { "S-1-5-21-2497699425-238173945-699618645-1001", "S-1-5-21-1132650674-3114733189-2906750736-1001" };
                foreach (string sid in userSids)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{sid}\\Products\\2E96739018206264881B34813056CCFD");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{sid}\\Products\\2F76D713720958E4E91DDA4F7D56EA20");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{sid}\\Products\\42D4910D6D758CF4B908B306FBBE2AA3");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\{sid}\\Products\\7F81BF62355BD034496F2C83A91932F5");
                }
                // For each of the same four codes, both the Products key and the Features key
                // under the per-user Installer tree are removed.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\2E96739018206264881B34813056CCFD");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\2F76D713720958E4E91DDA4F7D56EA20");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\42D4910D6D758CF4B908B306FBBE2AA3");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\7F81BF62355BD034496F2C83A91932F5");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\2E96739018206264881B34813056CCFD");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\2F76D713720958E4E91DDA4F7D56EA20");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\42D4910D6D758CF4B908B306FBBE2AA3");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\7F81BF62355BD034496F2C83A91932F5");
                // The log numbers steps 1 to 9 on their own scale, separate from the section
                // comments in the code, which run to 12; this line is log step 7.
                if (logMessage != null) // 检查日志委托
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息"); // 记录安装位置注册表清理完成
                }

                if (updateProgress != null) // 检查进度委托
                {
                    updateProgress(75); // 更新进度至75%
                }

                // 10. 进程、服务、资源清理
                KillProcess("AdAppMgrSvc.exe"); // 关闭AdAppMgr服务守护进程
                // Processes are ended before any AppData or Program Files folder is deleted,
                // because a running process can keep its files open and make those deletes fail.
                // Moving these calls below the folder steps would lose that ordering.
                KillProcess("AutodeskDesktopApp.exe"); // 关闭桌面应用进程
                KillProcess("GenuineService.exe"); // 关闭正版服务进程
                // The folder paths come from the per-user Shell Folders key. Both values fall back
                // to an empty string because Path.Combine throws on a null argument, which would
                // jump straight to the outer catch and skip all remaining steps.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage) ?? string.Empty; // 读取Local AppData路径
                string roamingAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage) ?? string.Empty; // 读取Roaming AppData路径
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\AutoCAD Electrical 2020")); // 删除AutoCAD Electrical Local AppData目录
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Autodesk Desktop App")); // 删除Autodesk桌面应用Local AppData目录
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Genuine Autodesk Service")); // 删除Genuine Service Local AppData目录
                DeleteDirectory(Path.Combine(roamingAppData, @"Autodesk\AutoCAD Electrical 2020")); // 删除AutoCAD Electrical Roaming AppData目录
                DeleteDirectory(Path.Combine(roamingAppData, @"Autodesk\Autodesk Desktop App")); // 删除Autodesk桌面应用Roaming AppData目录
                DeleteDirectory(Path.Combine(roamingAppData, @"Autodesk\Inventor Server for AutoCAD 2020")); // 删除Inventor Server Roaming AppData目录
                if (logMessage != null) // 检查日志委托
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件"); // 记录用户配置信息文件清理完成
                }

                if (updateProgress != null) // 检查进度委托
                {
                    updateProgress(85); // 更新进度至85%
                }

                // 11. ProgramData/公共残留清理
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2020"); // 删除ProgramData AutoCAD 2020目录
                // ProgramData and Program Files (x86) folders are machine-wide, so deleting them
                // affects every account on the machine.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Electrical 2020"); // 删除ProgramData AutoCAD Electrical目录
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.06"); // 删除ProgramData地理坐标系统目录
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App"); // 删除Program Files (x86)下桌面应用目录
                // Environment.UserName is the logon name of the account the process runs as. The
                // path below relies on the profile folder under C:\Users carrying that same name.
                string currentUser = Environment.UserName; // 获取当前登录用户名
                if (!string.IsNullOrEmpty(currentUser))
                {
                    DeleteDirectory($@"C:\Users\{currentUser}\Autodesk\Genuine Service"); // 删除用户目录下的Genuine Service残留
                }
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager 2020.bundle"); // 删除Program Files (x86)下AppManager插件Bundle
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps 2020.bundle"); // 删除Program Files (x86)下FeaturedApps插件Bundle
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App"); // 删除Program Files (x86)下桌面应用目录（重复，确保清理）
                // Public Documents folders are shared by every account, like the ProgramData ones
                // above.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Electrical 2020"); // 删除公共文档AutoCAD Electrical目录
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Acade 2020"); // 删除公共文档Acade 2020目录
                if (logMessage != null) // 检查日志委托
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件"); // 记录ProgramData/公共残留清理完成
                }

                if (updateProgress != null) // 检查进度委托
                {
                    updateProgress(90); // 更新进度至90%
                }

                // 12. 共享组件清理（深度组件+Materials 2020+AdskLicensing）
                if (cleanSharedComponents) // 检查是否需要清理共享组件
                {
                    if (logMessage != null) // 检查日志委托
                    {
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理 2020 版本共享组件"); // 记录共享组件清理开始
                    }
                    // A failure in this block is logged with its own message, and the method then
                    // returns normally without the outer catch running. Progress therefore stays
                    // at 90 instead of being forced to 100.
                    try
                    {
                        // 2020专属深度组件
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}"); // 删除UPI2 2020共享组件注册表
                        // The same three packed codes are removed both here and, a few lines down,
                        // under the S-1-5-18 UserData tree.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\15A2139B5B14D974F9277E44A8D298FA");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\889679E0357E18C4DB6934C43E501B67");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\15A2139B5B14D974F9277E44A8D298FA");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\889679E0357E18C4DB6934C43E501B67");
                        // This Uninstall GUID is the same one whose UPI2 key opens this block.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{B9312A51-41B5-479D-9F72-E7448A2D89AF}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{0E976988-E753-4C81-BD96-434CE305B176}");
                        // The two library entries are keyed by display name, not by GUID.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2020");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2020");
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO"); // 删除Autodesk AdSSO安装目录
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO"); // 删除AdSSO ProgramData目录
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2020"); // 删除Materials 2020安装目录
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2020Base"); // 删除UPI2020Base纹理目录
                        // The service is stopped and the agent process ended first, so neither is
                        // running when their two folders are deleted on the next lines.
                        StopService("AdskLicensingService"); // 停止AdskLicensing服务
                        KillProcess("AdskLicensingAgent.exe"); // 关闭AdskLicensingAgent进程
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing"); // 删除AdskLicensing共享目录
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService"); // 删除AdskLicensingService ProgramData目录
                        if (logMessage != null) // 检查日志委托
                        {
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理 2020 版本共享组件"); // 记录共享组件清理完成
                        }
                    }
                    catch (Exception exShared) // 捕获共享组件清理异常
                    {
                        if (logMessage != null) // 检查日志委托
                        {
                            // Only the exception message is written, not its type or stack trace;
                            // after this the method simply ends.
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{exShared.Message}"); // 记录异常信息但不影响后续流程
                        }
                    }
                }
            }
            catch (Exception ex) // 捕获整体清理异常
            {
                if (logMessage != null) // 检查日志委托
                {
                    // Only the message is logged. The step that failed can be found from the last
                    // numbered log line written before this one.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Electrical 2020 异常：{ex.Message}"); // 记录整体异常
                }
                if (updateProgress != null) // 检查进度委托
                {
                    // Sending 100 here lets a progress bar fill completely even though the later
                    // steps never ran.
                    updateProgress(100); // 异常时强制进度满值，确保界面状态正确
                }
            }
        }
    }
}
