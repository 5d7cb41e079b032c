/*
 * Removes the leftovers of one CAD release from a Windows machine through a single private method
 * of the partial cleaner class. Work runs top to bottom inside one try block. Install paths are
 * read from the registry first, because several of the keys they come from are deleted later, and
 * the directories they name go next. Then come fixed Start Menu, desktop, file association,
 * Windows Installer and uninstall registry entries, per-user profile folders and machine-wide data
 * folders. Each stage ends with a log line and a progress step. The cleanSharedComponents flag
 * gates a subset of folders, shortcuts, registry keys and process stops.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class Civil3DCleaner : ICleaner
    {
        /// <summary>
        /// Removes one fixed release in a fixed order: read install paths, delete folders,
        /// shortcuts, file associations, installer and uninstall keys, per-user data, then shared
        /// data. Progress moves through 10, 20 … 100. Both callbacks may be null, and every call to
        /// them is null-checked. Shared components are removed only when cleanSharedComponents is set.
        /// </summary>
        private void CleanCivil3D2022(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Everything runs in one try block, so the first exception that escapes any helper
            // ends the run at that point: later stages are not attempted and control passes to the
            // catch below.
            try
            {
                if (logMessage != null)
                {
                    // The first log line names the release being cleaned and is stamped with the
                    // local time as HH:mm:ss; every later log line in this method uses the same
                    // timestamp format.
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Civil3D 2022", DateTime.Now));
                }
                if (updateProgress != null) updateProgress(10);
                // Install locations are read before any key is deleted. The R24.1, Object Enabler
                // and Subassembly Composer keys read here are removed in the registry stage below,
                // so reading them afterward would yield nothing to delete.
                string acadLocation = GetRegistryValue(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R24.1\ACAD-5100:804", "AcadLocation", logMessage);
                string avtInstallDir = GetRegistryValue(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\Vehicle Tracking\2022", "AVT_INSTALLDIR", logMessage);
                string objEnablerInstallDir = GetRegistryValue(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Autodesk\Autodesk Civil 3D 2022 Object Enabler", "OEINSTALLDIR", logMessage);
                // Unlike the three machine-wide reads above, these two locations come from the
                // current user's hive, so they reflect only the account running the cleaner.
                string batchSaveUtilityLocation = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Autodesk\Autodesk Batch Save Utility (Standalone)", "location", logMessage);
                string subassemblyComposerLocation = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Autodesk\Autodesk Subassembly Composer 2022", "location", logMessage);
                // Deletion follows this array order, with the main program location last; a null
                // or empty entry is passed over by the check below.
                string[] installDirsToDelete = new string[] { avtInstallDir, objEnablerInstallDir, batchSaveUtilityLocation, subassemblyComposerLocation, acadLocation };
                foreach (string dir in installDirsToDelete)
                {
                    // Skips absent or empty values and any path IsRootDirectory returns true for,
                    // so only non-root directories reach DeleteDirectory.
                    if (!string.IsNullOrEmpty(dir) && !IsRootDirectory(dir))
                    {
                        DeleteDirectory(dir);
                    }
                }
                // Only the main program path is logged, and only when it was found; the other four
                // directories are removed without a log line.
                if (!string.IsNullOrEmpty(acadLocation) && logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, acadLocation));
                }
                if (updateProgress != null) updateProgress(20);
                // These are all-users Start Menu entries under ProgramData. The release folder,
                // the batch-save folder and the composer shortcut are always removed, but the
                // desktop-app folder is removed only with the flag because other products share
                // it.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Civil 3D 2022 - 简体中文(Simplified Chinese)");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Batch Save Utility (Standalone)");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Subassembly Composer 2022.lnk");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));
                }
                if (updateProgress != null) updateProgress(30);
                // Shortcuts on the Public desktop, which every account sees; the imperial and
                // metric shortcuts are always removed, and the shared desktop-app shortcut only
                // with the flag.
                DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2022 - 简体中文英制 (Simplified Chinese Imperial).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2022 - 简体中文公制 (Simplified Chinese Metric).lnk");
                if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));
                }
                if (updateProgress != null) updateProgress(40);
                // Removes the two ClassesRoot keys behind this release's file-open association, so
                // drawing files no longer point at it.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.5100.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.25");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理文件打开方式关联残留", DateTime.Now));
                }
                if (updateProgress != null) updateProgress(50);
                // 清理Installer Products键
                string[] localMachinePaths = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\05DEFC330015A24448AFD462BD952041",
                    @"SOFTWARE\Classes\Installer\Products\07E56304001585A42041C3B0BA4CDE8B",
                    @"SOFTWARE\Classes\Installer\Products\0DEECB4BEC6E915449B603A60BACF1A5",
                    @"SOFTWARE\Classes\Installer\Products\52DB97960015A97401102786B4952041",
                    @"SOFTWARE\Classes\Installer\Products\600BE97855A43784B85C12382B5B0E5F",
                    @"SOFTWARE\Classes\Installer\Products\8702E5810015924420419C083F4CCBBF",
                    @"SOFTWARE\Classes\Installer\Products\C5F3580D43DC6A24581B7688EBF5993B",
                    @"SOFTWARE\Classes\Installer\Products\F7D9DDE3503EB5840A5EF7D6428A0739",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001500001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001500001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001540801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001540801220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101500001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101540801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82201500001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82201540801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401500001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401540801420FCF3A3907BD7"
                };
                // Machine-wide Windows Installer product registrations; all eighteen entries are
                // removed regardless of the flag.
                foreach (string path in localMachinePaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                }
                if (updateProgress != null) updateProgress(60);
                // Product-level keys under the vendor's SOFTWARE tree; the R24.1 and Object
                // Enabler keys here are the ones read at the start of the method.
                string[] localMachineSoftwarePaths = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.1",
                    @"SOFTWARE\Autodesk\Autodesk Civil 3D 2022 Object Enabler",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Civil View\Exporter for Civil 3D 2022",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion26.0",
                };
                foreach (string path in localMachineSoftwarePaths)
                {
                    // EndsWith is case-sensitive, so only an entry ending exactly in the
                    // desktop-app segment is held back when the flag is off. For example, with the
                    // flag false the third entry is skipped and the other four are deleted.
                    if (cleanSharedComponents || !path.EndsWith(@"\Autodesk Desktop App")) DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                string[] upiKeys = new string[]
                {
                    @"{0790F875-CF2A-4019-A2E2-9F436C0713D9}",
                    @"{27401A23-9582-4E03-B9AE-5838C742CD2C}",
                    @"{28E4B7A6-DECF-4BFE-94BB-A6943A1A0709}",
                    @"{44F97857-30C5-42C6-ADBF-18E2D36F2977}",
                    @"{5643766E-0681-4FA9-9EC8-AD89C73D48AC}",
                    @"{68C4864B-77DE-4A05-88C0-B682C0AC8B4B}",
                    @"{AA94B568-5901-4325-A780-5398A6303FF3}",
                    @"{ACCFEF1C-1086-4C4D-97A1-56C1BDD16A7A}",
                    @"{B4BCEED0-E6CE-4519-946B-306AB0CA1F5A}",
                    @"{D7279890-396E-400C-B72E-555DC52BE777}",
                    @"{DD66B66B-7BA6-4675-87F0-A5C2CCD1D564}",
                    @"{DF6B4EE0-941F-4A39-93BD-055BA7466C0E}",
                    @"{E49229C8-8E14-4641-817E-7C1919845238}",
                    @"{E86E3B2F-6AB5-4362-9086-5C175B78BDA0}",
                    @"{F95BD671-A37E-46DC-903D-08B6768162C3}",
                    @"{FD37D181-3C07-43F8-A24C-B97F59FC35CA}",
                };
                foreach (string key in upiKeys)
                {
                    // Each key is the fixed UPI2 prefix joined to a braced identifier, for example
                    // SOFTWARE\…\UPI2\{0790F875-CF2A-4019-A2E2-9F436C0713D9}; none of these are
                    // gated by the flag.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + key);
                }
                string[] currentUserSoftwarePaths = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.1",
                    @"SOFTWARE\Autodesk\Autodesk Subassembly Composer 2022",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion26.0",
                    @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R24.1"
                };
                // Per-user counterparts of the machine keys above, including the R24.1 key under
                // AppDataLow; they are removed only for the account running the cleaner.
                foreach (string path in currentUserSoftwarePaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, path);
                }
                string[] uninstallCu = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{185E2078-5100-4429-0214-C980F3C4BCFB}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{192B349F-C3F7-4BBE-B49E-00DD4BD28373}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1C66A0B0-784E-4777-97B3-93F843D1C8CF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5100-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5100-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5100-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5100-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5101-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5101-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5102-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5102-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5104-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5104-0804-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{33CFED50-5100-442A-84FA-4D26DB590214}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{40365E70-5100-4A58-0214-3C0BABC4EDB8}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6979BD25-5100-479A-1001-72684B590214}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{879EB006-4A55-4873-8BC5-2183B2B5E0F5}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B4BCEED0-E6CE-4519-946B-306AB0CA1F5A}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D0853F5C-CD34-42A6-85B1-6788BE5F99B3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E9834D25-E854-327C-B547-6864D173AAEB}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Civil 3D 2022 - 简体中文(Simplified Chinese)",
                };
                // WOW6432Node holds the 32-bit registry view on 64-bit Windows, so these four
                // uninstall entries sit apart from the list above.
                string[] uninstallWow64 = new string[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3EDD9D7F-E305-485B-A0E5-7F6D24A87093}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{46EA8955-D629-4B3E-AAF0-D136031D7C95}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{9C2E49CB-F671-47EC-8093-CC1A8749A92A}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App",
                };
                // These entries are deleted from LocalMachine, and all twenty-two go regardless of
                // the flag.
                foreach (string key in uninstallCu)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                foreach (string key in uninstallWow64)
                {
                    // The 32-bit entries follow the same EndsWith rule as the product keys: with
                    // the flag off, only the desktop-app uninstall entry stays.
                    if (cleanSharedComponents || !key.EndsWith(@"\Autodesk Desktop App")) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                string[] sharedComponentsLm = new string[]
                {
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5100-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5100-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5100-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5101-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5101-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5102-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5102-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5104-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5104-0804-4102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{6256584F-B04B-41D4-8A59-44E70940C473}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{7E425BFB-1DEB-499F-8F3F-3522A6E98754}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{B9F5BDED-021C-4926-8518-4FA7114B7040}",
                };
                // With the flag off this loop visits every entry and deletes none. Nine of these
                // identifiers also appear in the uninstall list above, whose entries are removed
                // either way.
                foreach (string key in sharedComponentsLm)
                {
                    if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                string[] userDataLocalMachine = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\05DEFC330015A24448AFD462BD952041",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\07E56304001585A42041C3B0BA4CDE8B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0DEECB4BEC6E915449B603A60BACF1A5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\52DB97960015A97401102786B4952041",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8702E5810015924420419C083F4CCBBF",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C5F3580D43DC6A24581B7688EBF5993B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F7D9DDE3503EB5840A5EF7D6428A0739",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001500001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001500001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001540801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001540801220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101500001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101540801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82201500001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82201540801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401500001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401540801420FCF3A3907BD7",
                };
                // Installer UserData records for machine-wide installs are kept under the
                // LocalSystem SID S-1-5-18. This list matches the Installer Products list above in
                // all but one entry on each side.
                foreach (string key in userDataLocalMachine)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // WindowsIdentity.User can be null, so the null-conditional and ?? turn that case
                // into an empty string. That skips the per-user block below instead of building
                // paths with a missing segment.
                string userSid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(userSid))
                {
                    string[] userDataCurrentUser = new string[]
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\0B0A66C1E4877774793B398F341D8CFC",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\5598AE64926DE3B4AA0F1D6330D1C759",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\BC94E2C9176FCE740839CCA178949AA2",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\F943B2917F3CEBB44BE900DDB42D3837",
                    };
                    // The UserData tree keyed by the current account's SID lives under
                    // LocalMachine, which is why these four are deleted there and not under
                    // CurrentUser.
                    foreach (string key in userDataCurrentUser)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, key);
                    }
                }
                string[] installProductsLocal = new string[]
                {
                    @"SOFTWARE\Microsoft\Installer\Products\0B0A66C1E4877774793B398F341D8CFC",
                    @"SOFTWARE\Microsoft\Installer\Products\5598AE64926DE3B4AA0F1D6330D1C759",
                    @"SOFTWARE\Microsoft\Installer\Products\BC94E2C9176FCE740839CCA178949AA2",
                    @"SOFTWARE\Microsoft\Installer\Products\F943B2917F3CEBB44BE900DDB42D3837",
                    @"SOFTWARE\Microsoft\Installer\Features\0B0A66C1E4877774793B398F341D8CFC",
                    @"SOFTWARE\Microsoft\Installer\Features\5598AE64926DE3B4AA0F1D6330D1C759",
                    @"SOFTWARE\Microsoft\Installer\Features\BC94E2C9176FCE740839CCA178949AA2",
                    @"SOFTWARE\Microsoft\Installer\Features\F943B2917F3CEBB44BE900DDB42D3837",
                };
                // Per-user installs keep their Products and Features entries in the user's hive.
                // The four identifiers are the same ones cleared from the SID tree above, so each
                // product's UserData record, product entry and feature entry are all removed.
                foreach (string key in installProductsLocal)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                }
                if (updateProgress != null) updateProgress(70);
                // Gated by the same flag as the shared folders deleted below, so these shared
                // background programs are stopped only when their data is also targeted.
                if (cleanSharedComponents) KillProcess("AdAppMgrSvc.exe");
                if (cleanSharedComponents) KillProcess("AutodeskDesktopApp.exe");
                if (cleanSharedComponents) KillProcess("GenuineService.exe");
                // Profile folders are read from the current user's Shell Folders key rather than
                // computed, and either value may come back null.
                string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appDataPath = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // The ?? string.Empty keeps Path.Combine from throwing ArgumentNullException when
                // a profile path was not found. Such a throw would otherwise end the run in the
                // catch and skip every later stage.
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\C3D 2022"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                // Roaming profile data: the release settings and two companion tools are always
                // removed, and the shared desktop-app data only with the flag.
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\C3D 2022"));
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\Content Catalog Editor 2022"));
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\Inventor Server for AutoCAD 2022"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                }
                if (updateProgress != null) updateProgress(80);
                // These are fixed paths on drive C. Several of them, such as Genuine Service and
                // the Desktop App folders, are shared by other products from the same vendor, and
                // they are removed only when cleanSharedComponents is set.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2022");
                // Release-named folders under ProgramData, including the release's own uninstaller
                // folders, are removed whatever the flag.
                DeleteDirectory(@"C:\ProgramData\Autodesk\C3D 2022");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.08");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Civil 3D 2022 - 简体中文(Simplified Chinese)");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Vehicle Tracking 2022");
                // Only the single release XML file is removed here; the folder that holds it stays
                // in place.
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\Autodesk Civil 3D 2022.xml");
                // Of the Program Files entries in this stage, only the x86 release folder is
                // deleted without the flag.
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Civil Engineering 134");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\AutoCAD 2022");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                }
                // 90 and 100 are sent back to back with no work between, so the last stage's
                // completion and the overall finish are reported together.
                if (updateProgress != null) updateProgress(90);
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // The catch does not rethrow and logs only the exception's Message, so the caller
                // sees no exception and learns of the failure from the log alone.
                if (logMessage != null)
                {
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理 Civil3D 2022 异常：{1}", DateTime.Now, ex.Message));
                }
                // Progress is still driven to 100, so a progress display completes even though the
                // remaining stages were skipped.
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
