/*
 * Removes what an AutoCAD Plant 3D 2019 install leaves behind, along with the ReCap, ReCap Photo
 * and desktop app products listed beside it, by deleting folders, shortcuts and registry keys in a
 * fixed order of phases. CleanPlant3D2019 first reads install locations from the registry. It then
 * clears start menu entries, desktop shortcuts, file associations, installer and uninstall keys,
 * and per-user and machine-wide data folders. Each phase writes a log line through logMessage and
 * raises updateProgress by ten, from 10 to 100. The work itself is done by calls to
 * GetRegistryValue, DeleteDirectory, DeleteFile, DeleteRegistryKey, StopService and KillProcess.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Management;
using System.Security.Principal;
using System.ServiceProcess;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using System.Web.Script.Serialization;

namespace Norreren
{
    // Plant3D 系列清理器
    public partial class Plant3DCleaner : ICleaner
    {
        #region Plant3D 系列清理实现

        /// <summary>
        /// Both delegates may be null, because every call goes through ?. and the method runs the
        /// same without a listener. cleanSharedComponents only decides whether two extra
        /// ProgramData folders are removed near the end.
        /// </summary>
        private void CleanPlant3D2019(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // One try wraps all phases, so if any helper call throws, the remaining phases are
            // skipped and control jumps to the catch, which still reports 100.
            try
            {
                // Every log line starts with an HH:mm:ss timestamp; this first one names the
                // product version being cleaned.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Plant3D 2019");
                updateProgress?.Invoke(10);

                // 清理软件安装目录
                var acadLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R23.0\ACAD-2017:804", "AcadLocation", logMessage);
                // The install folder is deleted only when the registry value is non-empty and
                // IsRootDirectory does not report it as a root, so a missing value or a bare drive
                // path is skipped instead of deleted.
                if (!string.IsNullOrEmpty(acadLocation) && !IsRootDirectory(acadLocation))
                {
                    DeleteDirectory(acadLocation);
                    // Only the main install folder gets its own log line; the two ReCap folders
                    // below are removed without one.
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{acadLocation}");
                }

                // Same guard as above, for the ReCap 360 location read from its ProductSpecific
                // key; the ReCap Photo location below follows the same pattern.
                var reCap360Location = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R5.0\ProductSpecific", "InstallLocation", logMessage);
                if (!string.IsNullOrEmpty(reCap360Location) && !IsRootDirectory(reCap360Location))
                {
                    DeleteDirectory(reCap360Location);
                }

                var reCapPhotoLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap Photo\R1.0\ProductSpecific", "InstallLocation", logMessage);
                if (!string.IsNullOrEmpty(reCapPhotoLocation) && !IsRootDirectory(reCapPhotoLocation))
                {
                    DeleteDirectory(reCapPhotoLocation);
                }
                updateProgress?.Invoke(20);

                // 清理开始菜单相关信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2019 - 简体中文 (Simplified Chinese)");
                // Start menu folders are fixed paths under C:\ProgramData, deleted with no
                // registry lookup and no root check.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap Photo");
                // The service is stopped and both processes are killed before the desktop app
                // folder is deleted, because Windows will not delete an executable while a running
                // process still has it loaded.
                StopService("Autodesk Desktop App Service");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                updateProgress?.Invoke(30);

                // 清理桌面软件关联图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant 3D 2019 - 简体中文 (Simplified Chinese).lnk");
                // Shortcuts are removed from the Public desktop only; copies on a user's own
                // desktop are not touched here.
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant 3D Spec Editor 2019 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant Report Creator 2019 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap Photo.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                updateProgress?.Invoke(40);

                // 清理文件打开方式关联残留
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.2017.804");
                // Both keys sit under HKEY_CLASSES_ROOT, where file types and ProgIDs are
                // registered, so deleting them drops the leftover drawing file association.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.23");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");
                updateProgress?.Invoke(50);

                // 清理主程序注册表关联信息
                var installerProductsKeys = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0",
                    @"SOFTWARE\Classes\Installer\Products\019FDE050000330110203E1D81ECE2AE",
                    @"SOFTWARE\Classes\Installer\Products\0C9AF4E0000033011020B1A3F7513D70",
                    @"SOFTWARE\Classes\Installer\Products\C83CB8444562DC84BB345FA97358A4E3",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100200001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100240801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400200001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82710200001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82710200001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82710240801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82710240801220FCF3A3907BD7"
                };
                // Each entry is a full path under HKEY_LOCAL_MACHINE. All but the first of these
                // product codes appear again under the LocalSystem UserData key below, so both
                // places that hold the installer registration are cleared.
                foreach (var key in installerProductsKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                updateProgress?.Invoke(60);

                // 清理软件安装位置注册表信息
                var upiKeys = new[]
                {
                    @"{28B89EEF-2001-0000-0102-CF3F3A09B77D}",
                    @"{28B89EEF-2001-0804-1102-CF3F3A09B77D}",
                    @"{28B89EEF-2004-0000-5102-CF3F3A09B77D}",
                    @"{28B89EEF-2017-0000-0102-CF3F3A09B77D}",
                    @"{28B89EEF-2017-0000-3102-CF3F3A09B77D}",
                    @"{28B89EEF-2017-0804-1102-CF3F3A09B77D}",
                    @"{28B89EEF-2017-0804-2102-CF3F3A09B77D}",
                    @"{0E4FA9C0-0000-1033-0102-1B3A7F15D307}",
                    @"{50EDF910-0000-1033-0102-E3D118CE2EEA}",
                    @"{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}"
                };
                // Only the bracketed codes are listed, and the loop adds the UPI2 prefix. For
                // example, the first entry becomes
                // SOFTWARE\Autodesk\UPI2\{28B89EEF-2001-0000-0102-CF3F3A09B77D}.
                foreach (var key in upiKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + key);
                }
                // These are whole product branches under HKEY_LOCAL_MACHINE, among them the R23.0
                // branch that AcadLocation was read from at the start. That read has to come
                // before this deletion, or the install path would already be gone.
                var hklmKeys = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R23.0",
                    @"AutoCAD Plant 3D 2019 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD 2019",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360",
                    @"SOFTWARE\Autodesk\Autodesk ReCap Photo",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App"
                };
                foreach (var key in hklmKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // Same branches for the current user, except the Desktop App key, which is cleared
                // only machine-wide.
                var hkcuKeys = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R23.0",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD 2019",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360",
                    @"SOFTWARE\Autodesk\Autodesk ReCap Photo"
                };
                foreach (var key in hkcuKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                // The Uninstall entries reuse nine of the ten UPI2 codes, plus named entries.
                // Removing them takes the products out of the list of installed programs.
                var uninstallKeys = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2001-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2001-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2004-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2017-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2017-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2017-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2017-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0E4FA9C0-0000-1033-0102-1B3A7F15D307}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{50EDF910-0000-1033-0102-E3D118CE2EEA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Plant 3D 2019 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap Photo"
                };
                foreach (var key in uninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // 32-bit installers on 64-bit Windows register under WOW6432Node, and these
                // entries are reached through that path written out in full.
                var wow64Keys = new[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{448BC38C-2654-48CD-BB43-F59A37854A3E}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{79F5747D-A961-4CCD-88B0-41F004D79AEB}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C1BF29A7-2D9E-4E8D-A3C1-02F6B20B8AB7}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                foreach (var key in wow64Keys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // S-1-5-18 is the LocalSystem SID, under which Windows Installer records products
                // installed per machine.
                var userDataKeys = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C83CB8444562DC84BB345FA97358A4E3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100200001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100240801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400200001520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82710200001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82710200001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82710240801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82710240801220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\019FDE050000330110203E1D81ECE2AE",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0C9AF4E0000033011020B1A3F7513D70"
                };
                foreach (var key in userDataKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // The current user's SID selects the per-user UserData branch. If WindowsIdentity
                // gives no user SID, the value is empty and those two keys are skipped.
                string userDataUser = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(userDataUser))
                {
                    var userDataUserKeys = new[]
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userDataUser + @"\Products\7A92FB1CE9D2D8E43A1C206F2BB0A87B",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userDataUser + @"\Products\D7475F97169ADCC4880B140F407DA9BE"
                    };
                    foreach (var key in userDataUserKeys)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, key);
                    }
                }
                // The same two product codes also have entries in the current user's own Installer
                // Products and Features keys, which are cleared here.
                var hkcuInstallerKeys = new[]
                {
                    @"SOFTWARE\Microsoft\Installer\Products\7A92FB1CE9D2D8E43A1C206F2BB0A87B",
                    @"SOFTWARE\Microsoft\Installer\Products\D7475F97169ADCC4880B140F407DA9BE",
                    @"SOFTWARE\Microsoft\Installer\Features\7A92FB1CE9D2D8E43A1C206F2BB0A87B",
                    @"SOFTWARE\Microsoft\Installer\Features\D7475F97169ADCC4880B140F407DA9BE"
                };
                foreach (var key in hkcuInstallerKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                // 70 marks the end of all registry cleanup; only folder deletions remain after
                // this point.
                updateProgress?.Invoke(70);

                // 清理软件用户配置信息文件
                var regLocalAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // The Shell Folders values give the actual AppData and Local AppData paths instead
                // of a path built from an assumed profile layout.
                var regAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // ?? string.Empty keeps Path.Combine from throwing on null. With an empty base,
                // Path.Combine returns only the relative tail, such as Autodesk\Autodesk AutoCAD
                // Plant 3D 2019.
                DeleteDirectory(Path.Combine(regLocalAppData ?? string.Empty, "Autodesk\\Autodesk AutoCAD Plant 3D 2019"));
                DeleteDirectory(Path.Combine(regLocalAppData ?? string.Empty, "Autodesk\\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(regAppData ?? string.Empty, "Autodesk\\Autodesk AutoCAD Plant 3D 2019"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                updateProgress?.Invoke(80);

                // 清理程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk AutoCAD Plant 3D 2019");
                // Machine-wide data folders, like the start menu ones, are fixed paths on drive C.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap 360");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap Photo");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Desktop App");
                // These two folders are removed only when the caller passes true; with false they
                // are left in place.
                if (cleanSharedComponents)
                {
                    DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                    DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.05");
                }
                // This folder is removed whatever cleanSharedComponents is set to.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Autodesk AutoCAD Plant 3D 2019");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                updateProgress?.Invoke(90);

                // 90 is reported and then 100 right after it, because the last phase has no work
                // between them.
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, with no stack trace and no name of the failing phase,
                // so the log lines already written are what show how far the run got.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 Plant3D 2019 异常：{ex.Message}");
                // Progress is set to 100 on failure as well, so a caller waiting for 100 finishes
                // either way.
                updateProgress?.Invoke(100);
            }
        }

        #endregion
    }
}
