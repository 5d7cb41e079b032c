/*
 * Removes what an AutoCAD Civil 3D 2015 install leaves on a machine: install folders, Start Menu
 * and desktop shortcuts, file associations, Windows Installer and Uninstall registry entries,
 * per-user settings folders and ProgramData folders. CleanCivil3D2015 runs these as a fixed
 * sequence of steps in one try block, reporting progress in steps of ten from 10 to 100 and
 * writing timestamped log lines through the optional delegates. Every filesystem and registry
 * change goes through the class's own helpers (GetRegistryValue, DeleteDirectory, DeleteFile,
 * DeleteRegistryKey, KillProcess, IsRootDirectory). The cleanSharedComponents flag only decides
 * whether the Autodesk folders shared with other products are deleted.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class Civil3DCleaner : ICleaner
    {
        // Cleans Civil 3D 2015
        private void CleanCivil3D2015(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Any exception ends the remaining steps at once; the catch logs its message and still
            // reports 100, so the caller's progress reaches completion on failure too.
            try
            {
                // Both delegates may be null, so every call on them is guarded; the cleaning
                // itself does not depend on them.
                if (logMessage != null)
                {
                    // Log lines start with a 24-hour timestamp, e.g. "[14:05:09] ...", from the
                    // {0:HH:mm:ss} format.
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Civil3D 2015", DateTime.Now));
                }

                // 1. Remove software installation paths (disk)
                if (updateProgress != null) updateProgress.Invoke(10);
                // The install folder is read from the registry before step 6 deletes the R20.0
                // key; doing it later would find nothing to read.
                string software2015InstallationPath = GetRegistryValue(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R20.0\ACAD-E000:804", "AcadLocation", logMessage);

                // A null or empty value skips the deletion, and IsRootDirectory is checked so a
                // value that it flags as a root is never handed to DeleteDirectory.
                if (!string.IsNullOrEmpty(software2015InstallationPath) && !IsRootDirectory(software2015InstallationPath))
                {
                    DeleteDirectory(software2015InstallationPath);
                    // Logged only when the deletion branch ran, so a missing registry value
                    // produces no message here.
                    if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, software2015InstallationPath));
                }

                // The ReCap folder is found the same way, but its deletion is not logged.
                string reCapInstallPath = GetRegistryValue(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0\ProductSpecific", "InstallLocation", logMessage);
                // Same guard as the main install path: empty, null or root-flagged values are
                // skipped.
                if (!string.IsNullOrEmpty(reCapInstallPath) && !IsRootDirectory(reCapInstallPath))
                {
                    DeleteDirectory(reCapInstallPath);
                }
                if (updateProgress != null) updateProgress.Invoke(20);

                // 2. Start Menu removal 
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk AutoCAD Civil 3D 2015 - 简体中文 (Simplified Chinese)");
                // These Autodesk Start Menu entries are removed whatever cleanSharedComponents
                // says; that flag only governs the folders near the end.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Content Service");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(30);

                // 3. Desktop icon removal
                DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2015 - 简体中文公制 (Simplified Chinese Metric).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(40);

                // 4. Registry clean: File association removal
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.E000.804");
                // Both file-association keys live in HKEY_CLASSES_ROOT, so they are removed
                // through that hive rather than through HKLM\SOFTWARE\Classes.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.20");
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理文件打开方式关联残留", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(50);

                // 5. Registry clean: Setup registration
                string[] clsInstallerProducts = {
                    @"SOFTWARE\Classes\Installer\Products\134537583DC661B4EB8C593302435EB3",
                    @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875000E0000102000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875000E4080112000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875000E4080122000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\9D6696556F7FB12479700D971006D4FD"
                };
                // Deletes the six Windows Installer product registrations under HKLM; the same six
                // key names come back under UserData\S-1-5-18 in step 7.
                foreach (var product in clsInstallerProducts)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, product);
                }
                // A key under MyComputer\NameSpace adds an item to Explorer's Computer view, so
                // removing it takes that entry away.
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\MyComputer\\NameSpace\\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                // Step 6 below has no progress value of its own; steps 6 and 7 together run
                // between 60 and 70.
                if (updateProgress != null) updateProgress.Invoke(60);

                // 6. Registry clean: Active registry / COM server registration
                string[] acadActiveReg = {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.0",
                    @"SOFTWARE\Autodesk\Autodesk AutoCAD Civil 3D 2015 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk ReCap",
                    @"SOFTWARE\Autodesk\Autodesk Sync",
                    @"SOFTWARE\Autodesk\Civil View\Exporter for Civil 3D 2015",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2015"
                };
                // Deletes whole product trees from HKLM, including the entire R20.0 key whose
                // AcadLocation was read in step 1.
                foreach (var reg in acadActiveReg)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, reg);
                }

                // The per-user counterparts in HKEY_CURRENT_USER; for ReCap only the R1.0 subkey
                // is listed here, while HKLM loses the whole ReCap key.
                string[] acadUserReg = {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.0",
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0",
                    @"SOFTWARE\Autodesk\Autodesk Sync",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2015"
                };
                foreach (var reg in acadUserReg)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, reg);
                }

                // 7. Registry clean: Software installation registration
                string[] uninstallRegistries = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{556966D9-F7F6-421B-9707-D07901604DDF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E000-0000-0102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E000-0804-1102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E000-0804-2102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9D589081-AFC2-4932-9071-AC585AC1EA83}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk AutoCAD Civil 3D 2015 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 360",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2015 Add-in 64 bit",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{85735431-6CD3-4B16-BEC8-95332034E53B}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C403E867-FCF1-432B-BCC1-8FFD40A10A6E}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C8125548-F2D5-4059-823F-1F3C5BBD9F19}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{EDDEE94B-214D-4B07-9727-A3E46F3E379A}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager"
                };
                // The list covers both registry views: plain Uninstall entries and WOW6432Node
                // ones, the latter being where 32-bit installers register on 64-bit Windows.
                foreach (var uninstall in uninstallRegistries)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, uninstall);
                }

                // S-1-5-18 is the LocalSystem SID, under which per-machine Windows Installer
                // products keep their UserData.
                string[] installerUserData = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\134537583DC661B4EB8C593302435EB3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875000E0000102000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875000E4080112000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875000E4080122000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D6696556F7FB12479700D971006D4FD"
                };
                // These six names match the Installer\Products keys deleted in step 5.
                foreach (var product in installerUserData) DeleteRegistryKey(RegistryHive.LocalMachine, product);

                // When the current identity has no user SID, sid falls back to empty and the three
                // per-user UserData keys below are skipped instead of being built with an empty
                // SID segment.
                string sid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value ?? "";
                if (!string.IsNullOrEmpty(sid))
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\768E304C1FCFB234CB1CF8DF041AA0E6");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\8455218C5D2F950428F3F1C3B5DBF991");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\B49EEDDED41270B479723A4EF6E373A9");
                }

                // These three names match the SID-based UserData keys just above and are cleared
                // from both the Products and Features lists in HKCU.
                string[] userInstallerReg = {
                    @"SOFTWARE\Microsoft\Installer\Products\768E304C1FCFB234CB1CF8DF041AA0E6",
                    @"SOFTWARE\Microsoft\Installer\Products\8455218C5D2F950428F3F1C3B5DBF991",
                    @"SOFTWARE\Microsoft\Installer\Products\B49EEDDED41270B479723A4EF6E373A9",
                    @"SOFTWARE\Microsoft\Installer\Features\768E304C1FCFB234CB1CF8DF041AA0E6",
                    @"SOFTWARE\Microsoft\Installer\Features\8455218C5D2F950428F3F1C3B5DBF991",
                    @"SOFTWARE\Microsoft\Installer\Features\B49EEDDED41270B479723A4EF6E373A9"
                };
                // Only the account running the cleaner is affected, since HKEY_CURRENT_USER is
                // that user's hive.
                foreach (var product in userInstallerReg) DeleteRegistryKey(RegistryHive.CurrentUser, product);
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(70);

                // 8. Environment paths remnant
                string user_appdata_local = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string user_appdata = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // The Application Manager processes are stopped before the folder deletions below,
                // so they are no longer running when .AdskAppManager and the shared AppManager
                // folder are removed.
                KillProcess("AdAppMgr.exe");
                KillProcess("AdAppMgrSvc.exe");

                // The ?? "" keeps Path.Combine from receiving null, which would throw
                // ArgumentNullException and send control straight to the catch, skipping all later
                // steps.
                DeleteDirectory(Path.Combine(user_appdata_local ?? "", "Autodesk", "C3D 2015"));
                DeleteDirectory(Path.Combine(user_appdata_local ?? "", "Autodesk", ".AdskAppManager"));
                DeleteDirectory(Path.Combine(user_appdata ?? "", "Autodesk", "C3D 2015"));
                DeleteDirectory(Path.Combine(user_appdata ?? "", "Autodesk", "Content Catalog Editor 2014"));
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(80);

                // Product-specific ProgramData folders are removed on every run; only the block
                // that follows depends on cleanSharedComponents.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2015");
                DeleteDirectory(@"C:\ProgramData\Autodesk\C3D 2015");
                // Folders that other Autodesk products may also use are deleted only when the
                // caller passes true.
                if (cleanSharedComponents)
                {
                    DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.01");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2015 2015");
                    DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
                }
                // The public documents folder is removed regardless of the flag.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Autodesk AutoCAD Civil 3D 2015");
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(90);
                // 90 and 100 are reported back to back; the last step has no work between them.
                if (updateProgress != null) updateProgress.Invoke(100);
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, so the step that failed is not recorded.
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 清理 Civil3D 2015 异常：{1}", DateTime.Now, ex.Message));
                // Progress is forced to 100 here as well, matching the normal end of the method.
                if (updateProgress != null) updateProgress.Invoke(100);
            }
        }
    }
}
