/*
 * Removes what an AutoCAD Mechanical 2016 install leaves behind, in one fixed sequence. It reads
 * the install paths from the registry and deletes those folders, then removes Start menu and
 * desktop shortcuts, file-association and installer registry keys, per-user configuration folders
 * and program-data folders, and optionally a set of shared components. Progress goes to the
 * caller's updateProgress callback in steps from 10 to 100, and timestamped lines go to
 * logMessage. Both callbacks may be null, and every call to them is guarded. All real work goes
 * through the partial class's helpers, so what happens on a missing path or key depends on them.
 * The install paths must be read before the registry phase deletes the keys that hold them.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Security.Principal;

namespace Norreren
{
    public partial class AutoCADMechanicalCleaner : ICleaner
    {
        #region AutoCAD Mechanical 2016 清理逻辑

        /// <summary>
        /// 执行 AutoCAD Mechanical 2016 的完整清理逻辑
        /// </summary>
        private void CleanAutoCADMechanical2016(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // An exception from any step jumps straight to the outer catch, so every later step in
            // the sequence is skipped. That catch still reports 100, so a progress display driven
            // by updateProgress always reaches its end.
            try
            {
                // Every log line starts with a "[HH:mm:ss]" stamp taken from DateTime.Now at the
                // moment of the call. The null check is needed because logMessage is optional.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Mechanical 2016", DateTime.Now));

                // 阶段1: 软件安装目录清理
                if (updateProgress != null)
                    updateProgress(10);

                // 使用通用方法查找并删除 AutoCAD Mechanical 2016 安装目录
                string amechInstallPath = GetRegistryValue(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Autodesk\AutoCAD\R20.1\ACAD-F005:804", "AcadLocation", logMessage);
                // AcadLocation is read from the R20.1 key before the registry phase deletes that
                // key; reading it later would return nothing and leave the install folder in
                // place. The value is passed to DeleteDirectory only when it is non-empty and
                // IsRootDirectory rejects it, so a bare drive root is never deleted this way.
                if (!string.IsNullOrEmpty(amechInstallPath) && !IsRootDirectory(amechInstallPath))
                {
                    DeleteDirectory(amechInstallPath);
                }

                // Autodesk ReCap 安装目录
                string recapInstallPath = GetRegistryValue(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5\ProductSpecific", "InstallLocation", logMessage);
                // The ReCap folder gets the same guard: an empty value, or one that
                // IsRootDirectory accepts, skips the delete. Its source key under Autodesk
                // ReCap\R1.5 is also removed later in the method.
                if (!string.IsNullOrEmpty(recapInstallPath) && !IsRootDirectory(recapInstallPath))
                {
                    DeleteDirectory(recapInstallPath);
                }

                // This line is written whenever a Mechanical path was read; the ReCap folder has
                // no log line of its own.
                if (!string.IsNullOrEmpty(amechInstallPath) && logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, amechInstallPath));

                // 阶段2: 开始菜单和桌面清理
                if (updateProgress != null)
                    updateProgress(20);

                // 清理开始菜单关联信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\AutoCAD Mechanical 2016 - 简体中文 (Simplified Chinese)");
                // Each shortcut or Start menu folder is removed by its own call, so a missing
                // entry does not stop the rest unless a helper throws.
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Content Service");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 2016");

                // One summary line covers all five Start menu removals above.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));

                if (updateProgress != null)
                    updateProgress(30);

                // 清理桌面软件关联图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Mechanical 2016 - 简体中文 (Simplified Chinese).lnk");
                // The public desktop holds shortcuts shared by all users, so these three files are
                // removed once, not per profile.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 2016.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");

                // A single line is logged for all three desktop shortcuts.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));

                // Progress reaches 40 before the registry phase begins.
                if (updateProgress != null)
                    updateProgress(40);

                // 阶段3: 注册表清理
                // 清理文件文件打开方式关联残留
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.F005.804");
                // Both keys are top-level keys in the ClassesRoot hive, deleted by name.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.20");

                // Logged once for both ClassesRoot deletions.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理文件文件打开方式关联残留", DateTime.Now));

                // Progress 50 marks the start of the installer and product key cleanup.
                if (updateProgress != null)
                    updateProgress(50);

                // 清理主程序注册表关联信息
                string[] amechRegKeys = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\116E902B11556DA44B3BD9639FD3CB4D",
                    @"SOFTWARE\Classes\Installer\Products\1561DF6F00003301102083B7FAB9B3A0",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875100F0000102000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875100F4080112000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875400F0000152000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875500F0000132000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875500F4080122000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\D37802E402CBC594FA9D1B88777B9FBB",
                    @"SOFTWARE\Classes\Installer\Products\E721EEB44C59D434BACA56511529BB42"
                };

                // The nine product IDs in this list appear again, unchanged, under the fixed
                // S-1-5-18 UserData path further down; both places are cleared so neither is left
                // behind.
                foreach (var regKey in amechRegKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, regKey);
                }

                // This single key sits under Explorer's MyComputer NameSpace and is removed from
                // LocalMachine.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");

                // Logged after the product keys and the NameSpace key are gone.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));

                // Progress 60 covers the install-location and uninstall keys that follow.
                if (updateProgress != null)
                    updateProgress(60);

                // 清理软件安装位置注册表信息
                string[] installRegKeysLM = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.1",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2016 - English",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2016 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5",
                    @"SOFTWARE\Autodesk\Autodesk Sync",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2016",
                    @"SOFTWARE\Autodesk\VaultQualified 2014"
                };

                // This list includes R20.1, the key AcadLocation was read from at the start. That
                // is why the path lookup at the top must come first.
                foreach (var regKey in installRegKeysLM)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, regKey);
                }

                // CurrentUser holds a per-user copy of some of the same paths. "Autodesk
                // Mechanical\Desktop\20" appears only here and not in the LocalMachine list.
                string[] installRegKeysCU = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.1",
                    @"SOFTWARE\Autodesk\Autodesk Mechanical\Desktop\20",
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5",
                    @"SOFTWARE\Autodesk\Autodesk Sync",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2016"
                };

                // These five keys are deleted from the current user's hive only; other user
                // profiles on the machine are not touched.
                foreach (var regKey in installRegKeysCU)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, regKey);
                }

                // 清理卸载注册表信息
                string[] uninstallRegKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4BEE127E-95C4-434D-ABAC-65155192BB24}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0000-0102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0804-1102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0000-5102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F005-0000-0102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F005-0000-3102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F005-0804-1102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F005-0804-2102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B209E611-5511-4AD6-B4B3-9D36F93DBCD4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F6FD1651-0000-1033-0102-387BAF9B3B0A}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 6.0.3.1100",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Mechanical 2016 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2016 Add-in 64 bit",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 2016"
                };

                // Deleting these fourteen Uninstall entries removes them from the
                // installed-programs list. Entries keyed by product GUID and entries keyed by
                // display name are both included.
                foreach (var regKey in uninstallRegKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, regKey);
                }

                // These paths spell out WOW6432Node, the registry area for 32-bit programs, so
                // they name those five entries directly.
                string[] uninstallRegKeys32 = new string[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4E20873D-BC20-495C-AFD9-B18877B7F9BB}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4ECF9E00-2978-46AF-BD80-455EFEAB7A93}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C769FB7C-1F55-4B31-9A2A-21CEC50F4F92}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{D42F37CD-9AF9-4435-A474-B387C5BB6B47}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager"
                };

                // Same LocalMachine hive as the previous loop; only the path prefix differs.
                foreach (var regKey in uninstallRegKeys32)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, regKey);
                }

                // 清理安装标识
                string sid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // WindowsIdentity.GetCurrent().User can be null, and the ?? turns that into an
                // empty string. The whole block runs only when a SID was found. That includes the
                // fixed S-1-5-18 keys, which do not use sid, so they are skipped too when it is
                // empty.
                if (!string.IsNullOrEmpty(sid))
                {
                    // These keys use a fixed SID segment, not the current user's, and repeat the
                    // nine product IDs from amechRegKeys.
                    string[] installIdRegKeys = new string[]
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\116E902B11556DA44B3BD9639FD3CB4D",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1561DF6F00003301102083B7FAB9B3A0",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100F0000102000060BECB6AB",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100F4080112000060BECB6AB",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400F0000152000060BECB6AB",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875500F0000132000060BECB6AB",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875500F4080122000060BECB6AB",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D37802E402CBC594FA9D1B88777B9FBB",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E721EEB44C59D434BACA56511529BB42"
                    };

                    foreach (var regKey in installIdRegKeys)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, regKey);
                    }

                    // The current user's SID is interpolated into each path. For example, sid
                    // "S-1-5-21-1-2-3-1001" gives
                    // "...\UserData\S-1-5-21-1-2-3-1001\Products\00E9FCE48792FA64DB0854E5EFBAA739".
                    // These per-user records live under LocalMachine, not CurrentUser.
                    string[] userInstallIdRegKeys = new string[]
                    {
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\00E9FCE48792FA64DB0854E5EFBAA739",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\7D2F3875500F0000102000060BECB6AB",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\7D2F3875500F4080112000060BECB6AB",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\C7BF967C55F113B4A9A212EC5CF0F429",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\DC73F24D9FA953444A473B785CBBB674"
                    };

                    foreach (var regKey in userInstallIdRegKeys)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, regKey);
                    }

                    // The same five product IDs as userInstallIdRegKeys, here under the current
                    // user's Installer\Products.
                    string[] userLocalRegKeys = new string[]
                    {
                        @"SOFTWARE\Microsoft\Installer\Products\00E9FCE48792FA64DB0854E5EFBAA739",
                        @"SOFTWARE\Microsoft\Installer\Products\7D2F3875500F0000102000060BECB6AB",
                        @"SOFTWARE\Microsoft\Installer\Products\7D2F3875500F4080112000060BECB6AB",
                        @"SOFTWARE\Microsoft\Installer\Products\C7BF967C55F113B4A9A212EC5CF0F429",
                        @"SOFTWARE\Microsoft\Installer\Products\DC73F24D9FA953444A473B785CBBB674"
                    };

                    foreach (var regKey in userLocalRegKeys)
                    {
                        DeleteRegistryKey(RegistryHive.CurrentUser, regKey);
                    }

                    // The Features keys carry the same five IDs. Products, Features and the
                    // UserData entries above are each cleared for every one of them.
                    string[] userFeatureRegKeys = new string[]
                    {
                        @"SOFTWARE\Microsoft\Installer\Features\00E9FCE48792FA64DB0854E5EFBAA739",
                        @"SOFTWARE\Microsoft\Installer\Features\7D2F3875500F0000102000060BECB6AB",
                        @"SOFTWARE\Microsoft\Installer\Features\7D2F3875500F4080112000060BECB6AB",
                        @"SOFTWARE\Microsoft\Installer\Features\C7BF967C55F113B4A9A212EC5CF0F429",
                        @"SOFTWARE\Microsoft\Installer\Features\DC73F24D9FA953444A473B785CBBB674"
                    };

                    foreach (var regKey in userFeatureRegKeys)
                    {
                        DeleteRegistryKey(RegistryHive.CurrentUser, regKey);
                    }
                }

                // This line is written even when no SID was found and the per-user installer block
                // was skipped.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));

                // Progress 70 starts the file cleanup phase.
                if (updateProgress != null)
                    updateProgress(70);

                // 阶段4: 配置文件和临时文件清理
                KillProcess("AdAppMgr.exe");
                // Both processes are stopped before the .AdskAppManager and AppManager folders
                // below are deleted, since a running program can keep its files open.
                KillProcess("AdAppMgrSvc.exe");

                // Both folders are read from the current user's Shell Folders values, "Local
                // AppData" and "AppData", so they point into that user's profile.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string roamingAppData = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // The ?? string.Empty keeps Path.Combine from receiving null, which it rejects
                // with an exception. With an empty first part, Path.Combine returns the second
                // part unchanged, for example "Autodesk\AutoCAD Mechanical 2016".
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2016"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\.AdskAppManager"));
                DeleteDirectory(Path.Combine(roamingAppData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2016"));

                // One line is logged for the three profile folders.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));

                if (updateProgress != null)
                    updateProgress(80);

                // 清理程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                // These folder paths are literal strings, not resolved from the environment or the
                // registry.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2016");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Mechanical 2016");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.02");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2016 2016");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");

                // Logged once after all nine program-data and Program Files folders.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));

                if (updateProgress != null)
                    updateProgress(90);

                // 清理公用文档残留文件
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Mechanical 2016");

                // The public documents folder has no log line of its own. Progress moves from 90
                // to 95, leaving the last step for the optional shared components.
                if (updateProgress != null)
                    updateProgress(95);

                // 清理2016版本共享组件
                if (cleanSharedComponents)
                {
                    // Shared components run only when the caller passes cleanSharedComponents as
                    // true; otherwise progress jumps from 95 straight to 100.
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2016版本共享组件", DateTime.Now));
                    // This inner try catches its own failures. An exception here is logged and
                    // swallowed, so control continues to the final progress call instead of the
                    // outer catch.
                    try
                    {
                        // The service is stopped before its Uninstall entry and its Content
                        // Service folder are deleted below, since a running service can keep its
                        // files open.
                        StopService("Autodesk Content Service");

                        string[] sharedRegKeys = new string[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\85BDC73A8EAA0000C8310E7FABBCD0F5",
                            @"SOFTWARE\Classes\Installer\Products\85BDC73A8EAA1000C8310E7FABBCD0F5",
                            @"SOFTWARE\Classes\Installer\Products\CE6D7A922C36DF2418348521BA2D29F3",
                            @"SOFTWARE\Classes\Installer\Products\7E35DA49B39419247841A7B367D17238",
                            @"SOFTWARE\Classes\Installer\Products\E6CFC4B60BCEEF74593D566C08DE6078"
                        };

                        // These five product IDs match the S-1-5-18 list in sharedInstallIdKeys,
                        // so both installer records for each component are cleared.
                        foreach (var regKey in sharedRegKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, regKey);
                        }

                        string[] sharedUninstallKeys = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0000-8C13-E0F7BACB0D5F}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0001-8C13-E0F7BACB0D5F}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Content Service"
                        };

                        // Three LocalMachine Uninstall entries, one of which is named after the
                        // service stopped above.
                        foreach (var regKey in sharedUninstallKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, regKey);
                        }

                        string[] sharedInstallIdKeys = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85BDC73A8EAA0000C8310E7FABBCD0F5",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85BDC73A8EAA1000C8310E7FABBCD0F5",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CE6D7A922C36DF2418348521BA2D29F3",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7E35DA49B39419247841A7B367D17238",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E6CFC4B60BCEEF74593D566C08DE6078"
                        };

                        // The fixed SID path here does not depend on sid, so this step runs even
                        // when the SID lookup above came back empty.
                        foreach (var regKey in sharedInstallIdKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, regKey);
                        }

                        // All six entries are under WOW6432Node; three are keyed by GUID and three
                        // by display name.
                        string[] materialLibraryKeys = new string[]
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{29A7D6EC-63C2-42FD-8143-5812ABD2923F}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{94AD53E7-493B-4291-8714-7A3B761D2783}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6B4CFC6E-ECB0-47FE-95D3-65C680ED0687}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2016",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2016",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2016"
                        };

                        foreach (var regKey in materialLibraryKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, regKey);
                        }

                        // The folders are deleted last, after the service is stopped and its
                        // registry entries are gone.
                        DeleteDirectory(@"C:\Program Files\Autodesk\Content Service");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2016");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016Base");

                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 已清理2016版本共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged; the stack trace and exception type are
                        // dropped.
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }

                // This is the normal completion point, also reached after a swallowed
                // shared-component error.
                if (updateProgress != null)
                    updateProgress(100);
            }
            catch (Exception ex)
            {
                // The message carries only ex.Message. Every step after the one that threw is left
                // undone.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Mechanical 2016 异常：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null)
                    updateProgress(100);
            }
        }

        #endregion
    }
}
