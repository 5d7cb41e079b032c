/*
 * Removes the leftovers of AutoCAD Electrical 2015 as one member of the partial
 * AutoCADElectricalCleaner class, using the class's registry, file, directory and process helpers.
 * Two install locations are read from HKEY_LOCAL_MACHINE and their folders deleted. Then come, in
 * this order, fixed Start menu and desktop shortcuts, file-type keys, Windows Installer and
 * uninstall keys in both hives, two processes ended by name, per-user AppData folders and
 * ProgramData folders. The cleanSharedComponents flag gates only the ReCap, Sync,
 * ApplicationPlugins and AppManager items; every other item runs on each call.
 */
using System;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    public partial class AutoCADElectricalCleaner : ICleaner
    {
        /// <summary>
        /// Removes what AutoCAD Electrical 2015 leaves behind, as one fixed sequence of steps.
        /// Either callback may be null, so every use is guarded. On the normal path, progress rises
        /// 10, 30, 40, 50, 60, 70, 75, 85, 95.
        /// </summary>
        private void CleanAutoCADElectrical2015(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Nothing is returned, so the caller can tell the outcome only from the log lines and
            // the last progress value: 95 after a full run, 100 after an exception.
            try
            {
                // Every log line starts with the local time in 24-hour HH:mm:ss form, for example
                // "[14:05:09]", written by the interpolation format specifier.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Electrical 2015");
                // The first progress value of 10 is sent before any registry or file work, so the
                // caller sees movement even if the first read throws.
                if (updateProgress != null) updateProgress(10);

                // The install folder is read from R20.0 before that key is deleted in the registry
                // step below. Reading it afterwards would return nothing, and the folder would
                // survive.
                string path1 = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.0\ACAD-E007:804", "AcadLocation", logMessage);
                
                // Only null is replaced by "未找到"; an empty string from the registry prints nothing
                // after the colon.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {path1 ?? "未找到"}");

                // A missing or empty value skips deletion. The root check keeps a drive root from
                // being deleted as an install folder.
                if (!string.IsNullOrEmpty(path1) && !IsRootDirectory(path1))
                {
                    // Only a null, empty or root value is filtered out. Any other string from
                    // AcadLocation is passed to DeleteDirectory unchanged.
                    DeleteDirectory(path1);
                    // This message is written once DeleteDirectory returns. Nothing here checks
                    // that the folder is actually gone.
                    if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{path1}");
                }
                else
                {
                    // One branch covers three cases: a null value, an empty value and a root path.
                    // That is why the message names both "already cleaned" and "root directory".
                    if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除");
                }

                // Read before SOFTWARE\Autodesk\Autodesk ReCap is deleted below, for the same
                // reason as the install folder.
                string recapPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0\ProductSpecific", "InstallLocation", logMessage);
                // The registry lookup above runs whatever the flag is. With cleanSharedComponents
                // false, the ReCap folder is kept even when a location was found.
                if (cleanSharedComponents && !string.IsNullOrEmpty(recapPath) && !IsRootDirectory(recapPath))
                {
                    // Unlike the install folder, this deletion writes no log line whether it runs
                    // or is skipped.
                    DeleteDirectory(recapPath);
                }

                // The jump from 10 to 30 covers both registry reads and both folder deletions
                // above.
                if (updateProgress != null) updateProgress(30);

                // 2. 开始菜单相关
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Electrical 2015 - 简体中文 (Simplified Chinese)");
                // Start menu, desktop and ProgramData paths are fixed strings on drive C:. They
                // are not taken from the environment or the registry.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Content Service");
                // Autodesk 360 is a single shortcut at this level, so it is removed with
                // DeleteFile rather than DeleteDirectory.
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                // Only the ReCap Start menu group depends on the flag. Content Service and
                // Application Manager above are removed on every run.
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
                if (updateProgress != null) updateProgress(40);

                // 3. 桌面关联
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Electrical 2015 - 简体中文 (Simplified Chinese).lnk");
                // The ReCap desktop shortcut follows the same flag as its Start menu folder. The
                // Autodesk 360 shortcut below, like its Start menu link, is not gated.
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
                if (updateProgress != null) updateProgress(50);

                // 4. 文件关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.E007.804");
                // The 2016 routine deletes this same AutoCAD.Drawing.20 key, so running either one
                // removes it.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.20");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
                if (updateProgress != null) updateProgress(60);

                // 5. 主程序卸载关联
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\134537583DC661B4EB8C593302435EB3");
                // This line, the one before it and the four after it use the same six codes as the
                // UserData\S-1-5-18\Products keys further down, in the same order. Change both
                // lists together.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875700E0000102000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875700E4080112000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875700E4080122000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9D6696556F7FB12479700D971006D4FD");
                // Removes an entry from the My Computer shell namespace in Explorer.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
                // Progress 70 is reported before the largest group of registry deletions, which
                // then ends at 75.
                if (updateProgress != null) updateProgress(70);

                // 6. 安装位置
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.0");
                // The product's own keys are deleted here on every run. Only the ReCap and Sync
                // keys wait on the flag.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD Electrical 2015 - 简体中文 (Simplified Chinese)");
                // This removes the whole Autodesk ReCap key, including the R1.0\ProductSpecific
                // subkey that recapPath was read from.
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Sync");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server SDK ACADE 2015");
                // Only the product subkey is removed. The VaultQualified 2014 parent key is left
                // in place.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2014\AutoCAD Electrical 2015 - 简体中文 (Simplified Chinese)");
                
                // CurrentUser deletions reach only the account running this tool. Settings of
                // other users on the machine stay in place.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R20.0");
                // Each CurrentUser deletion follows the same flag as its LocalMachine counterpart
                // above, so a shared component is kept or removed in both hives together.
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Sync");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server SDK ACADE 2015");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap");

                // Uninstall entries are named either by a braced GUID or by a product display
                // name. Both forms are removed, since either can appear in the installed programs
                // list.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{556966D9-F7F6-421B-9707-D07901604DDF}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E007-0000-0102-0060B0CE6BBA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E007-0804-1102-0060B0CE6BBA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E007-0804-2102-0060B0CE6BBA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9D589081-AFC2-4932-9071-AC585AC1EA83}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Electrical 2015 - 简体中文 (Simplified Chinese)");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 360");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2015 Add-in 64 bit");
                // ReCap is the only native uninstall entry gated by the flag.
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap");
                // Uninstall entries for 32-bit components on 64-bit Windows sit under WOW6432Node,
                // so they are listed separately from the native ones above.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4F4C5027-2FAC-4863-AA12-5754FF226849}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{85735431-6CD3-4B16-BEC8-95332034E53B}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C403E867-FCF1-432B-BCC1-8FFD40A10A6E}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C8125548-F2D5-4059-823F-1F3C5BBD9F19}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{EDDEE94B-214D-4B07-9727-A3E46F3E379A}");
                // Application Manager's uninstall entry is removed unconditionally, while its
                // Program Files (x86) folder further down is kept unless the flag is set.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager");
                
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\134537583DC661B4EB8C593302435EB3");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875700E0000102000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875700E4080112000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875700E4080122000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D6696556F7FB12479700D971006D4FD");

                // The per-user installer keys live under the current account's SID. When no SID is
                // available, this block is skipped and the CurrentUser installer keys below still
                // run.
                var currentUser = WindowsIdentity.GetCurrent();
                // The User property can be null. The ?. operator then yields null, and ?? turns
                // that into an empty string, which the check below treats as no SID.
                string sid = currentUser.User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(sid))
                {
                    // These five codes differ from the six S-1-5-18 codes above. They are only
                    // looked up under the running account's own SID.
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\180985D92CFA23940917CA85A51CAE38");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\7205C4F4CAF23684AA217545FF228694");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\768E304C1FCFB234CB1CF8DF041AA0E6");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\8455218C5D2F950428F3F1C3B5DBF991");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\B49EEDDED41270B479723A4EF6E373A9");
                }

                // The same five strings as the SID block above, now under the per-user Products
                // and Features keys. The three lists must stay in step.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\180985D92CFA23940917CA85A51CAE38");
                // The Products list is in a different order from the SID block, 768E before 7205.
                // Compare the lists as sets when keeping them in step.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\768E304C1FCFB234CB1CF8DF041AA0E6");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\7205C4F4CAF23684AA217545FF228694");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\8455218C5D2F950428F3F1C3B5DBF991");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\B49EEDDED41270B479723A4EF6E373A9");

                // The Features list repeats the Products order just above, code for code.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\180985D92CFA23940917CA85A51CAE38");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\768E304C1FCFB234CB1CF8DF041AA0E6");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\7205C4F4CAF23684AA217545FF228694");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\8455218C5D2F950428F3F1C3B5DBF991");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\B49EEDDED41270B479723A4EF6E373A9");

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
                // Both delete groups under step 6 report together, so progress stays at 70 through
                // all the installer and uninstall keys.
                if (updateProgress != null) updateProgress(75);

                // 7. 用户配置
                KillProcess("AdAppMgr.exe");
                // Both Application Manager processes are ended before the AppData and AppManager
                // folders below are deleted, because files that a running process holds open
                // usually cannot be deleted on Windows.
                KillProcess("AdAppMgrSvc.exe");
                // Shell Folders gives the running user's Local (path3) and Roaming (path4) AppData
                // folders.
                string path3 = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Both values come from the running user's hive. As with the registry keys, other
                // profiles' AppData folders are not touched.
                string path4 = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                
                // A missing value is replaced with an empty string because Path.Combine throws on
                // a null argument.
                DeleteDirectory(Path.Combine(path3 ?? string.Empty, @"Autodesk\AutoCAD Electrical 2015"));
                // If a value is missing, Path.Combine("", @"Autodesk\.AdskAppManager") returns the
                // relative path itself. DeleteDirectory then receives a path that is resolved
                // against the process's working folder.
                DeleteDirectory(Path.Combine(path3 ?? string.Empty, @"Autodesk\.AdskAppManager"));
                // Only the product folder is removed from roaming AppData. The .AdskAppManager
                // folder is cleared from Local AppData alone.
                DeleteDirectory(Path.Combine(path4 ?? string.Empty, @"Autodesk\AutoCAD Electrical 2015"));
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
                if (updateProgress != null) updateProgress(85);

                // 8. 程序数据残留
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                // The product's own ProgramData folder goes on every run, while ApplicationPlugins
                // just above depends on the flag.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Electrical 2015");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                // Here the Geospatial Coordinate Systems folder is deleted whatever the flag,
                // while the 2016 routine gates its own version behind cleanSharedComponents.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.01");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACADE 2015 2015");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                // These two Program Files paths are fixed, so Sync and AppManager are only found
                // on a standard C: install.
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Electrical 2015");
                // Both Public Documents folders are removed without a flag.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Acade 2015");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
                // 95 is the last value on the normal path. No call reports 100 after it.
                if (updateProgress != null) updateProgress(95);
            }
            catch (Exception ex)
            {
                // One catch surrounds every step. The first exception skips all the steps that
                // follow, logs only its message, and sets progress to 100. The normal path stops
                // at 95.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Electrical 2015 异常：{ex.Message}");
                // 100 is sent only here, so a caller that waits for 100 will see it only after an
                // exception.
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
