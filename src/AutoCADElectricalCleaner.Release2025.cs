/*
 * Removes what the 2025 Simplified Chinese release leaves behind after an uninstall. It deletes
 * the install folder named in the registry, shortcuts, file associations, Windows Installer and
 * uninstall registry entries, and per-user and machine-wide data folders. On request it also
 * removes the shared access, identity and licensing components. All work is one method that runs
 * its steps in a fixed order through helper methods of the class, with progress rising from 10 to
 * 90 and a timestamped, numbered log line after each group. The only state that carries between
 * steps is the install path read from the registry, which must be read before step 7 deletes the
 * key that holds it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    public partial class AutoCADElectricalCleaner : ICleaner
    {
        /// <summary>
        /// Runs the cleanup steps in a fixed order, logging each group through logMessage and
        /// reporting a percentage through updateProgress. Either delegate may be null; every call
        /// to them is guarded, so a null delegate is skipped. When cleanSharedComponents is true, a
        /// final block also stops services and removes access, identity and licensing folders that
        /// other releases may use.
        /// </summary>
        private void CleanAutoCADElectrical2025(
            UpdateProgressDelegate updateProgress,
            LogMessageDelegate logMessage,
            bool cleanSharedComponents)
        {
            // One outer try wraps every step. The first exception that escapes a helper ends the
            // run: later steps are skipped, the message is logged, and progress is set to 100.
            try
            {
                if (logMessage != null)
                {
                    // Log lines carry a 24-hour time prefix built by the {0:HH:mm:ss} format on
                    // DateTime.Now, for example [14:05:09].
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Electrical 2025", DateTime.Now));
                }
                if (updateProgress != null) updateProgress(10);
                // The install folder comes from the AcadLocation value under this release's
                // product key. The result may be null when the key or value is absent, and the log
                // line below then prints the not-found text instead of a path.
                string softwarePath = GetRegistryValue(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R25.0\ACAD-8107:804", "AcadLocation", logMessage);
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, softwarePath ?? "未找到"));
                // Deletion needs a non-empty path that IsRootDirectory does not flag. A missing
                // value and a value naming a drive root both fall into the skip branch, so a bare
                // drive root is never passed to DeleteDirectory.
                if (!string.IsNullOrEmpty(softwarePath) && !IsRootDirectory(softwarePath))
                {
                    DeleteDirectory(softwarePath);
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, softwarePath));
                }
                else
                {
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除", DateTime.Now));
                }
                if (updateProgress != null) updateProgress(30);
                // Start menu folders live under the all-users ProgramData path. This path and the
                // other folder paths below are fixed to drive C and are not read from the
                // environment.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Electrical 2025 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
                if (updateProgress != null) updateProgress(40);
                // Only the shortcut on the public desktop is removed; shortcuts on individual
                // users' desktops are not touched here.
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Electrical 2025 - 简体中文 (Simplified Chinese).lnk");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
                if (updateProgress != null) updateProgress(50);
                // These are HKEY_CLASSES_ROOT entries for the program identifier and the drawing
                // file class. Removing them drops the open-with associations that point at the
                // deleted program.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.8107.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.25");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));
                if (updateProgress != null) updateProgress(60);
                // Windows Installer product keys registered for the machine. Nine of these ten
                // also appear in the S-1-5-18 UserData list below;
                // 58F934DF46DA5E3BF95C44A48E8CFAB7 is removed only here.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\48240AD9AC9BE443D8E958AD4176FC9D");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\58F934DF46DA5E3BF95C44A48E8CFAB7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701800001220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701800001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701800001620FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701840801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701840801330FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701840801420FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FFFF4F6AB443B9F499BC7F01EF3A849D");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
                if (updateProgress != null) updateProgress(70);
                // R25.0 is the release-specific branch. It contains the product key that supplied
                // AcadLocation, so the install path has to be read in step 1, before this delete;
                // reading it afterwards would return nothing.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R25.0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD Activity Insights");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R25.0");
                // Product-registration entries under UPI2, one subkey per braced GUID, 23 in all.
                // The loop appends each GUID to the same parent path.
                var upiGuids = new[] 
                {
                    "{0155506B-1C4F-4B54-8EFF-3AB8781E8E92}", "{12B2F794-9BD0-3D08-89D3-97AD0572A229}",
                    "{1DFA99FE-4153-45D0-A25A-5D6579CC0ECD}", "{3C7C5EDD-7BDA-3FA5-AE29-3B9FD37B16A7}",
                    "{48FCE0B5-3C39-35A6-92FE-003138F051B0}", "{49B29509-57BA-366F-84CE-27D1E6D14B83}",
                    "{4B0B8A50-1760-322C-9DB7-C504ADA3880C}", "{51BC20D4-AABE-3DC9-BA09-693BC04CA7F1}",
                    "{5752D348-EB45-4BF3-9682-1D13270DB864}", "{5F017AAE-B7AE-3856-9BFC-AACAEF7543E7}",
                    "{6D1915FC-239F-3213-9318-BC8857933452}", "{7CC052EC-4D63-3033-BD4E-5FFFAC669F0D}",
                    "{88711936-A089-3C91-988F-441E050F3E46}", "{903E2483-75DD-33FF-BA22-C4618CE7081F}",
                    "{9255FE12-B249-4A8D-B50C-62D11F57ED44}", "{AB188684-AB71-48DF-BC46-FEAAD1F230F2}",
                    "{E141F225-EF21-3CEF-BC97-FDEC03189517}", "{E789AD39-D4E0-36A2-BBC3-9EEE10D94A0F}",
                    "{E7994DDC-1A78-4F18-B07A-3869A7348314}", "{F2FB2079-20E5-392B-A1E6-2D80943A9E8A}",
                    "{F3288C81-9C19-4F35-BCB0-1F63416EEDBB}", "{F9F4F372-AB9C-4CFC-B436-D2707D333593}",
                    "{FD6CEB5B-D040-4AF7-B42D-8806FDEE95DB}"
                };
                foreach (var guid in upiGuids)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + guid);
                }
                // The CurrentUser hive is that of the account running this process, so another
                // user's settings under R25.0 remain.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R25.0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.0");
                // Uninstall entries are what Windows reads to list installed programs. Removing
                // them takes the product's components out of that list even though their files are
                // deleted by other steps.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{087C8F48-7A32-3437-86DA-40E793EDCCD9}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8107-0000-2102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8107-0000-3102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8107-0000-6102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8107-0804-2102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8107-0804-3103-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8107-0804-4102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{568C3A13-A622-4B87-91DE-419F5FA8E1E1}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9DA04284-B9CA-344E-8D9E-85DA1467CFD9}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A6F4FFFF-344B-4F9B-99CB-F710FEA348D9}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E03EC70C-079C-4B5D-86D1-75759A46ED71}");
                // WOW6432Node is the 32-bit registry view on 64-bit Windows, where 32-bit
                // installers write their uninstall entries.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{1C1EB2C3-A7AE-4675-ADEF-F5359C77DA0E}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{B2600780-CE8A-4778-A8C5-D92A730DF487}");
                // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer
                // records per-machine installs.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\48240AD9AC9BE443D8E958AD4176FC9D");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701800001220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701800001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701800001620FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701840801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701840801330FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701840801420FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FFFF4F6AB443B9F499BC7F01EF3A849D");
                // The current account's SID selects its own UserData branch. If WindowsIdentity
                // reports no User, the ?. and ?? operators yield an empty string, and the four
                // per-user deletes are skipped.
                string currentUserSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\0870062BA8EC87748A5C9DA237D04F78");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\31A3C865226A78B419ED14F9F58A1E1E");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\3C2BE1C1EA7A5764DAFE5F53C977ADE0");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\C07CE30EC970D5B4681D5757A964DE17");
                }
                // The same four product codes are also removed from the per-user Installer
                // Products and Features keys. These run even when no SID was found, because they
                // go through the CurrentUser hive and need no SID in the path.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\0870062BA8EC87748A5C9DA237D04F78");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\31A3C865226A78B419ED14F9F58A1E1E");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\3C2BE1C1EA7A5764DAFE5F53C977ADE0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\C07CE30EC970D5B4681D5757A964DE17");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\0870062BA8EC87748A5C9DA237D04F78");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\31A3C865226A78B419ED14F9F58A1E1E");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\3C2BE1C1EA7A5764DAFE5F53C977ADE0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\C07CE30EC970D5B4681D5757A964DE17");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
                if (updateProgress != null) updateProgress(75);
                // These two processes are ended before step 9 deletes folders that include their
                // program and data directories. Windows will not delete files that a running
                // process holds open.
                KillProcess("GenuineService.exe");
                KillProcess("cer_service.exe");
                // Local and roaming AppData paths come from the current user's Explorer Shell
                // Folders values, so the deletes below follow a profile that has been moved from
                // its default place.
                string userProfile = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string roamingProfile = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // The ?? string.Empty keeps Path.Combine from receiving null, which would throw
                // ArgumentNullException. With an empty base, Path.Combine returns just the second
                // argument as a relative path.
                DeleteDirectory(Path.Combine(userProfile ?? string.Empty, @"Autodesk\AutoCAD Electrical 2025"));
                DeleteDirectory(Path.Combine(userProfile ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(userProfile ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(userProfile ?? string.Empty, @"Autodesk\ODIS\AutoCAD_2025"));
                DeleteDirectory(Path.Combine(userProfile ?? string.Empty, @"Autodesk\ODIS\AutoCAD_Electrical_2025_-_简体中文_Simplified_Chinese"));
                DeleteDirectory(Path.Combine(roamingProfile ?? string.Empty, @"Autodesk\AutoCAD Electrical 2025"));
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null) updateProgress(85);
                // Machine-wide data, program folders and shared plugin bundles, all at fixed
                // drive-C paths. The Interoperability Engine Manager delete targets one versioned
                // subfolder, not the whole engine folder.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Electrical 2025");
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD Electrical 2025.xml");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 15.00");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Electrical 2025 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\Program Files\Autodesk\AutoCAD Activity Insights");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
                DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\Program Files\Autodesk\Content Migration Utility for AutoCAD Electrical");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager\1.2.0.30");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Acade 2025");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
                if (updateProgress != null) updateProgress(90);
                // Shared components are handled last and only on request, inside their own try. An
                // exception there is logged with its own message, is not passed to the outer
                // catch, and leaves progress at 90.
                if (cleanSharedComponents)
                {
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 开始清理 2025 版本共享组件", DateTime.Now));
                    try
                    {
                        // The access service is stopped before its processes are killed and its
                        // folders deleted, so its running files are released first.
                        StopService("Autodesk Access Service Host");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("AdskIdentityManager.exe");
                        // These remove the ODIS branch, one shared UPI2 entry and two uninstall
                        // entries, including the one keyed by name and not by GUID.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        // Licensing follows the same order as the access block: stop the service,
                        // end the agent process, then delete the program and data folders.
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理 2025 版本共享组件", DateTime.Now));
                    }
                    catch (Exception sharedEx)
                    {
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, sharedEx.Message));
                    }
                }
            }
            catch (Exception ex)
            {
                // Only this failure path reports 100. A run that ends without an exception leaves
                // the last reported value at 90.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Electrical 2025 异常：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
