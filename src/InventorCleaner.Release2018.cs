/*
 * Removes a 2018 product install and its companion tools from the machine by ending their
 * processes and deleting their folders, shortcuts and registry entries in fixed numbered steps.
 * CleanInventor2018 is one partial piece of InventorCleaner and does all its work through the
 * class's helpers: DeleteRegistryKey, DeleteRegistryKey32, DeleteDirectory, DeleteFile,
 * KillProcess, StopService and GetRegistryValue. Install locations are read from the registry
 * before step 4 deletes the keys that hold them, and running processes are ended before their
 * folders are removed. Progress goes to an optional callback at 10, 20, 30, 40, 60, 70 and 90, and
 * a timestamped line is logged after each step.
 */
using System;
using System.IO;
using System.Management;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    public partial class InventorCleaner : ICleaner
    {
        /// <summary>
        /// Runs steps 0 to 7 in order on the calling thread. Either callback may be null, and every
        /// call to one is guarded, so the method also runs silently with neither.
        /// cleanSharedComponents only gates step 0; steps 1 to 7 run in every call unless an
        /// exception stops them. The method returns nothing and rethrows nothing, so a caller can
        /// only learn of a failure through logMessage.
        /// </summary>
        private void CleanInventor2018(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Any exception escaping steps 1 to 7 lands in the final catch and skips every later
            // step. Progress then stays at the last value reported: a throw during step 6, for
            // example, leaves the callback at 60.
            try
            {
                // Each log line starts with the local time in 24-hour HH:mm:ss form, for example
                // [14:05:09].
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk Inventor 2018");
                // The first progress report is 10 and comes before any work, so even an early
                // failure has moved the bar off zero.
                if (updateProgress != null) updateProgress(10);

                // 0. 清理共享建模组件
                if (cleanSharedComponents)
                {
                    // Step 0 has its own try, so a failure among the shared components is logged
                    // and the method still goes on to step 1.
                    try
                    {
                        // Each Installer\Products key here has a twin with the same hash under
                        // UserData\S-1-5-18 in componentInstallerHashes below. The second hash is
                        // also listed again in step 3, so that key is deleted even when step 0 is
                        // skipped.
                        string[] componentProductHashes = new string[]
                        {
                            "SOFTWARE\\Classes\\Installer\\Products\\F85EF6BE67582724BBC9B6749DDEAFD4",
                            "SOFTWARE\\Classes\\Installer\\Products\\9D8A9063C0CFB9C4F985B0D1A1F45E65"
                        };
                        foreach (var hash in componentProductHashes) DeleteRegistryKey(RegistryHive.LocalMachine, hash);

                        // The braced GUID is appended to the UPI2 root. The same GUID also names
                        // the Uninstall key that componentUninstallGuids removes a few lines
                        // later.
                        string[] componentUpiGuids = new string[] { "{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}" };
                        foreach (var guid in componentUpiGuids) DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\" + guid);

                        // S-1-5-18 is the LocalSystem SID, the account under which Windows
                        // Installer records per-machine installs.
                        string[] componentInstallerHashes = new string[]
                        {
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\F85EF6BE67582724BBC9B6749DDEAFD4",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\9D8A9063C0CFB9C4F985B0D1A1F45E65"
                        };
                        foreach (var hash in componentInstallerHashes) DeleteRegistryKey(RegistryHive.LocalMachine, hash);

                        // Unlike the hash lists above, this array holds full key paths, so each
                        // entry is passed to DeleteRegistryKey as it stands.
                        string[] componentUninstallGuids = new string[] { "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}" };
                        foreach (var key in componentUninstallGuids) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // Three more products are removed as Products and UserData pairs that
                        // share a hash. Here the paths are written out directly instead of going
                        // into arrays.
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\34CBFBF32889AF349B97D2359876743B");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\537F9BF8C46D1994D819C4DDBAA1DBEE");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Classes\\Installer\\Products\\611CA0634DC6D7E41847824DB7508E89");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\34CBFBF32889AF349B97D2359876743B");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\537F9BF8C46D1994D819C4DDBAA1DBEE");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\611CA0634DC6D7E41847824DB7508E89");
                        // These Uninstall entries go through DeleteRegistryKey32 rather than
                        // DeleteRegistryKey. Step 5 reaches its 32-bit side entries differently,
                        // by writing WOW6432Node into the path itself.
                        DeleteRegistryKey32(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8FB9F735-D64C-4991-8D91-4CDDAB1ABDEE}");
                        DeleteRegistryKey32(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{3FBFBC43-9882-43FA-B979-2D53896747B3}");
                        DeleteRegistryKey32(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{360AC116-6CD4-4E7D-8174-28D47B05E898}");
                        DeleteRegistryKey32(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library 2017");
                        DeleteRegistryKey32(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library Base Resolution Image Library 2017");
                        DeleteRegistryKey32(RegistryHive.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library Low Resolution Image Library 2017");

                        // The folder paths here and in later steps are literal C: drive paths.
                        // They are not read from the environment or the registry.
                        DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\2017");
                        DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\Textures\\UPI2017Base");
                        DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\Textures\\UPI2017Low");
                        DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Materials\\4");

                        // This line is logged only when every call in step 0 returned without
                        // throwing.
                        if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理 2018 共享组件");
                    }
                    catch (Exception csEx)
                    {
                        // Only the exception message is logged, not its stack trace, and execution
                        // carries on with step 1.
                        if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{csEx.Message}");
                    }
                }

                // 1. 彻底删除 Autodesk Inventor 2018 安装路径及其常驻服务
                string inventorInstallFolder = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Inventor\\RegistryVersion22.0", "InstallLocation", logMessage);

                // 结束相关后台服务与进程
                KillProcess("mitsijm.exe");
                // The service is stopped and the background processes are ended before any folder
                // is deleted. Windows will not delete an executable file that a running process
                // has loaded.
                StopService("AdAppMgrSvc");
                KillProcess("AutodeskDesktopApp.exe");
                // The service's own process name is killed as well, in case it is still running
                // after StopService.
                KillProcess("AdAppMgrSvc.exe");
                // Every kill in this block comes before the first DeleteDirectory call below.
                KillProcess("GenuineService.exe");

                // 删除桌面应用程序目录
                DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Autodesk Desktop App");

                // This path was read from the RegistryVersion22.0 key before it is deleted in step
                // 4. Moving that read after step 4 would leave nothing to read, and the install
                // folder would stay on disk.
                DeleteDirectory(inventorInstallFolder);
                // The next three products follow the same pattern: read a location value from a
                // key that step 4 deletes, then delete that folder.
                string dwgTrueViewInstallFolder = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\DWG TrueView\\R16\\dwgviewr-1001:409", "Location", logMessage);
                DeleteDirectory(dwgTrueViewInstallFolder);
                // The value name is InstallLocation here but Location for the key just above, so
                // each product is read with the name its own key uses.
                string recapInstallFolder = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Autodesk ReCap 360\\R4.0\\ProductSpecific", "InstallLocation", logMessage);
                DeleteDirectory(recapInstallFolder);
                // The key path is used exactly as written, including its suffix.
                string vaultInstallFolder = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Vault Basic\\23.0\\VEXP-2310:804", "InstallLocation", logMessage);
                DeleteDirectory(vaultInstallFolder);

                // Logged only when a location was read back. The message reports the path, not the
                // outcome of DeleteDirectory.
                if (!string.IsNullOrEmpty(inventorInstallFolder) && logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{inventorInstallFolder}");
                // Step 1 ends at 20.
                if (updateProgress != null) updateProgress(20);

                // 2. 清理开始菜单与桌面快捷方式
                DeleteFile("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\A360 Desktop.lnk");
                // Shortcuts that sit directly in the shared vendor Start Menu folder are deleted
                // one file at a time. The product-specific folders below are removed whole.
                DeleteFile("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk Design Review.lnk");
                // These are the all-users Start Menu folders under ProgramData. Per-user Start
                // Menu folders are not visited.
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk 桌面应用程序");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk Data Management");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk Inventor 2018");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk ReCap");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\DWG TrueView 2018 - English");

                // Public Desktop shortcuts appear on every user's desktop. Individual user
                // desktops are not touched.
                DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk Inventor Professional 2018.lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\DWG TrueView 2018 - English.lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\A360 Desktop.lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk ReCap.lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk 桌面应用程序.lnk");
                // Each DeleteFile names one exact .lnk file, so a shortcut that a user has renamed
                // is left in place.
                DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk Vault Basic 2018.lnk");

                // Like the other step logs, this line is written once the step's calls return. It
                // does not check what was actually present.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单和桌面图标");
                // Step 2 ends at 30.
                if (updateProgress != null) updateProgress(30);

                // 3. 清理 Installer Products 数据
                string[] inventorProductHashes = new string[]
                {
                    "SOFTWARE\\Classes\\Installer\\Products\\0E617BB000810120000090D72C3F45FD",
                    "SOFTWARE\\Classes\\Installer\\Products\\195DD4F746221000000017707DF0D34B",
                    "SOFTWARE\\Classes\\Installer\\Products\\195DD4F746221000022517707DF0D34B",
                    "SOFTWARE\\Classes\\Installer\\Products\\1DCED64B46221FE40000227DE11878C7",
                    "SOFTWARE\\Classes\\Installer\\Products\\393B972C92B176F409A14F9DAE11871A",
                    "SOFTWARE\\Classes\\Installer\\Products\\454277CF91BB00004004444B95252072",
                    "SOFTWARE\\Classes\\Installer\\Products\\48C72DE60000330110204DADFECF322C",
                    "SOFTWARE\\Classes\\Installer\\Products\\55725AF1CBF110004004C7AEF173638D",
                    "SOFTWARE\\Classes\\Installer\\Products\\62A625FC463200000000209E05916B82",
                    "SOFTWARE\\Classes\\Installer\\Products\\806CFA3B118D3000400412BF524BD8E6",
                    "SOFTWARE\\Classes\\Installer\\Products\\9A795662463200000225CDFBB29661B6",
                    "SOFTWARE\\Classes\\Installer\\Products\\9D8A9063C0CFB9C4F985B0D1A1F45E65",
                    "SOFTWARE\\Classes\\Installer\\Products\\B310C931CAB51014CBC62B7AC810524A",
                    "SOFTWARE\\Classes\\Installer\\Products\\CB7F06562E4781644AB604373A5EE4D6",
                    "SOFTWARE\\Classes\\Installer\\Products\\E95DC56B177A4534AAB43C0EB194B6DC",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700100001720FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700140801820FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82820190401000FCF3A3907BD7"
                };
                // There are eighteen product keys. Each reappears with the same hash, in the same
                // order, in installerUserDataHashes in step 5, so a product is removed from both
                // places.
                foreach (var hashKey in inventorProductHashes)
                    DeleteRegistryKey(RegistryHive.LocalMachine, hashKey);

                // This line confirms only the Installer\Products pass. The matching UserData keys
                // are logged at the end of step 5.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                // Progress reaches 40 here, and nothing is reported again until the end of step 5.
                if (updateProgress != null) updateProgress(40);

                // 4. 清理特定 AutoDesk 路径与 UPI2 配置映射
                string[] hkmAutodeskKeys = new string[]
                {
                    "SOFTWARE\\Autodesk\\Autodesk Desktop App",
                    "SOFTWARE\\Autodesk\\Autodesk ReCap 360\\R4.0",
                    "SOFTWARE\\Autodesk\\Autodesk Sync",
                    "SOFTWARE\\Autodesk\\CatalogBrowserAddin2018",
                    "SOFTWARE\\Autodesk\\DesktopContent2018",
                    "SOFTWARE\\Autodesk\\DWG TrueView\\R16",
                    "SOFTWARE\\Autodesk\\Extensions\\2017",
                    "SOFTWARE\\Autodesk\\Inventor\\RegistryVersion22.0",
                    "SOFTWARE\\Autodesk\\Moldflow MITSI\\2018",
                    "SOFTWARE\\Autodesk\\ObjectDBX\\R22.0",
                    "SOFTWARE\\Autodesk\\PLM\\Autodesk Vault 23.0",
                    "SOFTWARE\\Autodesk\\PLM\\Autodesk Vault Basic 23.0",
                    "SOFTWARE\\Autodesk\\PLM\\Inventor Vault Addin 2018",
                    "SOFTWARE\\Autodesk\\RevitEngine\\2018",
                    "SOFTWARE\\Autodesk\\Rx_Inventor\\2018",
                    "SOFTWARE\\Autodesk\\Structural\\RSA Engine\\30.5",
                    "SOFTWARE\\Autodesk\\Vault Basic\\23.0"
                };
                // This list includes every key that step 1 read an install location from, which is
                // why those reads had to come first.
                foreach (var keyPath in hkmAutodeskKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, keyPath);

                // Each GUID here also names an Uninstall key in step 5, so both the UPI2 record
                // and its uninstall entry are removed.
                string[] hkmAutodeskUpiSubKeys = new string[]
                {
                    "{0BB716E0-1800-0210-0000-097DC2F354DF}",
                    "{266597A9-2364-0000-2052-DCBF2B69166B}",
                    "{28B89EEF-1007-0000-7102-CF3F3A09B77D}",
                    "{28B89EEF-1007-0804-8102-CF3F3A09B77D}",
                    "{28B89EEF-1028-0409-0100-CF3F3A09B77D}",
                    "{6ED27C84-0000-1033-0102-D4DAEFFC23C2}",
                    "{7F4DD591-2264-0001-0000-7107D70F3DB4}",
                    "{7F4DD591-2264-0001-2052-7107D70F3DB4}",
                    "{B65CD59E-A771-4354-AA4B-C3E01B496BCD}",
                    "{CF526A26-2364-0000-0000-02E95019B628}"
                };
                // The GUIDs are stored without the root, which is prefixed here when each key is
                // deleted.
                foreach (var subKey in hkmAutodeskUpiSubKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\" + subKey);

                // The same product roots are cleared from the CurrentUser hive, which only reaches
                // the account this process runs under.
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Autodesk ReCap 360\\R4.0");
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Autodesk Sync");
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\DWG TrueView\\R16");
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Inventor\\RegistryVersion22.0");
                // This per-user key has no machine-wide counterpart in hkmAutodeskKeys.
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Inventor Electrical Catalog Browser 2018");
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Rx_Inventor\\2018");

                // 5. 清理标准 Uninstall 卸载注册表
                string[] uninstallKeys = new string[]
                {
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{0BB716E0-1800-0210-0000-097DC2F354DF}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{1FA52755-1FBC-0001-0440-7CEA1F3736D8}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{266597A9-2364-0000-2052-DCBF2B69166B}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-1007-0000-7102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-1007-0804-8102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-1028-0409-0100-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{6ED27C84-0000-1033-0102-D4DAEFFC23C2}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{7F4DD591-2264-0001-0000-7107D70F3DB4}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{7F4DD591-2264-0001-2052-7107D70F3DB4}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{B3AFC608-D811-0003-0440-21FB25B48D6E}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{B46DECD1-2264-4EF1-0000-22D71E81877C}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{B65CD59E-A771-4354-AA4B-C3E01B496BCD}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{C279B393-1B29-4F67-901A-F4D9EA1178A1}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{CF526A26-2364-0000-0000-02E95019B628}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{FC772454-BB19-0000-0440-44B459520227}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\A360 Desktop 8.2.3.1800",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Desktop Connect Service 4.40.0",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Guided Tutorial Plugin 4.40.0",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Inventor Content Center Libraries 2018 (Desktop Content)",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Inventor Electrical Catalog Browser 2018 - 简体中文 (Simplified Chinese)",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Inventor Professional 2018",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk ReCap",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk ReCap 360",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Revit Interoperability for Inventor 2018",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Vault Basic 2018 (Client)",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\DWG TrueView 2018 - English",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Inventor Connected Design 4.40.0",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{139C013B-5BAC-4101-BC6C-B2A78C0125A4}",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{6560F7BC-74E2-4618-A46B-4073A3E54E6D}",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Design Review",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Desktop App"
                };
                // All entries are deleted from LocalMachine. The last four reach the 32-bit
                // registry view through a WOW6432Node path, and the rest name the native Uninstall
                // key.
                foreach (var key in uninstallKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // These are the same eighteen hashes as inventorProductHashes in step 3, this time
                // under the LocalSystem UserData tree.
                string[] installerUserDataHashes = new string[]
                {
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\0E617BB000810120000090D72C3F45FD",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\195DD4F746221000000017707DF0D34B",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\195DD4F746221000022517707DF0D34B",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\1DCED64B46221FE40000227DE11878C7",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\393B972C92B176F409A14F9DAE11871A",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\454277CF91BB00004004444B95252072",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\48C72DE60000330110204DADFECF322C",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\55725AF1CBF110004004C7AEF173638D",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\62A625FC463200000000209E05916B82",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\806CFA3B118D3000400412BF524BD8E6",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\9A795662463200000225CDFBB29661B6",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\9D8A9063C0CFB9C4F985B0D1A1F45E65",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\B310C931CAB51014CBC62B7AC810524A",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\CB7F06562E4781644AB604373A5EE4D6",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\E95DC56B177A4534AAB43C0EB194B6DC",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82700100001720FCF3A3907BD7",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82700140801820FCF3A3907BD7",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82820190401000FCF3A3907BD7"
                };
                // Once both hash lists and the Uninstall keys are gone, none of the listed
                // products keeps an entry in these Installer or Uninstall locations.
                foreach (var hashPath in installerUserDataHashes)
                    DeleteRegistryKey(RegistryHive.LocalMachine, hashPath);

                // This one log line covers both steps 4 and 5.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                // No progress is reported between steps 4 and 5, so the callback jumps from 40 to
                // 60.
                if (updateProgress != null) updateProgress(60);

                // 6. 清理用户目录下的应用残留信息
                string realLocalAppData = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "Local AppData", logMessage);
                // Shell Folders holds the resolved paths of the current user's folders, so
                // redirected AppData locations are followed instead of being guessed from the
                // profile path. A missing value is dealt with by the ?? "" fallbacks below.
                string realAppData = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "AppData", logMessage);

                // The ?? "" fallback stops Path.Combine from throwing ArgumentNullException when a
                // Shell Folders value was not read. This matters because an exception here would
                // end the whole method.
                DeleteDirectory(Path.Combine(realLocalAppData ?? "", "Autodesk,_Inc\\DefaultDomain_Path_z23y41yhh5xywdy2gxc4qqpej4v1iajb"));
                // These are the Local AppData folders, which do not roam with the user profile.
                DeleteDirectory(Path.Combine(realLocalAppData ?? "", "Autodesk\\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(realLocalAppData ?? "", "Autodesk\\Autodesk Sync"));
                // Leftovers from the 2017 release are removed alongside the 2018 ones.
                DeleteDirectory(Path.Combine(realLocalAppData ?? "", "Autodesk\\DWG TrueView 2017 - English"));
                DeleteDirectory(Path.Combine(realLocalAppData ?? "", "Autodesk\\Inventor 2017"));

                // These are the roaming AppData folders, read from the AppData value rather than
                // Local AppData.
                DeleteDirectory(Path.Combine(realAppData ?? "", "Autodesk\\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(realAppData ?? "", "Autodesk\\DWG TrueView 2017 - English"));
                DeleteDirectory(Path.Combine(realAppData ?? "", "Autodesk\\Inventor 2017"));
                DeleteDirectory(Path.Combine(realAppData ?? "", "Autodesk\\Inventor 2017 Vault Addin"));

                // The 2018 folders come after the 2017 ones. Each deletion is independent, so
                // their order matters only when a call throws.
                DeleteDirectory(Path.Combine(realLocalAppData ?? "", "Autodesk\\DWG TrueView 2018 - English"));
                DeleteDirectory(Path.Combine(realLocalAppData ?? "", "Autodesk\\Inventor 2018"));

                DeleteDirectory(Path.Combine(realAppData ?? "", "Autodesk\\DWG TrueView 2018 - English"));
                DeleteDirectory(Path.Combine(realAppData ?? "", "Autodesk\\Inventor 2018"));
                DeleteDirectory(Path.Combine(realAppData ?? "", "Autodesk\\Inventor 2018 Vault Addin"));

                // Only the current user's profile is cleaned. Other accounts' AppData folders are
                // not visited.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                // Step 6 ends at 70.
                if (updateProgress != null) updateProgress(70);

                // 7. 清理公共程序数据残留
                KillProcess("AdSync.exe");
                // AdSync.exe is ended just above, so the Sync folders here and at two more paths
                // below are no longer in use when they are deleted.
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Autodesk ReCap 360");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Autodesk Sync");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Geospatial Coordinate Systems 14.03");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Inventor 2017");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Vault 2017");
                DeleteDirectory("C:\\Program Files\\Autodesk\\Autodesk Sync");
                DeleteDirectory("C:\\Program Files\\Autodesk\\DWG TrueView 2017 - English");
                // These are shared component folders under Common Files whose names carry 2016 and
                // 2017 labels, even though the method is for the 2018 release.
                DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Autodesk Robot Structural Analysis Engine 2016Q4");
                DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Extensions 2016");
                DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Revit Interoperability for Inventor 2017");
                DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Autodesk Design Review 2013");
                // This is the same folder that step 1 deletes, and it is deleted again here.
                DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Autodesk Desktop App");
                DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Autodesk Sync");

                // The 2018 program data and public document folders follow the older leftovers
                // above.
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Inventor 2018");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Vault 2018");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Geospatial Coordinate Systems 15.00");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Autodesk Desktop App");
                DeleteDirectory("C:\\Program Files\\Autodesk\\DWG TrueView 2018 - English");
                DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Revit Interoperability for Inventor 2018");
                DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Extensions 2017");
                // Public Documents folders are shared by all users, so their contents go for every
                // account.
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\Inventor 2018");
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\Inventor Electrical Library 2018");
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\DWG TrueView 2018 - English");
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\Vault Basic 2018");

                // This is the last log line for a run that completes without an exception.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                // 90 is the last value this method reports; it never reports 100 itself.
                if (updateProgress != null) updateProgress(90);
            }
            catch (Exception ex)
            {
                // Logs only the message and then returns normally, so the caller does not see the
                // exception.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Inventor 2018 异常：{ex.Message}");
            }
        }
    }
}
