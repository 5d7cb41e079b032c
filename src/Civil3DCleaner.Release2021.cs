/*
 * Removes what an AutoCAD Civil 3D 2021 install leaves behind: the install folder, Start menu and
 * desktop shortcuts, file associations, installer and uninstall registry keys, per-user settings
 * and program data. CleanCivil3D2021 runs these as fixed steps in a set order. After each group it
 * reports progress in steps of 10 through updateProgress and writes a timestamped line through
 * logMessage; either callback may be null. The cleanSharedComponents flag decides whether the
 * Autodesk Desktop App and Genuine Service pieces are removed as well. One try/catch wraps the
 * whole run, so an exception in any step ends it early.
 */
using System;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    public partial class Civil3DCleaner : ICleaner
    {
        /// <summary>
        /// Works only through the class's helpers GetRegistryValue, IsRootDirectory,
        /// DeleteDirectory, DeleteFile, DeleteRegistryKey and KillProcess. The caller sees progress
        /// 10 right after the first log line and 100 at the end, whether the run completes or
        /// throws.
        /// </summary>
        private void CleanCivil3D2021(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            try
            {
                // Every log line starts with the local time in the same bracketed form, for
                // example [14:05:09].
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Civil3D 2021");
                updateProgress?.Invoke(10);

                // The install folder is read first because this value sits under the R24.0 key.
                // That key is deleted further down, and after that the value could no longer be
                // found.
                string acadLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.0\ACAD-4100:804", "AcadLocation", logMessage);
                // A null or empty result means the value was not found, so the folder step is
                // skipped. A path for which IsRootDirectory returns true is not deleted either.
                if (!string.IsNullOrEmpty(acadLocation) && !IsRootDirectory(acadLocation))
                {
                    DeleteDirectory(acadLocation);
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{acadLocation}");
                }
                updateProgress?.Invoke(20);

                // The Start menu folder and the Subassembly Composer shortcut belong to this
                // release. The Desktop App folder is shared and is removed only when
                // cleanSharedComponents is set.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Civil 3D 2021 - 简体中文(Simplified Chinese)");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Subassembly Composer 2021.lnk");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                updateProgress?.Invoke(30);

                DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2021 - 简体中文公制 (Simplified Chinese Metric).lnk");
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                updateProgress?.Invoke(40);

                // These are file-association entries under HKEY_CLASSES_ROOT for this release's
                // drawing types.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.4100.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.24");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");
                updateProgress?.Invoke(50);

                // These are installer product entries under HKLM. The same final key names are
                // deleted again below under the S-1-5-18 UserData branch, so the two lists hold
                // matching names.
                string[] productKeys = {
                    @"SOFTWARE\Classes\Installer\Products\05DEFC330014A24448AFD462BD958045",
                    @"SOFTWARE\Classes\Installer\Products\C82CC16605948EF4181628C184457458",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001400001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001400001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001440801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001440801220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101400001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101440801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82201400001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82201440801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401400001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401400001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401440801420FCF3A3907BD7"
                };
                foreach (string key in productKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                updateProgress?.Invoke(60);

                string[] acadKeys = {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.0",
                    @"SOFTWARE\Autodesk\Autodesk Civil 3D 2021 - 简体中文(Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Civil View\Exporter for Civil 3D 2021",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion25.0",
                    @"SOFTWARE\Autodesk\Vehicle Tracking\2021"
                };
                // A key is skipped only when cleanSharedComponents is false and its path ends in
                // \Autodesk Desktop App. Of these six keys only the third matches, so with the
                // flag off five keys are removed and with it on all six.
                foreach (string key in acadKeys) if (cleanSharedComponents || !key.EndsWith(@"\Autodesk Desktop App")) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // These hold subkey names only; the loop prepends the UPI2 path to each. Every one
                // of these twelve names also appears in the uninstall list below.
                string[] upiKeys = { "{28B89EEF-4100-0000-0102-CF3F3A09B77D}", "{28B89EEF-4100-0000-3102-CF3F3A09B77D}", "{28B89EEF-4100-0804-1102-CF3F3A09B77D}", "{28B89EEF-4100-0804-2102-CF3F3A09B77D}", "{28B89EEF-4101-0000-0102-CF3F3A09B77D}", "{28B89EEF-4101-0804-1102-CF3F3A09B77D}", "{28B89EEF-4102-0000-0102-CF3F3A09B77D}", "{28B89EEF-4102-0804-1102-CF3F3A09B77D}", "{28B89EEF-4104-0000-4102-CF3F3A09B77D}", "{28B89EEF-4104-0000-5102-CF3F3A09B77D}", "{28B89EEF-4104-0804-4102-CF3F3A09B77D}", "{661CC28C-4950-4FE8-8161-821C48544785}" };
                foreach (string key in upiKeys) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + key);

                // This is the same kind of cleanup but under HKEY_CURRENT_USER, so it reaches only
                // the account the process runs as.
                string[] currentUserKeys = {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.0",
                    @"SOFTWARE\Autodesk\Autodesk Subassembly Composer 2021",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion25.0",
                    @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R24.0"
                };
                foreach (string key in currentUserKeys) DeleteRegistryKey(RegistryHive.CurrentUser, key);

                // These are the entries Windows reads for its installed-programs list: sixteen
                // keys under the 64-bit Uninstall branch, all removed whatever the flag says.
                string[] uninstallKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4100-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4100-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4100-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4100-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4102-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4102-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0804-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{33CFED50-4100-442A-84FA-4D26DB590854}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{661CC28C-4950-4FE8-8161-821C48544785}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A9005AC0-4AD8-4E84-B1F7-EE38BB6BCC2D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Civil 3D 2021 - 简体中文(Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Subassembly Composer 2021"
                };
                foreach (string key in uninstallKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // These are uninstall entries in the 32-bit registry view.
                string[] wow6432Keys = {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2CBD494D-0A3E-4CB3-AFB3-8CE1734613B0}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{54A00624-3EF9-49A2-92A9-7244EADD0212}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{DB92FEA7-F78C-469E-B138-E2303220F0C4}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                // Same filter as for the Autodesk keys: the Desktop App entry is last in the list,
                // so with cleanSharedComponents false three of the four keys are removed.
                foreach (string key in wow6432Keys) if (cleanSharedComponents || !key.EndsWith(@"\Autodesk Desktop App")) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // This mirrors productKeys under the LocalSystem SID S-1-5-18, the UserData branch
                // used for per-machine installs.
                string[] userDataKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\05DEFC330014A24448AFD462BD958045",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C82CC16605948EF4181628C184457458",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001400001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001400001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001440801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001440801220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101400001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101440801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82201400001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82201440801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401400001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401400001520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401440801420FCF3A3907BD7"
                };
                foreach (string key in userDataKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // This is the SID string of the account the process runs under, shaped like
                // S-1-5-21-…-1001. The null-conditional chain together with ?? turns a missing
                // identity or user into an empty string.
                string currentUserSid = WindowsIdentity.GetCurrent()?.User?.Value ?? string.Empty;
                // With an empty SID the paths would collapse to UserData\\Products\\…, so the
                // whole group is skipped instead.
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    string[] userDataKeysWithSid = {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\0CA5009A8DA448E41B7FEE83BBB6CCD2",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\42600A459FE32A94299A2744AEDD2021",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\7AEF29BDC87FE9641B832E0323020F4C",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\D494DBC2E3A03BC4FA3BC81E3764310B"
                    };
                    // These per-user records live under HKLM, keyed by the SID, not under
                    // HKEY_CURRENT_USER.
                    foreach (string key in userDataKeysWithSid) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // These are the same four product names used with the SID above, removed from the
                // Products and Features branches of HKEY_CURRENT_USER. Unlike the SID group, these
                // run whatever the SID lookup returned.
                string[] installerKeys = {
                    @"SOFTWARE\Microsoft\Installer\Products\0CA5009A8DA448E41B7FEE83BBB6CCD2",
                    @"SOFTWARE\Microsoft\Installer\Products\42600A459FE32A94299A2744AEDD2021",
                    @"SOFTWARE\Microsoft\Installer\Products\7AEF29BDC87FE9641B832E0323020F4C",
                    @"SOFTWARE\Microsoft\Installer\Products\D494DBC2E3A03BC4FA3BC81E3764310B",
                    @"SOFTWARE\Microsoft\Installer\Features\0CA5009A8DA448E41B7FEE83BBB6CCD2",
                    @"SOFTWARE\Microsoft\Installer\Features\42600A459FE32A94299A2744AEDD2021",
                    @"SOFTWARE\Microsoft\Installer\Features\7AEF29BDC87FE9641B832E0323020F4C",
                    @"SOFTWARE\Microsoft\Installer\Features\D494DBC2E3A03BC4FA3BC81E3764310B"
                };
                foreach (string key in installerKeys) DeleteRegistryKey(RegistryHive.CurrentUser, key);
                // This single log line and progress step cover all the registry work done since
                // the 60 mark.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                updateProgress?.Invoke(70);

                // Stopping these shared processes comes before the folder deletions below, because
                // files held open by a running process usually cannot be deleted. Without the flag
                // the processes keep running, and their folders are also left in place.
                if (cleanSharedComponents)
                {
                    KillProcess("AdAppMgrSvc.exe");
                    KillProcess("AutodeskDesktopApp.exe");
                    KillProcess("GenuineService.exe");
                }

                // The per-user folder locations come from the Explorer Shell Folders key under
                // HKCU, so they match the account the process runs as. Either value may come back
                // null.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // The ?? string.Empty keeps Path.Combine from throwing ArgumentNullException when
                // a folder value was not found.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\C3D 2021"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\C3D 2021"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Content Catalog Editor 2021"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Inventor Server for AutoCAD 2021"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                updateProgress?.Invoke(80);

                // These are fixed paths on drive C. Only the Genuine Service folder in this group
                // is built from the Local AppData value read above.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2021");
                DeleteDirectory(@"C:\ProgramData\Autodesk\C3D 2021");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.07");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Vehicle Tracking 2021");
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Programs\Autodesk\Genuine Service"));
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Vehicle Tracking 2021");
                DeleteDirectory(@"C:\Program Files\Autodesk\Subassembly Composer 2021");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Civil Engineering 133");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\AutoCAD 2021");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                // Both plug-in bundles carry a 2020-2021 range in their names and are removed
                // whatever cleanSharedComponents says.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager 2020-2021.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps 2020-2021.bundle");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                updateProgress?.Invoke(90);

                // Progress 90 is followed straight by 100, with no work between them.
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // Any exception from any step ends up here. The remaining steps are skipped, only
                // ex.Message is logged, and progress is still set to 100, so the caller sees the
                // run as finished.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 Civil3D 2021 异常：{ex.Message}");
                updateProgress?.Invoke(100);
            }
        }
    }
}
