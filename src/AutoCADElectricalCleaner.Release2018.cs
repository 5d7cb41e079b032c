/*
 * Removes what an AutoCAD Electrical 2018 install leaves behind: its install folder, shortcuts,
 * file-association keys, Windows Installer and uninstall registry entries, and per-user and
 * machine-wide data folders. A single method runs nine numbered steps in a fixed order. After each
 * step it writes a timestamped line through logMessage and reports a growing percentage through
 * updateProgress; either delegate may be null. The cleanSharedComponents flag controls every
 * ReCap, A360, desktop-app and Sync item, while the product's own items are always attempted.
 * Install paths are read from the registry before step 7 deletes the keys that hold them, so those
 * reads must stay ahead of step 7.
 */
using System;
using System.IO;
using System.Management;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    public partial class AutoCADElectricalCleaner : ICleaner
    {
        /// <summary>
        /// Works only through helpers of the class: GetRegistryValue, DeleteDirectory, DeleteFile,
        /// DeleteRegistryKey, KillProcess and IsRootDirectory. It returns nothing. A failure
        /// reaches the caller only as a log line, because the catch below swallows every exception.
        /// </summary>
        private void CleanAutoCADElectrical2018(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // One try covers all nine steps, so an exception escaping any helper skips every later
            // step and leaves those items in place. Reordering steps therefore changes what
            // survives a failure, not just the log order.
            try
            {
                // Every log line uses the same 24-hour prefix built from DateTime.Now, so a
                // message logged at 2:05:09 PM starts with "[14:05:09] ".
                logMessage?.Invoke("[" + DateTime.Now.ToString("HH:mm:ss") + "] 本次清理版本号：AutoCAD Electrical 2018");

                updateProgress?.Invoke(10);
                
                // 1. 删除软件安装目录 (HKLM\SOFTWARE\Autodesk\AutoCAD\R22.0\ACAD-1007:804 中的 AcadLocation)
                string acadInstallPath = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\AutoCAD\\R22.0\\ACAD-1007:804", "AcadLocation", logMessage);
                // GetRegistryValue can return null when the key or value is absent. In that case
                // the log shows the not-found text and the install-folder deletion below is
                // skipped.
                logMessage?.Invoke("[" + DateTime.Now.ToString("HH:mm:ss") + "] 1. 读取安装目录: " + (acadInstallPath ?? "未找到"));

                // The folder is passed to DeleteDirectory only when the path is non-empty and
                // IsRootDirectory rejects it. A registry value that IsRootDirectory treats as a
                // root therefore never becomes a whole-drive delete.
                if (!string.IsNullOrEmpty(acadInstallPath) && !IsRootDirectory(acadInstallPath)) {
                    DeleteDirectory(acadInstallPath);
                    logMessage?.Invoke("[" + DateTime.Now.ToString("HH:mm:ss") + "] 2. 已删除软件安装目录：" + acadInstallPath);
                } else {
                    logMessage?.Invoke("[" + DateTime.Now.ToString("HH:mm:ss") + "] 2. 安装目录已清理或为根目录，跳过删除");
                }

                // This path is read whatever the flag says, but it is used only when
                // cleanSharedComponents is true. It must be read here because step 7 deletes its
                // R4.0 key when that flag is set.
                string recapInstallPath = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Autodesk ReCap 360\\R4.0\\ProductSpecific", "InstallLocation", logMessage);
                // Uses the same empty-path and root guard as the main install folder.
                if (cleanSharedComponents && !string.IsNullOrEmpty(recapInstallPath) && !IsRootDirectory(recapInstallPath)) {
                    DeleteDirectory(recapInstallPath);
                }

                // Progress jumps from 10 to 30 with no report in between, so listeners should not
                // expect evenly spaced values.
                updateProgress?.Invoke(30);
                
                // Start-menu entries are removed from the all-users ProgramData location. The C:
                // drive path is fixed in the code and is not taken from the environment.
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\AutoCAD Electrical 2018 - 简体中文 (Simplified Chinese)");
                if (cleanSharedComponents) {
                    DeleteFile("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\A360 Desktop.lnk");
                    DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk 桌面应用程序");
                    DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk ReCap");
                }
                logMessage?.Invoke("[" + DateTime.Now.ToString("HH:mm:ss") + "] 3. 已清理开始菜单相关信息");
                updateProgress?.Invoke(40);

                // Shortcuts are removed from the public desktop only; per-user desktops are not
                // touched here.
                DeleteFile("C:\\Users\\Public\\Desktop\\AutoCAD Electrical 2018 - 简体中文 (Simplified Chinese).lnk");
                if (cleanSharedComponents) {
                    DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk ReCap.lnk");
                    DeleteFile("C:\\Users\\Public\\Desktop\\A360 Desktop.lnk");
                    DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk 桌面应用程序.lnk");
                }
                logMessage?.Invoke("[" + DateTime.Now.ToString("HH:mm:ss") + "] 4. 已清理桌面软件关联图标");
                updateProgress?.Invoke(50);

                // Removes the two HKEY_CLASSES_ROOT class keys behind the file-opening
                // association, so drawings no longer point at the removed program.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.1007.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.22");
                logMessage?.Invoke("[" + DateTime.Now.ToString("HH:mm:ss") + "] 5. 已清理文件打开方式关联残留");
                updateProgress?.Invoke(60);

                // 6. 清理主程序注册表关联信息
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\0733D412E6476884E8AA7596BE780D44");
                // This product-key list matches the one under UserData\S-1-5-18 in step 7, except
                // for the 9D8A9063 key, which is deleted only here. Keep the two lists in step
                // when adding or removing a product.
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\48C72DE60000330110204DADFECF322C");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\9D8A9063C0CFB9C4F985B0D1A1F45E65");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\E95DC56B177A4534AAB43C0EB194B6DC");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82100100001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82100140801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82400100001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700100001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700100001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700100001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700140801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700140801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700140801620FCF3A3907BD7");
                // Removes one shell namespace entry under My Computer, so the item no longer shows
                // in Explorer after the files are gone.
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\MyComputer\\NameSpace\\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                logMessage?.Invoke("[" + DateTime.Now.ToString("HH:mm:ss") + "] 6. 已清理主程序注册表关联信息");
                updateProgress?.Invoke(70);

                // 7. 清理软件安装位置注册表信息
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\AutoCAD\\R22.0");
                // The product's own key is deleted whatever cleanSharedComponents says; only the
                // three Autodesk keys below depend on the flag.
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\AutoCAD Electrical 2018 - 简体中文 (Simplified Chinese)");
                if (cleanSharedComponents) {
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Autodesk Desktop App");
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Autodesk ReCap 360\\R4.0");
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Autodesk Sync");
                }
                // The Inventor Server SDK key is removed unconditionally, here under HKLM and
                // again under HKCU further down.
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Inventor Server SDK ACAD 2018");
                // These eleven ids are the same ones removed from the Uninstall key just below. A
                // change to one list usually needs the same change to the other.
                string[] upiSubKeys = { "{28B89EEF-1001-0000-0102-CF3F3A09B77D}", "{28B89EEF-1001-0804-1102-CF3F3A09B77D}", "{28B89EEF-1004-0000-5102-CF3F3A09B77D}", "{28B89EEF-1007-0000-0102-CF3F3A09B77D}", "{28B89EEF-1007-0000-3102-CF3F3A09B77D}", "{28B89EEF-1007-0000-5102-CF3F3A09B77D}", "{28B89EEF-1007-0804-1102-CF3F3A09B77D}", "{28B89EEF-1007-0804-2102-CF3F3A09B77D}", "{28B89EEF-1007-0804-6102-CF3F3A09B77D}", "{6ED27C84-0000-1033-0102-D4DAEFFC23C2}", "{B65CD59E-A771-4354-AA4B-C3E01B496BCD}" };
                // Each id is appended under HKLM\SOFTWARE\Autodesk\UPI2, and each resulting key is
                // deleted separately.
                foreach (string sub in upiSubKeys) { DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\" + sub); }
                // HKCU keys belong only to the account whose hive the process sees as CurrentUser;
                // other users' profiles keep their copies.
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\AutoCAD\\R22.0");
                if (cleanSharedComponents) {
                    DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Autodesk ReCap 360\\R4.0");
                    DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Autodesk Sync");
                }
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Inventor Server SDK ACAD 2018");
                // Uninstall entries are removed so the product no longer appears in the
                // installed-programs list.
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-1001-0000-0102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-1001-0804-1102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-1004-0000-5102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-1007-0000-0102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-1007-0000-3102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-1007-0000-5102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-1007-0804-1102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-1007-0804-2102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-1007-0804-6102-CF3F3A09B77D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{6ED27C84-0000-1033-0102-D4DAEFFC23C2}");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{B65CD59E-A771-4354-AA4B-C3E01B496BCD}");
                // Only this A360 uninstall entry depends on the flag; the product's entries around
                // it do not.
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\A360 Desktop 8.2.3.1800");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\AutoCAD Electrical 2018 - 简体中文 (Simplified Chinese)");
                if (cleanSharedComponents) {
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk ReCap 360");
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk ReCap");
                }
                // These three uninstall entries live in the 32-bit registry view under WOW6432Node
                // rather than the native one.
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{20EC0CA2-346E-4660-9903-51B278DF15F6}");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{214D3370-746E-4886-8EAA-5769EB87D044}");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{384C4B74-B749-4AB6-9367-4D51A6AA9CB8}");
                if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Desktop App");
                // Installer product data under S-1-5-18 uses the same product keys as step 6's
                // Installer\Products list, minus one.
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\0733D412E6476884E8AA7596BE780D44");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\48C72DE60000330110204DADFECF322C");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\E95DC56B177A4534AAB43C0EB194B6DC");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82100100001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82100140801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82400100001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82700100001020FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82700100001320FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82700100001520FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82700140801120FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82700140801220FCF3A3907BD7");
                DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82700140801620FCF3A3907BD7");
                // WindowsIdentity.User can be null, and the ?? turns that into an empty string,
                // which the next check treats as "skip".
                string currentUserSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // The current account's SID is spliced into the UserData path, so these two
                    // keys are found only for the user running the cleaner.
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\" + currentUserSid + "\\Products\\2AC0CE02E64306649930152B87FD516F");
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\" + currentUserSid + "\\Products\\47B4C483947B6BA43976D4156AAAC98B");
                    // These two fixed-SID paths do not use currentUserSid, yet they sit inside the
                    // same check, so they are deleted only when the current SID was resolved.
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-21-1379258952-2697048367-3775301381-500\\Products\\2AC0CE02E64306649930152B87FD516F");
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-21-1379258952-2697048367-3775301381-500\\Products\\47B4C483947B6BA43976D4156AAAC98B");
                }
                // Per-user Installer Products and Features entries for the same two ids that were
                // removed under the current user's UserData above.
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Products\\2AC0CE02E64306649930152B87FD516F");
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Products\\47B4C483947B6BA43976D4156AAAC98B");
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Features\\2AC0CE02E64306649930152B87FD516F");
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Installer\\Features\\47B4C483947B6BA43976D4156AAAC98B");
                logMessage?.Invoke("[" + DateTime.Now.ToString("HH:mm:ss") + "] 7. 已清理软件安装位置注册表信息");
                updateProgress?.Invoke(75);

                // 8. 清理用户配置信息文件
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("AutodeskDesktopApp.exe");
                
                // Local and roaming AppData are read from the Shell Folders values under HKCU
                // instead of the environment. Either value can come back null.
                string localAppDataDir = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "Local AppData", logMessage);
                string roamingAppDataDir = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "AppData", logMessage);

                // The ?? string.Empty keeps Path.Combine from getting null, which would throw
                // ArgumentNullException and jump straight to the catch, skipping step 9.
                DeleteDirectory(Path.Combine(localAppDataDir ?? string.Empty, "Autodesk\\AutoCAD Electrical 2018"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppDataDir ?? string.Empty, "Autodesk\\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(roamingAppDataDir ?? string.Empty, "Autodesk\\ACAD_E\\2018"));
                DeleteDirectory(Path.Combine(roamingAppDataDir ?? string.Empty, "Autodesk\\AutoCAD Electrical 2018"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(roamingAppDataDir ?? string.Empty, "Autodesk\\Autodesk Desktop App"));
                // The same "Inventor Server SDK ACAD 2018 2018" folder name is deleted again under
                // ProgramData in step 9.
                DeleteDirectory(Path.Combine(roamingAppDataDir ?? string.Empty, "Autodesk\\Inventor Server SDK ACAD 2018 2018"));
                logMessage?.Invoke("[" + DateTime.Now.ToString("HH:mm:ss") + "] 8. 已清理软件用户配置信息文件");
                updateProgress?.Invoke(85);

                // 9. 清理程序数据残留文件
                DeleteDirectory("C:\\ProgramData\\Autodesk\\ACAD_E\\2018");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\AutoCAD 2018");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\AutoCAD Electrical 2018");
                if (cleanSharedComponents) {
                    DeleteDirectory("C:\\ProgramData\\Autodesk\\Autodesk ReCap");
                    DeleteDirectory("C:\\ProgramData\\Autodesk\\Autodesk Sync");
                }
                // The Geospatial Coordinate Systems folder is removed whatever
                // cleanSharedComponents says.
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Geospatial Coordinate Systems 14.04");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Inventor Server SDK ACAD 2018 2018");
                // The Program Files and Program Files (x86) folders for Sync, the two
                // ApplicationPlugins bundles and Desktop App are all gated by the flag.
                if (cleanSharedComponents) {
                    DeleteDirectory("C:\\Program Files\\Autodesk\\Autodesk Sync");
                    DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\ApplicationPlugins\\Autodesk AppManager.bundle");
                    DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\ApplicationPlugins\\Autodesk FeaturedApps.bundle");
                    DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Autodesk Desktop App");
                    DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Autodesk Sync");
                }
                // Public Documents holds two product folders with different names, and both are
                // removed.
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\AutoCAD Electrical 2018");
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\Acade 2018");
                logMessage?.Invoke("[" + DateTime.Now.ToString("HH:mm:ss") + "] 9. 已清理程序数据残留文件");
                // A successful run stops at 95; only the failure path below reports 100. A caller
                // that waits for 100 must also handle the method simply returning.
                updateProgress?.Invoke(95);
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, and nothing is rethrown, so the caller gets a normal
                // return whether the cleanup finished or stopped early.
                logMessage?.Invoke("[" + DateTime.Now.ToString("HH:mm:ss") + "] 清理 AutoCAD Electrical 2018 异常：" + ex.Message);
                // Progress is set to 100 after a failure even though later steps never ran.
                updateProgress?.Invoke(100);
            }
        }
    }
}
