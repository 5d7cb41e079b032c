/*
 * Removes the leftovers of an AutoCAD Architecture 2020 install from disk and the registry. The
 * install folder is read from the release's HKLM AutoCAD key first, because later phases delete
 * that key. Start menu folders, public desktop links and file associations go next, followed by
 * Windows Installer and uninstall records in both hives and in both the plain and the WOW6432Node
 * paths. Helper processes are stopped before the user, ProgramData and Program Files folders are
 * removed. Shared components go last and only when cleanSharedComponents is set. All work goes
 * through the class's GetRegistryValue, DeleteDirectory, DeleteFile, DeleteRegistryKey and
 * KillProcess helpers.
 */
using System;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    public partial class AutoCADArchitectureCleaner : ICleaner
    {
        /// <summary>
        /// Removes one AutoCAD Architecture 2020 release in a fixed order and reports progress from
        /// 10 to 100. Any uncaught step aborts the rest, but the outer catch still reports 100.
        /// </summary>
        private void CleanAutoCADArchitecture2020(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Each delegate is checked for null before every call, so a caller may pass null for
            // either one and the cleanup still runs, just without progress or log output.
            try
            {
                // The timestamp uses 24-hour HH:mm:ss, matching every other log line here.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Architecture 2020");
                // Progress is reported before any work, so the caller sees 10 even if reading the
                // install location fails at once.
                if (updateProgress != null) updateProgress(10);
                // Must run before the R23.1 key is deleted further down, because that deletion
                // removes the AcadLocation value this reads.
                string appInstallPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R23.1\ACAD-3004:804", "AcadLocation", logMessage);
                // An empty or missing location skips the delete. The root check keeps a value that
                // names a whole drive from deleting that drive.
                if (!string.IsNullOrEmpty(appInstallPath) && !IsRootDirectory(appInstallPath))
                    DeleteDirectory(appInstallPath);
                if (!string.IsNullOrEmpty(appInstallPath) && logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{appInstallPath}");
                // Progress then rises by ten at the end of each phase: 20 after the install
                // folder, 30 after the Start menu, and so on up to 90 after the ProgramData and
                // Program Files folders, then 95 and 100.
                if (updateProgress != null) updateProgress(20);
                // These folders sit in the all-users Start menu under ProgramData. The first name
                // carries the Simplified Chinese product label, so a Start menu folder named for
                // another language is not matched.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2020 - 简体中文 (Simplified Chinese)");
                // The same 桌面应用程序 folder and its public desktop link are also deleted by the 2019
                // cleaner, so cleaning either release removes them.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Licensing");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                if (updateProgress != null) updateProgress(30);
                // Only shortcuts on the Public desktop are removed. Links on a user's own desktop
                // are left in place.
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2020 (美国公制) - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                if (updateProgress != null) updateProgress(40);
                // These ClassesRoot keys hold the file-type and open-with associations for the
                // release.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.3004.804");
                // The 2019 cleaner deletes AutoCAD.Drawing.23 too, while its acad key is
                // acad.2004.804 instead of acad.3004.804. Running either release's cleanup removes
                // this class key.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.23");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");
                if (updateProgress != null) updateProgress(50);
                // Installer\Products uses the packed form of the product codes listed under
                // Uninstall below. For example, {28B89EEF-3001-0000-0102-CF3F3A09B77D} packs to
                // FEE98B82100300001020FCF3A3907BD7: the first three groups are reversed, then each
                // byte of the rest is swapped. An entry added to one list needs its counterpart in
                // the other.
                string[] installerProductKeys = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100300001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100340801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400300001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400300001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400300001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400300001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400340801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400340801220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400340801420FCF3A3907BD7"
                };
                // Each packed product key is removed from HKLM in turn. If DeleteRegistryKey
                // threw, the outer catch would end the whole method here.
                foreach (string keyName in installerProductKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, keyName);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                if (updateProgress != null) updateProgress(60);
                // Autodesk Desktop App is removed from HKLM only. It has no entry in the
                // CurrentUser list below.
                string[] softwareKeys = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R23.1",
                    @"SOFTWARE\Autodesk\AutoCAD Architecture 2020 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\82",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App"
                };
                foreach (string keyName in softwareKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, keyName);
                // The CurrentUser list is a subset of the LocalMachine list. HKCU here is only the
                // hive of the account running the tool, so other profiles keep their R23.1 and
                // Content Browser settings.
                string[] softwareKeysCurrentUser = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R23.1",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\82"
                };
                foreach (string keyName in softwareKeysCurrentUser)
                    DeleteRegistryKey(RegistryHive.CurrentUser, keyName);
                // This is the SID of the identity running this process. If no SID is available it
                // stays empty, and the per-user UserData keys below are skipped.
                string strUserSID = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // {26FB18F7-B553-430D-94F6-C2389A91235F} appears both here and in the WOW6432Node
                // list below, so that entry is removed under both the plain and the WOW6432Node
                // path.
                string[] uninstallKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26FB18F7-B553-430D-94F6-C2389A91235F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0804-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Architecture 2020 - 简体中文 (Simplified Chinese)"
                };
                // The last entry is keyed by the product label rather than a GUID, so it matches
                // only the Simplified Chinese install.
                foreach (string keyName in uninstallKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, keyName);
                // These entries sit in the 32-bit registry view, so the path names WOW6432Node
                // explicitly.
                string[] uninstallKeys2 = new string[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{093769E2-0281-4626-88B1-43180365CCDF}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{317D67F2-9027-4E85-9ED1-ADF4D765AE02}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{26FB18F7-B553-430D-94F6-C2389A91235F}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{D0194D24-57D6-4FC8-9B80-3B60BFEBA23A}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                foreach (string keyName in uninstallKeys2)
                    DeleteRegistryKey(RegistryHive.LocalMachine, keyName);
                // S-1-5-18 is the LocalSystem SID, under which per-machine installs keep their
                // UserData. These are the same packed codes as the Classes\Installer\Products
                // list.
                string[] installerUserDataKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100300001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100340801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400300001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400300001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400300001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400300001520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400340801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400340801220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400340801420FCF3A3907BD7"
                };
                // These are the same nine codes as the Classes\Installer\Products list, so every
                // per-machine product removed there is also cleared from the LocalSystem UserData
                // tree.
                foreach (string keyName in installerUserDataKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, keyName);
                if (!string.IsNullOrEmpty(strUserSID))
                {
                    // These are the packed forms of the product codes in the WOW6432Node uninstall
                    // list. For example, {26FB18F7-B553-430D-94F6-C2389A91235F} becomes
                    // 7F81BF62355BD034496F2C83A91932F5.
                    string[] currentUserUserDataKeys = new string[]
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + strUserSID + @"\Products\2E96739018206264881B34813056CCFD",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + strUserSID + @"\Products\2F76D713720958E4E91DDA4F7D56EA20",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + strUserSID + @"\Products\42D4910D6D758CF4B908B306FBBE2AA3",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + strUserSID + @"\Products\7F81BF62355BD034496F2C83A91932F5"
                    };
                    // The UserData tree lives under HKLM even for a per-user SID. That is why
                    // these per-user records are deleted from LocalMachine, while the matching
                    // Products and Features keys below use CurrentUser.
                    foreach (string keyName in currentUserUserDataKeys)
                        DeleteRegistryKey(RegistryHive.LocalMachine, keyName);
                }
                // These are per-user install records, so they are deleted from CurrentUser rather
                // than LocalMachine.
                string[] installerProductsKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Installer\Products\2E96739018206264881B34813056CCFD",
                    @"SOFTWARE\Microsoft\Installer\Products\2F76D713720958E4E91DDA4F7D56EA20",
                    @"SOFTWARE\Microsoft\Installer\Products\42D4910D6D758CF4B908B306FBBE2AA3",
                    @"SOFTWARE\Microsoft\Installer\Products\7F81BF62355BD034496F2C83A91932F5"
                };
                // These four codes are the same ones cleared under the user's SID above. They are
                // removed from CurrentUser even when the SID was empty and the UserData step was
                // skipped.
                foreach (string keyName in installerProductsKeys)
                    DeleteRegistryKey(RegistryHive.CurrentUser, keyName);
                string[] installerFeaturesKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Installer\Features\2E96739018206264881B34813056CCFD",
                    @"SOFTWARE\Microsoft\Installer\Features\2F76D713720958E4E91DDA4F7D56EA20",
                    @"SOFTWARE\Microsoft\Installer\Features\42D4910D6D758CF4B908B306FBBE2AA3",
                    @"SOFTWARE\Microsoft\Installer\Features\7F81BF62355BD034496F2C83A91932F5"
                };
                // The Features keys use the same codes as the Products list, so both lists need
                // the same entry when a code is added.
                foreach (string keyName in installerFeaturesKeys)
                    DeleteRegistryKey(RegistryHive.CurrentUser, keyName);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                // 70 marks the end of the registry phases. The remaining steps work on processes
                // and folders.
                if (updateProgress != null) updateProgress(70);
                // The helper processes are stopped before their folders are deleted, because
                // Windows will not delete files held open by a running process.
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("AutodeskDesktopApp.exe");
                // GenuineService.exe is stopped here, and its folders under Local AppData and the
                // user profile are deleted below.
                KillProcess("GenuineService.exe");
                // These read the user's real AppData folders from the Shell Folders values, in
                // case they were redirected from the default profile path.
                string userLocalAppData = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Both values come from the running account's HKCU, so only that user's AppData
                // folders are targeted.
                string userAppData = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // The ?? string.Empty keeps Path.Combine from throwing on a null value. With an
                // empty base, the result is the relative path Autodesk\ACA 2020.
                DeleteDirectory(Path.Combine(userLocalAppData ?? string.Empty, @"Autodesk\ACA 2020"));
                DeleteDirectory(Path.Combine(userLocalAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(userLocalAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(userAppData ?? string.Empty, @"Autodesk\ACA 2020"));
                DeleteDirectory(Path.Combine(userAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(userAppData ?? string.Empty, @"Autodesk\Inventor Server for AutoCAD 2020"));
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                if (updateProgress != null) updateProgress(80);
                // These ProgramData paths use a fixed C: drive. The Geospatial folder carries a
                // version number, 14.06 here against 14.05 in the 2019 cleaner.
                DeleteDirectory(@"C:\ProgramData\Autodesk\ACA 2020");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2020");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.06");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                string userName = Environment.UserName;
                // The profile path is built from the account name under C:\Users, not read from
                // the registry like the AppData folders above.
                DeleteDirectory($@"C:\Users\{userName}\Autodesk\Genuine Service");
                // The 2020 bundles carry a year suffix, unlike the AppManager and FeaturedApps
                // bundles removed by the 2019 cleaner.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager 2020.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps 2020.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                if (updateProgress != null) updateProgress(90);
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Architecture 2020");
                // 95 leaves the last step of the range for the optional shared-component phase,
                // and it is the final value before 100 when that phase is skipped.
                if (updateProgress != null) updateProgress(95);

                // Shared components are removed only on request.
                if (cleanSharedComponents)
                {
                    // This is logged before the inner try, so the line appears even when the first
                    // shared deletion fails.
                    if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2020版本共享组件");

                    // This has its own catch, so a failure among the shared-component keys is
                    // logged separately and progress still reaches 100.
                    try
                    {
                        // This GUID is the same product as the Uninstall entry below. Its packed
                        // form, 8CF7083EA0DDD6D4989EAEDA0EC048C5, also appears in the Products and
                        // UserData lists.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}");

                        // These three packed codes are removed only in this branch. The
                        // Classes\Installer\Products list earlier in the method holds none of
                        // them.
                        string[] sharedProductKeys = new string[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\15A2139B5B14D974F9277E44A8D298FA",
                            @"SOFTWARE\Classes\Installer\Products\889679E0357E18C4DB6934C43E501B67",
                            @"SOFTWARE\Classes\Installer\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5"
                        };
                        foreach (string keyName in sharedProductKeys)
                            DeleteRegistryKey(RegistryHive.LocalMachine, keyName);

                        // The same three codes, in a different order, are cleared from the
                        // LocalSystem UserData tree.
                        string[] sharedInstallerUserDataKeys = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\15A2139B5B14D974F9277E44A8D298FA",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\889679E0357E18C4DB6934C43E501B67"
                        };
                        foreach (string keyName in sharedInstallerUserDataKeys)
                            DeleteRegistryKey(RegistryHive.LocalMachine, keyName);

                        // A one-element array keeps this step in the same shape as the other
                        // lists, so more uninstall keys can be added without changing the loop.
                        string[] sharedUninstallKeys = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}"
                        };
                        foreach (string keyName in sharedUninstallKeys)
                            DeleteRegistryKey(RegistryHive.LocalMachine, keyName);

                        // This line is written only when every shared deletion above completed
                        // without throwing.
                        if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理2020版本共享组件");
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged. The catch swallows the exception,
                        // so control continues to the 100 report below.
                        if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }

                // This is reached when cleanSharedComponents is false, and also after the inner
                // try finishes or its catch logs a failure.
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, so the failing phase has to be read from the last
                // progress value and log line written before it. Every later phase, including
                // shared components, is skipped.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Architecture 2020 异常：{ex.Message}");
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
