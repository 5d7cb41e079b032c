/*
 * Removes what AutoCAD Electrical 2017 leaves on a Windows machine, as one private step of the
 * partial AutoCADElectricalCleaner class. It runs nine numbered stages in a fixed order: install
 * folder, Start Menu, public desktop shortcuts, file associations, installer and Uninstall
 * registry keys, running processes with profile folders, and finally ProgramData, Program Files
 * and Public Documents folders. The removal work is done by other members of the class
 * (GetRegistryValue, IsRootDirectory, DeleteDirectory, DeleteFile, DeleteRegistryKey,
 * KillProcess), and this method only chooses the paths and keys to pass them. The
 * cleanSharedComponents flag gates the ReCap 360, A360 Desktop, Autodesk Desktop App, Autodesk
 * Sync and ApplicationPlugins entries. Registry values read early are used before the keys holding
 * them are deleted later, so the order of steps matters.
 */
using System;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Electrical 2017 卸载清理器
    /// </summary>
    public partial class AutoCADElectricalCleaner : ICleaner
    {
        /// <summary>
        /// 清理 AutoCAD Electrical 2017
        /// </summary>
        /// <param name="updateProgress">更新进度委托</param>
        /// <param name="logMessage">日志消息委托</param>
        /// <param name="cleanSharedComponents">是否清理公用组件</param>
        private void CleanAutoCADElectrical2017(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Any exception from a helper skips every remaining step, because the whole sequence
            // shares this one try. On success the last progress report is 95, and 100 is sent only
            // from the catch.
            try
            {
                // Both delegates may be null, and every call to either one sits behind its own
                // null check. The method therefore does the same cleanup with or without a
                // listener, just silently when there is none.
                if (logMessage != null)
                {
                    // Every log line uses the local clock as HH:mm:ss with no date, so lines from
                    // runs on different days can't be told apart by time alone.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Electrical 2017");
                }

                // 进度 10%
                if (updateProgress != null)
                {
                    // The progress values only ever rise: 10, 30, 40, 50, 60, 70, 75, 85, 95. A
                    // new step should take a value between its neighbours so the caller's bar
                    // never goes backwards.
                    updateProgress(10);
                }

                // 1. 读取软件安装位置，并删除软件安装目录
                string acadLocation = GetRegistryValue(
                    RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R21.0\ACAD-0007:804",
                    "AcadLocation",
                    logMessage);
                if (logMessage != null)
                {
                    // A null result prints the placeholder text, while an empty string prints
                    // nothing after the colon. Both cases then lead to the skip branch below.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {acadLocation ?? "未找到"}");
                }

                // The directory is deleted only when the registry value is non-empty and
                // IsRootDirectory rejects it. A missing key, an empty value or a drive root falls
                // through to the skip message.
                if (!string.IsNullOrEmpty(acadLocation) && !IsRootDirectory(acadLocation))
                {
                    // The registry value goes to DeleteDirectory unchanged. No trimming or
                    // normalising happens here, so only IsRootDirectory stands between a value
                    // like C:\ and the deletion call.
                    DeleteDirectory(acadLocation);
                    if (logMessage != null)
                    {
                        // This line is written as soon as DeleteDirectory returns. It records that
                        // the attempt was made, not a later check that the folder is gone.
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{acadLocation}");
                    }
                }
                else
                {
                    if (logMessage != null)
                    {
                        // One message covers both skip reasons. The directory logged just before
                        // tells a maintainer whether the key was missing or the path was a root.
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除");
                    }
                }

                // Recap 360 安装目录
                string recapLocation = GetRegistryValue(
                    RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360\R3.0\ProductSpecific",
                    "InstallLocation",
                    logMessage);
                // This uses the same guard as the main install directory, but nothing is logged in
                // either branch, so a skipped ReCap folder leaves no trace in the log.
                if (cleanSharedComponents && !string.IsNullOrEmpty(recapLocation) && !IsRootDirectory(recapLocation))
                {
                    // Unlike the main install directory, this deletion also needs
                    // cleanSharedComponents. With the flag off, the ReCap value is read but never
                    // used.
                    DeleteDirectory(recapLocation);
                }

                // 进度 30%
                if (updateProgress != null)
                {
                    // The 30 here comes after two directory steps together, the install folder and
                    // the ReCap folder, so the jump from 10 is larger than the later ones.
                    updateProgress(30);
                }
                
                // 3. 卸载开始菜单相关信息

                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Electrical 2017 - 简体中文 (Simplified Chinese)");
                // Only this shortcut and the Desktop App subfolder are removed. The shared
                // Autodesk Start Menu folder itself stays.
                if (cleanSharedComponents) DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Desktop App");
                // The ReCap 360 Start Menu folder sits directly under Programs rather than under
                // the Autodesk subfolder, so it has its own path.
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 360");
                // The step is logged once after all its calls, whatever the flag was. The log
                // therefore can't show whether the shared Start Menu entries were touched.
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
                }

                // 进度 40%
                if (updateProgress != null)
                {
                    updateProgress(40);
                }
                
                // 4. 清理桌面软件关联图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Electrical 2017 - 简体中文 (Simplified Chinese).lnk");
                // The Public Desktop folder shows its shortcuts on every account's desktop, so
                // removing a .lnk here affects all users, not only the one running this code.
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 360.lnk");
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
                }

                // 进度 50%
                if (updateProgress != null)
                {
                    updateProgress(50);
                }
                
                // 5. 清理文件打开方式关联残留
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.0007.804");
                // Both ClassesRoot keys are deleted whatever the flag is. File-extension keys that
                // might point to them are not touched in this step.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.21");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
                }

                // 进度 60%
                if (updateProgress != null)
                {
                    updateProgress(60);
                }
                
                // 6. 主程序注册表信息
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0E76A672BE1772845B7FA2FC20CBA1B5");
                // Installer\Products key names are packed product codes. The same list, except
                // F85EF6BE67582724BBC9B6749DDEAFD4, is removed again under UserData\S-1-5-18
                // further down, so keep the two lists in step when adding or removing a code.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\448F00685AA9E2146B2F9F6CBCFC2D86");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9407F0F5000033011020376AADD3F76A");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D2088577684938849972CCCA63A6B34A");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100000001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100040801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82400000001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700000001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700000001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700000001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700040801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700040801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82700040801620FCF3A3907BD7");
                // A NameSpace key under MyComputer adds an item to the Computer view in Explorer.
                // Removing it takes that entry away from the shell.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
                }

                // 进度 70%
                if (updateProgress != null)
                {
                    updateProgress(70);
                }
                
                // 7. 软件安装位置
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R21.0");
                // The call just above targets R21.0, the parent of the key that acadLocation was
                // read from. The install directory deletion in step 1 must therefore stay ahead of
                // it.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD Electrical 2017 - 简体中文 (Simplified Chinese)");
                // Desktop App has a registry key here, a Start Menu folder, a desktop shortcut, a
                // 32-bit Uninstall entry and profile and Program Files (x86) folders. Every one of
                // them is gated by the same flag.
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
                // This removes the key that recapLocation was read from earlier, so the ReCap
                // directory deletion must stay ahead of it.
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Sync");
                // Inventor Server SDK ACAD 2017 is removed from HKLM here and from HKCU below
                // without the flag. ReCap and Sync, by contrast, need the flag in both hives.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2017");

                // 公用插件注册表 GUIDs
                string[] pluginGuids = new string[] {
                    "{28B89EEF-0001-0000-0102-CF3F3A09B77D}", "{28B89EEF-0001-0804-1102-CF3F3A09B77D}", "{28B89EEF-0004-0000-5102-CF3F3A09B77D}",
                    "{28B89EEF-0007-0000-0102-CF3F3A09B77D}", "{28B89EEF-0007-0000-3102-CF3F3A09B77D}", "{28B89EEF-0007-0000-5102-CF3F3A09B77D}",
                    "{28B89EEF-0007-0804-1102-CF3F3A09B77D}", "{28B89EEF-0007-0804-2102-CF3F3A09B77D}", "{28B89EEF-0007-0804-6102-CF3F3A09B77D}",
                    "{3E1EE91A-E347-5410-8EAE-06A0E8618BC4}", "{5F0F7049-0000-1033-0102-73A6DA3D7FA6}", "{7758802D-9486-4883-9927-CCAC366A3BA4}"
                };
                // Each GUID is deleted under UPI2. Every entry except
                // {3E1EE91A-E347-5410-8EAE-06A0E8618BC4} also has a matching Uninstall key removed
                // below.
                foreach (var guid in pluginGuids)
                {
                    // The $@ string keeps each GUID's braces as part of the key name. The braces
                    // are in the array data, not interpolation holes, so they need no escaping.
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Autodesk\UPI2\{guid}");
                }

                // 用户隔离注册表
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R21.0");
                // These HKCU deletions reach only the hive of the account running the process, the
                // same account whose profile folders are cleaned in step 8.
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap 360");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Sync");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2017");

                // 软件卸载信息
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{276A67E0-71EB-4827-B5F7-2ACF02BC1A5B}");
                // These GUID-named Uninstall entries are removed whatever the flag is, just like
                // their UPI2 counterparts in the loop above.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0000-0102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0804-1102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0000-5102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0007-0000-0102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0007-0000-3102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0007-0000-5102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0007-0804-1102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0007-0804-2102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0007-0804-6102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5F0F7049-0000-1033-0102-73A6DA3D7FA6}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7758802D-9486-4883-9927-CCAC366A3BA4}");
                // Key names that embed a version are matched exactly. A different A360 Desktop
                // version leaves its own key in place.
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 7.2.3.1800");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Electrical 2017 - 简体中文 (Simplified Chinese)");
                // The name-based Uninstall keys for the SP 1 entry and the BIM 360 Glue add-in go
                // unconditionally. The ReCap and A360 Desktop entries wait for the flag.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Electrical 2017 SP 1");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2017 Add-in 64 bit");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360");
                // WOW6432Node is the 64-bit Windows view that holds 32-bit programs' Uninstall
                // entries, so these are separate from the native entries above.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{063925DB-9D8C-48E2-8F04-1B7038B6C783}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{27C15055-713B-4D0E-881F-19598A2DFD59}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8600F844-9AA5-412E-B6F2-F9C6CBCFD268}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{9535F50E-D738-4F3F-9085-B64723F3F04D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C0954809-F5DC-426C-847E-8409DE14E4C0}");
                // Autodesk Desktop App is removed from the 32-bit Uninstall view only, and only
                // when the flag is set.
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");

                // 注册表信息残留 (Installer UserData)
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E76A672BE1772845B7FA2FC20CBA1B5");
                // S-1-5-18 is the well-known SID of the LocalSystem account, under which Windows
                // Installer records per-machine installs. Each packed code here also appears in
                // the Installer\Products list of step 6.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\448F00685AA9E2146B2F9F6CBCFC2D86");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9407F0F5000033011020376AADD3F76A");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D2088577684938849972CCCA63A6B34A");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100000001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100040801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400000001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700000001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700000001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700000001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700040801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700040801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700040801620FCF3A3907BD7");

                // 当前用户 Installer 信息
                string userSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // GetCurrent reads the account this process runs as. If its User SID is null, the
                // empty fallback skips the four per-user UserData deletions, but the HKCU
                // deletions after this block still run.
                if (!string.IsNullOrEmpty(userSid))
                {
                    // These four packed codes match the braced GUIDs in the WOW6432Node Uninstall
                    // list. For example, 55051C72B317E0D488F19195A8D2DF95 is
                    // {27C15055-713B-4D0E-881F-19598A2DFD59}.
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{userSid}\Products\55051C72B317E0D488F19195A8D2DF95");
                    // The SID goes verbatim into the key path as one segment, so these keys are
                    // removed only for the running account and never for other users who installed
                    // the same products.
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{userSid}\Products\9084590CCD5FC62448E74890ED414E0C");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{userSid}\Products\BD529360C8D92E84F840B107836B7C38");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{userSid}\Products\E05F5359837DF3F409586B74323F0FD4");
                }

                // The same four codes are removed from HKCU Installer Products and Features, where
                // Windows Installer records per-user installs.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\55051C72B317E0D488F19195A8D2DF95");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\9084590CCD5FC62448E74890ED414E0C");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\BD529360C8D92E84F840B107836B7C38");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\E05F5359837DF3F409586B74323F0FD4");
                // Features uses the same four names as Products. Adding a per-user code means
                // adding it to both groups here and to the UserData block above.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\55051C72B317E0D488F19195A8D2DF95");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\9084590CCD5FC62448E74890ED414E0C");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\BD529360C8D92E84F840B107836B7C38");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\E05F5359837DF3F409586B74323F0FD4");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
                }

                // 进度 75%
                if (updateProgress != null)
                {
                    updateProgress(75);
                }
                
                // 8. 终止关联进程
                KillProcess("AdAppMgrSvc.exe");
                // Both processes are ended before the profile and program folders below, since
                // their running executables could otherwise keep files in the Desktop App folders
                // open.
                KillProcess("AutodeskDesktopApp.exe");
                
                // Both paths are read from the current user's Shell Folders key, so only the
                // profile of the account running this code is cleaned.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Shell Folders stores resolved absolute paths, so no environment variables need
                // expanding before Path.Combine.
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD Electrical 2017"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                // The roaming AppData tree gets the same two subfolder names as the local one, so
                // the two locations are cleaned in pairs.
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\AutoCAD Electrical 2017"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
                }

                // 进度 85%
                if (updateProgress != null)
                {
                    updateProgress(85);
                }
                
                // 9. 程序数据残留
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                // Paths in this step are fixed to drive C:, unlike step 1, which reads its folder
                // from the registry. A ProgramData or Program Files tree on another drive is not
                // reached.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2017");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Electrical 2017");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap 360");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\BIM 360");
                // BIM 360 and Geospatial Coordinate Systems 14.03 are removed without the flag.
                // The folder name that includes a version is matched exactly as written.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.03");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2017 2017");
                // Autodesk Sync is cleared from both Program Files and Program Files (x86), which
                // covers both the 64-bit and the 32-bit install roots.
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Electrical 2017");
                // Public Documents is shared by every account on the machine, so these two folders
                // disappear for all users, not only the one running this code.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Acade 2017");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
                }

                // 进度 95%
                if (updateProgress != null)
                {
                    updateProgress(95);
                }
            }
            catch (Exception ex)
            {
                // The catch takes any Exception, so no failure leaves the method. The caller
                // learns of a failure only through this log line and the jump to 100.
                if (logMessage != null)
                {
                    // Only the exception message is logged, and the log line does not show which
                    // step failed.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Electrical 2017 异常：{ex.Message}");
                }
                // 异常时设为 100% 结束
                if (updateProgress != null)
                {
                    // After a failure, progress jumps to 100 so the caller's bar still completes
                    // even though later steps never ran.
                    updateProgress(100);
                }
            }
        }
    }
}
