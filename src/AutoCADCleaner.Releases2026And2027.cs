/*
 * Removes leftover processes, services, registry keys, folders, shortcuts and per-user settings of
 * the 2026 and 2027 releases, as part of the partial AutoCADCleaner. CleanAutoCAD2026 writes every
 * step out inline. It can first clear shared components, then deletes the install folder,
 * start-menu group, desktop shortcuts, file associations, installer and uninstall registration,
 * user settings and program data. After each numbered stage it logs a time-stamped line and
 * reports progress from 15 up to 95. CleanAutoCAD2027 instead fills a ReleaseResidues description
 * with the same kinds of entries and passes it, with the same flag and callbacks, to CleanRelease.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD清理器
    /// </summary>
    public partial class AutoCADCleaner : ICleaner
    {
        /// <summary>
        /// Runs nine numbered stages in a fixed order, each followed by an optional log line and
        /// progress report; either callback may be null and is then skipped. Two orderings matter:
        /// the install folder is read before its uninstall key is deleted, and processes are killed
        /// before the folders they run from are deleted. With cleanSharedComponents false, the
        /// first progress value reported is 25; with true, it is 15.
        /// </summary>
        private void CleanAutoCAD2026(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Everything in this block runs only when cleanSharedComponents is true. A false value
            // goes straight to reading the install location, and 15 is never reported.
            if (cleanSharedComponents)
            {
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理2026版本共享组件");
                }

                // Only this block has a try/catch. An exception here is logged with its message
                // and the method goes on to the per-release stages. An exception thrown by a
                // helper in any later stage leaves the method uncaught.
                try
                {
                    // Services are stopped first, then their processes killed, and only after that
                    // are keys and folders deleted. Windows will not delete files that a running
                    // process holds open.
                    StopService("Autodesk Access Service Host");
                    StopService("AdskLicensingService");
                    if (logMessage != null)
                    {
                        logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已停止相关服务");
                    }

                    KillProcess("AdskAccessCore.exe");
                    KillProcess("AdskAccessUIHost.exe");
                    KillProcess("ADPClientService.exe");
                    KillProcess("AdskAccessServiceHost.exe");
                    KillProcess("AdskAccessService.exe");
                    KillProcess("AdskIdentityManager.exe");
                    KillProcess("AdskLicensingAgent.exe");
                    // This one process gets three KillProcess calls with a 500 ms sleep after
                    // each, so the loop alone blocks the calling thread for about 1.5 seconds.
                    // Every other process here gets a single call.
                    for (int i = 0; i < 3; i++)
                    {
                        KillProcess("AdskLicensingService.exe");
                        System.Threading.Thread.Sleep(500);
                    }
                    if (logMessage != null)
                    {
                        logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已结束相关进程");
                    }

                    // The GUIDs and packed product codes are used exactly as listed; nothing is
                    // enumerated, so only these keys are affected.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4C72DDE18B3A1DF3D92E244E075BB220");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4317D712144F49B3A8BA3671C529829A");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\EA8F68862FD8ACA4B89498C8F1C08EB0");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6886F8AE-8DF2-4ACA-8B49-898C1F0CE80B}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{217D7134-F441-3B94-8AAB-63175C9228A9}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4317D712144F49B3A8BA3671C529829A");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\EA8F68862FD8ACA4B89498C8F1C08EB0");
                    if (logMessage != null)
                    {
                        logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理Autodesk共享组件注册表");
                    }

                    // The licensing key gets its own log line, separate from the component keys
                    // above it.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Licensing");
                    if (logMessage != null)
                    {
                        logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理Autodesk许可服务注册表");
                    }

                    // These paths are fixed to drive C: and the default Program Files and
                    // ProgramData locations, unlike the per-user folders in stage 8, which are
                    // looked up in the registry.
                    DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                    DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                    if (logMessage != null)
                    {
                        logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除2026版本共享组件目录");
                    }
                }
                catch (Exception ex)
                {
                    if (logMessage != null)
                    {
                        // Each log line is written only after its group finishes, so the last
                        // message before this one shows which group the failure happened in.
                        logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 2026共享组件清理异常：{ex.Message}");
                    }
                }

                // This sits outside the try/catch, so 15 is reported whether the shared block
                // finished or stopped partway.
                if (updateProgress != null)
                {
                    updateProgress.Invoke(15);
                }
            }

            // The install folder comes from this release's uninstall entry, and that same key is
            // deleted in stage 7. This read must stay before that deletion. GetRegistryValue also
            // gets the log callback.
            string installLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9101-0000-3102-CF3F3A09B77D}", "InstallLocation", logMessage);
            if (logMessage != null)
            {
                // A null result is logged with the fallback label; an empty string is logged as
                // empty text.
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installLocation ?? "已清理"}");
            }
            
            // Deletion is skipped for a null or empty path and for any path IsRootDirectory
            // accepts. For example, a value of C:\ that IsRootDirectory flags is logged and
            // skipped instead of being deleted.
            if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation))
            {
                DeleteDirectory(installLocation);
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{installLocation}");
                }
            }
            else
            {
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
                }
            }

            if (updateProgress != null)
            {
                updateProgress.Invoke(25);
            }

            // These three processes are killed here, before any of the later folder deletions.
            // They are not in the second kill list of stage 9.
            KillProcess("AcQMod.exe");
            KillProcess("cer_service.exe");
            KillProcess("GenuineService.exe");

            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD 2026 - 简体中文 (Simplified Chinese)");
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
            }

            if (updateProgress != null)
            {
                updateProgress.Invoke(35);
            }

            // Both the language-suffixed and the plain shortcut name are tried, and only on the
            // public desktop; the current user's own desktop is not touched.
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2026 - 简体中文 (Simplified Chinese).lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2026.lnk");
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
            }

            if (updateProgress != null)
            {
                updateProgress.Invoke(45);
            }

            // These keys are deleted at the top of HKEY_CLASSES_ROOT, which merges machine-wide
            // and per-user class registrations. The four names ending in .25 also appear in the
            // ProgIds of CleanAutoCAD2027.
            DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.9101.804");
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.25");
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCADSheetSet.25");
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCADStandardsCheckFile.25");
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCADTemplate.25");
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
            }

            if (updateProgress != null)
            {
                updateProgress.Invoke(55);
            }

            // The same five product codes are deleted again from the system account's UserData
            // Products key in stage 7. Running both stages removes both places the codes are
            // registered.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\545A5ED1A657EEC4B9CF3B5A40407DAB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101900001320FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\58F934DF46DA5E3BF95C44A48E8CFAB7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101940801220FCF3A3907BD7");
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            }

            if (updateProgress != null)
            {
                updateProgress.Invoke(65);
            }

            // UPI2 entries are removed one GUID at a time, and only the GUIDs listed here are
            // affected.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0E061F8A-C71D-36DB-947A-03136C3BCA42}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0F113427-2747-30B7-B810-9EF42BF5B6B3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{49B29509-57BA-366F-84CE-27D1E6D14B83}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{4B0B8A50-1760-322C-9DB7-C504ADA3880C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{3553E4D0-8FA8-3C6B-8B2E-3BE41D857620}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6215A5C8-CDD9-478C-B699-67FCF4E898BF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7C73D8D7-D3E2-4E7C-B506-7B3596130867}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{853DDF59-280A-3FC4-87BC-DB09F904C55C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{9D45D2AB-F89B-3F4A-AC91-56733590CF68}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{AC59A6C2-130B-3B80-8682-EFCC01CBE970}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E5F61A17-9FD7-3BEA-A6D4-DA4BCB9B289C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E77690A2-67CD-3E23-A280-3CFB0CA17862}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E9254A17-349D-4906-8B51-CA16AA819FAA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{EDB52515-2C97-46B4-894E-D8E8BF84997B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{FCED0DD0-5D92-3D14-827E-B588F156AB0A}");
            // The version key is deleted from both HKLM and HKCU, including the copy under the
            // AppDataLow subtree in HKCU.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R25.1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD Activity Insights");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R25.1");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.1");

            // Deleting the {28B89EEF-9101-0000-...} entry below also removes the InstallLocation
            // value read in stage 1. The WOW6432Node entries are the 32-bit registry view on
            // 64-bit Windows, so they are separate keys from their 64-bit neighbours.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9101-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9101-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2EB5D1FD-A9D6-3949-BA74-FA43D2B3672E}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{048DA0BE-7852-391D-9BEE-D90A31DD746E}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5BF7551A-09A6-4BDD-AE1E-048104FB478C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9165B4AF-8BF4-37D6-882D-694B73603AED}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F67CF5AA-24B6-4904-A243-83D97FCEDF89}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{0FC454BE-3FA9-40A2-B5F1-C15B3CE740AA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F96ADB23-C383-463F-AEB6-B91CBD0F2898}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FD439F85-AD64-B3E5-9FC5-444AE8C8AF7B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\078E702D7936E7147BDD27B0BF5E983A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\58F934DF46DA5E3BF95C44A48E8CFAB7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101900001320FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101940801220FCF3A3907BD7");
            // Per-user installer data is keyed by the current user's SID. If GetCurrentUserSid
            // returns null or empty, string concatenation leaves an empty segment, so the next
            // four paths get a doubled backslash after UserData.
            string userSID = GetCurrentUserSid();
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSID + @"\Products\32BDA69F383CF364EA6B9BC1DBF08289");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSID + @"\Products\A1557FB56A90DDB4EAE1401840BF74C8");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSID + @"\Products\AA5FC76F6B4240942A34389DF7ECFD98");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSID + @"\Products\EB454CF09AF32A045B1F1CB5C37E04AA");
            // The same four packed codes used in the SID paths above are also deleted from the
            // current user's installer Products and Features keys.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\32BDA69F383CF364EA6B9BC1DBF08289");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\A1557FB56A90DDB4EAE1401840BF74C8");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\AA5FC76F6B4240942A34389DF7ECFD98");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\EB454CF09AF32A045B1F1CB5C37E04AA");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\32BDA69F383CF364EA6B9BC1DBF08289");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\A1557FB56A90DDB4EAE1401840BF74C8");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\AA5FC76F6B4240942A34389DF7ECFD98");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\EB454CF09AF32A045B1F1CB5C37E04AA");
            // These six keys are also deleted in the shared-components block. Here they run
            // whatever cleanSharedComponents is, so they are removed even when the caller turned
            // off shared cleanup.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4C72DDE18B3A1DF3D92E244E075BB220");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4317D712144F49B3A8BA3671C529829A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\EA8F68862FD8ACA4B89498C8F1C08EB0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4317D712144F49B3A8BA3671C529829A");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\EA8F68862FD8ACA4B89498C8F1C08EB0");

            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            }

            if (updateProgress != null)
            {
                updateProgress.Invoke(75);
            }

            // The per-user folder roots are read from the current user's Explorer Shell Folders
            // values. Each group below is skipped when its value is null or empty.
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            if (!string.IsNullOrEmpty(localAppData))
            {
                // Path.Combine appends the relative part to the root. For example,
                // C:\Users\x\AppData\Local combined with Autodesk\AutoCAD 2026 gives
                // C:\Users\x\AppData\Local\Autodesk\AutoCAD 2026.
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\AutoCAD 2026"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\ODIS\AutoCAD_2026"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\ODIS\AutoCAD_2026_-_简体中文_Simplified_Chinese"));
            }
            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Autodesk Save to Web and Mobile.bundle"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\AutoCAD 2026"));
            }
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            }

            if (updateProgress != null)
            {
                updateProgress.Invoke(85);
            }

            // Processes are killed a second time just before the Program Files folders are
            // deleted. This runs whatever cleanSharedComponents is. Unlike the shared block's
            // list, it leaves out AdskLicensingAgent.exe and AdskLicensingService.exe.
            KillProcess("AdskAccessCore.exe");
            KillProcess("AdskAccessUIHost.exe");
            KillProcess("ADPClientService.exe");
            KillProcess("AdskAccessServiceHost.exe");
            KillProcess("AdskAccessService.exe");
            KillProcess("AdskIdentityManager.exe");
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2026");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 15.01");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD 2026 - 简体中文 (Simplified Chinese)");
            // Only this release's XML file is deleted, not the whole CADManagerCtrlUtility folder;
            // CleanAutoCAD2027 lists its own file in that folder.
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD 2026.xml");
            DeleteDirectory(@"C:\Program Files\Autodesk\AutoCAD Activity Insights");
            DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            }

            // The method ends at 95 and never reports 100 itself.
            if (updateProgress != null)
            {
                updateProgress.Invoke(95);
            }
        }

        /// <summary>
        /// Removes the 2027 edition through the shared CleanRelease steps. Its names follow the
        /// releases before it: 2025 is R25.0 with product 8101 and 2026 is R25.1 with 9101, so 2027
        /// is R25.2 with A101 (as 2010 to 2012 went R18.0/8001, R18.1/9001, R18.2/A001). Component
        /// codes that cannot be derived that way are not listed.
        /// </summary>
        private void CleanAutoCAD2027(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Each property is filled with a collection initializer, which calls Add on a
            // collection the new ReleaseResidues instance must already hold. If a property is null
            // at that point, this line throws NullReferenceException. InstallDirs pairs a registry
            // key with the value name to read. UserDirs pairs a Shell Folders value name (the same
            // two that CleanAutoCAD2026 reads) with a path relative to that folder. The flag and
            // both callbacks are passed on unchanged. Unlike the 2026 method, no UPI2, WOW6432Node
            // or per-user installer keys are listed.
            CleanRelease(new ReleaseResidues
            {
                Name = "AutoCAD 2027",
                Processes = { "AcQMod.exe", "cer_service.exe", "GenuineService.exe" },
                InstallDirs = { (@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A101-0000-3102-CF3F3A09B77D}", "InstallLocation") },
                StartMenu = { @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD 2027 - 简体中文 (Simplified Chinese)" },
                Shortcuts = { @"C:\Users\Public\Desktop\AutoCAD 2027 - 简体中文 (Simplified Chinese).lnk", @"C:\Users\Public\Desktop\AutoCAD 2027.lnk" },
                ProgIds = { "acad.A101.804", "AutoCAD.Drawing.25", "AutoCADSheetSet.25", "AutoCADStandardsCheckFile.25", "AutoCADTemplate.25" },
                Products = { "FEE98B82101A00001320FCF3A3907BD7", "FEE98B82101A40801220FCF3A3907BD7" },
                MachineKeys =
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A101-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A101-0804-2102-CF3F3A09B77D}"
                },
                UserKeys = { @"SOFTWARE\Autodesk\AutoCAD\R25.2", @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.2" },
                UserDirs =
                {
                    ("Local AppData", @"Autodesk\AutoCAD 2027"),
                    ("Local AppData", @"Autodesk\ODIS\AutoCAD_2027"),
                    ("Local AppData", @"Autodesk\ODIS\AutoCAD_2027_-_简体中文_Simplified_Chinese"),
                    ("AppData", @"Autodesk\AutoCAD 2027")
                },
                DataDirs = { @"C:\ProgramData\Autodesk\AutoCAD 2027", @"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD 2027 - 简体中文 (Simplified Chinese)" },
                DataFiles = { @"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD 2027.xml" }
            }, cleanSharedComponents, updateProgress, logMessage);
        }
    }
}
