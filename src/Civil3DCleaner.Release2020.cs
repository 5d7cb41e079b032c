/*
 * Removes what a Civil 3D 2020 installation leaves behind: the install folder found through its
 * AcadLocation registry value, Start Menu and public desktop shortcuts, file-association keys, and
 * Windows Installer, uninstall and UPI2 registry entries under both HKLM and HKCU. It also stops
 * three helper processes and deletes per-user AppData folders and ProgramData and Program Files
 * folders. The single method runs these groups in a fixed order inside one try block, logs a
 * timestamped line after most groups and raises the progress callback in steps of 10 from 10 to
 * 100. Lookups, deletions and process handling go through the helpers GetRegistryValue,
 * IsRootDirectory, DeleteDirectory, DeleteFile, DeleteRegistryKey and KillProcess of the partial
 * Civil3DCleaner class. The cleanSharedComponents flag gates only the SharedComponents registry
 * keys.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// Civil 3D 清理器
    /// </summary>
    public partial class Civil3DCleaner : ICleaner
    {
        /// <summary>
        /// 清理 Civil 3D（版本2020）
        /// </summary>
        private void CleanCivil3D2020(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Everything sits in one try block, so the first step that throws skips every later
            // step. The catch logs the exception message and still reports 100 so a progress
            // display can finish.
            try
            {
                // Either callback may be null, and every use of them is guarded. Each log line is
                // prefixed with the local time in 24-hour form, for example "[14:05:09] ".
                if (logMessage != null)
                    logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + "本次清理版本号：AutoCAD Civil3D 2020");

                if (updateProgress != null) updateProgress(10);

                // 删除安装目录
                string installPath = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\AutoCAD\\R23.1\\ACAD-3000:409", "AcadLocation", logMessage);
                // GetRegistryValue reads AcadLocation from the R23.1 ACAD-3000:409 key in HKLM.
                // The folder and its log line are handled only when the value is non-empty and
                // IsRootDirectory does not flag it, so an empty value or a root path skips this
                // step entirely.
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                {
                    DeleteDirectory(installPath);
                    if (logMessage != null)
                        logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + "已删除软件安装目录：" + installPath);
                }

                if (updateProgress != null) updateProgress(20);

                // 开始菜单 - ProgramData（公共）
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Civil 3D 2020 - English");
                // Both the English and the Simplified Chinese language folders are listed, so
                // either language install is covered; the Autodesk Licensing and desktop-app Start
                // Menu folders are removed alongside them.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Civil 3D 2020 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                // Only this one shortcut and the desktop-app subfolder are removed from the shared
                // Autodesk Start Menu folder; the Autodesk folder itself and anything else in it
                // stay.
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Subassembly Composer 2020.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Licensing");

                if (logMessage != null)
                    logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + "已清理开始菜单相关信息");

                if (updateProgress != null) updateProgress(30);

                // 删除公共桌面图标
                DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2020 Imperial.lnk");
                // Both the Imperial and the Metric desktop shortcuts are targeted, along with the
                // desktop-app shortcut, all on the public desktop shared by every profile.
                DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2020 Metric.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");

                if (logMessage != null)
                    logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + "已清理桌面软件关联图标");

                if (updateProgress != null) updateProgress(40);

                // 文件打开关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.3000.409");
                // These are the HKEY_CLASSES_ROOT class keys named after the acad.3000.409 product
                // and the AutoCAD.Drawing.23 document type; deleting them drops the leftover
                // open-with association for drawings.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.23");

                if (logMessage != null)
                    logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + "已清理文件打开方式关联残留");

                if (updateProgress != null) updateProgress(50);

                // Installer\Products
                string[] civil3DInstallerProducts = new string[] {
                    @"SOFTWARE\Classes\Installer\Products\05DEFC330003A24448AFD462BD953E23",
                    @"SOFTWARE\Classes\Installer\Products\741D21C20A32B6C4E8D12FC9402C8FE0",
                    @"SOFTWARE\Classes\Installer\Products\D9F18D0F28F69B34BA5F3349F74573AD",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82000300001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82000300001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82000390401120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82000390401220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100300001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100390401120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82200300001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82200390401120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400300001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400300001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400390401420FCF3A3907BD7"
                };

                // Each entry is a full path under HKLM's Installer\Products. The list is processed
                // in order with no existence check here, so keys that are already gone are passed
                // to DeleteRegistryKey like any other.
                foreach (string registryPath in civil3DInstallerProducts)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, registryPath);
                }

                if (logMessage != null)
                    logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + "已清理主程序注册表关联信息");

                // Between this report and 70 the method clears every registry group:
                // install-location keys, UPI2 entries, HKCU keys, uninstall entries under both
                // SOFTWARE and SOFTWARE\WOW6432Node, shared components and the Installer UserData
                // entries.
                if (updateProgress != null) updateProgress(60);

                // 软件安装位置注册表
                string[] installPathRegs = new string[] {
                    @"SOFTWARE\Autodesk\AutoCAD\R23.1",
                    @"SOFTWARE\Autodesk\Autodesk Civil 3D 2020 - English",
                    @"SOFTWARE\Autodesk\Autodesk Civil 3D 2020 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Civil View\Exporter for Civil 3D 2020",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD",
                    @"SOFTWARE\Autodesk\Vehicle Tracking\2020"
                };

                // These are whole product keys. Deleting R23.1 also removes the ACAD-3000:409 key
                // that the install path was read from, which is why the install folder is located
                // and removed first, in the 10 to 20 step.
                foreach (string regPath in installPathRegs)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
                }

                // Only the braced names are listed; the loop prefixes each with
                // SOFTWARE\Autodesk\UPI2\ under HKLM. The same names reappear in the uninstall
                // list and, all but one, in the shared-component list.
                string[] upiSubKeys = new string[] {
                    "{28B89EEF-3000-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-3000-0000-3102-CF3F3A09B77D}",
                    "{28B89EEF-3000-0409-1102-CF3F3A09B77D}",
                    "{28B89EEF-3000-0409-2102-CF3F3A09B77D}",
                    "{28B89EEF-3001-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-3001-0409-1102-CF3F3A09B77D}",
                    "{28B89EEF-3002-0000-0102-CF3F3A09B77D}",
                    "{28B89EEF-3002-0409-1102-CF3F3A09B77D}",
                    "{28B89EEF-3004-0000-4102-CF3F3A09B77D}",
                    "{28B89EEF-3004-0000-5102-CF3F3A09B77D}",
                    "{28B89EEF-3004-0409-4102-CF3F3A09B77D}",
                    "{2C12D147-23A0-4C6B-8E1D-F29C04C2F80E}"
                };

                foreach (string subKey in upiSubKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + subKey);
                }

                // These three keys are deleted from HKEY_CURRENT_USER, so only the profile the
                // cleaner runs under is cleared; other users' hives are left as they are.
                string[] hkcuKeys = new string[] {
                    @"SOFTWARE\Autodesk\AutoCAD\R23.1",
                    @"SOFTWARE\Autodesk\Autodesk Subassembly Composer 2020",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion24.0"
                };

                foreach (string keyPath in hkcuKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, keyPath);
                }

                // 卸载信息
                string[] uninstallKeys = new string[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{26FB18F7-B553-430D-94F6-C2389A91235F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3000-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3000-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3000-0409-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3000-0409-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3001-0409-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3002-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3002-0409-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3004-0409-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2C12D147-23A0-4C6B-8E1D-F29C04C2F80E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{33CFED50-3000-442A-84FA-4D26DB59E332}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Civil 3D 2020 - English",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Civil 3D 2020 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Subassembly Composer 2020"
                };

                // Uninstall entries are named either by a braced product code or by a readable
                // product name, and both kinds are deleted, so the leftover entries no longer
                // appear to tools that read this Uninstall key.
                foreach (string uninstallKey in uninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, uninstallKey);
                }

                // This is the same Uninstall location under WOW6432Node, where 32-bit installers
                // register; these four entries are looked for only there.
                string[] wowUninstallKeys = new string[] {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{093769E2-0281-4626-88B1-43180365CCDF}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{317D67F2-9027-4E85-9ED1-ADF4D765AE02}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{D0194D24-57D6-4FC8-9B80-3B60BFEBA23A}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };

                foreach (string wowUninstallKey in wowUninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, wowUninstallKey);
                }

                // 共享组件
                string[] sharedComponentKeys = new string[] {
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3000-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3000-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3000-0409-1102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3001-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3001-0409-1102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3002-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3002-0409-1102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3004-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3004-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-3004-0409-4102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{2C12D147-23A0-4C6B-8E1D-F29C04C2F80E}"
                };

                foreach (string sharedComponentKey in sharedComponentKeys)
                {
                    // The flag is tested for each entry, so with cleanSharedComponents false the
                    // loop still runs but deletes nothing and these keys stay.
                    if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, sharedComponentKey);
                }

                // This UPI2 key under WOW6432Node is removed whether or not cleanSharedComponents
                // is set.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\UPI2\{082F51CE-D023-4939-AAF9-8869A6F64686}");

                // Installer\UserData（系统账户）
                string[] systemUserDataProducts = new string[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\05DEFC330003A24448AFD462BD953E23",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\741D21C20A32B6C4E8D12FC9402C8FE0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82000300001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82000300001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82000390401120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82000390401220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100300001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100390401120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82200300001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82200390401120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400300001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400300001520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400390401420FCF3A3907BD7"
                };

                // S-1-5-18 is the well-known SID of the LocalSystem account. The product names
                // here repeat all but one of the Installer\Products list above.
                foreach (string systemUserDataProduct in systemUserDataProducts)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, systemUserDataProduct);
                }

                // Installer\UserData（当前用户）
                string userSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // The SID comes from the current process token. User can be null, and the ?? turns
                // that into an empty string, so the block is skipped rather than building a path
                // with no SID in it.
                if (!string.IsNullOrEmpty(userSid))
                {
                    // These four product names appear in none of the lists above; they are looked
                    // for only under the current user's SID and, below, in the HKCU Installer
                    // keys.
                    string[] currentUserDataProducts = new string[] {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\2E96739018206264881B34813056CCFD",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\2F76D713720958E4E91DDA4F7D56EA20",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\42D4910D6D758CF4B908B306FBBE2AA3",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\7F81BF62355BD034496F2C83A91932F5"
                    };

                    // Installer\UserData sits in HKLM even for per-user data, which is why
                    // LocalMachine is used here and not CurrentUser.
                    foreach (string currentUserDataProduct in currentUserDataProducts)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, currentUserDataProduct);
                    }
                }

                // The same four names are removed from both the Products and the Features keys
                // under HKCU's Installer branch, where per-user installations are registered.
                string[] userInstallerKeys = new string[] {
                    @"SOFTWARE\Microsoft\Installer\Products\2E96739018206264881B34813056CCFD",
                    @"SOFTWARE\Microsoft\Installer\Products\2F76D713720958E4E91DDA4F7D56EA20",
                    @"SOFTWARE\Microsoft\Installer\Products\42D4910D6D758CF4B908B306FBBE2AA3",
                    @"SOFTWARE\Microsoft\Installer\Products\7F81BF62355BD034496F2C83A91932F5",
                    @"SOFTWARE\Microsoft\Installer\Features\2E96739018206264881B34813056CCFD",
                    @"SOFTWARE\Microsoft\Installer\Features\2F76D713720958E4E91DDA4F7D56EA20",
                    @"SOFTWARE\Microsoft\Installer\Features\42D4910D6D758CF4B908B306FBBE2AA3",
                    @"SOFTWARE\Microsoft\Installer\Features\7F81BF62355BD034496F2C83A91932F5"
                };

                foreach (string userInstallerKey in userInstallerKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, userInstallerKey);
                }

                // One log line covers everything from the install-location keys to here, so a
                // failure in any of those groups reaches the catch before this line is written.
                if (logMessage != null)
                    logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + "已清理软件安装位置注册表信息");

                if (updateProgress != null) updateProgress(70);

                // 进程与用户残留
                KillProcess("AdAppMgrSvc.exe");
                // The processes are stopped before the folders below are deleted, because a
                // running process can keep files in those folders open, and Windows will not
                // delete a file that is open.
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("GenuineService.exe");

                // Both folder locations are read from the HKCU Shell Folders key, so they belong
                // to the account the cleaner runs under, and only that account's AppData is
                // cleared.
                string appDataLocal = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // A failed lookup is replaced with an empty string because Path.Combine throws
                // ArgumentNullException on null, and that would end the whole cleanup in the catch
                // block. Local AppData gets three folders removed and roaming AppData five.
                DeleteDirectory(Path.Combine(appDataLocal ?? string.Empty, @"Autodesk\C3D 2020"));
                DeleteDirectory(Path.Combine(appDataLocal ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appDataLocal ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));

                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\C3D 2020"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\C3D 2009"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Content Catalog Editor 2020"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Inventor Server for AutoCAD 2020"));

                if (logMessage != null)
                    logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + "已清理软件用户配置信息文件");

                if (updateProgress != null) updateProgress(80);

                // 残留数据
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2020");
                // These are machine-wide leftovers in ProgramData, Program Files and Program Files
                // (x86), including the Vehicle Tracking, Subassembly Composer and desktop-app
                // plug-in folders. They are deleted regardless of cleanSharedComponents.
                DeleteDirectory(@"C:\ProgramData\Autodesk\C3D 2020");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.06");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Vehicle Tracking 2020");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Vehicle Tracking 2020");
                DeleteDirectory(@"C:\Program Files\Autodesk\Subassembly Composer 2020");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager 2020.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps 2020.bundle");

                // Environment.UserName gives only the account name, and the profile path is built
                // as C:\Users\<name>. An empty name skips the step instead of building a path
                // directly under C:\Users.
                string currentUser = Environment.UserName;
                if (!string.IsNullOrEmpty(currentUser))
                {
                    DeleteDirectory(@"C:\Users\" + currentUser + @"\Autodesk\Genuine Service");
                }

                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Autodesk Civil 3D 2020");

                if (logMessage != null)
                    logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + "已清理程序数据残留文件");

                // Nothing runs between the 90 and 100 reports, so the callback receives both in
                // immediate succession.
                if (updateProgress != null) updateProgress(90);

                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, so the log does not show which step failed. The steps
                // after the failing one are not run.
                if (logMessage != null)
                    logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] " + "清理 Civil3D 2020 异常：" + ex.Message);
                // Reporting 100 here as well lets a caller see completion on both the normal and
                // the exception path, as long as the log callback above did not throw itself.
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
