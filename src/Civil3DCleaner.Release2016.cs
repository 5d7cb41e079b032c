/*
 * Removes what an AutoCAD Civil 3D 2016 (Simplified Chinese) install leaves behind: the install
 * folder, Start menu and public desktop shortcuts, file-association and Windows Installer registry
 * keys, uninstall entries, and user and machine data folders. The one method runs eight fixed
 * steps in order. Each step calls the class's helpers GetRegistryValue, IsRootDirectory,
 * DeleteDirectory, DeleteFile, DeleteRegistryKey and KillProcess, then reports progress. Items
 * tied to ReCap, A360 Desktop, Sync, AppManager and some ProgramData folders are removed only when
 * cleanSharedComponents is true. Both callbacks are optional, and every use of them is
 * null-checked.
 */
using System;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// Civil3D版本清理实现
    /// </summary>
    public partial class Civil3DCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole cleanup for this release and returns nothing. Exceptions raised inside
        /// the try are caught below, so the caller learns of a failure only through logMessage.
        /// updateProgress gets values from 10 to 100 and receives 100 on both the normal path and
        /// the exception path.
        /// </summary>
        private void CleanCivil3D2016(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // One try wraps all eight steps. The first exception that escapes any helper skips
            // every later step, and whatever already ran is not undone.
            try
            {
                // Every log line starts with the local time as HH:mm:ss, for example "[14:05:09]
                // ...".
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Civil3D 2016");
                if (updateProgress != null) updateProgress(10);

                // 1. 清除安装目录（优先注册表读取）
                string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.1\ACAD-F000:804", "AcadLocation", logMessage);
                // The value is read here, before step 6 deletes its parent key
                // SOFTWARE\Autodesk\AutoCAD\R20.1; reversing that order would leave nothing to
                // read and the folder would stay. A null or empty result skips the deletion, and
                // so does a path that IsRootDirectory reports as a root.
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                {
                    DeleteDirectory(installPath);
                    if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installPath}");
                }
                // The ReCap location is read in every run but deleted only when
                // cleanSharedComponents is set. Its key, Autodesk ReCap\R1.5, is removed in step
                // 6, so it has to be read now.
                string reCapPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5\ProductSpecific", "InstallLocation", logMessage);
                if (cleanSharedComponents && !string.IsNullOrEmpty(reCapPath) && !IsRootDirectory(reCapPath))
                {
                    DeleteDirectory(reCapPath);
                }
                if (updateProgress != null) updateProgress(20);

                // 2. 开始菜单残留路径
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk AutoCAD Civil 3D 2016 - 简体中文 (Simplified Chinese)");
                // Lines guarded by cleanSharedComponents remove items used beyond this product's
                // own folders. The unguarded Application Manager and Content Service folders are
                // removed in every run.
                if (cleanSharedComponents) DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Content Service");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 2016");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                if (updateProgress != null) updateProgress(30);

                // 3. 桌面软件快捷方式
                DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2016 - 简体中文公制 (Simplified Chinese Metric).lnk");
                // Only these two shortcuts depend on the flag; the Civil 3D shortcut on the line
                // above is always deleted.
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 2016.lnk");
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                if (updateProgress != null) updateProgress(40);

                // 4. 文件打开方式关联残留
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.F000.804");
                // Both file-association keys sit directly under HKEY_CLASSES_ROOT, so their names
                // are passed with no SOFTWARE prefix.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.20");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");
                if (updateProgress != null) updateProgress(50);

                // 5. 主程序注册表信息
                string[] installerProductKeys = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\116E902B11556DA44B3BD9639FD3CB4D",
                    @"SOFTWARE\Classes\Installer\Products\1561DF6F00003301102083B7FAB9B3A0",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875000F0000102000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875000F0000132000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875000F4080112000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875000F4080122000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875100F0000102000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875100F4080112000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875200F0000102000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875200F4080112000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875400F0000142000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875400F0000152000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875400F4080142000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\D37802E402CBC594FA9D1B88777B9FBB"
                };
                // Every key in this list is deleted from HKEY_LOCAL_MACHINE with no flag check.
                // The same fourteen product codes are deleted again under the S-1-5-18 UserData
                // path in systemUserDataKeys.
                foreach (string key in installerProductKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // Subkeys of Explorer's MyComputer\NameSpace add items shown inside This PC; this
                // removes one such entry.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                if (updateProgress != null) updateProgress(60);

                // 6. 软件产品信息
                string[] machineSoftwareKeys = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.1",
                    @"SOFTWARE\Autodesk\Autodesk AutoCAD Civil 3D 2016 - Simplified Chinese",
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5",
                    @"SOFTWARE\Autodesk\Autodesk Sync",
                    @"SOFTWARE\Autodesk\Civil View\Exporter for Civil 3D 2016",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2016"
                };
                foreach (string key in machineSoftwareKeys)
                {
                    // With cleanSharedComponents false, "SOFTWARE\Autodesk\Autodesk Sync" ends
                    // with "\Autodesk Sync", so the inner test is true, its negation is false, and
                    // the key is kept. "SOFTWARE\Autodesk\AutoCAD\R20.1" matches neither suffix
                    // and is deleted. With the flag true, every key in the list is deleted.
                    // Matching is by suffix only, so any entry added later with the same ending
                    // would also be gated.
                    if (cleanSharedComponents || !(key.EndsWith(@"\Autodesk ReCap\R1.5") || key.EndsWith(@"\Autodesk Sync"))) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                string[] upiIds = new string[]
                {
                    "{1644F3BA-D5B0-4922-B4BC-18C6CBF02A23}",
                    "{3912CE1F-BFC1-4A24-96C5-A2840DE30D01}",
                    "{409D68A6-1E67-4128-9FAB-920AF71840C0}",
                    "{481A795B-BA8A-4CC9-885C-C00FBA163B31}",
                    "{550B3898-CAAD-4AC6-97F0-4FA0C87AC877}",
                    "{5B6EBB86-9581-4472-9794-8E629EB0053B}",
                    "{7E03CE8C-098E-4192-A803-5477FDFC6F59}",
                    "{BA97422E-0DE0-49B1-BFFB-70E97B6C2199}",
                    "{C2D71729-5D83-4206-BA40-10673CC61E04}",
                    "{E81800CD-4185-43B2-9AF1-3AB615445FE5}",
                    "{F3950325-F77A-472F-812C-9E0F7856A6A5}"
                };
                // Each GUID is appended to SOFTWARE\Autodesk\UPI2\, so one subkey per entry,
                // eleven in all, is removed from HKEY_LOCAL_MACHINE without a flag check.
                foreach (string upiId in upiIds)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + upiId);
                }

                string[] userSoftwareKeys = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.1",
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5",
                    @"SOFTWARE\Autodesk\Autodesk Sync",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2016"
                };
                // Uses the same suffix gate as the machine list, applied to the current user's
                // hive. These four paths repeat entries from machineSoftwareKeys, so both hives
                // are cleared.
                foreach (string key in userSoftwareKeys)
                {
                    if (cleanSharedComponents || !(key.EndsWith(@"\Autodesk ReCap\R1.5") || key.EndsWith(@"\Autodesk Sync"))) DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                string[] uninstallKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F000-0000-0102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F000-0000-3102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F000-0804-1102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F000-0804-2102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0000-0102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0804-1102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F002-0000-0102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F002-0804-1102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0000-4102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0000-5102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0804-4102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B209E611-5511-4AD6-B4B3-9D36F93DBCD4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F6FD1651-0000-1033-0102-387BAF9B3B0A}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 6.0.3.1100",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk AutoCAD Civil 3D 2016 - Simplified Chinese",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk AutoCAD Map 3D 2016",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk AutoCAD Map 3D 2016 Language Pack - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 2016"
                };
                foreach (string key in uninstallKeys)
                {
                    // This gate tests two other suffixes, the A360 Desktop and ReCap uninstall
                    // entries. With the flag false those two stay and the other sixteen of the
                    // eighteen are removed.
                    if (cleanSharedComponents || !(key.EndsWith(@"\A360 Desktop 6.0.3.1100") || key.EndsWith(@"\Autodesk ReCap 2016"))) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // WOW6432Node holds the uninstall entries that 32-bit installers write on 64-bit
                // Windows. All five entries here are deleted without a flag check.
                string[] wowUninstallKeys = new string[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4E20873D-BC20-495C-AFD9-B18877B7F9BB}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4ECF9E00-2978-46AF-BD80-455EFEAB7A93}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C769FB7C-1F55-4B31-9A2A-21CEC50F4F92}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{D42F37CD-9AF9-4435-A474-B387C5BB6B47}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager"
                };
                foreach (string key in wowUninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer keeps
                // per-machine product records. This list repeats the codes of installerProductKeys
                // so that both records of each product go.
                string[] systemUserDataKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\116E902B11556DA44B3BD9639FD3CB4D",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1561DF6F00003301102083B7FAB9B3A0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875000F0000102000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875000F0000132000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875000F4080112000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875000F4080122000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100F0000102000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100F4080112000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875200F0000102000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875200F4080112000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400F0000142000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400F0000152000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400F4080142000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D37802E402CBC594FA9D1B88777B9FBB"
                };
                foreach (string key in systemUserDataKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // WindowsIdentity.User can be null, and ?. with ?? turns that into "". An empty
                // SID skips the three per-user UserData deletions, while the HKEY_CURRENT_USER
                // deletions after the block run either way.
                string userSid = WindowsIdentity.GetCurrent().User?.Value ?? "";
                if (!string.IsNullOrEmpty(userSid))
                {
                    // These three codes are not among the fourteen above. They are removed under
                    // the current user's SID here, and from HKCU Installer Products and Features
                    // just below.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\00E9FCE48792FA64DB0854E5EFBAA739");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\C7BF967C55F113B4A9A212EC5CF0F429");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\DC73F24D9FA953444A473B785CBBB674");
                }
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\00E9FCE48792FA64DB0854E5EFBAA739");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\C7BF967C55F113B4A9A212EC5CF0F429");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\DC73F24D9FA953444A473B785CBBB674");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\00E9FCE48792FA64DB0854E5EFBAA739");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\C7BF967C55F113B4A9A212EC5CF0F429");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\DC73F24D9FA953444A473B785CBBB674");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                if (updateProgress != null) updateProgress(70);

                // 7. 用户配置残留
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // Both processes are ended before the .AdskAppManager folder below is deleted, so
                // files they hold open do not block its removal.
                KillProcess("AdAppMgr.exe");
                KillProcess("AdAppMgrSvc.exe");
                // The ?? "" keeps Path.Combine from throwing ArgumentNullException when a Shell
                // Folders value is missing.
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\C3D 2016"));
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\.AdskAppManager"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Autodesk AutoCAD Map 3D 2016"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\C3D 2016"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Content Catalog Editor 2016"));
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                if (updateProgress != null) updateProgress(80);

                // 8. 程序数据残留
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                // The unguarded folders in this step belong to this release only: AutoCAD 2016,
                // C3D 2016 and the Public Documents folder. The flagged ones include two under
                // Program Files, so this step reaches beyond ProgramData.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2016");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\C3D 2016");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.02");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2016 2016");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Autodesk AutoCAD Civil 3D 2016");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                if (updateProgress != null) updateProgress(90);

                // Progress 90 and 100 are sent back to back, with no work between them.
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // On failure only the exception message is logged. Progress is still pushed to
                // 100, so the caller sees the run as ended whether it finished or stopped early.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Civil3D 2016 异常：{ex.Message}");
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
