/*
 * Removes what a 2018 product installation leaves behind: install directories found through
 * registry values, Start menu and desktop shortcuts, file-association classes, Windows Installer
 * and uninstall registry entries, and per-user settings and data folders. When asked, it also
 * removes shared component entries and folders. The single method runs the steps in a fixed order,
 * and each step ends with a timestamped log line and a progress value rising from 10 to 100. Both
 * callbacks are optional, as every call to them is null-checked. An exception outside the
 * shared-component block ends the run early, but the caller still receives a final progress of
 * 100.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Principal;
using System.ServiceProcess;
using System.IO;
using Microsoft.Win32;
using Norreren.Properties;
using System.Management;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Mechanical 清理器
    /// </summary>
    public partial class AutoCADMechanicalCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole cleanup as one blocking call; updateProgress receives percentages (10,
        /// 20, ... 90, 95, 100) and logMessage receives lines prefixed with an HH:mm:ss stamp.
        /// cleanSharedComponents is the only switch: false stops after the public documents folder,
        /// and true also removes the shared component registrations and folders.
        /// </summary>
        private void CleanAutoCADMechanical2018(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer try turns any unhandled failure into a log line plus a final progress of
            // 100, so the steps after the failing one are skipped rather than retried.
            try
            {
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Mechanical 2018", DateTime.Now));
                if (updateProgress != null) updateProgress(10);

                // 卸载软件
                string acadLocation = GetRegistryValue(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R22.0\ACAD-1005:804",
                    "AcadLocation",
                    logMessage); // 使用安装目录信息
                // The install directory is read before any registry key is deleted, because the
                // machine install-key list further down removes the R22.0 parent of the key
                // holding AcadLocation; swapping the order would leave nothing to read. The
                // directory is deleted only when the value is non-empty and IsRootDirectory
                // returns false, so a value that IsRootDirectory flags never reaches
                // DeleteDirectory.
                if (!string.IsNullOrEmpty(acadLocation) && !IsRootDirectory(acadLocation)) DeleteDirectory(acadLocation);

                // This is the same read-then-delete pattern for a second install location; its
                // R4.0 parent key is also in the install-key list below, so this read has to
                // happen here.
                string recap360Location = GetRegistryValue(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360\R4.0\ProductSpecific",
                    "InstallLocation",
                    logMessage); // 使用安装目录信息
                if (!string.IsNullOrEmpty(recap360Location) && !IsRootDirectory(recap360Location)) DeleteDirectory(recap360Location);

                // Only the main directory is logged. The message is written whenever acadLocation
                // was non-empty, including the case where the root check skipped the deletion.
                if (!string.IsNullOrEmpty(acadLocation) && logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, acadLocation));

                if (updateProgress != null) updateProgress(20);

                // 清理开始菜单文件
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Mechanical 2018 - 简体中文 (Simplified Chinese)");
                // Shortcut cleanup works on the all-users Start menu at fixed C:\ProgramData
                // paths; whole folders are removed with DeleteDirectory and single .lnk entries
                // with DeleteFile.
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));

                if (updateProgress != null) updateProgress(30);

                // 清理桌面文件
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Mechanical 2018 - 简体中文 (Simplified Chinese).lnk");
                // Shortcuts on the Public desktop appear for every account, so removing them here
                // clears them for all users at once.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));

                if (updateProgress != null) updateProgress(40);

                // 清理文件打开方式关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.1005.804");
                // Deleting these two HKEY_CLASSES_ROOT keys removes the class registrations the
                // shell uses to open the product's drawing files.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.22");

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理文件文件打开方式关联残留", DateTime.Now));

                if (updateProgress != null) updateProgress(50);

                // 清理主程序关联
                var allProductsKeys = new List<string>()
                {
                    @"SOFTWARE\Classes\Installer\Products\48C72DE60000330110204DADFECF322C", // VaultQualified 2014
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100100001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100140801120FCF3A3907BD7", // Autodesk Sync
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400100001520FCF3A3907BD7", // Inventor Server SDK ACAD 2018
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82500100001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82500100001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82500140801120FCF3A3907BD7", // Autodesk Sync
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82500140801220FCF3A3907BD7", // Autodesk ReCap
                };

                // Each entry is a subkey of the machine-wide Windows Installer product registry
                // under HKEY_LOCAL_MACHINE. The subkey names are used exactly as listed and are
                // not looked up or built from anything at run time.
                foreach (var key in allProductsKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // Entries under MyComputer\NameSpace add items to the Explorer computer view, so
                // removing this one takes its item out of that view.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));

                if (updateProgress != null) updateProgress(60);

                // 清理软件安装路径关联
                var softwareInstallKeys = new List<string>()
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R22.0",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2018",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2018 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360\R4.0",
                    @"SOFTWARE\Autodesk\Autodesk Sync",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2018",
                    @"SOFTWARE\Autodesk\VaultQualified 2014",
                };

                // This list is deleted from HKEY_CURRENT_USER, so it reaches only the account
                // running the cleaner; other profiles on the machine keep their copies.
                var softwareInstallCUKeys = new List<string>()
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R22.0",
                    @"SOFTWARE\Autodesk\Autodesk Mechanical\Desktop\22",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360\R4.0",
                    @"SOFTWARE\Autodesk\Autodesk Sync",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2018",
                };

                // Uninstall entries are what the installed-programs list reads, so deleting them
                // removes those rows whether or not the files are already gone.
                var softwareUninstallKeys = new List<string>()
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1001-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1001-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1004-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1005-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1005-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1005-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1005-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6ED27C84-0000-1033-0102-387BAF9B3B0A}", // Vault Qualification Tool
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B65CD59E-A771-4354-AA4B-C3E01B496BCD}", // Autodesk Inventor Server SDK for AutoCAD 2018
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 8.2.3.1800",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Mechanical 2018 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap",
                };

                // These entries spell out the WOW6432Node segment in the path itself, so they
                // address the 32-bit uninstall branch by explicit path.
                var softwareUninstallWow64Keys = new List<string>()
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{20EC0CA2-346E-4660-9903-51B278DF15F6}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{214D3370-746E-4886-8EAA-5769EB87D044}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{384C4B74-B749-4AB6-9367-4D51A6AA9CB8}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App",
                };

                // 清理软件安装位置注册表信息
                foreach (var key in softwareInstallKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // Once the machine loop above has run, the keys that held both install locations
                // are gone, so GetRegistryValue on them would find nothing from here on.
                foreach (var key in softwareInstallCUKeys) DeleteRegistryKey(RegistryHive.CurrentUser, key);

                // Both uninstall lists target HKEY_LOCAL_MACHINE; the second differs only by the
                // WOW6432Node segment in each path.
                foreach (var key in softwareUninstallKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                foreach (var key in softwareUninstallWow64Keys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // 清理用户 SID 注册表项
                string userSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // An empty SID comes from a null User on the current identity. In that case all
                // four lists below are skipped, including the first, which does not use the SID at
                // all.
                if (!string.IsNullOrEmpty(userSid))
                {
                    // These paths sit under the fixed S-1-5-18 UserData subtree, where per-machine
                    // installs record their product data, so they are the same on every account.
                    var userIdKeys = new List<string>()
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\48C72DE60000330110204DADFECF322C", // VaultQualified 2014
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100100001020FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100140801120FCF3A3907BD7", // Autodesk Sync
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400100001520FCF3A3907BD7", // Inventor Server SDK ACAD 2018
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500100001020FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500100001320FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500140801120FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82500140801220FCF3A3907BD7",
                    };

                    foreach (var key in userIdKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                    // Here the current user's SID is spliced into the path. For a SID of
                    // S-1-5-21-1-2-3-1001, the first entry becomes
                    // ...\UserData\S-1-5-21-1-2-3-1001\Products\2AC0CE02E64306649930152B87FD516F
                    // under HKEY_LOCAL_MACHINE, where per-user installs of that account are
                    // recorded.
                    var userIdKeys2 = new List<string>()
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\2AC0CE02E64306649930152B87FD516F",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\47B4C483947B6BA43976D4156AAAC98B",
                    };

                    foreach (var key in userIdKeys2) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                    var userIdKeys3 = new List<string>()
                    {
                        @"SOFTWARE\Microsoft\Installer\Products\2AC0CE02E64306649930152B87FD516F",
                        @"SOFTWARE\Microsoft\Installer\Products\47B4C483947B6BA43976D4156AAAC98B",
                    };

                    // The same two product names are removed from HKEY_CURRENT_USER
                    // Software\Microsoft\Installer, first under Products and then under Features,
                    // matching the UserData entries just deleted.
                    foreach (var key in userIdKeys3) DeleteRegistryKey(RegistryHive.CurrentUser, key);

                    var userIdKeys4 = new List<string>()
                    {
                        @"SOFTWARE\Microsoft\Installer\Features\2AC0CE02E64306649930152B87FD516F",
                        @"SOFTWARE\Microsoft\Installer\Features\47B4C483947B6BA43976D4156AAAC98B",
                    };

                    foreach (var key in userIdKeys4) DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));

                if (updateProgress != null) updateProgress(70);

                // 清理用户数据
                KillProcess("AdAppMgrSvc.exe");
                // Both processes are stopped before the user data folders are deleted, so files
                // they hold open do not block the deletions that follow.
                KillProcess("AutodeskDesktopApp.exe");

                // Folder locations come from the current user's Shell Folders values rather than
                // fixed paths, so a profile kept outside the default location is still found.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "Local AppData",
                    logMessage);

                string appData = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "AppData",
                    logMessage);

                // A missing value falls back to an empty string, because Path.Combine throws on
                // null. With an empty first part, the combined result is only the relative tail,
                // for example Autodesk\Autodesk Desktop App.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2018"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\AMECH_PP\2018"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2018"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Inventor Server SDK ACAD 2018 2018"));

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));

                if (updateProgress != null) updateProgress(80);

                // 清理用户数据目录
                DeleteDirectory(@"C:\ProgramData\Autodesk\AMECH_PP\2018");
                // Machine-wide data under C:\ProgramData is cleared for every account, unlike the
                // per-user folders above.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2018");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Mechanical 2018");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.04");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2018 2018");

                // Folders are removed from both the 64-bit and the x86 Program Files trees at
                // fixed C: paths, not at paths read from the environment or the registry.
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Sync");

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));

                if (updateProgress != null) updateProgress(90);

                // 清理程序公共文档数据
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Mechanical 2018");

                // Progress moves from 90 to 95 here rather than to 100, so the optional
                // shared-component step still has a slice left before completion.
                if (updateProgress != null) updateProgress(95);

                // 是否清理共享组件
                if (cleanSharedComponents)
                {
                    // This block runs only when cleanSharedComponents is true; otherwise progress
                    // goes straight from 95 to 100.
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2018版本共享组件", DateTime.Now));

                    // The inner try keeps a failure in the shared step from reaching the outer
                    // handler: the failure is logged with its own message, and the method then
                    // reports 100 by the normal path.
                    try
                    {
                        // The first entry lives under the vendor's UPI2 key rather than the
                        // Installer Products tree, but it is deleted with the same
                        // HKEY_LOCAL_MACHINE call as the rest.
                        var sharedProductsKeys = new List<string>()
                        {
                            @"SOFTWARE\Autodesk\UPI2\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}",
                            @"SOFTWARE\Classes\Installer\Products\0733D412E6476884E8AA7596BE780D44", // Autodesk Material Library Base Resolution Image Library 2018
                            @"SOFTWARE\Classes\Installer\Products\E95DC56B177A4534AAB43C0EB194B6DC", // Autodesk Material Library 2018
                            @"SOFTWARE\Classes\Installer\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65", // Autodesk Advanced Material Library Image Library 2018
                            @"SOFTWARE\Classes\Installer\Products\E11674879E2971943B59179CD1251340",
                            @"SOFTWARE\Classes\Installer\Products\6F7DA77177C905E4AB357B52C9F582D2",
                            @"SOFTWARE\Classes\Installer\Products\911DEDCF969A84E4A8232DA16D0B2335",
                        };

                        foreach (var key in sharedProductsKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        var userIdSharedKeys = new List<string>()
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0733D412E6476884E8AA7596BE780D44", // Autodesk Material Library Base Resolution Image Library 2018
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E95DC56B177A4534AAB43C0EB194B6DC",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65", // Autodesk Advanced Material Library Image Library 2018
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E11674879E2971943B59179CD1251340",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6F7DA77177C905E4AB357B52C9F582D2",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\911DEDCF969A84E4A8232DA16D0B2335",
                        };

                        // These are the S-1-5-18 UserData copies of the same product names, minus
                        // the UPI2 entry, which has no counterpart here.
                        foreach (var key in userIdSharedKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        var userIdSharedKeys2 = new List<string>()
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}",
                        };

                        // The UPI2 identifier reappears here as a braced Uninstall key name, so
                        // its installed-programs row is removed as well.
                        foreach (var key in userIdSharedKeys2) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        var softwareUninstallWow64SharedKeys = new List<string>()
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{7847611E-92E9-4917-B395-71C91D523104}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{177AD7F6-9C77-4E50-BA53-B7259C5F282D}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FCDED119-A969-4E48-8A32-D21AD6B03253}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2018",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2018",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2018",
                        };

                        foreach (var key in softwareUninstallWow64SharedKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        var sharedDirectoryKeys = new List<string>()
                        {
                            @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2018",
                            @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018Base",
                            @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018AILBase",
                        };

                        // Only these version-specific subfolders are removed; the parent Materials
                        // and Textures folders stay in place.
                        foreach (var key in sharedDirectoryKeys) DeleteDirectory(key);

                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理2018版本共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }

                // This point is reached once every step has run, or every step before a caught
                // shared-component failure.
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // Only ex.Message goes to the log, without the stack trace. The progress call
                // after it lets a caller that waits for 100 finish even on failure.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Mechanical 2018 异常：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
