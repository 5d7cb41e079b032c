/*
 * Removes the leftovers of one 2017 application release: shared components (optional), running
 * processes, install directories, shortcuts, file associations, installer and uninstall registry
 * entries, per-user settings and program data. CleanAutoCAD2017 runs these as numbered steps and
 * calls class helpers defined elsewhere (DeleteRegistryKey, DeleteDirectory, DeleteFile,
 * KillProcess, GetRegistryValue, IsRootDirectory, GetCurrentUserSid). Progress is reported through
 * the optional delegate in steps of 10, from 15 or 25 up to 95. The two install paths must be read
 * from the registry before step 7 deletes the keys that hold them, so the steps cannot be freely
 * reordered.
 */
using System;
using System.IO;

namespace Norreren
{
    public partial class AutoCADCleaner : ICleaner
    {
        #region 核心：AutoCAD 2017清理
        /// <summary>
        /// Runs the whole 2017 cleanup in a fixed order and returns nothing; outcomes are visible
        /// only through the optional delegates. Both delegates may be null, so every call is
        /// guarded. Each log line starts with a timestamp in HH:mm:ss form. The method never
        /// reports 100, so finishing the bar is left to the caller. cleanSharedComponents only
        /// decides whether the first block runs.
        /// </summary>
        private void CleanAutoCAD2017(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // When the flag is false, the whole block is skipped, including its progress report,
            // so the first progress value the caller sees is 25 instead of 15.
            if (cleanSharedComponents)
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2017版本共享组件");

                // The try covers only this block. If any helper throws, the remaining shared
                // deletes are abandoned and the exception message is logged. The method then
                // continues, because progress 15 and all later steps sit outside the try. Later
                // steps have no handler here, so any exception they raise reaches the caller.
                try
                {
                    // The GUID on this line is removed again as an Uninstall entry three lines
                    // down. The packed Installer key is removed from both the
                    // Classes\Installer\Products and the UserData Products locations.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F85EF6BE67582724BBC9B6749DDEAFD4");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}");
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理Autodesk License Service注册表");

                    // Three Installer product keys are each removed from two places:
                    // Classes\Installer\Products and UserData\S-1-5-18\Products. Six entries under
                    // the WOW6432Node Uninstall key follow, three by GUID and three by display
                    // name.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\537F9BF8C46D1994D819C4DDBAA1DBEE");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\14DE2DE85544D94499C357C13009989B");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\34CBFBF32889AF349B97D2359876743B");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\537F9BF8C46D1994D819C4DDBAA1DBEE");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\14DE2DE85544D94499C357C13009989B");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\34CBFBF32889AF349B97D2359876743B");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8FB9F735-D64C-4991-8D91-4CDDAB1ABDEE}");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8ED2ED41-4455-449D-993C-751C039089B9}");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3FBFBC43-9882-43FA-B979-2D53896747B3}");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2017");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2017");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2017");
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理2017版本材质库注册表");

                    // These shared directories are fixed absolute paths under Program Files (x86)
                    // on drive C. They are not resolved from the registry or the environment.
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2017");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Base");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017AILBase");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017AILHigh");
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除2017版本共享组件目录");
                }
                catch (Exception ex)
                {
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 2017共享组件清理异常：{ex.Message}");
                }

                // Reported after the catch, so 15 is still sent when the shared block failed
                // partway.
                if (updateProgress != null) updateProgress.Invoke(15);
            }

            // 强制终止核心进程
            KillProcess("acad.exe");
            // Processes are stopped before any install, data or shortcut directory is removed,
            // because Windows keeps the files of a running executable open and their deletion
            // would fail.
            KillProcess("AutodeskDesktopApp.exe");
            KillProcess("AdAppMgrSvc.exe");
            KillProcess("AdSync.exe");
            KillProcess("AutodeskLicensingService.exe");
            KillProcess("AdskLicensingAgent.exe");

            // Both paths are read now because step 7 deletes the keys they come from (the R21.0
            // subtree and the second product's subtree). A read moved after step 7 would find
            // nothing, and the install directories would be left behind.
            string installPath = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R21.0\ACAD-0001:804", "AcadLocation", logMessage);
            string recapInstallPath = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R3.0\ProductSpecific", "InstallLocation", logMessage);

            // A null path is shown as the placeholder text; an empty string prints nothing after
            // the colon.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installPath ?? "已清理"}");

            // Two guards protect the install-directory delete. An empty or missing registry value
            // skips it. A value that IsRootDirectory flags, such as a bare drive root, is also
            // skipped, so a damaged AcadLocation value cannot make the method delete a whole
            // drive.
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                DeleteDirectory(installPath);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{installPath}");
            }
            else if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");

            // Same guards as above, but with no log line when the path is skipped.
            if (!string.IsNullOrEmpty(recapInstallPath) && !IsRootDirectory(recapInstallPath))
            {
                DeleteDirectory(recapInstallPath);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除ReCap安装目录：{recapInstallPath}");
            }

            // Second checkpoint: 25 once both install directories have been handled.
            if (updateProgress != null) updateProgress.Invoke(25);

            // Step 3 removes all-users Start Menu entries. It also deletes one Program Files (x86)
            // directory, which is logged under the same Start Menu message.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD 2017 - 简体中文 (Simplified Chinese)");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Desktop App");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 360");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");

            if (updateProgress != null) updateProgress.Invoke(35);

            // Only the Public desktop is handled, under both shortcut names the product may use.
            // Shortcuts on a user's own desktop are not touched.
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2017 - 简体中文 (Simplified Chinese).lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2017.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 360.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");

            if (updateProgress != null) updateProgress.Invoke(45);

            // These paths are relative to HKEY_CLASSES_ROOT, the merged view of the machine and
            // user Classes keys. Two ProgID keys and the whole .dwg extension key are removed, so
            // .dwg files lose their open-with association.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "acad.0001.804");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, "AutoCAD.Drawing.21");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, ".dwg");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");

            if (updateProgress != null) updateProgress.Invoke(55);

            // The first key here was also removed in the shared block. Listing it again means it
            // is deleted even when cleanSharedComponents is false.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100000001020FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100000001320FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100040801120FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82100040801220FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82400000001520FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\0E76A672BE1772845B7FA2FC20CBA1B5");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\448F00685AA9E2146B2F9F6CBCFC2D86");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9407F0F5000033011020376AADD3F76A");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D2088577684938849972CCCA63A6B34A");
            // This key is not an installer entry. It removes an item from the Explorer "This PC"
            // namespace that the product registered.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

            // Step 7 is the largest step, so the jump from 65 to 75 covers over fifty registry
            // deletes.
            if (updateProgress != null) updateProgress.Invoke(65);

            // Seven of these eight UPI2 GUIDs are also removed as Uninstall entries below; only
            // the 3E1EE91A one appears here alone.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-0001-0000-0102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-0001-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-0001-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-0001-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28B89EEF-0004-0000-5102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{3E1EE91A-E347-5410-8EAE-06A0E8618BC4}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5F0F7049-0000-1033-0102-73A6DA3D7FA6}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7758802D-9486-4883-9927-CCAC366A3BA4}");
            // These lines delete whole vendor subtrees rather than single product keys. This
            // includes the R21.0 key that supplied installPath, which is why that value had to be
            // read first.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Licensing");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R21.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD 2017 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2017");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            // The same subtrees are then deleted from HKEY_CURRENT_USER, meaning the profile of
            // the account running the process.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R21.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2017");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap 360");
            // Uninstall entries are removed from the 64-bit key first, then from the WOW6432Node
            // key, which holds the 32-bit registrations.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{276A67E0-71EB-4827-B5F7-2ACF02BC1A5B}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0000-0102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0804-1102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0000-5102-CF3F3A09B77D}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5F0F7049-0000-1033-0102-73A6DA3D7FA6}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7758802D-9486-4883-9927-CCAC366A3BA4}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 7.2.3.1800");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2017 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2017 Add-in 64 bit");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{063925DB-9D8C-48E2-8F04-1B7038B6C783}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{27C15055-713B-4D0E-881F-19598A2DFD59}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8600F844-9AA5-412E-B6F2-F9C6CBCFD268}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C0954809-F5DC-426C-847E-8409DE14E4C0}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");
            // These nine UserData keys match every Installer\Products key of step 6 except
            // F85EF6BE…, whose UserData key is removed only in the shared block.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D2088577684938849972CCCA63A6B34A");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\448F00685AA9E2146B2F9F6CBCFC2D86");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E76A672BE1772845B7FA2FC20CBA1B5");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100000001020FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100000001320FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100040801120FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100040801220FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400000001520FCF3A3907BD7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9407F0F5000033011020376AADD3F76A");
            // Per-user installs are registered under the current user's SID instead of the fixed
            // SID used above. The three product codes that follow are removed in three places:
            // that UserData key, and HKCU Installer\Products and \Features.
            string currentUserSid = GetCurrentUserSid();
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\55051C72B317E0D488F19195A8D2DF95");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\9084590CCD5FC62448E74890ED414E0C");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\BD529360C8D92E84F840B107836B7C38");
            // For these per-user products, the HKCU Products and Features keys are cleared
            // together, so no orphaned feature entries remain.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\55051C72B317E0D488F19195A8D2DF95");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\9084590CCD5FC62448E74890ED414E0C");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\BD529360C8D92E84F840B107836B7C38");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\55051C72B317E0D488F19195A8D2DF95");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\9084590CCD5FC62448E74890ED414E0C");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\BD529360C8D92E84F840B107836B7C38");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");

            if (updateProgress != null) updateProgress.Invoke(75);

            // The folder locations are read from the user's Shell Folders key instead of being
            // hard-coded. Each value is checked on its own, so a missing entry skips only the
            // deletes that depend on it.
            string localAppDataPath = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appDataPath = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            string documentsPath = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Personal", logMessage);

            if (!string.IsNullOrEmpty(localAppDataPath))
            {
                // Path.Combine joins the folder with a relative subpath. For example, a Local
                // AppData value of D:\Local gives D:\Local followed by the Autodesk subfolder.
                DeleteDirectory(Path.Combine(localAppDataPath, @"Autodesk\AutoCAD 2017"));
                DeleteDirectory(Path.Combine(localAppDataPath, @"Autodesk\Autodesk Desktop App\Cache"));
            }
            if (!string.IsNullOrEmpty(appDataPath))
            {
                DeleteDirectory(Path.Combine(appDataPath, @"Autodesk\ACD\2017"));
                DeleteDirectory(Path.Combine(appDataPath, @"Autodesk\AutoCAD 2017"));
            }
            // The Documents folder comes from the Personal value, and only one subfolder beneath
            // it is removed.
            if (!string.IsNullOrEmpty(documentsPath))
                DeleteDirectory(Path.Combine(documentsPath, @"Inventor Server SDK ACAD 2017"));
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

            // The final step (progress 85 to 95) handles machine-wide data directories.
            if (updateProgress != null) updateProgress.Invoke(85);

            // Unlike step 8, these directories are fixed absolute paths on drive C under
            // ProgramData, Program Files and Public Documents.
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2017");
            DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap 360");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\AutoCAD2017Addin.bundle");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.03");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2017 2017");
            DeleteDirectory(@"C:\ProgramData\Autodesk\BIM 360");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD 2017");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

            // 95 is the last value this method reports.
            if (updateProgress != null) updateProgress.Invoke(95);
        }
        #endregion
    }
}
