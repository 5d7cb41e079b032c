/*
 * Removes what the 2018 release leaves on a Windows machine: registry keys, install and data
 * folders, Start menu and desktop shortcuts, and running helper processes. The single method runs
 * a fixed sequence of numbered steps. Each step ends with a timestamped log line and a progress
 * report that rises by ten, up to 95. It calls helpers of the same class to delete keys, files and
 * folders, read registry values, end processes, test for drive roots and get the current user's
 * SID. Install paths are read from the registry before the keys holding them are deleted, and only
 * the optional shared-component pass has its own error handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.ServiceProcess;

namespace Norreren
{
    // ==========================================
    // 软件清理算法实现
    // ==========================================
    public partial class AutoCADCleaner : ICleaner
    {
        /// <summary>
        /// Runs the cleanup in order on the calling thread. Both delegates may be null, since every
        /// call through them is guarded. cleanSharedComponents adds a first pass over
        /// material-library and licensing registrations and the shared Materials folders.
        /// </summary>
        private void CleanAutoCAD2018(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            if (cleanSharedComponents)
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2018版本共享组件");

                // An exception anywhere in this block is logged with its message and ends only the
                // shared pass. The progress report of 15 and every later step still run. The steps
                // after this block have no handler here, so an exception thrown by a helper there
                // would leave this method and skip the remaining steps.
                try
                {
                    // 2018登记档案清理
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}");
                    // Together with the UPI2 key above, this first package is removed from its
                    // Installer\Products key, its S-1-5-18 UserData entry and its 64-bit Uninstall
                    // entry.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}");
                    if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理Autodesk License Service注册表");

                    // Three material packages follow, each as a group of four keys:
                    // Installer\Products, the S-1-5-18 UserData twin, and two WOW6432Node
                    // Uninstall entries, one braced and one by display name. The log line after
                    // the third group covers all three.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E11674879E2971943B59179CD1251340");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E11674879E2971943B59179CD1251340");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{7847611E-92E9-4917-B395-71C91D523104}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2018");

                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\6F7DA77177C905E4AB357B52C9F582D2");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6F7DA77177C905E4AB357B52C9F582D2");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{177AD7F6-9C77-4E50-BA53-B7259C5F282D}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2018");

                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\911DEDCF969A84E4A8232DA16D0B2335");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\911DEDCF969A84E4A8232DA16D0B2335");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FCDED119-A969-4E48-8A32-D21AD6B03253}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2018");
                    if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理2018版本材质库注册表");

                    // These folders are fixed paths on drive C under Program Files (x86). The
                    // actual Common Files location is not read from anywhere.
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2018");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018Base");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018AILBase");
                    if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除2018版本共享组件目录");
                }
                catch (Exception ex)
                {
                    if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2018共享组件清理异常：{ex.Message}");
                }

                // 15 is reported only when the shared pass ran, so without the flag the first
                // report is 25.
                if (updateProgress != null) updateProgress.Invoke(15);
            }

            // Must be read before step 7 deletes the R22.0 key that holds this value. If the key
            // were deleted first, the lookup would find nothing and the install folder would stay
            // on disk.
            string curInstallPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R22.0\ACAD-1001:804", "AcadLocation", logMessage);
            // Read now for the same reason: the ReCap 360 key it comes from is deleted in step 7.
            string recapInstallPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R4.0\ProductSpecific", "InstallLocation", logMessage);

            // A null path is logged as the placeholder text rather than left blank in the message.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {curInstallPath ?? "已清理"}");
            // The root check stops a registry value such as C:\ from wiping an entire drive.
            // Missing or empty values are skipped as well.
            if (!string.IsNullOrEmpty(curInstallPath) && !IsRootDirectory(curInstallPath))
            {
                DeleteDirectory(curInstallPath);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{curInstallPath}");
            }
            else
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }

            // The second install folder gets the same two guards, but when it is skipped nothing
            // is logged.
            if (!string.IsNullOrEmpty(recapInstallPath) && !IsRootDirectory(recapInstallPath))
            {
                DeleteDirectory(recapInstallPath);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除ReCap安装目录：{recapInstallPath}");
            }

            if (updateProgress != null) updateProgress.Invoke(25);

            // The two processes are ended before the Desktop App folder at the end of this step is
            // deleted, so their running files are not in use at that point.
            KillProcess("AutodeskDesktopApp.exe");
            KillProcess("AdAppMgrSvc.exe");
            // Entries are removed from the all-users Start menu under ProgramData. Per-user Start
            // menus are not touched.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD 2018 - 简体中文 (Simplified Chinese)");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
            if (updateProgress != null) updateProgress.Invoke(35);

            // Every listed shortcut name is tried on the Public desktop, localized and English
            // alike. Per-user desktops are not touched here.
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2018 - 简体中文 (Simplified Chinese).lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2018.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
            if (updateProgress != null) updateProgress.Invoke(45);

            // Removes two keys under HKEY_CLASSES_ROOT used for file-open associations. No
            // extension keys are deleted in this step.
            DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.1001.804");
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.22");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
            if (updateProgress != null) updateProgress.Invoke(55);

            // The first key is the same one the shared pass deletes, so it is removed even when
            // cleanSharedComponents is false. The other keys are the main program's
            // Installer\Products entries, whose UserData twins go in step 7.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100100001020FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100100001320FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100140801120FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100140801220FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82400100001520FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0733D412E6476884E8AA7596BE780D44");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\48C72DE60000330110204DADFECF322C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E95DC56B177A4534AAB43C0EB194B6DC");
            // Also removes the shell namespace entry registered under MyComputer.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            if (updateProgress != null) updateProgress.Invoke(65);

            // These UPI2 keys use the same braced identifiers as the first seven Uninstall keys
            // below. Adding or dropping a package therefore means editing both lists.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-1001-0000-0102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-1001-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-1001-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-1001-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-1004-0000-5102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6ED27C84-0000-1033-0102-D4DAEFFC23C2}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B65CD59E-A771-4354-AA4B-C3E01B496BCD}");
            // Deleted only after AcadLocation was read from it at the start of the method.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R22.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD 2018 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2018");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Sync");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            // HKEY_CURRENT_USER deletes reach only the account this process runs under, so other
            // users' profiles keep their copies of these settings.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R22.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2018");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap 360");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Sync");

            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1001-0000-0102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1001-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1001-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1001-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1004-0000-5102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6ED27C84-0000-1033-0102-D4DAEFFC23C2}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B65CD59E-A771-4354-AA4B-C3E01B496BCD}");
            // The version is part of this key name, so only an entry with exactly this name is
            // removed.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 8.2.3.1800");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2018 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap");
            // These WOW6432Node entries are the 32-bit Uninstall registrations; they have no
            // Installer\Products counterparts in this method.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{20EC0CA2-346E-4660-9903-51B278DF15F6}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{214D3370-746E-4886-8EAA-5769EB87D044}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{384C4B74-B749-4AB6-9367-4D51A6AA9CB8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C0954809-F5DC-426C-847E-8409DE14E4C0}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");

            // UserData twins of the Installer\Products keys deleted in step 6, kept under the same
            // S-1-5-18 branch the shared pass uses.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0733D412E6476884E8AA7596BE780D44");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\48C72DE60000330110204DADFECF322C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E95DC56B177A4534AAB43C0EB194B6DC");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100100001020FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100100001320FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100140801120FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100140801220FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400100001520FCF3A3907BD7");

            // The SID places the next two keys under the current user's UserData branch. The same
            // two packages are also cleared under a second, fixed SID branch and in
            // HKEY_CURRENT_USER.
            string currentUserSid = GetCurrentUserSid();
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\2AC0CE02E64306649930152B87FD516F");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\47B4C483947B6BA43976D4156AAAC98B");
            // A fixed SID branch is cleared as well, so these two packages are removed there
            // whether or not it belongs to the current user.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-21-1379258952-2697048367-3775301381-500\Products\2AC0CE02E64306649930152B87FD516F");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-21-1379258952-2697048367-3775301381-500\Products\47B4C483947B6BA43976D4156AAAC98B");

            // Per-user installer registrations: each of the two packages has both a Products key
            // and a Features key here.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\2AC0CE02E64306649930152B87FD516F");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\47B4C483947B6BA43976D4156AAAC98B");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\2AC0CE02E64306649930152B87FD516F");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\47B4C483947B6BA43976D4156AAAC98B");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            if (updateProgress != null) updateProgress.Invoke(75);

            // The three Shell Folders values give the current user's local AppData, roaming
            // AppData and Documents paths. Each relative subfolder is combined only when its value
            // is non-empty. For example, a Local AppData value ending in \AppData\Local becomes
            // that path plus the relative subfolder below it.
            string userProfile = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string roamingProfile = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            string docProfile = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Personal", logMessage);
            if (!string.IsNullOrEmpty(userProfile))
            {
                DeleteDirectory(Path.Combine(userProfile, @"Autodesk\AutoCAD 2018"));
            }
            if (!string.IsNullOrEmpty(roamingProfile))
            {
                DeleteDirectory(Path.Combine(roamingProfile, @"Autodesk\ACD\2018"));
                DeleteDirectory(Path.Combine(roamingProfile, @"Autodesk\AutoCAD 2018"));
                DeleteDirectory(Path.Combine(roamingProfile, @"Autodesk\Inventor Server SDK ACAD 2018 2018"));
            }
            if (!string.IsNullOrEmpty(docProfile))
            {
                DeleteDirectory(Path.Combine(docProfile, @"Inventor Server SDK ACAD 2018"));
            }
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            if (updateProgress != null) updateProgress.Invoke(85);

            // The processes are ended right before their data folders are removed. AdAppMgrSvc.exe
            // is ended a second time here, after its first termination in step 3.
            KillProcess("AdSync.exe");
            KillProcess("A360.Desktop.exe");
            KillProcess("AdAppMgrSvc.exe");
            // Every path in this step is fixed on drive C, covering ProgramData, both Program
            // Files trees and the Public documents folder.
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2018");
            DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ACD\2018");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.04");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2018 2018");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap 360");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD 2018");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            // The last report is 95; this method never reports 100.
            if (updateProgress != null) updateProgress.Invoke(95);
        }
    }
}
