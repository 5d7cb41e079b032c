/*
 * Removes what an AutoCAD Electrical 2019 (Simplified Chinese) install leaves behind on Windows.
 * It first reads install locations from the registry, then deletes folders, shortcuts, registry
 * keys and per-user data in a fixed sequence of numbered steps. Every deletion goes through helper
 * methods it calls (GetRegistryValue, DeleteDirectory, DeleteFile, DeleteRegistryKey, KillProcess,
 * IsRootDirectory), so this part only decides what is removed and in which order. The
 * cleanSharedComponents flag adds removal of ReCap, ReCap Photo, the Autodesk desktop app and
 * related plug-in folders; when it is false those lines are skipped and the rest still run.
 * Progress is reported as a rising percentage and each step writes a timestamped log line; both
 * delegates may be null.
 */
using System;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Security.Principal;
using System.IO;
using System.Security.AccessControl;
using System.Drawing.Drawing2D;

namespace Norreren
{
    public partial class AutoCADElectricalCleaner : ICleaner
    {
        /// <summary>
        /// On a run with no exception, updateProgress receives 10, 30, 40, 50, 60, 70, 75, 85, 95
        /// in that order. logMessage receives one line per numbered step. Both delegates are
        /// optional and are checked before each call.
        /// </summary>
        private void CleanAutoCADElectrical2019(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // One try wraps all steps. The first exception thrown by any call ends the run and
            // skips every later step. It is reported only through the log and progress, never
            // rethrown, so the caller cannot tell a partial cleanup from a full one except by
            // those two outputs.
            try
            {
                // Each log line starts with the local time formatted as HH:mm:ss inside square
                // brackets.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Electrical 2019");
                if (updateProgress != null) updateProgress(10);

                // 1. 清理安装目录
                string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R23.0\ACAD-2007:804", "AcadLocation", logMessage);
                // The null-coalescing fallback prints a placeholder text when the registry value
                // is missing, so the log line is written either way.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installPath ?? "未找到"}");

                // An empty or missing value skips deletion. IsRootDirectory stops a value such as
                // "C:\" from turning this into a delete of a whole drive. AcadLocation must be
                // read here, before the R23.0 key that holds it is deleted in step 6.
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                {
                    // Deletes the folder named by the registry value, whatever it points to, so
                    // the root check above is the only guard on it.
                    DeleteDirectory(installPath);
                    if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{installPath}");
                }
                else
                {
                    if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除");
                }

                // 清理 ReCap 和 ReCap Photo 安装目录
                string recapPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R5.0\ProductSpecific", "InstallLocation", logMessage);
                // Both ReCap paths are read whatever the flag is. They are deleted only when
                // cleanSharedComponents is true and the same empty and root checks pass. They are
                // read now because their registry keys are removed further down.
                if (cleanSharedComponents && !string.IsNullOrEmpty(recapPath) && !IsRootDirectory(recapPath))
                {
                    DeleteDirectory(recapPath);
                }
                string recapPhotoPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap Photo\R1.0\ProductSpecific", "InstallLocation", logMessage);
                if (cleanSharedComponents && !string.IsNullOrEmpty(recapPhotoPath) && !IsRootDirectory(recapPhotoPath))
                {
                    DeleteDirectory(recapPhotoPath);
                }

                // Install folders are done. The remaining steps use fixed paths and known registry
                // keys.
                if (updateProgress != null) updateProgress(30);

                // 2. 清理开始菜单相关目录
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Electrical 2019 - 简体中文 (Simplified Chinese)");
                // These Start Menu folders are the all-users ones under ProgramData. The
                // Electrical folder above is removed unconditionally; these three only with
                // cleanSharedComponents.
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap Photo");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");

                if (updateProgress != null) updateProgress(40);

                // 3. 清理桌面图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Electrical 2019 - 简体中文 (Simplified Chinese).lnk");
                // Public Desktop shortcuts are shared by all users. The Electrical shortcut goes
                // always; the ReCap and desktop app shortcuts only with the flag.
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap Photo.lnk");
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");

                if (updateProgress != null) updateProgress(50);

                // 4. 清理文件打开方式关联残留
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.2007.804");
                // Removes the two class keys under HKEY_CLASSES_ROOT, so file types stop pointing
                // at the removed program.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.23");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");

                if (updateProgress != null) updateProgress(60);

                // 5. 清理主程序注册表关联信息
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0");
                // Thirteen keys are deleted under Installer\Products. The same thirteen names are
                // repeated under UserData\S-1-5-18\Products in step 6, and the two lists match
                // entry for entry, so an edit to one belongs in the other.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\019FDE050000330110203E1D81ECE2AE");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0C9AF4E0000033011020B1A3F7513D70");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C83CB8444562DC84BB345FA97358A4E3");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100200001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100240801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82400200001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700200001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700200001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700200001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700240801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700240801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700240801620FCF3A3907BD7");

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

                if (updateProgress != null) updateProgress(70);

                // 6. 清理软件安装位置注册表信息
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R23.0");
                // Deleting R23.0 removes the key that AcadLocation was read from at the start,
                // which is why that read comes first.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD Electrical 2019 - 简体中文 (Simplified Chinese)");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap Photo");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server for AutoCAD 2019");

                // The same eleven GUIDs are deleted again under the Uninstall key below, in the
                // same order. Here each one names a subkey of UPI2.
                string[] upi2Keys = new string[]
                {
                    "{0E4FA9C0-0000-1033-0102-1B3A7F15D307}",
                    "{28B89EEF-2001-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-2001-0804-1102-CF3F3A09B77D}",
                    "{28B89EEF-2004-0000-5102-CF3F3A09B77D}",
                    "{28B89EEF-2007-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-2007-0000-3102-CF3F3A09B77D}",
                    "{28B89EEF-2007-0000-5102-CF3F3A09B77D}",
                    "{28B89EEF-2007-0804-1102-CF3F3A09B77D}",
                    "{28B89EEF-2007-0804-2102-CF3F3A09B77D}",
                    "{28B89EEF-2007-0804-6102-CF3F3A09B77D}",
                    "{50EDF910-0000-1033-0102-E3D118CE2EEA}"
                };
                foreach (var key in upi2Keys)
                {
                    // Builds each path by appending the braced GUID. For example, the first entry
                    // gives SOFTWARE\Autodesk\UPI2\{0E4FA9C0-0000-1033-0102-1B3A7F15D307}.
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Autodesk\UPI2\{key}");
                }

                // CurrentUser keys belong to the account the process runs as. When running
                // elevated under another account, that user's hive is the one cleaned.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R23.0");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap 360");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap Photo");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server for AutoCAD 2019");

                // 卸载程序注册表
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0E4FA9C0-0000-1033-0102-1B3A7F15D307}");
                // Uninstall entries are what Windows lists under installed programs. The eleven
                // GUID entries are followed by entries named after the product itself.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2001-0000-0102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2001-0804-1102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2004-0000-5102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2007-0000-0102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2007-0000-3102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2007-0000-5102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2007-0804-1102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2007-0804-2102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2007-0804-6102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{50EDF910-0000-1033-0102-E3D118CE2EEA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Electrical 2019 - 简体中文 (Simplified Chinese)");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap");

                // AppManager / AppFeatured
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8F69EE2C-DC34-4746-9B47-7511147BD4B0}");
                // These paths name WOW6432Node explicitly, which is where 32-bit entries sit on
                // 64-bit Windows. The third entry is gated by the flag.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3AAA4C1B-51DA-487D-81A3-4234DBB9A8F9}");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");

                // 安装信息
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\01D6D35F57A793A4C8353A8D557C5CA0");
                // S-1-5-18 is the LocalSystem SID, under which Windows Installer keeps per-machine
                // product registrations.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\019FDE050000330110203E1D81ECE2AE");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0C9AF4E0000033011020B1A3F7513D70");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C83CB8444562DC84BB345FA97358A4E3");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100200001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100240801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400200001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700200001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700200001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700200001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700240801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700240801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700240801620FCF3A3907BD7");

                // This is the SID string of the account running the process. If WindowsIdentity
                // has no User, it falls back to empty and the two per-user deletions below are
                // skipped.
                var currentUserSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if(!string.IsNullOrEmpty(currentUserSid))
                {
                    // These two product keys do not appear in the per-machine lists above. The
                    // same two are removed from the CurrentUser Installer Products and Features
                    // keys next.
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\2AC0CE02E64306649930152B87FD516F");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\47B4C483947B6BA43976D4156AAAC98B");
                }

                // Products and Features are deleted as a pair for each of the two keys, four
                // deletions in all.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\2AC0CE02E64306649930152B87FD516F");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\47B4C483947B6BA43976D4156AAAC98B");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\2AC0CE02E64306649930152B87FD516F");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\47B4C483947B6BA43976D4156AAAC98B");

                // Step 6 covers HKLM and HKCU keys, Uninstall, WOW6432Node and Installer data, all
                // logged as one line.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");

                if (updateProgress != null) updateProgress(75);

                // 7. 清理软件用户配置信息文件
                KillProcess("AdAppMgrSvc.exe");
                // Both processes are stopped before the desktop app folders are deleted below. The
                // kills happen even when cleanSharedComponents is false, though those folders are
                // then kept.
                KillProcess("AutodeskDesktopApp.exe");

                // Reads the current user's Local AppData and AppData paths from the Explorer Shell
                // Folders key instead of from Environment.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // Path.Combine throws on a null argument, so the ?? string.Empty keeps a missing
                // Shell Folders value from raising an exception that would end the whole run.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD Electrical 2019"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\AutoCAD Electrical 2019"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

                if (updateProgress != null) updateProgress(85);

                // 8. 清理程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2019");
                // ProgramData holds machine-wide data. The AutoCAD 2019, Electrical 2019 and
                // Geospatial Coordinate Systems folders are removed whatever the flag is.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Electrical 2019");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap Photo");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.05");
                // These Program Files and ApplicationPlugins folders are removed only with
                // cleanSharedComponents. Their paths are fixed, not read from the registry.
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                // Public Documents content is shared by all users of the machine and is removed
                // unconditionally.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Electrical 2019");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Acade 2019");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

                // On success the last progress value sent here is 95. Only the catch below sends
                // 100.
                if (updateProgress != null) updateProgress(95);
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged. The exception type and the step that failed are not
                // recorded, though the last logged step shows how far the run got.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Electrical 2019 异常：{ex.Message}");
                // A failed run still reports 100, so the caller gets a final progress value in
                // either outcome.
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
