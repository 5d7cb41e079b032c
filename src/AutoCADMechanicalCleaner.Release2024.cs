/*
 * Removes leftovers of the 2024 Mechanical release from one machine in a fixed order: the install
 * folder read from the registry, Start menu and desktop entries, file-opening, installer,
 * uninstall and per-user registry keys, per-user and machine-wide data folders, and optionally
 * shared sign-in and licensing components. The single method does no deletion itself; it drives
 * helpers on the partial class for registry reads, service and process stops, and key, file and
 * folder removal. Both callbacks are optional, and progress rises in fixed steps, reaching 100 on
 * the success path and in the outer catch alike.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Diagnostics;

namespace Norreren
{
    // AutoCAD Mechanical系列清理器
    public partial class AutoCADMechanicalCleaner : ICleaner
    {
        // 清理AutoCAD Mechanical 2024
        private void CleanAutoCADMechanical2024(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer try turns any exception thrown by a step below into one log line and a
            // final progress of 100; every step after the one that threw is skipped, so an early
            // registry failure leaves all later folders in place.
            try
            {
                // Every callback use is guarded by a null check, so either delegate may be passed
                // as null and the run proceeds without logging or progress.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Mechanical 2024", DateTime.Now));

                // Progress 10 is reported before anything is deleted, so a caller sees the run has
                // started even if the first registry read is slow or fails.
                if (updateProgress != null)
                    updateProgress(10);

                // 清理软件安装目录
                string cadLocation = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\AutoCAD\\R24.3\\ACAD-7105:804", "AcadLocation", logMessage);
                // The install folder is removed only when the registry value is non-empty and
                // IsRootDirectory rejects it as a drive root; an empty or missing value skips
                // deletion rather than passing an empty path on.
                if (!string.IsNullOrEmpty(cadLocation) && !IsRootDirectory(cadLocation))
                {
                    DeleteDirectory(cadLocation);
                }

                if (!string.IsNullOrEmpty(cadLocation) && logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, cadLocation));

                if (updateProgress != null)
                    updateProgress(20);

                // 清理开始菜单
                string mechanicalMenuPath = Path.Combine("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs", 
                    "AutoCAD Mechanical 2024 - 简体中文 (Simplified Chinese)");
                // The Start menu folder uses a fixed all-users path on drive C rather than one
                // read from the registry.
                DeleteDirectory(mechanicalMenuPath);

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));

                if (updateProgress != null)
                    updateProgress(30);

                // 清理桌面快捷方式
                string desktopPath = Path.Combine("C:\\Users\\Public\\Desktop", 
                    "AutoCAD Mechanical 2024 - 简体中文 (Simplified Chinese).lnk");
                // Only the shortcut on the public desktop is removed; per-user desktops are not
                // touched here.
                DeleteFile(desktopPath);

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));

                if (updateProgress != null)
                    updateProgress(40);

                // 清理文件关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.7105.804");
                // Both ClassesRoot keys are deleted as one step, and only then is the
                // file-association log line written.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.24");

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理文件文件打开方式关联残留", DateTime.Now));

                if (updateProgress != null)
                    updateProgress(50);

                // 清理主程序关联注册表
                string[] mainProductKeys = {
                    "SOFTWARE\\Classes\\Installer\\Products\\15546C8F628A58146999AF3C67167ABE",
                    "SOFTWARE\\Classes\\Installer\\Products\\92C8B214CB1F19730AAB94A0050277AF",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82501700001320FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82501700001420FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82501740801220FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82501740801520FCF3A3907BD7"
                };

                // Each key is deleted independently in array order; the next key is attempted only
                // if the previous call returns rather than throws.
                foreach (string key in mainProductKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));

                if (updateProgress != null)
                    updateProgress(60);

                // 清理安装注册表
                string[] installKeys = {
                    "SOFTWARE\\Autodesk\\AutoCAD\\R24.3",
                    "SOFTWARE\\Autodesk\\AutoCAD Activity Insights",
                    "SOFTWARE\\Autodesk\\AutoCAD Mechanical 2024 Shared",
                    "SOFTWARE\\Autodesk\\Inventor Interoperability\\RegistryVersion28.0",
                    "SOFTWARE\\Autodesk\\ObjectDBX\\R24.3",
                    "SOFTWARE\\Autodesk\\RealDWGShared\\R24.3",
                    "SOFTWARE\\Autodesk\\VaultQualified 2014",
                    "SOFTWARE\\Autodesk\\UPI2\\{1368F7AA-10D8-43D9-84CF-A5BDACFD5562}",
                    "SOFTWARE\\Autodesk\\UPI2\\{1A01B04D-079B-3767-8689-D3299ACA21C0}",
                    "SOFTWARE\\Autodesk\\UPI2\\{26351FFB-6EAC-375F-9AC3-1EBBDBEE9336}",
                    "SOFTWARE\\Autodesk\\UPI2\\{675CBBDF-06FA-3AAD-94B6-B4991992B67D}",
                    "SOFTWARE\\Autodesk\\UPI2\\{75C13EA7-ABBF-402D-B275-2CDB7CFF4850}",
                    "SOFTWARE\\Autodesk\\UPI2\\{928A7A5B-2EF5-4011-9135-4B357F2E9323}",
                    "SOFTWARE\\Autodesk\\UPI2\\{9B9FD18B-898E-39FB-B5EF-4644740FC314}",
                    "SOFTWARE\\Autodesk\\UPI2\\{A810452D-3918-405E-9AFE-30D52FC9219F}",
                    "SOFTWARE\\Autodesk\\UPI2\\{B3CA6FA7-3041-3390-AEB3-18F9FB78DBFE}",
                    "SOFTWARE\\Autodesk\\UPI2\\{B6457ED6-5B90-3E10-B8B6-D2C3CA009C62}",
                    "SOFTWARE\\Autodesk\\UPI2\\{C345C879-3CEE-31D4-A57A-E0A80CAB5073}",
                    "SOFTWARE\\Autodesk\\UPI2\\{D3760687-233A-3F71-B822-1689E819AEDB}",
                    "SOFTWARE\\Autodesk\\UPI2\\{DBA3CDDA-69E7-3874-A725-567354E78B94}",
                    "SOFTWARE\\Autodesk\\UPI2\\{E7D54E4A-B94E-4291-AC94-90A4FB001F92}",
                    "SOFTWARE\\Autodesk\\UPI2\\{E9DA81DE-F1CC-3690-81BA-F3712B2DAE2D}",
                    "SOFTWARE\\Autodesk\\UPI2\\{ECAABD9F-3FE7-38D7-A744-8A6E2ADDD1D3}",
                    "SOFTWARE\\Autodesk\\UPI2\\{EF598DA0-0FE5-4445-9E01-F47591271944}"
                };

                // These are machine-wide settings keys under the LocalMachine hive, removed before
                // the per-user copies that follow.
                foreach (string key in installKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // Several of these relative paths also appear in the LocalMachine list above; here
                // they are resolved under CurrentUser, so only the profile running this process is
                // cleaned.
                string[] currentUserKeys = {
                    "SOFTWARE\\Autodesk\\AutoCAD\\R24.3",
                    "SOFTWARE\\Autodesk\\Autodesk Mechanical\\Desktop\\28",
                    "SOFTWARE\\Autodesk\\Inventor Interoperability\\RegistryVersion28.0",
                    "SOFTWARE\\AppDataLow\\Software\\Autodesk\\AutoCAD\\R24.3"
                };

                // The CurrentUser deletions come before the uninstall entries, so an exception
                // here also leaves those entries in place.
                foreach (string key in currentUserKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                // 清理卸载注册表
                string[] uninstallKeys = {
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-7105-0000-3102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-7105-0000-4102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-7105-0804-2102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-7105-0804-5102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{412B8C29-F1BC-3791-A0BA-490A502077FA}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{569F1BA0-283D-3CA4-9FBE-9D09CA7724D9}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{AC9D2EAD-0DA0-4E0B-8672-546F5B1E6E73}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{E03EC70C-079C-4B5D-86D1-75759A46ED71}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{F8C64551-A826-4185-9699-FAC37661A7EB}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\AutoCAD Mechanical 2024 - 简体中文 (Simplified Chinese)"
                };

                // Nine of the ten entries are named by GUID and the last by the display name, so
                // all ten are deleted as plain key paths.
                foreach (string key in uninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // The WOW6432Node segment is written into the path itself, so these entries are
                // addressed separately from the native uninstall list above.
                string[] wow64Keys = {
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{00A2237F-C1A4-4498-8B21-24CA66D8C756}",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8ECA94E8-BB0D-4E0C-AD18-817EA930E700}"
                };

                foreach (string key in wow64Keys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // 清理程序数据关联数据库
                string[] installerKeys = {
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\15546C8F628A58146999AF3C67167ABE",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\92C8B214CB1F19730AAB94A0050277AF",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82501700001320FCF3A3907BD7",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82501700001420FCF3A3907BD7",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82501740801220FCF3A3907BD7",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82501740801520FCF3A3907BD7"
                };

                // The six packed codes are the same ones deleted from Classes\Installer\Products
                // earlier; this pass removes the copies under the S-1-5-18 (LocalSystem) UserData
                // branch.
                foreach (string key in installerKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                string[] currentUserInstallerKeys = {
                    "SOFTWARE\\Microsoft\\Installer\\Products\\8E49ACE8D0BBC0E4DA8118E79A037E00",
                    "SOFTWARE\\Microsoft\\Installer\\Products\\C07CE30EC970D5B4681D5757A964DE17",
                    "SOFTWARE\\Microsoft\\Installer\\Products\\DAE2D9CA0AD0B0E4682745F6B5E1E637",
                    "SOFTWARE\\Microsoft\\Installer\\Products\\F7322A004A1C8944B81242AC668D7C65"
                };

                // These four per-user Products codes reappear in the Features list below, so each
                // code is removed from both branches.
                foreach (string key in currentUserInstallerKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                string[] currentUserFeatureKeys = {
                    "SOFTWARE\\Microsoft\\Installer\\Features\\8E49ACE8D0BBC0E4DA8118E79A037E00",
                    "SOFTWARE\\Microsoft\\Installer\\Features\\C07CE30EC970D5B4681D5757A964DE17",
                    "SOFTWARE\\Microsoft\\Installer\\Features\\DAE2D9CA0AD0B0E4682745F6B5E1E637",
                    "SOFTWARE\\Microsoft\\Installer\\Features\\F7322A004A1C8944B81242AC668D7C65"
                };

                // The Features entries are deleted after their Products entries, using the same
                // four codes in the same order.
                foreach (string key in currentUserFeatureKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                // One log line and progress 70 cover every registry pass since the previous step.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));

                if (updateProgress != null)
                    updateProgress(70);

                // 清理软件用户配置信息文件
                KillProcess("GenuineService.exe");
                // The processes are stopped before the profile and program folders below are
                // deleted, because files a running process holds open can block deletion.
                KillProcess("AcEventSync.exe");
                KillProcess("AcQMod.exe");

                // Both profile folders are read from the current user's Shell Folders key instead
                // of being built from a user name; the ?? in the calls below covers a null result.
                string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "Local AppData", logMessage);
                string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "AppData", logMessage);

                // 清理本地应用数据路径下的软件残留
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, "Autodesk\\AutoCAD Mechanical 2024"));
                // The ?? string.Empty keeps Path.Combine from throwing ArgumentNullException when
                // a profile folder could not be read.
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, "Autodesk\\AutoCAD Mechanical 2024 Language Pack - 简体中文 (Simplified Chinese)"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, "Autodesk\\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, "Autodesk\\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, "Autodesk\\ODIS\\AutoCAD_2024"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, "Autodesk\\ODIS\\AutoCAD_Mechanical_2024_-_简体中文_Simplified_Chinese"));

                // 清理应用数据路径下的软件残留
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, "Autodesk\\AutoCAD Mechanical 2024"));
                // The roaming AppData folder gets only two removals, both for this release's
                // product and interoperability folders.
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, "Autodesk\\Inventor Interoperability 2024"));

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));

                if (updateProgress != null)
                    updateProgress(80);

                // 清理程序数据残留文件
                DeleteDirectory("C:\\ProgramData\\Autodesk\\AutoCAD Mechanical 2024");
                // A single XML settings file is removed instead of its folder, so the other
                // entries in CADManagerCtrlUtility stay.
                DeleteFile("C:\\ProgramData\\Autodesk\\CADManagerCtrlUtility\\AutoCAD Mechanical 2024.xml");
                // These ProgramData folders are machine-wide, so unlike the profile folders above
                // they are removed for all users at once.
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Genuine Autodesk Service");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Geospatial Coordinate Systems 14.10");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Uninstallers\\Autodesk AutoCAD Mechanical 2024 - 简体中文 (Simplified Chinese)");

                // 清理主程序安装数据
                DeleteDirectory("C:\\Program Files\\Autodesk\\AutoCAD Activity Insights");
                // These folders sit under both Program Files and Program Files (x86), covering
                // 64-bit and 32-bit shared components.
                DeleteDirectory("C:\\Program Files\\Autodesk\\Genuine Service");
                DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Interoperability Engine Manager");
                DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Inventor Interoperability 2024");
                DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\RealDWG Shared 2024");
                DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\ApplicationPlugins\\Autodesk AppManager.bundle");
                DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\ApplicationPlugins\\Autodesk FeaturedApps.bundle");

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));

                if (updateProgress != null)
                    updateProgress(90);

                // 清理软件模型库文件
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\AutoCAD Mechanical 2024");

                // Progress stops at 95 here, leaving the last step to the optional
                // shared-component pass or the final report.
                if (updateProgress != null)
                    updateProgress(95);

                // 清理共享组件（按CAD版本）
                if (cleanSharedComponents)
                {
                    // The shared pass runs only when cleanSharedComponents is true; otherwise
                    // progress goes straight from 95 to 100.
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2024版本共享组件", DateTime.Now));

                    // The inner try keeps a shared-component failure from reaching the outer
                    // catch, so that failure gets its own log line, the outer error line is not
                    // written, and progress still reaches 100.
                    try
                    {
                        // The service is stopped before its processes are killed, so the process
                        // kills below follow the service stop.
                        StopService("Autodesk Access Service Host");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("AdskIdentityManager.exe");

                        // Registry entries are removed only after every related process has been
                        // killed above.
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\ODIS");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Identity Manager");

                        // The program folder is deleted last in this group, after its service and
                        // processes have been stopped.
                        DeleteDirectory("C:\\Program Files\\Autodesk\\AdODIS");
                        
                        // The licensing service and agent get the same stop-then-kill order before
                        // their two folders are deleted.
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");

                        // One folder is under the x86 Common Files tree and the other under
                        // ProgramData, and both are removed.
                        DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\AdskLicensing");
                        DeleteDirectory("C:\\ProgramData\\Autodesk\\AdskLicensingService");

                        // This line is written only if every shared step completed without
                        // throwing.
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 已清理2024版本共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }

                // Final progress on the success path, reached whether or not the shared pass ran
                // or failed inside its own try.
                if (updateProgress != null)
                    updateProgress(100);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the stack trace is not.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Mechanical 2024 异常：{1}", DateTime.Now, ex.Message));
                
                // Reporting 100 here means a caller watching for completion also sees it after a
                // failure, so progress alone does not tell success from failure.
                if (updateProgress != null)
                    updateProgress(100);
            }
        }
    }
}
