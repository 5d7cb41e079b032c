/*
 * Removes what is left of an AutoCAD Electrical 2016 install in a fixed sequence: the install
 * folder, Start menu and desktop shortcuts, file-type registrations, Windows Installer product and
 * feature keys, uninstall entries, Autodesk registry branches, running Application Manager
 * processes, per-user profile folders and ProgramData and Public Documents folders. The one method
 * calls helpers of the partial AutoCADElectricalCleaner class (GetRegistryValue,
 * DeleteRegistryKey, DeleteDirectory, DeleteFile, KillProcess, IsRootDirectory) and logs a
 * timestamped message and raises progress after each group of steps. The ReCap, A360 and Autodesk
 * Sync items are touched only when cleanSharedComponents is true. Registry values that point to
 * folders are read before the keys that hold them are deleted.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Security.Principal;

namespace Norreren
{
    public partial class AutoCADElectricalCleaner : ICleaner
    {
        /// <summary>
        /// All steps run inside one try block, so the first exception skips every later step.
        /// Either delegate may be null, and each call checks it first. On success, progress rises
        /// through 10, 30, 40, 50, 60, 70, 75, 85 and 95. The value 100 is reported only from the
        /// catch block.
        /// </summary>
        private void CleanAutoCADElectrical2016(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            try
            {
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Electrical 2016", DateTime.Now));
                if (updateProgress != null) updateProgress(10);

                // 1. 安装核心目录
                string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.1\ACAD-F007:804", "AcadLocation", logMessage);
                // AcadLocation is read here, before step 6 deletes the R20.1 branch that holds it.
                // If those steps ran the other way round, the read would find nothing and the
                // install folder would be skipped. A missing value is logged as 未找到.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installPath ?? "未找到"));

                // The root check keeps a registry value such as "C:\" from turning into a delete
                // of a whole drive. An empty or missing value also falls through to the skip
                // branch.
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                {
                    DeleteDirectory(installPath);
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, installPath));
                }
                else
                {
                    // The same skip message is logged whether the value was missing, empty or a
                    // drive root, so the log does not tell these cases apart.
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除", DateTime.Now));
                }

                // The ReCap location is read on every run, even when shared components are kept,
                // because its R1.5 key is deleted later in step 6 when the flag is set. Only the
                // delete of the folder is gated.
                string recapPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5\ProductSpecific", "InstallLocation", logMessage);
                if (cleanSharedComponents && !string.IsNullOrEmpty(recapPath) && !IsRootDirectory(recapPath))
                {
                    DeleteDirectory(recapPath);
                }
                // Progress jumps from 10 to 30 once the install folders are handled.
                if (updateProgress != null) updateProgress(30);

                // 2. 开始菜单
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\AutoCAD Electrical 2016 - 简体中文 (Simplified Chinese)");
                // The A360 shortcut is removed only in shared mode. The Application Manager and
                // Content Service Start menu folders below are deleted on every run.
                if (cleanSharedComponents) DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Content Service");
                // The ReCap 2016 Start menu folder sits directly under Programs rather than under
                // the Autodesk subfolder.
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 2016");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
                if (updateProgress != null) updateProgress(40);

                // 3. 桌面快捷方式
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Electrical 2016 - 简体中文 (Simplified Chinese).lnk");
                // Only the product's own public desktop shortcut is removed unconditionally. ReCap
                // and A360 shortcuts stay unless shared cleaning is on.
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 2016.lnk");
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
                if (updateProgress != null) updateProgress(50);

                // 4. 文件打开方式关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.F007.804");
                // Both keys are deleted through HKEY_CLASSES_ROOT, which Windows presents as a
                // merged view of machine-wide and per-user class registrations.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.20");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));
                if (updateProgress != null) updateProgress(60);

                // 5. 注册表 - 主程序关联
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\116E902B11556DA44B3BD9639FD3CB4D");
                // These thirteen names under Installer\Products appear again, in the same order,
                // under UserData\S-1-5-18\Products further down. The two lists match one for one,
                // so an edit to one can be checked against the other.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\1561DF6F00003301102083B7FAB9B3A0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875100F0000102000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875100F4080112000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875400F0000152000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875700F0000102000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875700F0000132000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875700F0000152000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875700F4080112000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875700F4080122000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875700F4080162000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D37802E402CBC594FA9D1B88777B9FBB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E721EEB44C59D434BACA56511529BB42");
                // This Explorer MyComputer NameSpace entry is removed on every run, whatever
                // cleanSharedComponents says.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
                if (updateProgress != null) updateProgress(70);

                // 6. 注册表 - 软件安装位置
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.1");
                // The product-named Autodesk branch and the R20.1 branch are both removed from the
                // machine hive. At this point installPath has already been read, so deleting R20.1
                // here is safe for the earlier step.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD Electrical 2016 - 简体中文 (Simplified Chinese)");
                // The R1.5 key is deleted only after recapPath was read in step 1. Moving this
                // line above that read would leave the ReCap folder in place.
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Sync");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2016");
                // Nine fixed GUIDs, each used as a subkey name under SOFTWARE\Autodesk\UPI2.
                string[] upiGuids = new[] {
                    "{08E29A6B-B3DC-4146-8F79-B7FB8B175E60}",
                    "{3912CE1F-BFC1-4A24-96C5-A2840DE30D01}",
                    "{41E98765-1031-4BFC-A0E4-86DC652DF0EE}",
                    "{4E41E6F1-56B4-4749-8BDD-2038F19D5829}",
                    "{550B3898-CAAD-4AC6-97F0-4FA0C87AC877}",
                    "{6592D152-2411-4A82-AEE2-A11F0DF77756}",
                    "{6AF2DC39-913B-4E23-97B8-1163DB5EFD30}",
                    "{6E493E86-365D-40D5-AB19-E988D79C414A}",
                    "{741CF7BF-2C5E-41CD-9E95-A3F6BB645953}"
                };
                foreach (var guid in upiGuids)
                {
                    // The GUID text, braces included, is appended directly to the UPI2 path. For
                    // example, the first entry gives
                    // SOFTWARE\Autodesk\UPI2\{08E29A6B-B3DC-4146-8F79-B7FB8B175E60}.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + guid);
                }

                // These are the per-user copies of the machine branches above, with the same
                // gating: R20.1 and the Inventor Server SDK key always go, and ReCap and Sync go
                // only in shared mode.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R20.1");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Sync");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2016");

                // 7. 卸载项
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4BEE127E-95C4-434D-ABAC-65155192BB24}");
                // Entries under CurrentVersion\Uninstall are what Windows lists as installed
                // programs. Some are keyed by GUID and some by display name, and each is deleted
                // by its exact key name.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0000-0102-0060B0CE6BBA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F001-0804-1102-0060B0CE6BBA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F004-0000-5102-0060B0CE6BBA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F007-0000-0102-0060B0CE6BBA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F007-0000-3102-0060B0CE6BBA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F007-0000-5102-0060B0CE6BBA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F007-0804-1102-0060B0CE6BBA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F007-0804-2102-0060B0CE6BBA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F007-0804-6102-0060B0CE6BBA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B209E611-5511-4AD6-B4B3-9D36F93DBCD4}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F6FD1651-0000-1033-0102-387BAF9B3B0A}");
                // The A360 uninstall entry is matched by its full display-name key, version text
                // included, so a differently numbered A360 entry would not be touched.
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 6.0.3.1100");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Electrical 2016 - 简体中文 (Simplified Chinese)");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2016 Add-in 64 bit");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 2016");
                // These keys use the WOW6432Node path, where 64-bit Windows keeps the uninstall
                // entries of 32-bit installers. None of them is gated by cleanSharedComponents.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4E20873D-BC20-495C-AFD9-B18877B7F9BB}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4ECF9E00-2978-46AF-BD80-455EFEAB7A93}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C769FB7C-1F55-4B31-9A2A-21CEC50F4F92}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C9019AAA-2C7A-4845-A168-6306A51BB606}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{D42F37CD-9AF9-4435-A474-B387C5BB6B47}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager");

                // S-1-5-18 is the well-known LocalSystem SID. This block removes the UserData
                // copies of the thirteen Installer\Products names deleted in step 5.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\116E902B11556DA44B3BD9639FD3CB4D");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1561DF6F00003301102083B7FAB9B3A0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100F0000102000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100F4080112000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400F0000152000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875700F0000102000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875700F0000132000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875700F0000152000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875700F4080112000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875700F4080122000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875700F4080162000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D37802E402CBC594FA9D1B88777B9FBB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E721EEB44C59D434BACA56511529BB42");

                // WindowsIdentity.User can be null, and then the ?. and ?? operators yield an
                // empty string. In that case the four per-SID deletes are skipped, while the HKCU
                // deletes after the block still run.
                string sid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(sid))
                {
                    // The current user's SID string is placed between UserData\ and \Products, so
                    // these keys sit in the machine hive but are scoped to the running account.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\00E9FCE48792FA64DB0854E5EFBAA739");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\AAA9109CA7C254841A8636605AB16B60");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\C7BF967C55F113B4A9A212EC5CF0F429");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\DC73F24D9FA953444A473B785CBBB674");
                }

                // Five names are removed under both Products and Features in the current user's
                // Installer branch. Four of them match the per-SID names above, and
                // 70D17E3E72DCBC644884614DBF92AA31 appears only here.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\00E9FCE48792FA64DB0854E5EFBAA739");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\70D17E3E72DCBC644884614DBF92AA31");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\AAA9109CA7C254841A8636605AB16B60");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\C7BF967C55F113B4A9A212EC5CF0F429");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\DC73F24D9FA953444A473B785CBBB674");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\00E9FCE48792FA64DB0854E5EFBAA739");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\70D17E3E72DCBC644884614DBF92AA31");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\AAA9109CA7C254841A8636605AB16B60");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\C7BF967C55F113B4A9A212EC5CF0F429");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\DC73F24D9FA953444A473B785CBBB674");
                // One log line, numbered 7, covers both registry steps 6 and 7. The log numbers
                // therefore run one behind the section comments from here on.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
                // Progress moves only 5 points here, and the process kill that follows reports
                // neither progress nor a log line.
                if (updateProgress != null) updateProgress(75);

                // 8. 结束相关进程
                KillProcess("AdAppMgr.exe");
                // Both Application Manager processes are ended before the per-user folders below,
                // .AdskAppManager among them, are deleted. A running process could otherwise keep
                // files there open.
                KillProcess("AdAppMgrSvc.exe");

                // 9. 用户配置文件
                string userProfilePath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Both paths come from the current user's Explorer Shell Folders key. Local
                // AppData is used for two folders and AppData for one.
                string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // Path.Combine throws on a null argument, so a missing Shell Folders value is
                // replaced by an empty string before combining.
                DeleteDirectory(Path.Combine(userProfilePath ?? string.Empty, @"Autodesk\AutoCAD Electrical 2016"));
                DeleteDirectory(Path.Combine(userProfilePath ?? string.Empty, @"Autodesk\.AdskAppManager"));
                // The AppData folder shares its relative name with the first Local AppData folder.
                // Only the base path differs.
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\AutoCAD Electrical 2016"));
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null) updateProgress(85);

                // 10. 共享残留
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                // The product's own ProgramData, Program Files and Public Documents folders are
                // removed on every run, the shared ones only when cleanSharedComponents is set.
                // They are not tied to the install path read from the registry.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2016");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Electrical 2016");
                // ReCap, Sync, Geospatial and Inventor Server SDK data under ProgramData are
                // removed only in shared mode.
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.02");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2016 2016");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                // The AppManager folder under Common Files is shared-only. In contrast, the
                // Application Manager Start menu folder, its WOW6432Node uninstall entry, its
                // processes and the .AdskAppManager profile folder are handled on every run.
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
                // Both Public Documents folders are deleted on every run, whatever the flag says.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Electrical 2016");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Acade 2016");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
                // On the normal path, progress ends here at 95 and no further value is reported.
                if (updateProgress != null) updateProgress(95);
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged. The exception is not rethrown, so the caller returns
                // normally and learns of the failure only through the log and the forced 100
                // progress value.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Electrical 2016 异常：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
