/*
 * Removes the files, shortcuts, registry keys, service and processes left behind by two releases
 * of one desktop product. Both private methods run the same eight numbered steps in a fixed order.
 * They report progress at fixed percentages through updateProgress and write timestamped lines
 * through logMessage, and either delegate may be null. Every change to the machine goes through
 * the class's shared helpers, so those helpers decide what happens when a target is already gone.
 * The cleanSharedComponents flag controls items the releases share with other installs: the 2020
 * method applies it to one registry list, and the 2021 method applies it to each shared file,
 * folder and key.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Management;

namespace Norreren
{
    public partial class Plant3DCleaner : ICleaner
    {
                /// <summary>
        /// 清理 Plant3D 2020
        /// </summary>
        private void CleanPlant3D2020(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The whole cleanup sits in one try block. The first exception that escapes any helper
            // skips every later step, is logged with its message, and still drives progress to
            // 100. Progress is reported as 10, 20 and so on up to 80, then 90 and 100 back to
            // back.
            try
            {
                // Each delegate is checked for null at every use, so a caller may pass null for
                // either one and the run proceeds with no output of that kind.
                if (logMessage != null)
                {
                    // The timestamp is in 24-hour HH:mm:ss form, so a line logged at 2:05:09 PM
                    // starts with "[14:05:09]".
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Plant3D 2020");
                }

                // 步骤1：删除软件安装目录 - 10%
                if (updateProgress != null) updateProgress(10);
                // The install folder is read from the machine hive and not assumed. This read must
                // come before step 6, because that step deletes the R23.1 key that is the parent
                // of the key read here.
                string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R23.1\ACAD-3017:804", "AcadLocation", logMessage);
                // An empty result skips the deletion. A path that IsRootDirectory reports as a
                // root is also never passed to DeleteDirectory, so a drive root stored as the
                // install location is not deleted.
                if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
                {
                    DeleteDirectory(installDir);
                    // This is the only log line that names a path. It is written once
                    // DeleteDirectory returns without throwing.
                    if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installDir}");
                }

                // 步骤2：清理开始菜单 - 20%
                if (updateProgress != null) updateProgress(20);
                // Start-menu folders are given as fixed absolute paths in the all-users
                // ProgramData tree, so they affect every account at once.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2020 - 简体中文 (Simplified Chinese)");
                // In this release the desktop-app start-menu folder is removed whether or not
                // cleanSharedComponents is set.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                // The service is stopped and its processes are killed here, before step 7 deletes
                // the desktop-app and genuine-service data folders. Windows will not delete files
                // that a running process holds open.
                StopService("Autodesk Desktop App Service");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("GenuineService.exe");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");

                // 步骤3：清理桌面图标 - 30%
                if (updateProgress != null) updateProgress(30);
                // Shortcuts are removed only from the public desktop. Links on each user's own
                // desktop are not touched.
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant 3D 2020 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant 3D Spec Editor 2020 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant Report Creator 2020 - 简体中文 (Simplified Chinese).lnk");
                // A localized name and an English name of the desktop-app shortcut are both
                // listed. As with the start-menu folder, they are deleted regardless of the flag.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

                // 步骤4：清理文件打开方式 - 40%
                if (updateProgress != null) updateProgress(40);
                // These two classes-root keys are specific to this release. The 2021 method
                // deletes a different pair, so running one method leaves the other release's
                // associations in place.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.3017.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.23");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");
  
                // 步骤5：清理注册表项 - 50%
                if (updateProgress != null) updateProgress(50);
                // These Installer product keys are named by 32-hex-digit codes, not braced GUIDs.
                // The same seven codes come back in step 6 under the per-machine UserData subtree.
                string[] products = {
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100300001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100340801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400300001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82710300001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82710300001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82710340801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82710340801220FCF3A3907BD7"
                };
                // The loop has no per-item error handling. If DeleteRegistryKey throws for one
                // entry, the catch block skips the rest of this list and every later step.
                foreach (string product in products)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, product);
                }
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

                // 步骤6：清理软件安装位置注册表 - 60%
                if (updateProgress != null) updateProgress(60);
                // Each GUID is appended to the UPI2 parent path, so
                // "{28B89EEF-3001-0000-0102-CF3F3A09B77D}" becomes the subkey
                // UPI2\{28B89EEF-3001-0000-0102-CF3F3A09B77D}. The same seven GUIDs appear again
                // among the Uninstall entries below.
                string[] upiGuids = {
                    "{28B89EEF-3001-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-3001-0804-1102-CF3F3A09B77D}",
                    "{28B89EEF-3004-0000-5102-CF3F3A09B77D}",
                    "{28B89EEF-3017-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-3017-0000-3102-CF3F3A09B77D}",
                    "{28B89EEF-3017-0804-1102-CF3F3A09B77D}",
                    "{28B89EEF-3017-0804-2102-CF3F3A09B77D}"
                };
                foreach (string upiGuid in upiGuids)
                {
                    // The trailing backslash in the literal separates the parent path from the
                    // GUID. Without it the concatenation would name a sibling key instead of a
                    // subkey.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + upiGuid);
                }
                // Deleting R23.1 removes the parent of the key read in step 1, so the install
                // location cannot be read again after this point. The desktop-app vendor key here
                // is deleted regardless of the flag.
                string[] localMachineKeys = {
                    @"SOFTWARE\Autodesk\AutoCAD\R23.1",
                    @"SOFTWARE\Autodesk\AutoCAD Plant 3D 2020 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App"
                };
                foreach (string key in localMachineKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // The same version key is removed from the current user's hive. That hive belongs
                // to the account running the process, so other profiles keep their copies.
                string[] currentUserKeys = {
                    @"SOFTWARE\Autodesk\AutoCAD\R23.1"
                };
                foreach (string key in currentUserKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                // These Uninstall entries make up the installed-programs list. The list holds the
                // seven GUIDs used above, one further GUID, and one entry keyed by the display
                // name.
                string[] uninstallKeys = {
                    // 主程序
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3017-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3017-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3017-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3017-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26FB18F7-B553-430D-94F6-C2389A91235F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Plant 3D 2020 - 简体中文 (Simplified Chinese)"
                };
                foreach (string key in uninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // These 32-bit Uninstall entries are addressed by their explicit WOW6432Node path.
                // One GUID appears in both this list and the previous one. In this release all of
                // them are deleted whatever the flag says.
                string[] wow6432Keys = {
                    // 软件更新和桌面应用 + 通用组件
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5b7ee8dd-173d-484b-b150-699ad9fe6695}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{093769E2-0281-4626-88B1-43180365CCDF}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{317D67F2-9027-4E85-9ED1-ADF4D765AE02}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{26FB18F7-B553-430D-94F6-C2389A91235F}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{D0194D24-57D6-4FC8-9B80-3B60BFEBA23A}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                foreach (string key in wow6432Keys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // The array is built on every run but used only when cleanSharedComponents is set.
                // It is the only flag-gated list in the 2020 method, and it holds six of the seven
                // GUIDs used for UPI2.
                string[] sharedComponentKeys = {
                    // AutoCAD 核心组件
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3001-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3001-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3004-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3017-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3017-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3017-0804-1102-CF3F3A09B77D}"
                };
                if (cleanSharedComponents)
                {
                    foreach (string key in sharedComponentKeys)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, key);
                    }
                }
                // These are per-machine Installer UserData product keys under the fixed S-1-5-18
                // subtree. They are the seven codes from step 5 plus one more.
                string[] componentKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\169E9DE257106FC42B767B45C1E4965F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100300001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100340801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400300001520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82710300001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82710300001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82710340801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82710340801220FCF3A3907BD7"
                };
                foreach (string key in componentKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // The SID comes from the identity of the running process. A null User falls back
                // to an empty string, which skips the per-user block below.
                string currentUserSid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // These keys sit in HKEY_LOCAL_MACHINE but under a subtree named by the user's
                    // SID. Running the tool as a different account therefore targets that
                    // account's entries, not those of the signed-in user.
                    string[] userDataComponentKeys = {
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\2E96739018206264881B34813056CCFD",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\2F76D713720958E4E91DDA4F7D56EA20",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\42D4910D6D758CF4B908B306FBBE2AA3",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\7F81BF62355BD034496F2C83A91932F5"
                    };
                    foreach (string key in userDataComponentKeys)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, key);
                    }
                }
                // The same four codes are then removed from the current user's own Installer
                // Products and Features keys. Each Products entry is paired with the Features
                // entry of the same code.
                string[] currentUserComponentKeys = {
                    @"SOFTWARE\Microsoft\Installer\Products\2E96739018206264881B34813056CCFD",
                    @"SOFTWARE\Microsoft\Installer\Products\2F76D713720958E4E91DDA4F7D56EA20",
                    @"SOFTWARE\Microsoft\Installer\Products\42D4910D6D758CF4B908B306FBBE2AA3",
                    @"SOFTWARE\Microsoft\Installer\Products\7F81BF62355BD034496F2C83A91932F5",
                    @"SOFTWARE\Microsoft\Installer\Features\2E96739018206264881B34813056CCFD",
                    @"SOFTWARE\Microsoft\Installer\Features\2F76D713720958E4E91DDA4F7D56EA20",
                    @"SOFTWARE\Microsoft\Installer\Features\42D4910D6D758CF4B908B306FBBE2AA3",
                    @"SOFTWARE\Microsoft\Installer\Features\7F81BF62355BD034496F2C83A91932F5"
                };
                foreach (string key in currentUserComponentKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

                // 步骤7：清理软件用户配置文件 - 70%
                if (updateProgress != null) updateProgress(70);
                // Both profile folders are read from the current user's Shell Folders key. A null
                // result is replaced by an empty string before Path.Combine.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2020"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                // Roaming AppData gets the product and desktop-app folders, like LocalAppData
                // above, plus a server folder tied to this release.
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2020"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Inventor Server for AutoCAD 2020"));
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                // 步骤8：清理程序数据残留文件 - 80%、90%
                if (updateProgress != null) updateProgress(80);
                // The ProgramData folders are fixed absolute paths. Here the versioned
                // coordinate-systems folder is removed regardless of the flag, while the 2021
                // method gates its own one.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2020");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk AutoCAD Plant 3D 2020");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.06");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                // Progress reaches 90 and 100 with no work in between, so step 8's two marks both
                // follow the deletions above.
                if (updateProgress != null) updateProgress(90);
                
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged. The line names the release but not the step that
                // failed.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Plant3D 2020 异常：{ex.Message}");
                // Progress also reaches 100 on failure, so a caller can treat 100 as finished but
                // not as succeeded.
                if (updateProgress != null) updateProgress(100);
            }
        }

        /// <summary>
        /// 清理 Plant3D 2021
        /// </summary>
        private void CleanPlant3D2021(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The 2021 method runs the same eight steps with the same error handling, but uses its
            // own keys and paths. Here cleanSharedComponents is checked for each desktop-app and
            // genuine-service item one at a time.
            try
            {
                if (logMessage != null)
                {
                    // This line is written before the first progress report, so the log names the
                    // release even when step 1 throws.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Plant3D 2021");
                }
                // 步骤1：删除软件安装目录 - 10%
                if (updateProgress != null) updateProgress(10);
                // The read must come before step 6, which deletes the R24.0 key that is the parent
                // of this key.
                string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.0\ACAD-4117:804", "AcadLocation", logMessage);
                // The guard is the same as in the 2020 method: an empty value or a path reported
                // as a root skips the deletion.
                if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
                {
                    DeleteDirectory(installDir);
                    if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installDir}");
                }

                // 步骤2：清理开始菜单 - 20%
                if (updateProgress != null) updateProgress(20);
                // The release's own start-menu folder is removed unconditionally. The desktop-app
                // folder on the next line needs the flag.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2021 - 简体中文 (Simplified Chinese)");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                // The service stop and the three kills run whatever the flag says, so the desktop
                // app is halted even when its files are kept.
                StopService("Autodesk Desktop App Service");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("GenuineService.exe");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");

                // 步骤3：清理桌面图标 - 30%
                if (updateProgress != null) updateProgress(30);
                // The three shortcuts for this release are always deleted. The two desktop-app
                // shortcuts below are deleted only with the flag.
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant 3D 2021 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant 3D Spec Editor 2021 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant Report Creator 2021 - 简体中文 (Simplified Chinese).lnk");
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

                // 步骤4：清理文件打开方式 - 40%
                if (updateProgress != null) updateProgress(40);
                // This release's own classes-root pair; other releases' associations are left
                // alone.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.4117.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.24");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");
  
                // 步骤5：清理注册表项 - 50%
                if (updateProgress != null) updateProgress(50);
                // Seven product codes for this release. The same seven reappear under the S-1-5-18
                // UserData subtree in step 6.
                string[] products = {
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101400001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101440801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401400001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711400001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711400001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711440801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711440801220FCF3A3907BD7"
                };
                foreach (string product in products)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, product);
                }
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");


                // 步骤6：清理软件安装位置注册表 - 60%
                if (updateProgress != null) updateProgress(60);
                // Deleting R24.0 removes the parent of the key read in step 1.
                string[] localMachineKeys = {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.0",
                    @"SOFTWARE\Autodesk\AutoCAD Plant 3D 2021 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App"
                };
                foreach (string key in localMachineKeys)
                {
                    // With the flag off, a key ending in the desktop-app suffix is kept. In this
                    // list that spares only the third entry, while R24.0 and the product key are
                    // deleted. EndsWith is case-sensitive here, so the suffix must match the
                    // literal's case exactly.
                    if (cleanSharedComponents || !key.EndsWith(@"\Autodesk Desktop App")) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // Six GUIDs are listed here. The Uninstall list below has these six plus
                // 4117-0804-1102, so that one has no UPI2 key removed.
                string[] upiGuids = {
                    "{28B89EEF-4101-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-4101-0804-1102-CF3F3A09B77D}",
                    "{28B89EEF-4104-0000-5102-CF3F3A09B77D}",
                    "{28B89EEF-4117-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-4117-0000-3102-CF3F3A09B77D}",
                    "{28B89EEF-4117-0804-2102-CF3F3A09B77D}"
                };
                foreach (string upiGuid in upiGuids)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + upiGuid);
                }
                // The version key is removed from the hive of the account running the process.
                string[] currentUserKeys = {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.0"
                };
                foreach (string key in currentUserKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                // Seven release GUIDs, one further GUID, and a display-name entry are removed from
                // the 64-bit Uninstall list, none of them gated by the flag.
                string[] uninstallKeys = {
                    // 主程序
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4101-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4104-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4117-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4117-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4117-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-4117-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A9005AC0-4AD8-4E84-B1F7-EE38BB6BCC2D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Plant 3D 2021 - 简体中文 (Simplified Chinese)"
                };
                foreach (string key in uninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                string[] wow6432Keys = {
                    // 软件更新和桌面应用 + 通用组件
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{2CBD494D-0A3E-4CB3-AFB3-8CE1734613B0}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{54A00624-3EF9-49A2-92A9-7244EADD0212}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{DB92FEA7-F78C-469E-B138-E2303220F0C4}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{073aafc8-ff64-4486-9e38-b995098b7e22}"
                };
                foreach (string key in wow6432Keys)
                {
                    // The same suffix filter as above: with the flag off, only the named
                    // desktop-app entry survives, and the four braced-GUID entries are deleted
                    // regardless.
                    if (cleanSharedComponents || !key.EndsWith(@"\Autodesk Desktop App")) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // Per-machine UserData product keys under S-1-5-18, matching the seven codes from
                // step 5 with no extra entry.
                string[] componentKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101400001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101440801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401400001520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711400001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711400001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711440801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711440801220FCF3A3907BD7"
                };
                foreach (string key in componentKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // A null User falls back to an empty string, which skips the SID-indexed block
                // below.
                string currentUserSid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // These keys sit in HKEY_LOCAL_MACHINE under the current account's SID
                    // subtree, so they depend on the account the process runs as.
                    string[] userDataComponentKeys = {
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\0CA5009A8DA448E41B7FEE83BBB6CCD2",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\42600A459FE32A94299A2744AEDD2021",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\7AEF29BDC87FE9641B832E0323020F4C",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\D494DBC2E3A03BC4FA3BC81E3764310B"
                    };
                    foreach (string key in userDataComponentKeys)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, key);
                    }
                }
                // The same four codes are removed from the current user's Installer Products and
                // Features keys, one pair per code.
                string[] installerComponentKeys = {
                    // Products 项
                    @"SOFTWARE\Microsoft\Installer\Products\0CA5009A8DA448E41B7FEE83BBB6CCD2",
                    @"SOFTWARE\Microsoft\Installer\Products\42600A459FE32A94299A2744AEDD2021",
                    @"SOFTWARE\Microsoft\Installer\Products\7AEF29BDC87FE9641B832E0323020F4C",
                    @"SOFTWARE\Microsoft\Installer\Products\D494DBC2E3A03BC4FA3BC81E3764310B",
                    // Features 项
                    @"SOFTWARE\Microsoft\Installer\Features\0CA5009A8DA448E41B7FEE83BBB6CCD2",
                    @"SOFTWARE\Microsoft\Installer\Features\42600A459FE32A94299A2744AEDD2021",
                    @"SOFTWARE\Microsoft\Installer\Features\7AEF29BDC87FE9641B832E0323020F4C",
                    @"SOFTWARE\Microsoft\Installer\Features\D494DBC2E3A03BC4FA3BC81E3764310B"
                };
                foreach (string key in installerComponentKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                // This per-user low-integrity AppData copy of the version key is cleared only by
                // the 2021 method.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R24.0");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

                // 步骤7：清理软件用户配置文件 - 70%
                if (updateProgress != null) updateProgress(70);
                // Both folders come from the current user's Shell Folders values, and a null
                // result becomes an empty string at each use below.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2021"));
                // The desktop-app and genuine-service profile folders are deleted only with the
                // flag. The product's own folders are always deleted.
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2021"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                // The release's server folder in roaming AppData is deleted regardless of the
                // flag.
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Inventor Server for AutoCAD 2021"));
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                // 步骤8：清理程序数据残留文件 - 80%、90%
                if (updateProgress != null) updateProgress(80);
                // The release's two ProgramData folders are removed unconditionally. The
                // coordinate-systems folder after them needs the flag.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2021");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk AutoCAD Plant 3D 2021");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.07");
                // This single XML file is deleted by its exact name, whatever the flag.
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\Autodesk AutoCAD Plant 3D 2021.xml");
                // 额外匹配路径
                if (cleanSharedComponents && !string.IsNullOrEmpty(localAppData))
                {
                    // This path is built only when the LocalAppData lookup returned a non-empty
                    // value and the flag is set.
                    DeleteDirectory(Path.Combine(localAppData, @"Programs\Autodesk\Genuine Service"));
                }
                // These folders under Program Files (x86) are fixed absolute paths, removed only
                // when cleanSharedComponents is set.
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager 2020-2021.bundle");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps 2020-2021.bundle");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                // As in the 2020 method, 90 and 100 are reported back to back after the last
                // deletion.
                if (updateProgress != null) updateProgress(90);
                
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, together with the release name.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Plant3D 2021 异常：{ex.Message}");
                // Failure also ends at 100, so a finished progress bar does not mean every step
                // ran.
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
