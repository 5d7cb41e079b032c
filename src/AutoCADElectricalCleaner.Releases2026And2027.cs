/*
 * Removes leftovers of AutoCAD Electrical 2026 and 2027 from a Windows machine: install folders,
 * shortcuts, file associations, Windows Installer and uninstall registry entries, per-user
 * settings and program data. On request it also removes the shared Access and Licensing
 * components. The 2026 method does each deletion inline in a fixed sequence and reports to the
 * optional progress and log delegates after each stage. The 2027 method fills a ReleaseResidues
 * description and passes it to CleanRelease with the same delegates and flag. Install locations
 * are read from the registry before the keys holding them are deleted, so that order matters.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Principal;
using System.ServiceProcess;
using Microsoft.Win32;
using System.IO;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Electrical 清理器类
    /// 负责清理AutoCAD Electrical各版本的软件残留和组件
    /// </summary>
    public partial class AutoCADElectricalCleaner : ICleaner
    {
        /// <summary>
        /// 清理 AutoCAD Electrical 2026 版本
        /// 包括软件本体、注册表、数据文件、敏捷许可组件等
        /// </summary>
        private void CleanAutoCADElectrical2026(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Any exception thrown by a step ends the whole sequence here and jumps to the outer
            // catch; deletions that already ran are not undone, and later steps are skipped.
            try
            {
                // 更新进度
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Electrical 2026", DateTime.Now));
                // Progress climbs through fixed values (10, 30, 40, 50, 60, 70, 75, 85, 90) as
                // stages finish; a successful run ends at 90, and only the outer catch reports
                // 100.
                if (updateProgress != null) updateProgress(10);

                // 第一步：获取主程序安装目录
                string mainDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R25.1\ACAD-9107:804", "AcadLocation", logMessage);
                // A null path is logged as not found rather than passed to the format call as an
                // empty value.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, mainDir ?? "未找到"));
                // This second folder comes from the parent key without the language suffix; it is
                // deleted under the same root-directory guard as the main folder, but nothing is
                // logged for it.
                string legacyCsfDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R25.1\ACAD-9107", "PublicAeFolder", logMessage);
                // 安全保护：检查目录是否为根目录
                if (!string.IsNullOrEmpty(legacyCsfDir) && !IsRootDirectory(legacyCsfDir))
                    DeleteDirectory(legacyCsfDir);
                // The guard skips deletion when the value is missing, empty or a drive root, so a
                // malformed registry entry such as C:\ cannot lead to wiping a whole drive.
                if (!string.IsNullOrEmpty(mainDir) && !IsRootDirectory(mainDir))
                {
                    // Deleting the main folder comes before any registry cleanup, so a failure
                    // here stops the run while the registry entries are still present.
                    DeleteDirectory(mainDir);
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, mainDir));
                }
                else
                {
                    // One message covers both skip cases: a missing value or a root path.
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除", DateTime.Now));
                }
                // 更新进度
                if (updateProgress != null) updateProgress(30);

                // 第二步：清理开始菜单相关信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Electrical 2026 - 简体中文 (Simplified Chinese)");
                // The log line is written whether or not the start menu folder existed; the shown
                // code does not check the result of DeleteDirectory.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));

                // 更新进度
                if (updateProgress != null) updateProgress(40);

                // 第三步：清理桌面快捷方式
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Electrical 2026 - 简体中文 (Simplified Chinese).lnk");
                // As with the start menu, the message is logged regardless of whether the shortcut
                // was present.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));

                // 更新进度
                if (updateProgress != null) updateProgress(50);

                // 第四步：清理文件类型关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.9107.804");
                // Two ProgIDs are removed from HKEY_CLASSES_ROOT: one specific to this release and
                // language, and the shared AutoCAD.Drawing.25 one. The 2027 method lists the same
                // shared name.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.25");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));

                // 更新进度
                if (updateProgress != null) updateProgress(60);

                // 第五步：清理主程序注册表信息
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A");
                // These nine packed product codes under Classes\Installer\Products are repeated
                // under the LocalSystem UserData tree further down. Both copies go so that no
                // leftover Installer record remains for these products.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4C72DDE18B3A1DF3D92E244E075BB220");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\545A5ED1A657EEC4B9CF3B5A40407DAB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\58F934DF46DA5E3BF95C44A48E8CFAB7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701900001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701900001620FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701940801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701940801330FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701940801420FCF3A3907BD7");
                // This message follows all nine deletions, so it does not show how many of the
                // keys actually existed.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));

                // 更新进度
                if (updateProgress != null) updateProgress(70);

                // 第六步：清理软件安装位置注册表信息
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R25.1");
                // The release key R25.1 is deleted only after its AcadLocation and PublicAeFolder
                // values were read at the start of the method.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD Activity Insights");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R25.1");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\SharedComponents\2026");
                // These two uninstall entries sit under Autodesk\Windows rather than
                // Microsoft\Windows; the GUID ending 3103 is also removed from the Microsoft path
                // below.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Windows\CurrentVersion\Uninstall\{28B89EEF-9107-0804-3103-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Windows\CurrentVersion\Uninstall\{28B89EEF-9107-0804-6102-CF3F3A09B77D}");

                // Each of the 23 GUIDs is appended to the UPI2 prefix to form one HKLM key path,
                // and the keys are deleted one at a time in array order.
                foreach (string upiGuid in new[] {
                "{0B96B6E8-6489-419F-94E2-C0C5BD1AAA2F}",
                "{0E061F8A-C71D-36DB-947A-03136C3BCA42}",
                "{0F113427-2747-30B7-B810-9EF42BF5B6B3}",
                "{3553E4D0-8FA8-3C6B-8B2E-3BE41D857620}",
                "{402640D0-B63B-3A68-BA99-9948E4B5A665}",
                "{4E4E211F-DD49-3A8C-8FC1-A9BF8BC3EF89}",
                "{578215B3-B394-48A4-A571-5A50738A3CD6}",
                "{6215A5C8-CDD9-478C-B699-67FCF4E898BF}",
                "{74CBA980-8BDD-4122-BE0A-862781E571B1}",
                "{788731D7-6469-362C-9A18-7BB9D22AD3DB}",
                "{7C73D8D7-D3E2-4E7C-B506-7B3596130867}",
                "{853DDF59-280A-3FC4-87BC-DB09F904C55C}",
                "{8EEB2B80-3A6C-41E8-A373-032907AC8CB0}",
                "{928514AD-42DE-4D81-BC0B-04EB48025F26}",
                "{9D45D2AB-F89B-3F4A-AC91-56733590CF68}",
                "{A5B405B5-0E55-3585-8AEE-B5A4276E9DE2}",
                "{AC59A6C2-130B-3B80-8682-EFCC01CBE970}",
                "{AFF7F9C9-5153-3186-94D7-B063AC68221F}",
                "{C876BD9A-461F-3758-87A5-5C30B6A235DA}",
                "{E5B04B12-92CD-446D-AE52-4044309EE3C1}",
                "{E5F61A17-9FD7-3BEA-A6D4-DA4BCB9B289C}",
                "{E77690A2-67CD-3E23-A280-3CFB0CA17862}",
                "{FCED0DD0-5D92-3D14-827E-B588F156AB0A}"
            })
                {
                    // The braces are part of the key name, so each array entry is kept with its
                    // braces when concatenated.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + upiGuid);
                }
                // Per-user settings for the same release are removed from HKEY_CURRENT_USER, along
                // with the AppDataLow copy used by low-integrity processes.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R25.1");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.1");

                // Uninstall entries in the 64-bit view of HKLM come first; the three WOW6432Node
                // entries that follow are the 32-bit registrations.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9107-0000-3102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9107-0000-6102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9107-0804-2102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9107-0804-3103-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9107-0804-4102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5BF7551A-09A6-4BDD-AE1E-048104FB478C}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D2FB433D-71B7-39BA-BA44-DD4FDF883D29}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F67CF5AA-24B6-4904-A243-83D97FCEDF89}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                // Each key under WOW6432Node is opened by its literal path here, so the hive view
                // used by DeleteRegistryKey decides where it resolves.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{0FC454BE-3FA9-40A2-B5F1-C15B3CE740AA}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F96ADB23-C383-463F-AEB6-B91CBD0F2898}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FD439F85-AD64-B3E5-9FC5-444AE8C8AF7B}");

                // S-1-5-18 is the LocalSystem SID; per-machine installs record their product data
                // there, so this mirrors the Classes\Installer\Products list above one for one.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\078E702D7936E7147BDD27B0BF5E983A");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\58F934DF46DA5E3BF95C44A48E8CFAB7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701900001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701900001620FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701940801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701940801330FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701940801420FCF3A3907BD7");

                // The SID of the account running the cleaner is used to build per-user Installer
                // paths; if the identity has no User SID, the empty string skips the whole
                // per-user block instead of producing a path with an empty segment.
                string user = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(user))
                {
                    // Example: for SID S-1-5-21-…-1001 the key becomes
                    // …\UserData\S-1-5-21-…-1001\Products\32BDA69F…; these four codes are also
                    // removed from HKCU Products and Features below.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + user + @"\Products\32BDA69F383CF364EA6B9BC1DBF08289");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + user + @"\Products\A1557FB56A90DDB4EAE1401840BF74C8");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + user + @"\Products\AA5FC76F6B4240942A34389DF7ECFD98");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + user + @"\Products\EB454CF09AF32A045B1F1CB5C37E04AA");
                }
                // The same four product codes are removed from the current user's Installer
                // Products and Features keys, which cover per-user installs under this account.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\32BDA69F383CF364EA6B9BC1DBF08289");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\A1557FB56A90DDB4EAE1401840BF74C8");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\AA5FC76F6B4240942A34389DF7ECFD98");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\EB454CF09AF32A045B1F1CB5C37E04AA");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\32BDA69F383CF364EA6B9BC1DBF08289");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\A1557FB56A90DDB4EAE1401840BF74C8");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\AA5FC76F6B4240942A34389DF7ECFD98");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\EB454CF09AF32A045B1F1CB5C37E04AA");
                // One log line covers the whole sixth step, including the UPI2, uninstall and
                // Installer keys.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));

                // 更新进度
                if (updateProgress != null) updateProgress(75);

                // 第七步：清理软件用户配置信息
                KillProcess("GenuineService.exe");
                // Both base folders are read from the current user's Explorer Shell Folders
                // values, so they point at the profile of whoever runs the cleaner.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD Electrical 2026"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ODIS\AutoCAD_2026"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ODIS\AutoCAD_Electrical_2026_-_简体中文_Simplified_Chinese"));
                // Roaming AppData holds a folder of the same name as the Local one, so both are
                // removed.
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\AutoCAD Electrical 2026"));
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));

                // 更新进度
                if (updateProgress != null) updateProgress(85);

                // 第八步：清理程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Electrical 2026");
                // The CAD Manager Control Utility keeps one XML file per product, so only the 2026
                // Electrical file is deleted and any files for other products stay.
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD Electrical 2026.xml");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                // These paths are fixed for the system drive C: and Program Files; they are not
                // derived from the registry the way the install directory is.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 15.01");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Electrical 2026 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\Program Files\Autodesk\AutoCAD Activity Insights");
                DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\Program Files\Autodesk\Content Migration Utility for AutoCAD Electrical");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager\1.3.1.2");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Acade 2026");
                // After this message the non-shared cleanup is complete and progress is set to 90.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));

                // 更新进度
                if (updateProgress != null) updateProgress(90);
                // ========== 清理 2026 版本共享组件 ==========
                if (cleanSharedComponents)
                {
                    // Shared components are only touched when the caller asks, because other
                    // Autodesk products installed on the machine may rely on them.
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 开始清理 2026 版本共享组件", DateTime.Now));

                    // This inner try keeps a shared-component failure from reaching the outer
                    // catch: the error is logged with its own message, and progress stays at 90
                    // instead of being set to 100.
                    try
                    {
                        // ========== 1. Access 组件 ==========
                        StopService("Autodesk Access Service Host");
                        // The processes are ended by executable name in this fixed order; all five
                        // are ended before any Access folder is deleted.
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("AdskIdentityManager.exe");

                        // The whole ODIS key is removed here, unlike the main pass, which removed
                        // only the per-release ODIS folders under Local AppData.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");

                        // Program folders are deleted only after their processes have ended, so
                        // open executables do not block the deletion.
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");

                        // ========== 2. Licensing 组件 ==========
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");

                        // The licensing files are deleted from the 32-bit Common Files folder and
                        // the service data from ProgramData.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                        // This message is reached only if no step in the shared block threw.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理 2026 版本共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged; the stack trace and any remaining
                        // shared-component steps are dropped.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is logged with the release name so it stands out when several
                // releases are cleaned in one run.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Electrical 2026 异常：{1}", DateTime.Now, ex.Message));
                // Progress is set to 100 only on this error path, so a caller watching progress
                // still sees the run end even though the steps were cut short.
                if (updateProgress != null) updateProgress(100);
            }
        }

        /// <summary>
        /// Removes the 2027 release through the shared CleanRelease steps. Its names follow 2025 and
        /// 2026: R25.0/8107 and R25.1/9107 give R25.2/A107. Component codes that cannot be derived
        /// that way are not listed.
        /// </summary>
        private void CleanAutoCADElectrical2027(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The 2027 release lists its leftovers as data instead of inline calls. InstallDirs
            // pair a key path with a value name, like the two reads at the start of the 2026
            // method, and UserDirs pair a Shell Folders value name with a relative path, like the
            // AppData folders there. The Products entries follow the pattern of the FEE98B82…
            // codes of 2026, with a different release digit. Both delegates and
            // cleanSharedComponents are passed to CleanRelease unchanged.
            CleanRelease(new ReleaseResidues
            {
                Name = "AutoCAD Electrical 2027",
                Processes = { "GenuineService.exe" },
                InstallDirs =
                {
                    (@"SOFTWARE\Autodesk\AutoCAD\R25.2\ACAD-A107:804", "AcadLocation"),
                    (@"SOFTWARE\Autodesk\AutoCAD\R25.2\ACAD-A107", "PublicAeFolder")
                },
                StartMenu = { @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Electrical 2027 - 简体中文 (Simplified Chinese)" },
                Shortcuts = { @"C:\Users\Public\Desktop\AutoCAD Electrical 2027 - 简体中文 (Simplified Chinese).lnk" },
                ProgIds = { "acad.A107.804", "AutoCAD.Drawing.25" },
                Products =
                {
                    "FEE98B82701A00001320FCF3A3907BD7", "FEE98B82701A00001620FCF3A3907BD7", "FEE98B82701A40801220FCF3A3907BD7",
                    "FEE98B82701A40801330FCF3A3907BD7", "FEE98B82701A40801420FCF3A3907BD7"
                },
                MachineKeys =
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.2",
                    @"SOFTWARE\Autodesk\ObjectDBX\R25.2",
                    @"SOFTWARE\Autodesk\SharedComponents\2027",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A107-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A107-0000-6102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A107-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A107-0804-3103-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A107-0804-4102-CF3F3A09B77D}"
                },
                UserKeys = { @"SOFTWARE\Autodesk\AutoCAD\R25.2", @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.2" },
                UserDirs =
                {
                    ("Local AppData", @"Autodesk\AutoCAD Electrical 2027"),
                    ("Local AppData", @"Autodesk\ODIS\AutoCAD_2027"),
                    ("Local AppData", @"Autodesk\ODIS\AutoCAD_Electrical_2027_-_简体中文_Simplified_Chinese"),
                    ("AppData", @"Autodesk\AutoCAD Electrical 2027")
                },
                DataDirs =
                {
                    @"C:\ProgramData\Autodesk\AutoCAD Electrical 2027",
                    @"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Electrical 2027 - 简体中文 (Simplified Chinese)",
                    @"C:\Users\Public\Documents\Autodesk\Acade 2027"
                },
                DataFiles = { @"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD Electrical 2027.xml" }
            }, cleanSharedComponents, updateProgress, logMessage);
        }

    }
}
