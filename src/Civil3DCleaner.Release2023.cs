/*
 * Removes what a Civil 3D 2023 install leaves behind: folders, shortcuts, file associations,
 * registry keys and per-user and machine-wide data. The install folders are found first by reading
 * registry values through GetRegistryValue, and only afterwards does the method delete the
 * registry keys that hold those values. Every deletion goes through the class's DeleteDirectory,
 * DeleteFile, DeleteRegistryKey and KillProcess helpers. Progress is reported in steps of ten and
 * a timestamped log line is written after each stage. Items shared with other Autodesk products
 * are touched only when cleanSharedComponents is true.
 */
using System;
using System.IO;
using System.Management;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Principal;



namespace Norreren
{
    public partial class Civil3DCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole Civil 3D 2023 cleanup in a fixed order: install folders, shortcuts, file
        /// associations, registry entries, user data, then program data. Either delegate may be
        /// null. Every exception is caught below and logged, never rethrown. Shared components
        /// are removed only when cleanSharedComponents is set.
        /// </summary>
        private void CleanCivil3D2023(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // One try block covers every stage, so an exception thrown by any step skips all later
            // steps and goes straight to the catch at the end.
            try
            {
                // Each use of logMessage and updateProgress is guarded by its own null check,
                // which lets a caller pass null for either delegate and still run the full
                // cleanup.
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Civil3D 2023");
                }
                if (updateProgress != null)
                {
                    // Progress runs 10, 20, 30 and so on up to 100, and each value is sent once
                    // the stage before it has finished.
                    updateProgress(10);
                }
                // 动态查找路径（注册表）
                var acadPath = GetRegistryValue(RegistryHive.LocalMachine, 
                    "SOFTWARE\\Autodesk\\AutoCAD\\R24.2\\ACAD-6100:804", 
                    "AcadLocation", logMessage);  // AutoCAD 安装路径
                // All five lookups must run before any deletion, because three of the keys read
                // here (R24.2, Vehicle Tracking\2023 and the Object Enabler key) are deleted at
                // the 60% stage. If the deletion ran first, these reads would find nothing and the
                // install folders would stay.
                var vehicleTrackingPath = GetRegistryValue(RegistryHive.LocalMachine, 
                    "SOFTWARE\\Autodesk\\Vehicle Tracking\\2023", 
                    "AVT_INSTALLDIR", logMessage);  // 汽车轨迹分析安装路径
                var objectEnablerPath = GetRegistryValue(RegistryHive.LocalMachine, 
                    "SOFTWARE\\Autodesk\\Autodesk Civil 3D 2023 Object Enabler", 
                    "OEINSTALLDIR", logMessage);  // Civil 3D Object Enabler 安装路径
                // This lookup and the Subassembly Composer one below read CurrentUser, so they
                // resolve only for the account running the cleaner.
                var batchSavePath = GetRegistryValue(RegistryHive.CurrentUser, 
                    "SOFTWARE\\Autodesk\\Autodesk Batch Save Utility (Standalone)", 
                    "location", logMessage);  // Batch Save Utility 安装路径
                var subassemblyComposerPath = GetRegistryValue(RegistryHive.CurrentUser, 
                    "SOFTWARE\\Autodesk\\Autodesk Subassembly Composer 2023", 
                    "location", logMessage);  // Subassembly Composer 安装路径
                // 数组构建
                string[] foldersPath = new string[]
                {
                    vehicleTrackingPath,
                    objectEnablerPath,
                    batchSavePath,
                    subassemblyComposerPath,
                    acadPath,
                };
                // The AutoCAD path comes last in the array, so the product folders are handled
                // before it.
                foreach (var path in foldersPath)
                {
                    // A lookup that found no key or value gives null or empty and is skipped. A
                    // path for which IsRootDirectory returns true is also skipped, so a bad
                    // registry value cannot send a drive root to DeleteDirectory.
                    if (!string.IsNullOrEmpty(path) && !IsRootDirectory(path))
                    {
                        DeleteDirectory(path);
                    }
                }
                // The log line depends only on acadPath being non-empty, not on what
                // DeleteDirectory did, and the other four folders get no log line.
                if (!string.IsNullOrEmpty(acadPath) && logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{acadPath}");
                }
                if (updateProgress != null)
                {
                    updateProgress(20);
                }
                // 开始菜单关联信息清理
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Civil 3D 2023 - 简体中文(Simplified Chinese)");
                // Start menu folders for this release and the Batch Save utility are always
                // removed. The shared Autodesk desktop-app folder on the next line is removed only
                // with cleanSharedComponents.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Batch Save Utility (Standalone)");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Subassembly Composer 2023.lnk");
                // GenuineService.exe is stopped here only when shared components are being
                // cleaned. It is stopped again before the user-data stage.
                if (cleanSharedComponents) KillProcess("GenuineService.exe");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                }
                if (updateProgress != null)
                {
                    updateProgress(30);
                }
                // The Imperial and Metric shortcuts on the public desktop are deleted as two
                // separate files, so a missing one leaves the other unaffected.
                DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2023 - 简体中文英制 (Simplified Chinese Imperial).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2023 - 简体中文公制 (Simplified Chinese Metric).lnk");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                }
                if (updateProgress != null)
                {
                    updateProgress(40);
                }
                // 清理注册表关联残留信息
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.6100:804");
                // Both file-association keys sit under ClassesRoot, where DeleteRegistryKey
                // removes them as whole keys.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.24");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");
                }
                if (updateProgress != null)
                {
                    updateProgress(50);
                }
                // These entries sit under the machine-wide Windows Installer Products registration
                // in LocalMachine. The same codes appear again, with one more, in the S-1-5-18
                // UserData list further down.
                string[] subKeys = {
                    @"SOFTWARE\Classes\Installer\Products\07E56304001685A41013C3B0BA4CDE8B",
                    @"SOFTWARE\Classes\Installer\Products\2BA8C392AF95E6C47A70EE47758D5F76",
                    @"SOFTWARE\Classes\Installer\Products\37BAFE4CA89D67633A8F41F27CE8E03F",
                    @"SOFTWARE\Classes\Installer\Products\50173589BCCF77548A938261DF7EB5D5",
                    @"SOFTWARE\Classes\Installer\Products\52DB97960016A97401102786B4951013",
                    @"SOFTWARE\Classes\Installer\Products\68A582B614C3B8E448CE9772730D15AB",
                    @"SOFTWARE\Classes\Installer\Products\8702E5810016924410139C083F4CCBBF",
                    @"SOFTWARE\Classes\Installer\Products\A1707A055431D334CA17582A5359481A",
                    @"SOFTWARE\Classes\Installer\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0",
                    @"SOFTWARE\Classes\Installer\Products\F899D9BF0016821428AD49D7C6129D80",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001600001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001600001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001640801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82001640801220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101600001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101640801520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82201600001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82201640801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401600001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401640801420FCF3A3907BD7"
                    };
                foreach (string subKey in subKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, subKey);
                }
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                }
                if (updateProgress != null)
                {
                    updateProgress(60);
                }
                // These product keys are deleted in LocalMachine. The R24.2 path is deleted again
                // under CurrentUser in subKeys3, because each hive keeps its own copy.
                string[] softwareKeys = new string[]
                    {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.2",
                    @"SOFTWARE\Autodesk\Autodesk Civil 3D 2023 Object Enabler",
                    @"SOFTWARE\Autodesk\Civil View\Exporter for Civil 3D 2023",
                    @"SOFTWARE\Autodesk\Vehicle Tracking\2023"
                    };
                foreach (var key in softwareKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // Each entry is appended to SOFTWARE\Autodesk\UPI2\ before deletion. The GUID
                // {98537105-...} also appears as an Uninstall entry in subkeys4.
                string[] subKeys2 = {
                    @"{00EB3068-5F1D-49FF-A109-B4270A5A9514}",
                    @"{19D3B984-2235-3502-B419-4D91718C93E1}",
                    @"{23FCCC5A-5A63-45F6-9648-61EC1E2A9998}",
                    @"{285A9DE0-0C0F-484F-9C29-AA9F3B38A2B6}",
                    @"{30A028DC-7905-4E4C-AB93-096DD458BD0F}",
                    @"{320D5FC7-C5A7-43B6-812A-3D40823B95CE}",
                    @"{547D1BF4-AC90-4F3F-8B0E-530D14C130CA}",
                    @"{671A2550-4886-4980-A84D-E8AA3FB1A476}",
                    @"{6DCF0D8D-9903-4AE0-A3D8-3F5DB94DCCA8}",
                    @"{7EF774E5-5872-4A46-ACEA-AD3B0289E39B}",
                    @"{80B0E932-81BE-4C99-8203-79210E426763}",
                    @"{89D9326A-2506-3DAC-8592-2DBCBDC6BC22}",
                    @"{98537105-FCCB-4577-A839-2816FDE75B5D}",
                    @"{C1DA1446-7883-4F56-B94C-1BA7581D7D0B}",
                    @"{C50ACB5F-0533-497C-8B92-1A71BAD83A1E}",
                    @"{D74CEF3A-DE54-46CE-BBDB-EB5A58969513}",
                    @"{EA11E008-B335-4878-A2DA-541EA8CC864B}",
                    @"{EAF02BB1-88B1-40A8-871D-2A0B6888CA09}",
                    @"{F3D4ADDF-76DD-4560-A965-774ECC9E05E2}",
                    @"{F98D03A9-97AB-418E-85BE-9BCAEC16DA27}"
                    };
                foreach (string subKey2 in subKeys2)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + subKey2);
                }
                // Every key in this list is deleted from CurrentUser, not LocalMachine, so the
                // cleanup affects only the running user's profile hive.
                string[] subKeys3 =
                    {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.2",
                    @"SOFTWARE\Autodesk\Autodesk Subassembly Composer 2023",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\85",
                    @"SOFTWARE\Autodesk\Inventor Interoperability\RegistryVersion27.0"
                    };
                foreach (var key in subKeys3)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                // These are entries in the 64-bit Uninstall list under LocalMachine, which is the
                // list Windows reads for its installed-programs view.
                string[] subkeys4 = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{185E2078-6100-4429-0131-C980F3C4BCFB}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6100-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6100-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6100-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6100-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0804-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6102-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6102-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6104-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6104-0804-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2B8E195A-0082-4B8F-9284-0FCCB6017C23}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{40365E70-6100-4A58-0131-3C0BABC4EDB8}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{50A7071A-1345-433D-AC71-85A2359584A1}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5AB49421-ADA1-4512-9E47-0AE9906F6A28}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6979BD25-6100-479A-1001-72684B590131}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6B285A86-3C41-4E8B-84EC-792737D051BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{98537105-FCCB-4577-A839-2816FDE75B5D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C0D60D3E-C52D-37FD-963E-73CE474F6C7C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E2B54F9E-FF26-47AE-9AE1-D7AFBC32DE0C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FB9D998F-6100-4128-82DA-947D6C21D908}"
                    };
                foreach (string subkey4 in subkeys4)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, subkey4);
                }
                // WOW6432Node is the 32-bit registry view on 64-bit Windows, so these three
                // Uninstall entries are separate from the ones above.
                string[] subkeys5 = {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{293C8AB2-59FA-4C6E-A707-EE7457D8F567}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4EF1F1D4-E74F-45A8-AF89-95907847D484}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{DE8DA5A8-C311-4F2B-B1C3-27A8BC154154}"
                    };
                foreach (var subkey5 in subkeys5)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, subkey5);
                }

                // S-1-5-18 is the LocalSystem SID, under which Windows Installer records
                // per-machine installs. This list holds every code from subKeys plus
                // 600BE97855A43784B85C12382B5B0E5F, 21 entries in all.
                string[] subkeys6 = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\07E56304001685A41013C3B0BA4CDE8B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2BA8C392AF95E6C47A70EE47758D5F76",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\37BAFE4CA89D67633A8F41F27CE8E03F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50173589BCCF77548A938261DF7EB5D5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\600BE97855A43784B85C12382B5B0E5F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\52DB97960016A97401102786B4951013",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\68A582B614C3B8E448CE9772730D15AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8702E5810016924410139C083F4CCBBF",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A1707A055431D334CA17582A5359481A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F899D9BF0016821428AD49D7C6129D80",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001600001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001600001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001640801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001640801220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101600001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101640801520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82201600001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82201640801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401600001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401640801420FCF3A3907BD7"
                    };
                foreach (var subkey6 in subkeys6)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, subkey6);
                }
                // If the current identity has no user SID, the value becomes empty and the
                // per-user UserData keys are skipped instead of building paths with an empty
                // segment.
                var sid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(sid))
                {
                    // These are the current user's install records kept in LocalMachine under
                    // their SID. The same four codes are removed from CurrentUser in subkeys8.
                    var subkeys7 = new[]
                    {
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\12494BA51ADA2154E974A09E09F6A682",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\4D1F1FE4F47E8A54FA98590987744D48",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\8A5AD8ED113CB2F41B3C728ACB511445",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\A591E8B22800F8B42948F0CC6B10C732"
                        };
                    foreach (var subkey7 in subkeys7)
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, subkey7);
                    }
                }
                // Both the Products and Features keys are deleted for each of the four codes, all
                // under CurrentUser.
                string[] subkeys8 = {
                    @"SOFTWARE\Microsoft\Installer\Products\12494BA51ADA2154E974A09E09F6A682",
                    @"SOFTWARE\Microsoft\Installer\Products\4D1F1FE4F47E8A54FA98590987744D48",
                    @"SOFTWARE\Microsoft\Installer\Products\8A5AD8ED113CB2F41B3C728ACB511445",
                    @"SOFTWARE\Microsoft\Installer\Products\A591E8B22800F8B42948F0CC6B10C732",
                    @"SOFTWARE\Microsoft\Installer\Features\12494BA51ADA2154E974A09E09F6A682",
                    @"SOFTWARE\Microsoft\Installer\Features\4D1F1FE4F47E8A54FA98590987744D48",
                    @"SOFTWARE\Microsoft\Installer\Features\8A5AD8ED113CB2F41B3C728ACB511445",
                    @"SOFTWARE\Microsoft\Installer\Features\A591E8B22800F8B42948F0CC6B10C732"
                    };
                foreach (var subkey8 in subkeys8)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, subkey8);
                }
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                }
                if (updateProgress != null)
                {
                    updateProgress(70);
                }
                // 残留文件清理
                if (cleanSharedComponents) KillProcess("AutodeskDesktopApp.exe");
                // These processes are stopped before the folder deletions below, since Windows
                // keeps the files of a running program locked and DeleteDirectory could not remove
                // them.
                if (cleanSharedComponents) KillProcess("AdAppMgrSvc.exe");
                if (cleanSharedComponents) KillProcess("GenuineService.exe");
                // userRoaming receives the "Local AppData" value and roaming receives the
                // "AppData" value. Both are read from the current user's Shell Folders key.
                var userRoaming = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "Local AppData", logMessage);  // 本地appdata
                var roaming = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "AppData", logMessage);  // 漫游appdata
                // The ?? string.Empty keeps Path.Combine from throwing ArgumentNullException when
                // a Shell Folders lookup returned null.
                DeleteDirectory(Path.Combine(userRoaming ?? string.Empty, @"Autodesk\C3D 2023"));
                DeleteDirectory(Path.Combine(userRoaming ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(userRoaming ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(userRoaming ?? string.Empty, @"Autodesk\ODIS\AutoCAD_2023"));
                DeleteDirectory(Path.Combine(roaming ?? string.Empty, @"Autodesk\C3D 2023"));
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(roaming ?? string.Empty, @"Autodesk\ApplicationPlugins"));
                DeleteDirectory(Path.Combine(roaming ?? string.Empty, @"Autodesk\Content Catalog Editor 2023"));
                DeleteDirectory(Path.Combine(roaming ?? string.Empty, @"Autodesk\Inventor Interoperability 2023"));
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                }
                if (updateProgress != null)
                {
                    updateProgress(80);
                }
                // 程序数据信息
                DeleteDirectory(@"C:\ProgramData\Autodesk\C3D 2023");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
                // Only this release's XML file is removed from CADManagerCtrlUtility; the folder
                // itself and any other files in it are left.
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\Autodesk Civil 3D 2023.xml");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.09");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Vehicle Tracking 2023");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Civil 3D 2023 - 简体中文(Simplified Chinese)");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Inventor Interoperability 2023");
                // The x86 AutoCAD 2023 folder is always deleted. The two ApplicationPlugins
                // bundles after it are deleted only with cleanSharedComponents.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\AutoCAD 2023");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                }
                if (updateProgress != null)
                {
                    updateProgress(90);
                }
                // The 90 and 100 reports are sent back to back with no work in between.
                if (updateProgress != null)
                {
                    updateProgress(100);
                }
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                {
                    // Only ex.Message is logged, so the stack trace and the step that failed are
                    // not recorded.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Civil3D 2023 异常：{ex.Message}");
                }
                if (updateProgress != null)
                {
                    // Progress is set to 100 even after a failure, so the caller's progress
                    // display always reaches its end once this method returns.
                    updateProgress(100);
                }
            }
        }

    }
}
