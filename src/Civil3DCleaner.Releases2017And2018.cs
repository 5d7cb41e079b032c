/*
 * Removes what two releases of a desktop CAD product leave on a Windows machine: install folders,
 * Start menu and desktop entries, file associations, installer and uninstall registry records,
 * per-user settings and shared data folders. The 2017 routine does each step inline. It reads
 * install locations, deletes folders and shortcuts, clears machine-wide and per-user registry
 * keys, and finally removes user-profile and data folders, logging a timestamped line after each
 * group and raising progress in steps of ten. The cleanSharedComponents flag decides whether items
 * other releases may also use are removed too. The 2018 routine lists its leftovers as data and
 * passes them, with the same flag, callbacks and progress reporting, to CleanRelease.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class Civil3DCleaner : ICleaner
    {
        #region Civil3D 2017 清理逻辑
        /// <summary>
        /// Both callbacks may be null, since every call goes through ?.Invoke. The work runs in a
        /// fixed order, and one try block covers it all: the first exception skips every later
        /// step, and the run still ends at 100 percent.
        /// </summary>
        private void CleanCivil3D2017(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // No step is retried. If one delete throws, none of the steps after it run.
            try
            {
                // Every log line in this method starts with the local time as HH:mm:ss, for
                // example "[14:05:09] ...", so the order of steps can be read from the log.
                logMessage?.Invoke($"[{System.DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Civil3D 2017");
                // Progress goes from 10 to 100 in steps of ten, so the caller gets a rough
                // position even though the steps differ greatly in cost.
                updateProgress?.Invoke(10);

                // 删除AutoCAD Civil3D软件目录
                string acadLoc = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R21.0\ACAD-0000:804", "AcadLocation", logMessage);
                // The install path has to be read here, before the R21.0 tree it sits under is
                // deleted further down; once that key is gone, the location can no longer be
                // found. A missing or empty value skips the folder delete. IsRootDirectory stops a
                // registry value that names a drive root from causing a whole drive to be wiped.
                if (!string.IsNullOrEmpty(acadLoc) && !IsRootDirectory(acadLoc))
                {
                    // The log line is written only after DeleteDirectory returns, so the message
                    // appears only when that call did not throw.
                    DeleteDirectory(acadLoc);
                    logMessage?.Invoke($"[{System.DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{acadLoc}");
                }
                // 删除Autodesk ReCap软件目录
                string recapLoc = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R3.0\ProductSpecific", "InstallLocation", logMessage);
                // The shared folder is removed only when the flag is set. It also gets the same
                // non-empty and not-a-root checks as the main install folder, but no log line of
                // its own.
                if (cleanSharedComponents && !string.IsNullOrEmpty(recapLoc) && !IsRootDirectory(recapLoc))
                {
                    // Whether it succeeds or not, this folder delete is covered only by the Start
                    // menu summary message that follows.
                    DeleteDirectory(recapLoc);
                }

                // Registry-derived folders are handled before the fixed paths below, because the
                // paths below do not need any lookups.
                updateProgress?.Invoke(20);

                // 删除开始菜单的相关软件文件夹
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk AutoCAD Civil 3D 2017 - 简体中文 (Simplified Chinese)");
                // The product's own Start menu folder is always deleted, while these three shared
                // entries are removed only when cleanSharedComponents is true.
                if (cleanSharedComponents) DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Desktop App");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 360");
                // A single summary line covers all the Start menu deletes, so it does not show
                // which ones actually found something to remove.
                logMessage?.Invoke($"[{System.DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");

                // Shortcuts come next. They live in the Public desktop folder, so one pass covers
                // every user's desktop.
                updateProgress?.Invoke(30);

                // 删除桌面快捷方式
                DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2017 - 简体中文公制 (Simplified Chinese Metric).lnk");
                // Only the release's own metric shortcut above is unconditional. The three shared
                // desktop shortcuts depend on the flag.
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 360.lnk");
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
                // As with the Start menu, one summary line covers all four desktop deletes.
                logMessage?.Invoke($"[{System.DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

                // Next come the class-root entries that tie files to this release.
                updateProgress?.Invoke(40);

                // 移除文件及打开方式的关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.0000.804");
                // Both class-root keys, the ProgID with the locale suffix and the versioned
                // drawing type, are always removed, whatever the flag says.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.21");
                // Both association removals are logged together here as one step.
                logMessage?.Invoke($"[{System.DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");

                // Next come the Installer product records under HKLM\SOFTWARE\Classes.
                updateProgress?.Invoke(50);

                // 主程序注册相关清理
                string[] regPaths = {
                    @"SOFTWARE\Classes\Installer\Products\448F00685AA9E2146B2F9F6CBCFC2D86",
                    @"SOFTWARE\Classes\Installer\Products\9407F0F5000033011020376AADD3F76A",
                    @"SOFTWARE\Classes\Installer\Products\D2088577684938849972CCCA63A6B34A",
                    @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82000000001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82000000001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82000040801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82000040801220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100000001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100040801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82200000001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82200040801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400000001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400000001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400040801420FCF3A3907BD7"
                };
                // Every product record is removed except one: the entry ending in
                // F85EF6BE67582724BBC9B6749DDEAFD4 is kept when cleanSharedComponents is false.
                // For example, with the flag off, 14 of the 15 keys are deleted.
                foreach (var r in regPaths) if (cleanSharedComponents || !r.EndsWith("F85EF6BE67582724BBC9B6749DDEAFD4")) DeleteRegistryKey(RegistryHive.LocalMachine, r);
                // This namespace entry under My Computer is removed whatever the flag is set to.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                logMessage?.Invoke($"[{System.DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

                // Vendor keys and installer bookkeeping follow, grouped under one log message at
                // the end.
                updateProgress?.Invoke(60);

                // These vendor keys under HKLM include the whole R21.0 tree, so the install
                // location read earlier is deleted here along with it.
                string[] regPaths2 = {
                    @"SOFTWARE\Autodesk\AutoCAD\R21.0",
                    @"SOFTWARE\Autodesk\Autodesk AutoCAD Civil 3D 2017 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360",
                    @"SOFTWARE\Autodesk\Autodesk Sync",
                    @"SOFTWARE\Autodesk\Civil View\Exporter for Civil 3D 2017",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2017"
                };
                // With the flag off, only the keys ending in Autodesk Desktop App, Autodesk ReCap
                // 360 and Autodesk Sync are kept, so four of the seven are deleted.
                foreach (var r in regPaths2) if (cleanSharedComponents || !(r.EndsWith(@"\Autodesk Desktop App") || r.EndsWith(@"\Autodesk ReCap 360") || r.EndsWith(@"\Autodesk Sync"))) DeleteRegistryKey(RegistryHive.LocalMachine, r);

                // These are bare braced codes. They are joined to a fixed UPI2 prefix, and the
                // same fourteen codes appear again as the braced entries of regPaths3.
                string[] upi2Codes = {
                    "{28B89EEF-0000-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-0000-0000-3102-CF3F3A09B77D}",
                    "{28B89EEF-0000-0804-1102-CF3F3A09B77D}",
                    "{28B89EEF-0000-0804-2102-CF3F3A09B77D}",
                    "{28B89EEF-0001-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-0001-0804-1102-CF3F3A09B77D}",
                    "{28B89EEF-0002-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-0002-0804-1102-CF3F3A09B77D}",
                    "{28B89EEF-0004-0000-4102-CF3F3A09B77D}",
                    "{28B89EEF-0004-0000-5102-CF3F3A09B77D}",
                    "{28B89EEF-0004-0804-4102-CF3F3A09B77D}",
                    "{5F0F7049-0000-1033-0102-73A6DA3D7FA6}",
                    "{7758802D-9486-4883-9927-CCAC366A3BA4}",
                    "{B2577305-1C65-4F0E-AC2C-428D2FEAAB0D}"
                };
                // None of these codes are filtered by the flag, so all fourteen UPI2 keys are
                // always deleted.
                foreach (var code in upi2Codes)
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + code);

                // These are per-user counterparts of the machine keys above. The release and SDK
                // keys always go, while the two shared ones depend on the flag.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R21.0");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap 360");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Sync");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2017");

                // These are uninstall entries in the native 64-bit view. They drive what Windows
                // lists under installed programs.
                string[] regPaths3 = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0000-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0000-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0000-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0000-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0002-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0002-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0804-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5F0F7049-0000-1033-0102-73A6DA3D7FA6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7758802D-9486-4883-9927-CCAC366A3BA4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B2577305-1C65-4F0E-AC2C-428D2FEAAB0D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 7.2.3.1800",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk AutoCAD Civil 3D 2017 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk AutoCAD Map 3D 2017",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk AutoCAD Map 3D 2017 Language Pack - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360"
                };
                // With the flag off, the two entries ending in the A360 Desktop version name and
                // Autodesk ReCap 360 are kept, so 17 of the 19 are deleted.
                foreach (var r in regPaths3) if (cleanSharedComponents || !(r.EndsWith(@"\A360 Desktop 7.2.3.1800") || r.EndsWith(@"\Autodesk ReCap 360"))) DeleteRegistryKey(RegistryHive.LocalMachine, r);

                // WOW6432Node holds the 32-bit registry view on 64-bit Windows, so these are the
                // uninstall entries of 32-bit components.
                string[] regPaths4 = {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{063925DB-9D8C-48E2-8F04-1B7038B6C783}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{27C15055-713B-4D0E-881F-19598A2DFD59}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8600F844-9AA5-412E-B6F2-F9C6CBCFD268}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C0954809-F5DC-426C-847E-8409DE14E4C0}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                // Only the Desktop App uninstall entry depends on the flag. The four braced
                // entries are always deleted.
                foreach (var r in regPaths4) if (cleanSharedComponents || !r.EndsWith(@"\Autodesk Desktop App")) DeleteRegistryKey(RegistryHive.LocalMachine, r);

                // S-1-5-18 is the LocalSystem SID, under which per-machine Windows Installer
                // products keep their UserData records.
                string[] reg2 = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\448F00685AA9E2146B2F9F6CBCFC2D86",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9407F0F5000033011020376AADD3F76A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D2088577684938849972CCCA63A6B34A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82000000001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82000000001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82000040801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82000040801220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100000001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100040801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82200000001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82200040801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400000001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400000001520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400040801420FCF3A3907BD7"
                };
                // There is no flag check in this loop, so every listed UserData record is deleted.
                foreach (var r in reg2) DeleteRegistryKey(RegistryHive.LocalMachine, r);

                // Products installed per user keep their UserData under that user's SID. If no SID
                // comes back, the four HKLM deletes below are skipped, but the HKCU deletes after
                // them still run.
                string sid = CleanerHelpers.GetCurrentUserSid();
                if (!string.IsNullOrEmpty(sid))
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\5037752B56C1E0F4CAC224D8F2AEBAD0");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\55051C72B317E0D488F19195A8D2DF95");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\9084590CCD5FC62448E74890ED414E0C");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\BD529360C8D92E84F840B107836B7C38");
                }
                // Each of the four codes is removed from both the Products and the Features keys
                // of the current user, whether or not the SID lookup worked.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\5037752B56C1E0F4CAC224D8F2AEBAD0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\55051C72B317E0D488F19195A8D2DF95");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\9084590CCD5FC62448E74890ED414E0C");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\BD529360C8D92E84F840B107836B7C38");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\5037752B56C1E0F4CAC224D8F2AEBAD0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\55051C72B317E0D488F19195A8D2DF95");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\9084590CCD5FC62448E74890ED414E0C");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\BD529360C8D92E84F840B107836B7C38");
                // One message covers every registry delete since the previous progress step.
                logMessage?.Invoke($"[{System.DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

                // Per-user profile folders follow, found through the Explorer Shell Folders
                // values.
                updateProgress?.Invoke(70);

                // The profile paths are read from the current user's Shell Folders key rather than
                // built, so a relocated profile folder is still found.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // These two processes are stopped before their data folders are deleted, so open
                // files are less likely to block the deletes. They are stopped only when shared
                // items are being cleaned.
                if (cleanSharedComponents) KillProcess("AdAppMgrSvc.exe");
                if (cleanSharedComponents) KillProcess("AutodeskDesktopApp.exe");

                // The ?? "" keeps Path.Combine from being given null, which it rejects with an
                // ArgumentNullException.
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\C3D 2017"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Desktop App"));

                // Folders named for this release are always deleted, while the shared Desktop App
                // folder is deleted only when the flag is set.
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Autodesk AutoCAD Map 3D 2017"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\C3D 2017"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\CIV3D\2017"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Content Catalog Editor 2017"));
                // A single summary line covers both the Local AppData and the roaming AppData
                // deletes above.
                logMessage?.Invoke($"[{System.DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                // Machine-wide data and program folders come next, at fixed paths under
                // ProgramData, both Program Files trees and Public Documents.
                updateProgress?.Invoke(80);

                // Folders named after this release are always deleted. The plugin,
                // shared-component and coordinate-system folders are deleted only when
                // cleanSharedComponents is true.
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2017");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk AutoCAD Map 3D 2017");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap 360");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\C3D 2017");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.03");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2017 2017");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Vehicle Tracking 2017");

                // Each Program Files tree gets the same split: shared folders depend on the flag,
                // and release-specific ones are always removed.
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Vehicle Tracking 2017");

                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\LandXML Reporting 8");

                // This is the public documents folder of the release. It is always removed.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Autodesk AutoCAD Civil 3D 2017");

                // This line ends the normal path. After it, only the progress reports remain.
                logMessage?.Invoke($"[{System.DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                // The two reports come right after one another, with no work between them, so 90
                // percent is shown only for a moment before 100.
                updateProgress?.Invoke(90);
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. Steps that ran before the failure stay
                // done, and the steps after it do not run.
                logMessage?.Invoke($"[{System.DateTime.Now:HH:mm:ss}] 清理 Civil3D 2017 异常：{ex.Message}");
                // The exception is reported as 100 percent as well, so a caller that waits for 100
                // sees the run end either way.
                updateProgress?.Invoke(100);
            }
        }
        #endregion

        /// <summary>
        /// Removes the 2018 release through the shared CleanRelease steps. Its names sit between 2017
        /// (R21.0, ACAD-0000, drawing format 21) and 2019 (R23.0, ACAD-2000, format 23): R22.0, ACAD-1000
        /// and format 22, still under the "AutoCAD Civil 3D" name that 2017 used. Component codes that
        /// cannot be derived that way are not listed.
        /// </summary>
        private void CleanCivil3D2018(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Each property is filled with a collection initializer, which calls Add on the
            // instance ReleaseResidues already holds, so every listed collection must be created
            // by that type. InstallDirs pairs a registry key with a value name, and UserDirs pairs
            // a Shell Folders value name with a subpath, like the inline 2017 steps. The
            // shared-component flag is passed to CleanRelease rather than applied here.
            CleanRelease(new ReleaseResidues
            {
                Name = "AutoCAD Civil3D 2018",
                Processes = { "AdAppMgrSvc.exe", "AutodeskDesktopApp.exe" },
                InstallDirs = { (@"SOFTWARE\Autodesk\AutoCAD\R22.0\ACAD-1000:804", "AcadLocation") },
                StartMenu = { @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk AutoCAD Civil 3D 2018 - 简体中文 (Simplified Chinese)" },
                Shortcuts = { @"C:\Users\Public\Desktop\Civil 3D 2018 - 简体中文公制 (Simplified Chinese Metric).lnk" },
                ProgIds = { "acad.1000.804", "AutoCAD.Drawing.22" },
                Products =
                {
                    "FEE98B82000100001020FCF3A3907BD7", "FEE98B82000100001320FCF3A3907BD7",
                    "FEE98B82000140801120FCF3A3907BD7", "FEE98B82000140801220FCF3A3907BD7"
                },
                MachineKeys =
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R22.0",
                    @"SOFTWARE\Autodesk\Autodesk AutoCAD Civil 3D 2018 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Civil View\Exporter for Civil 3D 2018",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2018",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1000-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1000-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1000-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1000-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk AutoCAD Civil 3D 2018 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk AutoCAD Map 3D 2018",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk AutoCAD Map 3D 2018 Language Pack - 简体中文 (Simplified Chinese)"
                },
                UserKeys = { @"SOFTWARE\Autodesk\AutoCAD\R22.0", @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2018" },
                UserDirs =
                {
                    ("Local AppData", @"Autodesk\C3D 2018"),
                    ("AppData", @"Autodesk\Autodesk AutoCAD Map 3D 2018"),
                    ("AppData", @"Autodesk\C3D 2018"),
                    ("AppData", @"Autodesk\CIV3D\2018"),
                    ("AppData", @"Autodesk\Content Catalog Editor 2018")
                },
                DataDirs =
                {
                    @"C:\ProgramData\Autodesk\AutoCAD 2018",
                    @"C:\ProgramData\Autodesk\Autodesk AutoCAD Map 3D 2018",
                    @"C:\ProgramData\Autodesk\C3D 2018",
                    @"C:\ProgramData\Autodesk\Vehicle Tracking 2018",
                    @"C:\Program Files\Autodesk\Autodesk Vehicle Tracking 2018",
                    @"C:\Users\Public\Documents\Autodesk\Autodesk AutoCAD Civil 3D 2018"
                }
            }, cleanSharedComponents, updateProgress, logMessage);
        }

    }
}
