/*
 * Removes what Autodesk Inventor 2019 and the products installed with it leave behind on a Windows
 * machine, by working through a fixed script of process kills, a service stop, registry key
 * deletions and directory and shortcut deletions. Control runs straight down one method in stages,
 * and after each stage it logs a timestamped line and raises the progress value from 10 up to 90.
 * Install folders are read from the registry before the keys that hold them are deleted, and
 * running processes are stopped before their folders are removed. An optional first stage also
 * clears components that are shared with other Autodesk releases. Any exception is logged and not
 * rethrown to the caller.
 */
using System;
using System.IO;
using System.Management;
using Microsoft.Win32;

namespace Norreren
{
    public partial class InventorCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole cleanup in a fixed order, so steps have to stay in sequence when entries
        /// are added. Both delegates may be null, and every use is guarded. The cleaner reports
        /// progress 10, 20, 30, 40, 60, 70 and 90, and never reports 100. When
        /// cleanSharedComponents is false, the shared block is skipped, and so is the one shared
        /// key in the main product list.
        /// </summary>
        private void CleanInventor2019(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer try means that if any helper throws, every step after it is skipped, the
            // message is logged once at the end, and the method returns normally.
            try
            {
                // Each log line starts with the local time as hours:minutes:seconds. Here it names
                // the release being cleaned.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoDesk Inventor 2019", DateTime.Now));

                // Progress is reported before any work starts, so the caller sees activity even if
                // the shared block takes a while.
                if (updateProgress != null) updateProgress(10);
                // Shared components are used by other Autodesk releases, which is why removing
                // them is a choice the caller makes.
                if (cleanSharedComponents)
                {
                    // This inner try keeps a failure in the shared block from stopping the main
                    // cleanup. Control logs the error and goes on to read the install location.
                    try
                    {
                        // These keys are shared records under UPI2, the uninstall list and the
                        // LocalSystem installer data. The main stage later checks the same
                        // Classes\Installer\Products entry again, but it skips that entry unless
                        // this block runs.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{79D5E475-5EAB-4474-84F5-BD612337A175}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\01D6D35F57A793A4C8353A8D557C5CA0");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65");
                        // Installer product records for further shared entries. The loop below
                        // removes their matching LocalSystem UserData records too.
                        foreach (string path in new[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\911DEDCF969A84E4A8232DA16D0B2335",
                            @"SOFTWARE\Classes\Installer\Products\E11674879E2971943B59179CD1251340",
                            @"SOFTWARE\Classes\Installer\Products\A110F0B14B665684897BF01E23480153"
                        })
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, path);
                        }
                        foreach (string path in new[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\911DEDCF969A84E4A8232DA16D0B2335",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E11674879E2971943B59179CD1251340",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A110F0B14B665684897BF01E23480153"
                        })
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, path);
                        }
                        // These entries sit only under WOW6432Node, which is the 32-bit view of
                        // the uninstall list. They cover the 2017 and 2018 material libraries and
                        // three GUID-named entries.
                        foreach (string path in new[]
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{7847611E-92E9-4917-B395-71C91D523104}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FCDED119-A969-4E48-8A32-D21AD6B03253}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{1B0F011A-66B4-4865-98B7-0FE132841035}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2018",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2018",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2018",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2017",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2017",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2017"
                        })
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, path);
                        }
                        // Removes the shared material folders on disk. Four are under Program
                        // Files (x86) and one is under the 64-bit Program Files.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2018");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Low");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Materials\4");
                        // This message is only reached if every deletion above returned without
                        // throwing.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理 2019 共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        // The exception is swallowed after logging, so the caller is not told that
                        // the shared cleanup was incomplete beyond this line.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }
                // The install location has to be read now, because the RegistryVersion23.0 key
                // that holds it is deleted later in the product-settings stage. Reading it after
                // that point would find nothing to delete. The logMessage delegate is passed so
                // the helper can report on its own.
                string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor\RegistryVersion23.0", "InstallLocation", logMessage);
                // These processes are ended, and the application manager service is stopped,
                // before the folders below are deleted. On Windows, the files of a running program
                // are locked and often cannot be removed.
                KillProcess("mitsijm.exe");
                StopService("AdAppMgrSvc");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("GenuineService.exe");
                // The Desktop App folder is deleted here and again in the program-data stage. The
                // second call covers any files that were still in use the first time.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                // installDir is passed exactly as GetRegistryValue returned it, so what happens
                // when the value is missing depends on how DeleteDirectory treats it.
                DeleteDirectory(installDir);
                // These three folders are each looked up and deleted in a single expression. This
                // happens before the DWG TrueView R17 and ReCap keys are removed in the
                // product-settings stage, for the same ordering reason as the Inventor location.
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DWG TrueView\R17\dwgviewr-2001:409", "Location", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R5.0\ProductSpecific", "InstallLocation", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap Photo\R1.0\ProductSpecific", "InstallLocation", logMessage));
                // The install directory is logged only when a location was actually found. If
                // installDir is null or empty, no line is written, even though DeleteDirectory was
                // still called with it.
                if (!string.IsNullOrEmpty(installDir) && logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, installDir));

                // This stage removes the Start menu folders for all users under ProgramData, and
                // the shortcuts on the Public desktop.
                if (updateProgress != null) updateProgress(20);
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Inventor 2019");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap Photo");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\DWG TrueView 2019 - English");
                // Both the English and the Simplified Chinese Inventor shortcuts are removed,
                // because language packs add their own desktop link.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Inventor Professional 2019.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Inventor Professional 2019 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\DWG TrueView 2019 - English.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap Photo.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单和桌面图标", DateTime.Now));
                // Progress is 30 after the shortcuts, and the main installer product records come
                // next.
                if (updateProgress != null) updateProgress(30);
                // Windows Installer product records in the 64-bit Classes view. The list contains
                // 16 entries, and one of them is also targeted by the shared block.
                foreach (string path in new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\019FDE050000330110203E1D81ECE2AE",
                    @"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0",
                    @"SOFTWARE\Classes\Installer\Products\0C9AF4E0000033011020B1A3F7513D70",
                    @"SOFTWARE\Classes\Installer\Products\195DD4F746321000000017707DF0D34B",
                    @"SOFTWARE\Classes\Installer\Products\195DD4F746321000013317707DF0D34B",
                    @"SOFTWARE\Classes\Installer\Products\195DD4F746321000022517707DF0D34B",
                    @"SOFTWARE\Classes\Installer\Products\1DCED64B46321FE40000227DE11878C7",
                    @"SOFTWARE\Classes\Installer\Products\27B3E6AD8803C5849939549DFFA18D0D",
                    @"SOFTWARE\Classes\Installer\Products\454277CF91BB00005000444B95252072",
                    @"SOFTWARE\Classes\Installer\Products\806CFA3B118D3000501012BF524BD8E6",
                    @"SOFTWARE\Classes\Installer\Products\CB7F06562E4781644AB604373A5EE4D6",
                    @"SOFTWARE\Classes\Installer\Products\F99804B7CCA9400000005CD9337CC3F0",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82700200001720FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82700240801820FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82700290401820FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82820290401000FCF3A3907BD7"
                })
                {
                    // The shared library's record is removed only by the shared part above.
                    if (cleanSharedComponents || path != @"SOFTWARE\Classes\Installer\Products\01D6D35F57A793A4C8353A8D557C5CA0")
                        DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                // Logged after both the product-records loop and its filter have run, whatever the
                // value of cleanSharedComponents.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                // This stage removes product settings, UPI2 records, per-user settings, uninstall
                // entries and LocalSystem installer data.
                if (updateProgress != null) updateProgress(40);
                // Product settings under HKLM\SOFTWARE\Autodesk. This list includes
                // RegistryVersion23.0, which is why installDir was read earlier, and the R17 and
                // ReCap keys whose folders were already found.
                foreach (string path in new[]
                {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360\R5.0",
                    @"SOFTWARE\Autodesk\Autodesk ReCap Photo\R1.0",
                    @"SOFTWARE\Autodesk\CatalogBrowserAddin2019",
                    @"SOFTWARE\Autodesk\DesktopContent2019",
                    @"SOFTWARE\Autodesk\DWG TrueView\R17",
                    @"SOFTWARE\Autodesk\Extensions\2018",
                    @"SOFTWARE\Autodesk\Inventor\RegistryVersion23.0",
                    @"SOFTWARE\Autodesk\Inventor Server DWG TrueView 2019 - English",
                    @"SOFTWARE\Autodesk\Moldflow MITSI\2018",
                    @"SOFTWARE\Autodesk\ObjectDBX\R23.0",
                    @"SOFTWARE\Autodesk\RevitEngine\2019",
                    @"SOFTWARE\Autodesk\Rx_Inventor\2019",
                    @"SOFTWARE\Autodesk\Structural\RSA Engine\31.5"
                })
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                // Only the braced GUIDs are listed. Each one is appended to the UPI2 branch.
                foreach (string path in new[]
                {
                    @"{0E4FA9C0-0000-1033-0102-1B3A7F15D307}",
                    @"{28B89EEF-2007-0000-7102-CF3F3A09B77D}",
                    @"{28B89EEF-2007-0409-8102-CF3F3A09B77D}",
                    @"{28B89EEF-2007-0804-8102-CF3F3A09B77D}",
                    @"{28B89EEF-2028-0409-0100-CF3F3A09B77D}",
                    @"{50EDF910-0000-1033-0102-E3D118CE2EEA}",
                    @"{7F4DD591-2364-0001-0000-7107D70F3DB4}",
                    @"{7F4DD591-2364-0001-1033-7107D70F3DB4}",
                    @"{7F4DD591-2364-0001-2052-7107D70F3DB4}",
                    @"{DA6E3B72-3088-485C-9993-45D9FF1AD8D0}"
                })
                {
                    // For example, the first entry becomes
                    // SOFTWARE\Autodesk\UPI2\{0E4FA9C0-0000-1033-0102-1B3A7F15D307}. The shared
                    // UPI2 record is not in this list and is handled only by the shared block.
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\" + path);
                }
                // These CurrentUser deletions affect only the account the cleaner runs as. Other
                // users' profiles keep their copies of these settings.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R5.0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap Photo\R1.0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\DWG TrueView\R17");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor\RegistryVersion23.0");
                // The Electrical Catalog Browser has a per-user key, but it has no entry in the
                // LocalMachine settings list above.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Electrical Catalog Browser 2019");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Rx_Inventor\2019");
                // Uninstall entries that appear in Programs and Features. Most are in the 64-bit
                // view. The last two are in WOW6432Node, which holds the 32-bit view, and one of
                // those is the Desktop App entry.
                foreach (string path in new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0E4FA9C0-0000-1033-0102-1B3A7F15D307}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2007-0000-7102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2007-0409-8102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2007-0804-8102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-2028-0409-0100-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{50EDF910-0000-1033-0102-E3D118CE2EEA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7B40899F-9ACC-0004-0000-C59D33C73C0F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2364-0001-0000-7107D70F3DB4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2364-0001-1033-7107D70F3DB4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2364-0001-2052-7107D70F3DB4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B3AFC608-D811-0003-0501-21FB25B48D6E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B46DECD1-2364-4EF1-0000-22D71E81877C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DA6E3B72-3088-485C-9993-45D9FF1AD8D0}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FC772454-BB19-0000-0500-44B459520227}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop Connect Service 5.00.0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Guided Tutorial Plugin 5.01.0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor 2019 语言包 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Content Center Libraries 2019 (Desktop Content)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Electrical Catalog Browser 2019 - English",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Electrical Catalog Browser 2019 语言包 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Professional 2019",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Professional 2019 语言包 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Tutorials 2019 3.00.0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap Photo",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for Inventor 2019",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DWG TrueView 2019 - English",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6560F7BC-74E2-4618-A46B-4073A3E54E6D}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                })
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                // LocalSystem installer data that matches the earlier product records. This list
                // leaves out the shared entry, whose data record only the shared block removes,
                // and it has no counterpart for the CB7F0656 product record.
                foreach (string path in new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\019FDE050000330110203E1D81ECE2AE",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0C9AF4E0000033011020B1A3F7513D70",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746321000000017707DF0D34B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746321000013317707DF0D34B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746321000022517707DF0D34B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1DCED64B46321FE40000227DE11878C7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27B3E6AD8803C5849939549DFFA18D0D",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\454277CF91BB00005000444B95252072",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\806CFA3B118D3000501012BF524BD8E6",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F99804B7CCA9400000005CD9337CC3F0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700200001720FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700240801820FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700290401820FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82820290401000FCF3A3907BD7"
                })
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                // Progress jumps from 40 to 60 because all the registry removal happens in one
                // stage.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                if (updateProgress != null) updateProgress(60);
                // The profile folders are read from the current user's Shell Folders values rather
                // than built by hand. This means the cleanup follows a redirected AppData of the
                // user running the process.
                string localAppDataDir = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appDataDir = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                DeleteDirectory(Path.Combine(localAppDataDir ?? "", @"Autodesk,_Inc\DefaultDomain_Path_czb12mw3cmoboo435bgyxhbf0ky02g03"));
                DeleteDirectory(Path.Combine(localAppDataDir ?? "", @"Autodesk\Autodesk Desktop App"));
                // Folders for both 2018 and 2019 are removed, both here and in the roaming list
                // below.
                DeleteDirectory(Path.Combine(localAppDataDir ?? "", @"Autodesk\DWG TrueView 2018 - English"));
                DeleteDirectory(Path.Combine(localAppDataDir ?? "", @"Autodesk\Inventor 2018"));
                DeleteDirectory(Path.Combine(localAppDataDir ?? "", @"Autodesk\DWG TrueView 2019 - English"));
                DeleteDirectory(Path.Combine(localAppDataDir ?? "", @"Autodesk\Inventor 2019"));
                // The roaming AppData list mirrors the local one and adds the 2019 Vault add-in
                // folder.
                DeleteDirectory(Path.Combine(appDataDir ?? "", @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appDataDir ?? "", @"Autodesk\DWG TrueView 2018 - English"));
                DeleteDirectory(Path.Combine(appDataDir ?? "", @"Autodesk\Inventor 2018"));
                DeleteDirectory(Path.Combine(appDataDir ?? "", @"Autodesk\DWG TrueView 2019 - English"));
                DeleteDirectory(Path.Combine(appDataDir ?? "", @"Autodesk\Inventor 2019"));
                DeleteDirectory(Path.Combine(appDataDir ?? "", @"Autodesk\Inventor 2019 Vault Addin"));
                // Progress is 70 after the per-user profile folders.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null) updateProgress(70);
                // AdSync.exe is ended first, so that the Autodesk Sync folders below are not held
                // open while they are deleted.
                KillProcess("AdSync.exe");
                // Machine-wide data under ProgramData, for ReCap, Sync, coordinate systems, and
                // Inventor and Vault for 2018 and 2019.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap 360");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap Photo");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.04");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor 2018");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Vault 2018");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor 2019");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Vault 2019");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\ProgramFiles\Autodesk\Autodesk Sync");
                // This second group covers program folders on disk, namely DWG TrueView and the
                // shared Robot, Extensions and Revit interop folders under Common Files.
                DeleteDirectory(@"C:\Program Files\Autodesk\DWG TrueView 2018 - English");
                DeleteDirectory(@"C:\Program Files\Autodesk\DWG TrueView 2019 - English");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Autodesk Robot Structural Analysis Engine 2017Q4");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Autodesk Robot Structural Analysis Engine 2018Q4");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2017");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2018");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability for Inventor 2018");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability for Inventor 2019");
                // These 32-bit program folders include the Desktop App folder already deleted in
                // the first stage, which catches anything left after its processes were ended.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Design Review");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Sync");
                // Public Documents holds the 2018 and 2019 libraries and sample folders for
                // Inventor, Electrical, DWG TrueView and Vault Basic.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor 2018");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor Electrical Library 2018");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\DWG TrueView 2018 - English");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Vault Basic 2018");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor 2019");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor Electrical Library 2019");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\DWG TrueView 2019 - English");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Vault Basic 2019");
                // This last message and progress 90 are reached only if no helper threw anywhere
                // in the outer try.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                if (updateProgress != null) updateProgress(90);
            }
            catch (Exception ex)
            {
                // Any exception in the main stages ends the cleanup here. The steps before it stay
                // done, and the progress value is left wherever it last was.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理 Inventor 2019 异常：{1}", DateTime.Now, ex.Message));
            }
        }
    }
}
