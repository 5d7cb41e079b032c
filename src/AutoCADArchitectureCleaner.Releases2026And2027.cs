/*
 * Holds the clean-up routines for the 2026 and 2027 releases, as part of the partial cleaner
 * class. The 2026 method writes out every step inline. It reads the install paths from the
 * registry, then deletes the program folders, shortcuts, file associations, machine and per-user
 * registry keys, Windows Installer records, profile folders and program data, and reports progress
 * in fixed steps. The 2027 method only fills a ReleaseResidues description of the same kinds of
 * items and hands it to CleanRelease with the callbacks. In both, each registry value has to be
 * read before the key holding it is deleted.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    public partial class AutoCADArchitectureCleaner : ICleaner
    {
        /// <summary>
        /// Every callback use below is null-guarded, so either delegate may be null at run time
        /// even though the parameter types are not nullable.
        /// </summary>
        private void CleanAutoCADArchitecture2026(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Any exception here skips every remaining step. The catch below logs it and still
            // reports 100, so the caller always sees completion.
            try
            {
                // The explicit null test has the same effect as the ?.Invoke form used on the
                // later lines.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Architecture 2026");
                // Progress rises in fixed steps from 10 to 100, and each step reports only after
                // its deletions and log line.
                updateProgress?.Invoke(10);
                
                // 软件安装目录
                string installLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9104-0000-3102-CF3F3A09B77D}", "InstallLocation", logMessage);
                // A missing or empty value skips the delete, and a path that IsRootDirectory
                // reports as a root is never passed to DeleteDirectory.
                if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation))
                {
                    // InstallLocation comes from the 9104-0000 uninstall entry, and the
                    // uninstallKeys loop further down deletes that entry. This read and delete
                    // must therefore stay ahead of that loop.
                    DeleteDirectory(installLocation);
                }

                // 软件安装的公共文档目录
                string allUsersRootFolder = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R25.1\ACAD-9104:804", "AllUsersRootFolder", logMessage);
                // AllUsersRootFolder sits under R25.1, which the installLocationKeys loop deletes
                // later. Like the first path, it has to be read before that loop runs.
                if (!string.IsNullOrEmpty(allUsersRootFolder) && !IsRootDirectory(allUsersRootFolder))
                {
                    // This path is guarded on its own, so a missing or root InstallLocation does
                    // not stop this delete, and the reverse holds too.
                    DeleteDirectory(allUsersRootFolder);
                }

                // Logged only when the registry value was found; the public documents folder
                // deleted above is not reported separately.
                if (!string.IsNullOrEmpty(installLocation)) logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installLocation}");
                // Progress reaches 20 even when both install paths were missing and nothing was
                // deleted.
                updateProgress?.Invoke(20);

                // 开始菜单相关信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2026 - 简体中文 (Simplified Chinese)");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                updateProgress?.Invoke(30);

                // 桌面软件图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2026 (美国公制) - 简体中文 (Simplified Chinese).lnk");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                updateProgress?.Invoke(40);

                // 文件和文件打开方式关联残留
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.9104.804");
                // The 2025 method and the 2027 ProgIds list remove this same AutoCAD.Drawing.25
                // key, so cleaning any one of these releases removes the association for all
                // three.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.25");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");
                updateProgress?.Invoke(50);

                // 软件主程序安装的注册表信息
                string[] mainProgramKeys = {
                    @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Classes\Installer\Products\4C72DDE18B3A1DF3D92E244E075BB220",
                    @"SOFTWARE\Classes\Installer\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                    @"SOFTWARE\Classes\Installer\Products\58F934DF46DA5E3BF95C44A48E8CFAB7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401900001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401940801220FCF3A3907BD7"
                };
                // These six packed product codes are the same ones removed under UserData\S-1-5-18
                // further down; keep both lists in step.
                foreach (string key in mainProgramKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                updateProgress?.Invoke(60);

                // 软件安装位置的注册表信息
                string[] installLocationKeys = {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.1",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\88",
                    @"SOFTWARE\Autodesk\SharedComponents\2026",
                    @"SOFTWARE\Autodesk\UPI2\{01EB3468-2003-4693-81CC-EA0512086F8E}",
                    @"SOFTWARE\Autodesk\UPI2\{0E061F8A-C71D-36DB-947A-03136C3BCA42}",
                    @"SOFTWARE\Autodesk\UPI2\{0F113427-2747-30B7-B810-9EF42BF5B6B3}",
                    @"SOFTWARE\Autodesk\UPI2\{25C9803C-B33C-3955-99C9-2E4CB9CCD19C}",
                    @"SOFTWARE\Autodesk\UPI2\{3553E4D0-8FA8-3C6B-8B2E-3BE41D857620}",
                    @"SOFTWARE\Autodesk\UPI2\{6215A5C8-CDD9-478C-B699-67FCF4E898BF}",
                    @"SOFTWARE\Autodesk\UPI2\{7C73D8D7-D3E2-4E7C-B506-7B3596130867}",
                    @"SOFTWARE\Autodesk\UPI2\{853DDF59-280A-3FC4-87BC-DB09F904C55C}",
                    @"SOFTWARE\Autodesk\UPI2\{8AA5FF63-1159-355E-A9D7-7EDC014D84EB}",
                    @"SOFTWARE\Autodesk\UPI2\{8E5A971C-6931-3668-8BCE-CC2E8723ADA7}",
                    @"SOFTWARE\Autodesk\UPI2\{9D45D2AB-F89B-3F4A-AC91-56733590CF68}",
                    @"SOFTWARE\Autodesk\UPI2\{A5A0DDE0-50E0-348F-90C3-B5A9435D0B3A}",
                    @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}",
                    @"SOFTWARE\Autodesk\UPI2\{E5F61A17-9FD7-3BEA-A6D4-DA4BCB9B289C}",
                    @"SOFTWARE\Autodesk\UPI2\{E77690A2-67CD-3E23-A280-3CFB0CA17862}",
                    @"SOFTWARE\Autodesk\UPI2\{ECAABD9F-3FE7-38D7-A744-8A6E2ADDD1D3}",
                    @"SOFTWARE\Autodesk\UPI2\{EE416C38-820F-4BAA-A229-3F4692AF0455}"
                };
                // R25.1 is the parent of the ACAD-9104:804 key read at the start.
                // SharedComponents\2026 and the UPI2 entries are also removed here, whatever
                // cleanSharedComponents says.
                foreach (string key in installLocationKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // Per-user copies of the R25.1 and Content Browser 88 keys removed from HKLM
                // above.
                string[] currentUserKeys = {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.1",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\88",
                    @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.1"
                };
                // The same version keys are deleted from the current user's hive, together with
                // the AppDataLow copy that low-integrity processes write to.
                foreach (string key in currentUserKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                // SID of the account this process runs under, which is also the account HKCU
                // refers to here. An empty value skips the per-user UserData keys below.
                string currentUser = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // This list holds the 9104-0000 entry read for installLocation, so the
                // install-path read above must come first. The Autodesk Identity Manager entry is
                // deleted here whether or not the shared-component step runs.
                string[] uninstallKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0D895605-0000-0030-0002-1033C83E64F9}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0D895605-9104-0000-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9104-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9104-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9104-0804-3103-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9104-0804-6102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5BF7551A-09A6-4BDD-AE1E-048104FB478C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F67CF5AA-24B6-4904-A243-83D97FCEDF89}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager"
                };
                foreach (string key in uninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // These 32-bit uninstall entries are addressed through their WOW6432Node path
                // under HKLM.
                string[] uninstallKeys32 = {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{AC59A6C2-130B-3B80-8682-EFCC01CBE970}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C876BD9A-461F-3758-87A5-5C30B6A235DA}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FCED0DD0-5D92-3D14-827E-B588F156AB0A}"
                };
                foreach (string key in uninstallKeys32)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // S-1-5-18 is the LocalSystem SID, under which Windows Installer keeps the records
                // of per-machine installs.
                string[] systemUserKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\58F934DF46DA5E3BF95C44A48E8CFAB7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401900001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401940801220FCF3A3907BD7"
                };
                foreach (string key in systemUserKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // With an empty SID the interpolation below would produce UserData\\Products\...
                // with no user segment, so the whole block is skipped.
                if (!string.IsNullOrEmpty(currentUser))
                {
                    // These four codes match the HKCU Installer Products and Features lists below;
                    // a product added to one list belongs in all three.
                    string[] currentUserProductKeys = {
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUser}\Products\32BDA69F383CF364EA6B9BC1DBF08289",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUser}\Products\A1557FB56A90DDB4EAE1401840BF74C8",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUser}\Products\AA5FC76F6B4240942A34389DF7ECFD98",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUser}\Products\EB454CF09AF32A045B1F1CB5C37E04AA"
                    };
                    // These per-user records are still stored under HKLM, keyed by the SID. That
                    // is why the hive here is LocalMachine even though the data belongs to the
                    // current account.
                    foreach (string key in currentUserProductKeys)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, key);
                    }
                }

                string[] installerProductKeys = {
                    @"SOFTWARE\Microsoft\Installer\Products\32BDA69F383CF364EA6B9BC1DBF08289",
                    @"SOFTWARE\Microsoft\Installer\Products\A1557FB56A90DDB4EAE1401840BF74C8",
                    @"SOFTWARE\Microsoft\Installer\Products\AA5FC76F6B4240942A34389DF7ECFD98",
                    @"SOFTWARE\Microsoft\Installer\Products\EB454CF09AF32A045B1F1CB5C37E04AA"
                };
                // Per-user installer registration lives under HKCU, unlike the HKLM
                // Installer\Products keys above.
                foreach (string key in installerProductKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                string[] installerFeatureKeys = {
                    @"SOFTWARE\Microsoft\Installer\Features\32BDA69F383CF364EA6B9BC1DBF08289",
                    @"SOFTWARE\Microsoft\Installer\Features\A1557FB56A90DDB4EAE1401840BF74C8",
                    @"SOFTWARE\Microsoft\Installer\Features\AA5FC76F6B4240942A34389DF7ECFD98",
                    @"SOFTWARE\Microsoft\Installer\Features\EB454CF09AF32A045B1F1CB5C37E04AA"
                };
                foreach (string key in installerFeatureKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                // The log line and progress 70 are reached only if every registry delete above
                // returned without throwing.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                updateProgress?.Invoke(70);

                // 软件用户配置信息文件
                KillProcess("GenuineService.exe");
                // Shell Folders holds the current account's resolved folder paths, so only the
                // running user's profile is cleaned. GenuineService.exe is killed just before, so
                // it holds no file in these folders open.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // AppData is the roaming profile folder, kept apart from Local AppData. Only the
                // ACA 2026 folder is removed from it.
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // "?? string.Empty" keeps a missing Shell Folders value from reaching
                // Path.Combine, which throws on null and would otherwise abort all later steps.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk", "ACA 2026"));
                // AutoCAD-OpenInDesktop and Genuine Autodesk Service carry no edition in their
                // names. The 2024 and 2025 methods delete the same folders, while the 2027
                // UserDirs list leaves them out.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk", "AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk", "Genuine Autodesk Service"));
                // ODIS keeps one folder per product name, so both the AutoCAD 2026 and the
                // Architecture 2026 folders are removed.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk", "ODIS", "AutoCAD 2026"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk", "ODIS", "AutoCAD_Architecture_2026_-_简体中文_Simplified_Chinese"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, "Autodesk", "ACA 2026"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                updateProgress?.Invoke(80);

                // 程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\ACA 2026");
                // This folder is shared across editions, and the 2024 and 2025 methods delete it
                // as well.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                // The coordinate-system version must match the release: 15.00 for 2025 and 15.01
                // here.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 15.01");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Architecture 2026 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager\1.3.1.2");
                // The AppManager and FeaturedApps bundles are deleted by the 2024 and 2025 methods
                // too, so they go whichever of these editions is cleaned.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                // 90 is reported before the public documents folder is removed, so that folder has
                // no log line of its own.
                updateProgress?.Invoke(90);

                // 源替代文件
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD_Architecture_2026_-_简体中文_Simplified_Chinese");
                // The 95 step has no log line of its own.
                updateProgress?.Invoke(95);

                // 共享组件清理
                if (cleanSharedComponents)
                {
                    // This line is logged before the inner try, so it appears even when the first
                    // shared step fails.
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理2026版本共享组件");
                    // Has its own catch, so a failure in the shared components gets its own log
                    // line and the outer catch message is not used; progress still reaches 100
                    // afterwards.
                    try
                    {
                        // For each component, the service is stopped and its processes ended
                        // before its registry keys and folders are removed.
                        StopService("Autodesk Access Service Host");
                        // Killed after StopService, so any process still running outside the
                        // service is ended too, before its folders are deleted.
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("AdskIdentityManager.exe");

                        // ODIS and the UPI2 key here are machine-wide, which is why they fall
                        // under the shared-component option instead of the release clean-up.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        // The 2024 method also deletes this uninstall entry in its normal steps,
                        // not only under the shared option.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");

                        // These folders are deleted only after all the Access and Identity Manager
                        // processes above have been ended.
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");

                        // The licensing service and agent are stopped only just before the
                        // AdskLicensing folders are deleted.
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");

                        // AdskLicensing lives under the 32-bit Common Files folder, while its
                        // service data is under ProgramData. Both are removed after the agent is
                        // killed.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理2026版本共享组件");
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged, and any shared steps after the failing one
                        // are skipped.
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }

                // Reached whether or not shared components were cleaned, including after the inner
                // catch.
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // Progress is forced to 100 here too, so a failed run ends in the same state as a
                // finished one.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Architecture 2026 异常：{ex.Message}");
                updateProgress?.Invoke(100);
            }
        }

        /// <summary>
        /// Removes the 2027 release through the shared CleanRelease steps. Its names follow 2025 and
        /// 2026: R25.0/8104 and R25.1/9104 give R25.2/A104, and Content Browser 87 and 88 give 89.
        /// Component codes that cannot be derived that way are not listed.
        /// </summary>
        private void CleanAutoCADArchitecture2027(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The residues are passed as data, and the second argument is cleanSharedComponents,
            // ahead of the callbacks. Products are packed codes without a path, while 2026 lists
            // full key paths. Their release digit follows 2025 and 2026: FEE98B824018 and 4019
            // give 401A. InstallDirs pairs a key with a value name, and UserDirs pairs a Shell
            // Folders value name with a relative path. The first InstallDirs key also appears in
            // MachineKeys, so CleanRelease has to read InstallDirs before it deletes MachineKeys.
            CleanRelease(new ReleaseResidues
            {
                Name = "AutoCAD Architecture 2027",
                Processes = { "GenuineService.exe" },
                InstallDirs =
                {
                    (@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A104-0000-3102-CF3F3A09B77D}", "InstallLocation"),
                    (@"SOFTWARE\Autodesk\AutoCAD\R25.2\ACAD-A104:804", "AllUsersRootFolder")
                },
                StartMenu = { @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2027 - 简体中文 (Simplified Chinese)" },
                Shortcuts = { @"C:\Users\Public\Desktop\AutoCAD Architecture 2027 (美国公制) - 简体中文 (Simplified Chinese).lnk" },
                ProgIds = { "acad.A104.804", "AutoCAD.Drawing.25" },
                Products = { "FEE98B82401A00001320FCF3A3907BD7", "FEE98B82401A40801220FCF3A3907BD7" },
                MachineKeys =
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.2",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\89",
                    @"SOFTWARE\Autodesk\SharedComponents\2027",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A104-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-A104-0804-2102-CF3F3A09B77D}"
                },
                UserKeys = { @"SOFTWARE\Autodesk\AutoCAD\R25.2", @"SOFTWARE\Autodesk\Autodesk Content Browser\89", @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.2" },
                UserDirs =
                {
                    ("Local AppData", @"Autodesk\ACA 2027"),
                    ("Local AppData", @"Autodesk\ODIS\AutoCAD 2027"),
                    ("Local AppData", @"Autodesk\ODIS\AutoCAD_Architecture_2027_-_简体中文_Simplified_Chinese"),
                    ("AppData", @"Autodesk\ACA 2027")
                },
                DataDirs =
                {
                    @"C:\ProgramData\Autodesk\ACA 2027",
                    @"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Architecture 2027 - 简体中文 (Simplified Chinese)",
                    @"C:\Users\Public\Documents\Autodesk\AutoCAD_Architecture_2027_-_简体中文_Simplified_Chinese"
                }
            }, cleanSharedComponents, updateProgress, logMessage);
        }

    }
}
