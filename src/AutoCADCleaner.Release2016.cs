/*
 * Removes one specific 2016 release and its companion programs from a Windows machine, partly
 * through the registry and partly through the file system, reporting progress and timestamped log
 * lines through optional callbacks. The single method runs fixed stages in order: optional
 * shared-component cleanup, stopping processes, reading install paths, and deleting directories,
 * shortcuts, file associations, installer registrations, uninstall entries, per-user settings and
 * program data. Each stage ends with a log line and a rising progress value. The install paths are
 * read from registry keys that later stages delete, so the reads must come before those deletions.
 */
using System;
using System.IO;
using System.Management;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    public partial class AutoCADCleaner : ICleaner
    {
        /// <summary>
        /// Both callbacks may be null; every use checks first, so the method runs silently without
        /// them. Progress values are raised as stages finish: 15 (only when cleanSharedComponents
        /// is true), then 25, 35, 45, 55, 65, 75, 85 and 95. For example, with
        /// cleanSharedComponents false, the first value reported is 25.
        /// </summary>
        private void CleanAutoCAD2016(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The shared-component stage runs only when the caller asks for it. When it is
            // skipped, no log line or progress value is produced for it, and the main cleanup
            // below still runs.
            if (cleanSharedComponents)
            {
                // Every log line in this method starts with the current local time in brackets,
                // formatted as hours, minutes and seconds on a 24-hour clock.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2016版本共享组件", DateTime.Now));
                // Only this shared-component block is wrapped in a try. If any call here throws,
                // the remaining steps of the block are skipped, the exception message is logged,
                // and control still reaches the progress report and the main cleanup. An exception
                // from a later stage is not caught in this method and reaches the caller.
                try
                {
                    // Each installer product key is removed in two places: under
                    // Classes\Installer\Products, and under the UserData tree of the well-known
                    // local system SID S-1-5-18. The uninstall entries are removed from the native
                    // registry view.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\85BDC73A8EAA0000C8310E7FABBCD0F5");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\85BDC73A8EAA1000C8310E7FABBCD0F5");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0000-8C13-E0F7BACB0D5F}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0001-8C13-E0F7BACB0D5F}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Content Service");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85BDC73A8EAA0000C8310E7FABBCD0F5");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85BDC73A8EAA1000C8310E7FABBCD0F5");
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理Autodesk Content Service注册表", DateTime.Now));

                    // The second shared group follows the same pattern: three installer product
                    // keys, their S-1-5-18 UserData copies, and then the uninstall entries.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\CE6D7A922C36DF2418348521BA2D29F3");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7E35DA49B39419247841A7B367D17238");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E6CFC4B60BCEEF74593D566C08DE6078");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CE6D7A922C36DF2418348521BA2D29F3");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7E35DA49B39419247841A7B367D17238");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E6CFC4B60BCEEF74593D566C08DE6078");
                    // WOW6432Node is the 32-bit registry view on 64-bit Windows, so these
                    // uninstall entries live in the 32-bit view, unlike those removed at the start
                    // of the block.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{29A7D6EC-63C2-42FD-8143-5812ABD2923F}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{94AD53E7-493B-4291-8714-7A3B761D2783}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6B4CFC6E-ECB0-47FE-95D3-65C680ED0687}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2016");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2016");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2016");
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理2016版本材质库注册表", DateTime.Now));

                    // These shared directories are removed only after their registry entries. A
                    // failure in any earlier call in the try skips them.
                    DeleteDirectory(@"C:\Program Files\Autodesk\Content Service");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2016");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016Base");
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已删除2016版本共享组件目录", DateTime.Now));
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, without its type or stack trace.
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2016共享组件清理异常：{1}", DateTime.Now, ex.Message));
                }
                // Reported after the try/catch, so 15 appears whether or not the shared cleanup
                // finished.
                if (updateProgress != null) updateProgress(15);
            }

            // The processes are stopped before any install directory is deleted, because files
            // held open by a running process generally cannot be removed on Windows.
            KillProcess("acad.exe");
            KillProcess("Recap.exe");
            KillProcess("AdAppMgr.exe");
            KillProcess("AdAppMgrSvc.exe");
            KillProcess("AdSync.exe");
            // This path has to be read now: the key it lives under,
            // SOFTWARE\Autodesk\AutoCAD\R20.1, is deleted as a whole further down. If the two were
            // swapped, the install directory could no longer be found.
            string acadDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.1\ACAD-F001:804", "AcadLocation", logMessage);
            // Read for the same reason as acadDir: SOFTWARE\Autodesk\Autodesk ReCap\R1.5 is
            // deleted later in the method.
            string recapDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5\ProductSpecific", "InstallLocation", logMessage);
            // The null-coalescing fallback applies only when acadDir is null. An empty string is
            // logged as an empty path.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, acadDir ?? "已清理"));
            // The guard skips deletion when the value is null, empty, or a root directory. For
            // example, an AcadLocation of "C:\" would otherwise cause the whole drive to be
            // deleted. A normal install folder passes both checks.
            if (!string.IsNullOrEmpty(acadDir) && !IsRootDirectory(acadDir))
            {
                DeleteDirectory(acadDir);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, acadDir));
            }
            else if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            // The same guard as for acadDir applies here. When this deletion is skipped, nothing
            // is logged.
            if (!string.IsNullOrEmpty(recapDir) && !IsRootDirectory(recapDir))
            {
                DeleteDirectory(recapDir);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除ReCap安装目录：{1}", DateTime.Now, recapDir));
            }

            if (updateProgress != null) updateProgress(25);

            // Shortcuts under ProgramData's Start Menu are the all-users Start Menu, so they are
            // removed for every account at once.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\AutoCAD 2016 - 简体中文 (Simplified Chinese)");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 2016");
            DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
            if (updateProgress != null) updateProgress(35);

            // Only shortcuts on the Public desktop are removed. Shortcuts on an individual user's
            // own desktop are not touched by this stage.
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2016 - 简体中文 (Simplified Chinese).lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2016.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 2016.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null) updateProgress(45);

            // The ".dwg" key is deleted as a whole from HKEY_CLASSES_ROOT, together with whatever
            // handler it currently names, not only an entry added by this release.
            DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.F001.804");
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.20");
            DeleteRegistryKey(RegistryHive.ClassesRoot, ".dwg");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));
            if (updateProgress != null) updateProgress(55);

            // These nine product keys are deleted here under Classes\Installer\Products. The same
            // nine are deleted again under the S-1-5-18 UserData tree in the next stage, so the
            // installer keeps no registration in either place.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875100F0000102000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875100F0000132000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875100F4080112000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875100F4080122000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875400F0000152000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\116E902B11556DA44B3BD9639FD3CB4D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\1561DF6F00003301102083B7FAB9B3A0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D37802E402CBC594FA9D1B88777B9FBB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E721EEB44C59D434BACA56511529BB42");
            // Keys under Explorer\MyComputer\NameSpace add items to the Computer folder in
            // Explorer. Removing this one drops that item.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
            if (updateProgress != null) updateProgress(65);

            // The five keys under UPI2 are removed first. The version trees then follow, in both
            // the native and WOW6432Node views of HKEY_LOCAL_MACHINE, and in HKEY_CURRENT_USER.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{3912CE1F-BFC1-4A24-96C5-A2840DE30D01}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{550B3898-CAAD-4AC6-97F0-4FA0C87AC877}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6592D152-2411-4A82-AEE2-A11F0DF77756}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B27E9635-0253-4D5A-89B9-C102578F5E12}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F09525A1-9552-4606-968D-C616A2858E0F}");
            // This deletes the tree that held AcadLocation, which is why acadDir was read at the
            // start of the main cleanup.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD 2016 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2016");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R20.1");
            // HKEY_CURRENT_USER refers only to the account running this code. Other users'
            // profiles keep their own copies of these keys.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R20.1");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2016");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5");
            // Entries under Uninstall are what Windows lists as installed programs. Deleting them
            // removes the listings without running any uninstaller.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4BEE127E-95C4-434D-ABAC-65155192BB24}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0000-0102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0000-3102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0804-1102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0804-2102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0000-5102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B209E611-5511-4AD6-B4B3-9D36F93DBCD4}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F6FD1651-0000-1033-0102-387BAF9B3B0A}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 6.0.3.1100");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2016 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2016 Add-in 64 bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 2016");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4E20873D-BC20-495C-AFD9-B18877B7F9BB}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4ECF9E00-2978-46AF-BD80-455EFEAB7A93}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C769FB7C-1F55-4B31-9A2A-21CEC50F4F92}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{D42F37CD-9AF9-4435-A474-B387C5BB6B47}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\116E902B11556DA44B3BD9639FD3CB4D");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D37802E402CBC594FA9D1B88777B9FBB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E721EEB44C59D434BACA56511529BB42");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1561DF6F00003301102083B7FAB9B3A0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100F0000102000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100F0000132000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100F4080112000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100F4080122000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400F0000152000060BECB6AB");
            // Per-user installer data under HKEY_LOCAL_MACHINE is keyed by the user's SID. The SID
            // returned here is concatenated straight into the paths below, so these three
            // deletions target only the current user's entries.
            string sid = GetCurrentUserSid();
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\00E9FCE48792FA64DB0854E5EFBAA739");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\C7BF967C55F113B4A9A212EC5CF0F429");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\DC73F24D9FA953444A473B785CBBB674");
            // The same three product codes are also registered under HKEY_CURRENT_USER, in both
            // Products and Features. All six keys are removed so no per-user installer trace is
            // left.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\00E9FCE48792FA64DB0854E5EFBAA739");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\C7BF967C55F113B4A9A212EC5CF0F429");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\DC73F24D9FA953444A473B785CBBB674");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\00E9FCE48792FA64DB0854E5EFBAA739");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\C7BF967C55F113B4A9A212EC5CF0F429");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\DC73F24D9FA953444A473B785CBBB674");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
            if (updateProgress != null) updateProgress(75);

            // The Shell Folders values give the current user's local and roaming application data
            // paths. Only that user's settings are cleaned in this stage.
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // Each folder pair is deleted only if its base path was found. A missing value skips
            // just that pair, and the stage still logs its completion.
            if (!string.IsNullOrEmpty(localAppData))
            {
                // The second argument is relative, so Path.Combine appends it to the base. For
                // example, "C:\Users\x\AppData\Local" becomes
                // "C:\Users\x\AppData\Local\Autodesk\AutoCAD 2016".
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\AutoCAD 2016"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\.AdskAppManager"));
            }
            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, @"Autodesk\ACD\2016"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\AutoCAD 2016"));
            }
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
            if (updateProgress != null) updateProgress(85);

            // These are fixed paths on drive C for all-users program data, public documents and a
            // sync folder under Program Files. They are deleted no matter where acadDir pointed.
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2016");
            DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.02");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2016 2016");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD 2016");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD 2016\Logs");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
            // This is the last progress value the method reports. Nothing after it raises the
            // value further.
            if (updateProgress != null) updateProgress(95);
        }
    }
}
