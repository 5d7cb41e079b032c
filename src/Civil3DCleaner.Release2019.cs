/*
 * Removes what a Civil 3D 2019 Simplified Chinese installation leaves on a Windows machine:
 * install folders found through the registry, Start menu and public desktop shortcuts, class,
 * installer and uninstall registry keys, per-user settings folders, and program data folders. It
 * is one partial piece of Civil3DCleaner and relies on helpers of that class that are not in this
 * file: GetRegistryValue, IsRootDirectory, DeleteDirectory, DeleteFile, DeleteRegistryKey and
 * KillProcess. Work runs as a fixed sequence of stages, each ending with a timestamped log line
 * and a progress step of ten, from 10 up to 100. The cleanSharedComponents flag decides whether
 * Desktop App, Sync and ApplicationPlugins items are removed as well.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class Civil3DCleaner : ICleaner
    {
        /// <summary>
        /// Both delegates are optional: every call is guarded by a null check, so passing null only
        /// silences logging or progress. The whole run sits in one try block, so the first
        /// exception skips every later stage, and the catch still reports 100 so a caller's
        /// progress display reaches its end.
        /// </summary>
        private void CleanCivil3D2019(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            try
            {
                if (logMessage != null)
                {
                    // Every log line starts with the current time in the form [HH:mm:ss], for
                    // example [14:05:09], followed by the stage text.
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Civil3D 2019", DateTime.Now));
                }
                if (updateProgress != null)
                {
                    updateProgress(10);
                }

                // The install folder is read from the registry instead of being assumed, so a
                // custom install location is still found; the value is checked below before
                // anything is deleted.
                string acadLocation = GetRegistryValue(
                    RegistryHive.LocalMachine,
                    "SOFTWARE\\Autodesk\\AutoCAD\\R23.0\\ACAD-2000:804",
                    "AcadLocation", logMessage);
                // A null or empty value skips deletion, and so does a value for which
                // IsRootDirectory returns true, which keeps such a path away from DeleteDirectory.
                if (!string.IsNullOrEmpty(acadLocation))
                {
                    if (!IsRootDirectory(acadLocation))
                    {
                        DeleteDirectory(acadLocation);
                        if (logMessage != null)
                        {
                            logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, acadLocation));
                        }
                    }
                }

                // Same lookup-and-guard pattern for the two ReCap products, but these deletions
                // get no log line of their own; only the progress step to 20 marks them done.
                string reCap360Location = GetRegistryValue(
                    RegistryHive.LocalMachine,
                    "SOFTWARE\\Autodesk\\Autodesk ReCap 360\\R5.0\\ProductSpecific",
                    "InstallLocation", logMessage);
                if (!string.IsNullOrEmpty(reCap360Location))
                {
                    if (!IsRootDirectory(reCap360Location))
                    {
                        DeleteDirectory(reCap360Location);
                    }
                }

                string reCapPhotoLocation = GetRegistryValue(
                    RegistryHive.LocalMachine,
                    "SOFTWARE\\Autodesk\\Autodesk ReCap Photo\\R1.0\\ProductSpecific",
                    "InstallLocation", logMessage);
                if (!string.IsNullOrEmpty(reCapPhotoLocation))
                {
                    if (!IsRootDirectory(reCapPhotoLocation))
                    {
                        DeleteDirectory(reCapPhotoLocation);
                    }
                }

                if (updateProgress != null)
                {
                    updateProgress(20);
                }

                // From here on the paths are fixed absolute locations on drive C, not read from
                // the registry, so each is attempted whether or not the product was installed
                // there; DeleteFile handles the single .lnk shortcut and DeleteDirectory the
                // folders.
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk Civil 3D 2019 - 简体中文 (Simplified Chinese)");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk 桌面应用程序");
                DeleteFile("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk Subassembly Composer 2019.lnk");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk ReCap");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk ReCap Photo");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(30);
                }
                // Only shortcuts on the all-users Public desktop are removed; no per-user desktop
                // is touched in this method.
                DeleteFile("C:\\Users\\Public\\Desktop\\Civil 3D 2019 - 简体中文公制 (Simplified Chinese Metric).lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk ReCap Photo.lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk ReCap.lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk 桌面应用程序.lnk");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(40);
                }

                // Two top-level keys under HKEY_CLASSES_ROOT; the log line that follows describes
                // this stage as file open-with association cleanup.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.2000.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.23");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理文件打开方式关联残留", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(50);
                }

                // Each string is already a full subkey path under HKEY_LOCAL_MACHINE, so the loop
                // passes it to DeleteRegistryKey unchanged.
                string[] productCodes = new string[]
                {
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82000200001020FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82000200001320FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82000240801120FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82000240801220FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82100200001020FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82100240801120FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82200200001020FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82200240801120FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82400200001420FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82400200001520FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82400240801420FCF3A3907BD7"
                };

                foreach (string productCode in productCodes)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, productCode);
                }
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(60);
                }

                // Vendor configuration keys under HKEY_LOCAL_MACHINE\SOFTWARE\Autodesk; the loop
                // below filters one of them by the shared-components flag.
                string[] softwareKeys = new string[]
                {
                    "SOFTWARE\\Autodesk\\AutoCAD\\R23.0",
                    "SOFTWARE\\Autodesk\\Autodesk Civil 3D 2019 - 简体中文 (Simplified Chinese)",
                    "SOFTWARE\\Autodesk\\Autodesk Desktop App",
                    "SOFTWARE\\Autodesk\\Autodesk ReCap 360",
                    "SOFTWARE\\Autodesk\\Autodesk ReCap Photo",
                    "SOFTWARE\\Autodesk\\Civil View\\Exporter for Civil 3D 2019",
                    "SOFTWARE\\Autodesk\\Inventor Server for AutoCAD 2019"
                };

                foreach (string key in softwareKeys)
                {
                    // When cleanSharedComponents is false the EndsWith test skips only
                    // "SOFTWARE\\Autodesk\\Autodesk Desktop App", the single entry in this array
                    // ending in "\\Autodesk Desktop App"; the other six keys are deleted either
                    // way.
                    if (!cleanSharedComponents && key.EndsWith("\\Autodesk Desktop App")) continue;
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // These are bare braced identifiers; the loop prepends the UPI2 parent path, so
                // the first becomes
                // "SOFTWARE\\Autodesk\\UPI2\\{0E4FA9C0-0000-1033-0102-1B3A7F15D307}".
                string[] upiKeys = new string[]
                {
                    "{0E4FA9C0-0000-1033-0102-1B3A7F15D307}",
                    "{28B89EEF-2000-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-2000-0000-3102-CF3F3A09B77D}",
                    "{28B89EEF-2000-0804-1102-CF3F3A09B77D}",
                    "{28B89EEF-2000-0804-2102-CF3F3A09B77D}",
                    "{28B89EEF-2001-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-2001-0804-1102-CF3F3A09B77D}",
                    "{28B89EEF-2002-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-2002-0804-1102-CF3F3A09B77D}"
                };

                foreach (string key in upiKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\" + key);
                }

                // Entries under the Windows Uninstall key, which feeds the installed-programs list
                // in Windows; none of them is filtered by cleanSharedComponents.
                string[] uninstallKeys = new string[]
                {
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-2001-0804-1102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-2002-0000-0102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-2002-0804-1102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-2004-0000-4102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-2004-0000-5102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-2004-0804-4102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{33CFED50-0FAD-442A-84FA-4D26DB59E332}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{50EDF910-0000-1033-0102-E3D118CE2EEA}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{F0089F74-0ED1-47CA-BEC0-53F1ACAEC68A}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{F0D81F9D-6F82-43B9-ABF5-33947F5437DA}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Civil 3D 2019 - 简体中文 (Simplified Chinese)",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Rail Layout Module 2019",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk ReCap",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk ReCap 360",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk ReCap Photo",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Subassembly Composer 2019"
                };

                foreach (string key in uninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // The same Uninstall list under WOW6432Node, where 32-bit installers register on
                // 64-bit Windows; of these four entries only the last matches the Desktop App
                // filter below.
                string[] wow6432Keys = new string[]
                {
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{448BC38C-2654-48CD-BB43-F59A37854A3E}",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{79F5747D-A961-4CCD-88B0-41F004D79AEB}",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{C1BF29A7-2D9E-4E8D-A3C1-02F6B20B8AB7}",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Desktop App"
                };

                foreach (string key in wow6432Keys)
                {
                    if (!cleanSharedComponents && key.EndsWith("\\Autodesk Desktop App")) continue;
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // Installer data recorded under S-1-5-18, the well-known SID of the LocalSystem
                // account, rather than under the current user's SID.
                string[] userDataKeys = new string[]
                {
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\019FDE050000330110203E1D81ECE2AE"
                };

                foreach (string key in userDataKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(70);
                }

                // Shell Folders is read from HKEY_CURRENT_USER, so both folders belong to the
                // account running the cleaner and only that user's settings are removed.
                string localAppData = GetRegistryValue(
                    RegistryHive.CurrentUser,
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders",
                    "Local AppData", logMessage);
                string appData = GetRegistryValue(
                    RegistryHive.CurrentUser,
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders",
                    "AppData", logMessage);

                // The Desktop App processes are stopped before their folder is deleted, since
                // Windows generally refuses to delete files a running process holds open; these
                // two calls and the Local AppData deletion below run regardless of
                // cleanSharedComponents.
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("AutodeskDesktopApp.exe");

                // The null-coalescing keeps Path.Combine from receiving null, for which it throws
                // ArgumentNullException, when the Shell Folders value could not be read.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, "Autodesk\\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, "Autodesk\\C3D 2019"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, "Autodesk\\CIV3D\\2019"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, "Autodesk\\Content Catalog Editor 2019"));
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress(80);
                }

                // The lines guarded by cleanSharedComponents are ApplicationPlugins and Autodesk
                // Sync under ProgramData, Autodesk Sync under Program Files, Desktop App under
                // Program Files (x86), and the two bundles; every other folder in this stage is
                // always attempted.
                if (cleanSharedComponents)
                    DeleteDirectory("C:\\ProgramData\\Autodesk\\ApplicationPlugins");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\AutoCAD 2019");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Autodesk ReCap");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Autodesk ReCap 360");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Autodesk ReCap Photo");
                if (cleanSharedComponents)
                    DeleteDirectory("C:\\ProgramData\\Autodesk\\Autodesk Sync");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\C3D 2019");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\CIV3D\\2019");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Geospatial Coordinate Systems 14.05");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Inventor Server for AutoCAD 2019");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Vehicle Tracking 2019");
                if (cleanSharedComponents)
                    DeleteDirectory("C:\\Program Files\\Autodesk\\Autodesk Sync");
                DeleteDirectory("C:\\Program Files\\Autodesk\\Autodesk Vehicle Tracking 2019");
                DeleteDirectory("C:\\Program Files\\Autodesk\\Subassembly Composer 2019");
                if (cleanSharedComponents)
                    DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Autodesk Desktop App");
                DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\LandXML Reporting 8");
                if (cleanSharedComponents)
                {
                    DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\ApplicationPlugins\\Autodesk AppManager.bundle");
                    DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\ApplicationPlugins\\Autodesk FeaturedApps.bundle");
                }
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\Autodesk Civil 3D 2019");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                }

                // Progress goes to 90 and then straight to 100, since no further work follows the
                // program-data stage.
                if (updateProgress != null)
                {
                    updateProgress(90);
                }
                if (updateProgress != null)
                {
                    updateProgress(100);
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message reaches the log; the stack trace and the stage that failed are
                // not recorded, and any cleanup after the failing call is left undone.
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理 Civil3D 2019 异常：{1}", DateTime.Now, ex.Message));
                }
                if (updateProgress != null)
                {
                    // Forcing 100 here means a caller sees the same final progress value on
                    // failure as on success, so the log text is the only sign the run stopped
                    // early.
                    updateProgress(100);
                }
            }
        }
    }
}
