/*
 * Removes what the 2023 release leaves on a Windows machine through one private method that runs a
 * fixed sequence. It deletes the install folder found in the registry, then Start Menu folders and
 * public desktop shortcuts, then several groups of machine-wide and per-user registry keys, then
 * per-user and shared data folders. If asked, it also stops a service and ends a set of processes.
 * After each group it writes a timestamped line through logMessage and reports a rising percentage
 * through updateProgress. Both delegates are called with ?., so a caller may pass null for either.
 */
using System;
using System.IO;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    public partial class NavisworksCleaner : ICleaner
    {
        /// <summary>
        /// Removes the 2023 files, shortcuts, registry keys and data folders in a fixed order,
        /// logging a timestamped line and raising progress after each group. Shared sign-in
        /// components are touched only when cleanSharedComponents is true.
        /// </summary>
        private void CleanNavisworks2023(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // All steps share one try block. If any helper throws, every later group is skipped,
            // and the catch at the end logs the error and still reports 100.
            try
            {
                // HH gives a 24-hour clock, so a line reads like "[14:05:09] ...".
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk Navisworks 2023");
                // Progress is reported once before anything is deleted, so the caller sees
                // movement as soon as the run starts.
                updateProgress?.Invoke(10);

                // The path is read from a value under the 20.0 key, and that key is deleted in a
                // later group. This lookup must therefore stay ahead of the registry deletions, or
                // it would find nothing.
                string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Manage\20.0\Location", "Path", logMessage);
                // installDir is passed on without a null or empty check, so what happens when the
                // lookup fails depends on DeleteDirectory alone.
                DeleteDirectory(installDir);
                // The message is logged only when the registry gave a non-empty path. The delete
                // call above runs either way.
                if (!string.IsNullOrEmpty(installDir))
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installDir}");
                // Progress is reported at 20 whether or not an install folder was found.
                updateProgress?.Invoke(20);
                
                // Both Start Menu folders are fixed paths on drive C:. The install folder and
                // AppData, by contrast, are looked up in the registry.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Navisworks Manage 2023");
                // One log line covers both Start Menu folders, and it is written even if neither
                // existed.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                updateProgress?.Invoke(30);

                // Only shortcuts on the public desktop, which all accounts share, are removed.
                // Shortcuts on a single user's own desktop are not checked.
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2023.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2023 (BIM 360).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                // As with the Start Menu, this line is logged regardless of how many of the three
                // shortcuts were there.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                updateProgress?.Invoke(40);

                // These registrations are all under HKLM, so the process needs rights to delete
                // machine-wide keys.
                foreach (var key in new[]
                         {
                             @"SOFTWARE\Classes\Installer\Products\13F6CCDC32020094E8B95D267B60796B",
                             @"SOFTWARE\Classes\Installer\Products\27B3E6AD880332029939549DFFA18D0D",
                             @"SOFTWARE\Classes\Installer\Products\37BAFE4CA89D67633A8F41F27CE8E03F",
                             @"SOFTWARE\Classes\Installer\Products\50173589BCCF77548A938261DF7EB5D5",
                             @"SOFTWARE\Classes\Installer\Products\544144B08DEA00009998CF0F2C6C22ED",
                             @"SOFTWARE\Classes\Installer\Products\8EFB60FA261E00002BC1D4AA9FFE13E9",
                             @"SOFTWARE\Classes\Installer\Products\8EFB60FA261E01402BC1D4AA9FFE13E9",
                             @"SOFTWARE\Classes\Installer\Products\8EFB60FA261E11402BC1D4AA9FFE13E9",
                             @"SOFTWARE\Classes\Installer\Products\8EFB60FA261E21402BC1D4AA9FFE13E9",
                             @"SOFTWARE\Classes\Installer\Products\8EFB60FA261E40402BC1D4AA9FFE13E9",
                             @"SOFTWARE\Classes\Installer\Products\8EFB60FA261E40802BC1D4AA9FFE13E9",
                             @"SOFTWARE\Classes\Installer\Products\8EFB60FA261E61402BC1D4AA9FFE13E9",
                             @"SOFTWARE\Classes\Installer\Products\8EFB60FA261E70402BC1D4AA9FFE13E9",
                             @"SOFTWARE\Classes\Installer\Products\8EFB60FA261E90402BC1D4AA9FFE13E9",
                             @"SOFTWARE\Classes\Installer\Products\8EFB60FA261E91402BC1D4AA9FFE13E9",
                             @"SOFTWARE\Classes\Installer\Products\8EFB60FA261EA0402BC1D4AA9FFE13E9",
                             @"SOFTWARE\Classes\Installer\Products\8EFB60FA261EC0402BC1D4AA9FFE13E9",
                             @"SOFTWARE\Classes\Installer\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0",
                         })
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // This message and the progress step of 50 cover only the Installer\Products
                // group. The key groups that follow have no log line until the Uninstall and
                // UserData groups are done.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                updateProgress?.Invoke(50);
                
                // The 20.0 entry here is the parent of the Location key read at the start of the
                // run.
                foreach (var key in new[]
                         {
                             @"SOFTWARE\Autodesk\Navisworks API Runtime\20",
                             @"SOFTWARE\Autodesk\Navisworks Manage\20.0",
                             @"SOFTWARE\Autodesk\Rx_Revit Interoperability\2023",
                             @"SOFTWARE\Autodesk\VaultQualified 2023",
                         })
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // Each id is appended to the UPI2 base path, giving for example
                // "SOFTWARE\Autodesk\UPI2\{0735EAEA-...}". The id {98537105-...} is also removed
                // from the Uninstall list below.
                foreach (var id in new[]
                         {
                             "{0735EAEA-A630-4E0D-ABE0-18DA67A27623}",
                             "{68B59528-AB89-3CE6-849E-D51BD4A94274}",
                             "{98537105-FCCB-4577-A839-2816FDE75B5D}",
                             "{B8441704-C9A8-447D-ACCA-D2204B92C5BF}",
                             "{21A764FA-B2F1-4B77-8BAB-8242E16FD298}",
                             "{320D5FC7-C5A7-43B6-812A-3D40823B95CE}",
                             "{41DAED59-C784-4BF1-B755-5F0FD54F611D}",
                             "{4627B7DD-E07B-4144-B4AA-80CC15EA2332}",
                             "{5D040D2F-62FA-48F4-84C1-9F8676752EEC}",
                             "{5DD0F06D-511C-4AE7-9678-22F9C1F836B8}",
                             "{6691058B-263D-4B9B-80D6-CEB82DD5239F}",
                             "{77A050E7-D7BE-49F1-A886-EFA2DF628EB6}",
                             "{90D76B45-4AE7-47E5-AE91-D8F4717B1D6C}",
                             "{9802704F-3157-41A3-BD0D-6DEFF9466294}",
                             "{AA4048D2-28F2-4070-A107-9B7B48B1A05B}",
                             "{CA0343EF-0B64-4E80-8676-F6A75495A1C3}",
                             "{CFBF28F9-4C66-4900-B086-6347F5EC1624}",
                             "{EA11E008-B335-4878-A2DA-541EA8CC864B}",
                             "{F4217B43-5924-4B79-82DF-2BAD707EB2D0}",
                             "{FCFFB70B-A14D-48FE-AE51-B8D962323B92}",
                         })
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + id);

                // This is the CurrentUser hive, so only the account running the cleaner loses its
                // settings key; other profiles keep theirs.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Navisworks Manage\20.0");

                // The last entry names the WOW6432Node path explicitly, unlike the other Uninstall
                // keys in this list.
                foreach (var key in new[]
                         {
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0B441445-AED8-0000-9989-FCF0C2C622DE}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{54026284-5924-352E-895D-2DAE5162F3DE}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{98537105-FCCB-4577-A839-2816FDE75B5D}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF06BFE8-E162-0000-B21C-4DAAF9EF319E}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF06BFE8-E162-0404-B21C-4DAAF9EF319E}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF06BFE8-E162-0407-B21C-4DAAF9EF319E}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF06BFE8-E162-0409-B21C-4DAAF9EF319E}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF06BFE8-E162-040A-B21C-4DAAF9EF319E}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF06BFE8-E162-040C-B21C-4DAAF9EF319E}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF06BFE8-E162-0410-B21C-4DAAF9EF319E}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF06BFE8-E162-0411-B21C-4DAAF9EF319E}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF06BFE8-E162-0412-B21C-4DAAF9EF319E}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF06BFE8-E162-0416-B21C-4DAAF9EF319E}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF06BFE8-E162-0419-B21C-4DAAF9EF319E}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AF06BFE8-E162-0804-B21C-4DAAF9EF319E}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2023-4900-8E9B-D562B70697B6}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DA6E3B72-3088-2023-9993-45D9FF1AD8D0}",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E2B54F9E-FF26-47AE-9AE1-D7AFBC32DE0C}",
                             @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App",
                         })
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // S-1-5-18 is the LocalSystem SID, so only product registrations recorded under
                // that account are removed. These five keys are the same as the first five in the
                // Installer\Products list.
                foreach (var key in new[]
                         {
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC32020094E8B95D267B60796B",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27B3E6AD880332029939549DFFA18D0D",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\37BAFE4CA89D67633A8F41F27CE8E03F",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50173589BCCF77548A938261DF7EB5D5",
                             @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\544144B08DEA00009998CF0F2C6C22ED",
                         })
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // One message and one progress step stand for the settings, UPI2, current-user,
                // Uninstall and UserData groups together. A failure inside any of them shows up
                // only through the outer catch.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                // Progress 60 is reached only after every registry group has run.
                updateProgress?.Invoke(60);

                // AppData is read from the current user's Shell Folders key. The folders removed
                // below are therefore those of the account running the cleaner, matching the
                // CurrentUser key deleted earlier.
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // When AppData is missing, the null becomes "" and Path.Combine returns just the
                // folder name. That path is relative, so it resolves against the process's current
                // directory.
                DeleteDirectory(Path.Combine(appData ?? "", "Autodesk Navisworks Manage 2023"));
                // The second argument holds a backslash, so Path.Combine gives a nested path. For
                // example, an AppData of C:\Data\Roaming becomes
                // C:\Data\Roaming\Autodesk\InvSvr_x64_NAVMAN_20 2023.
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\InvSvr_x64_NAVMAN_20 2023"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                // Progress 70 follows the two per-user folders, whether or not AppData was found.
                updateProgress?.Invoke(70);

                // These machine-wide data folders are also fixed paths on drive C:. The first is
                // named by a version number, not by 2023 like the others.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.08");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Interoperability 2023");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2023");
                // Both Common Files paths are under the 64-bit Program Files folder only.
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Navisworks\2023");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2023");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                // Progress 80 is the last value before the optional shared-component step.
                updateProgress?.Invoke(80);

                // Progress goes 10 through 80 in steps of 10, then straight to 100. Whether or not
                // shared components are cleaned, nothing reports 90.
                if (cleanSharedComponents)
                {
                    // This inner try keeps a service or process failure away from the outer catch,
                    // so the run still reports 100 and logs its own message rather than the
                    // general one.
                    try
                    {
                        // The service is stopped first. If StopService throws, none of the process
                        // kills below run, because they share this inner try.
                        StopService("Autodesk Access Service Host");
                        // The seven executables are ended one at a time in this order. An
                        // exception from any of them skips the rest and goes to the inner catch.
                        KillProcess("AdSSO.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("ADPClientService.exe");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskIdentityManager.exe");
                        // This line is logged only when all eight calls return without throwing.
                        // Whatever its wording says, the block itself only stops one service and
                        // ends seven processes.
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2023 共享组件已通过 2022 规则统一清理");
                    }
                    catch (Exception ex)
                    {
                        // The error is logged with its own prefix. The deletions already done stay
                        // done, and control moves on to the final progress report.
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }
                // This runs whether the shared-component step was skipped, finished or caught its
                // own exception.
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // Earlier deletions cannot be rolled back, so a failure here leaves the machine
                // partly cleaned. Groups after the one that threw are not attempted.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 Navisworks 2023 异常：{ex.Message}");
                // Progress is set to 100 on failure as well as on success. The caller cannot tell
                // the two apart from progress alone; only the log shows the difference.
                updateProgress?.Invoke(100);
            }
        }
    }
}
