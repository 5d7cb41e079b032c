/*
 * Removes what an Autodesk Inventor 2017 installation leaves on a Windows machine. It reads
 * install locations from the registry, ends related processes and a service, then deletes program
 * folders, shortcuts, installer and uninstall registry keys, per-user settings and shared data
 * folders. CleanInventor2017 runs these steps in a fixed order. It reports progress percentages
 * through updateProgress and timestamped status lines through logMessage; both callbacks are
 * optional. Every deletion goes through the class's own helpers. Location values must be read
 * before the registry keys that hold them are deleted, and an exception in the main sequence ends
 * the remaining steps with one log line.
 */
using System;
using System.Management;
using System.Security;
using System.ServiceProcess;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    #region CAD卸载清理类(Inventor)

    public partial class InventorCleaner : ICleaner
    {
        #region AutoDesk Inventor 2017 清理逻辑
        /// <summary>
        /// Runs the whole Inventor 2017 cleanup on the calling thread. updateProgress receives 10,
        /// 20, 30, 40, 60, 70 and 90 in that order, and 90 is the last value sent from here.
        /// cleanSharedComponents only decides whether the UPI2 keys and the shared Materials folder
        /// are removed; everything after that block runs in both cases.
        /// </summary>
        private void CleanInventor2017(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // One outer try covers every step, so the first exception outside the
            // shared-components block skips all later deletions and progress updates and is
            // reported once by the catch at the end.
            try
            {
                // Each log line starts with a 24-hour timestamp from the {0:HH:mm:ss} format, for
                // example "[14:05:09]", followed by the status text.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoDesk Inventor 2017", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(10);

                // With the flag off, the UPI2 keys and the Materials folder below stay in place.
                // The Installer\Products keys listed in this block are still removed later by the
                // unconditional loop over appInstallerGuids.
                if (cleanSharedComponents)
                {
                    // This inner try lets a failure while removing shared components be logged and
                    // skipped, so control still reaches the main cleanup that starts with the
                    // install location lookup.
                    try
                    {
                        // Installer\Products key paths under HKLM, one per product. These are the
                        // same eighteen key names used in appInstallerGuids and, under the
                        // S-1-5-18 UserData path, in systemUserDataProductKeys.
                        string[] installerGuids = new string[] {
                            "SOFTWARE\\Classes\\Installer\\Products\\0E617BB000710120000090D72C3F45FD",
                            "SOFTWARE\\Classes\\Installer\\Products\\195DD4F746121000000017707DF0D34B",
                            "SOFTWARE\\Classes\\Installer\\Products\\195DD4F746121000022517707DF0D34B",
                            "SOFTWARE\\Classes\\Installer\\Products\\1DCED64B46121FE40000227DE11878C7",
                            "SOFTWARE\\Classes\\Installer\\Products\\26878D509C534BC429CEA8F19CB7FFC6",
                            "SOFTWARE\\Classes\\Installer\\Products\\454277CF91BB00003003444B95252072",
                            "SOFTWARE\\Classes\\Installer\\Products\\55725AF1CBF110003003C7AEF173638D",
                            "SOFTWARE\\Classes\\Installer\\Products\\62A625FC462200000000209E05916B82",
                            "SOFTWARE\\Classes\\Installer\\Products\\765BD3513FF6DA94CAF4688F3ACCDFBF",
                            "SOFTWARE\\Classes\\Installer\\Products\\806CFA3B118D3000300312BF524BD8E6",
                            "SOFTWARE\\Classes\\Installer\\Products\\9407F0F5000033011020376AADD3F76A",
                            "SOFTWARE\\Classes\\Installer\\Products\\9A795662462200000225CDFBB29661B6",
                            "SOFTWARE\\Classes\\Installer\\Products\\D2088577684938849972CCCA63A6B34A",
                            "SOFTWARE\\Classes\\Installer\\Products\\F380EE3E6586BA44CB2844E5F2BFC8A1",
                            "SOFTWARE\\Classes\\Installer\\Products\\F85EF6BE67582724BBC9B6749DDEAFD4",
                            "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700000001720FCF3A3907BD7",
                            "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700040801820FCF3A3907BD7",
                            "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82820090401000FCF3A3907BD7"
                        };
                        // Keys are deleted one at a time in list order. Any exception thrown here
                        // ends the rest of the shared block and goes to the inner catch.
                        foreach (string g in installerGuids) DeleteRegistryKey(RegistryHive.LocalMachine, g);

                        // Each braced GUID in these UPI2 paths also appears as a key name in
                        // machineUninstallKeys. The Uninstall entries are removed later whether or
                        // not this block runs.
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{0BB716E0-1700-0210-0000-097DC2F354DF}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{1FA52755-1FBC-0001-0330-7CEA1F3736D8}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{266597A9-2264-0000-2052-DCBF2B69166B}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{28B89EEF-0007-0000-7102-CF3F3A09B77D}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{28B89EEF-0007-0804-8102-CF3F3A09B77D}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{28B89EEF-0028-0409-0100-CF3F3A09B77D}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{5F0F7049-0000-1033-0102-73A6DA3D7FA6}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{7758802D-9486-4883-9927-CCAC366A3BA4}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{7F4DD591-2164-0001-0000-7107D70F3DB4}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{7F4DD591-2164-0001-2052-7107D70F3DB4}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{B3AFC608-D811-0003-0330-21FB25B48D6E}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{CF526A26-2264-0000-0000-02E95019B628}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\{FC772454-BB19-0000-0330-44B459520227}");
                        // This is a fixed path on drive C, so a Common Files folder on another
                        // drive is not reached by this call.
                        DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Materials\\4");

                        // Logged only when every deletion in the block returned without throwing.
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 已清理 2017 共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is written, so the exception type and stack trace are
                        // not kept in the log.
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }

                // The install location has to be read now: RegistryVersion21.0 is one of the
                // machineAppKeys deleted later. Swapping the order would leave installLoc without
                // the value and the program folder in place.
                string installLoc = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Inventor\\RegistryVersion21.0", "InstallLocation", logMessage);

                // Processes and the service are ended before the directory deletions that follow,
                // because Windows generally refuses to delete files that a running process holds
                // open. AdAppMgrSvc.exe is killed after StopService to cover a process still
                // running once the stop call returns.
                KillProcess("mitsijm.exe");
                StopService("AdAppMgrSvc");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");

                // The program folder is whatever path InstallLocation held, so its removal depends
                // entirely on the registry value read above.
                DeleteDirectory(installLoc);
                // Each of these three values comes from a key that sits under an entry in
                // machineAppKeys: DWG TrueView\R15, Autodesk ReCap 360\R3.0 and Vault Basic\22.0.
                // They therefore have to be read and used here, before that loop runs.
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\DWG TrueView\\R15\\dwgviewr-0001:409", "Location", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Autodesk ReCap 360\\R3.0\\ProductSpecific", "InstallLocation", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Vault Basic\\22.0\\VEXP-2210:804", "InstallLocation", logMessage));

                // The message appears whenever a location was found. Nothing here checks whether
                // the folder was actually removed.
                if (!string.IsNullOrEmpty(installLoc) && logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, installLoc));
                if (updateProgress != null)
                    updateProgress(20);

                // Shortcuts are removed from the all-users Start Menu and the Public Desktop.
                // Single .lnk files go through DeleteFile and program groups through
                // DeleteDirectory; per-user shortcut folders are not touched.
                DeleteFile("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\A360 Desktop.lnk");
                DeleteFile("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk Design Review 2013.lnk");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk Desktop App");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk Data Management");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk Inventor 2017");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk ReCap 360");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\DWG TrueView 2017 - English");
                DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk Inventor Professional 2017.lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\DWG TrueView 2017 - English.lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk ReCap 360.lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk Vault Basic 2017.lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\A360 Desktop.lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk Desktop App.lnk");

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单和桌面图标", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(30);

                // These are the same eighteen Installer\Products keys as in the shared block.
                // Deleting them here, outside the flag check, means they are processed on every
                // run that reaches this point.
                string[] appInstallerGuids = new string[] {
                    "SOFTWARE\\Classes\\Installer\\Products\\0E617BB000710120000090D72C3F45FD", "SOFTWARE\\Classes\\Installer\\Products\\195DD4F746121000000017707DF0D34B",
                    "SOFTWARE\\Classes\\Installer\\Products\\195DD4F746121000022517707DF0D34B", "SOFTWARE\\Classes\\Installer\\Products\\1DCED64B46121FE40000227DE11878C7",
                    "SOFTWARE\\Classes\\Installer\\Products\\26878D509C534BC429CEA8F19CB7FFC6", "SOFTWARE\\Classes\\Installer\\Products\\454277CF91BB00003003444B95252072",
                    "SOFTWARE\\Classes\\Installer\\Products\\55725AF1CBF110003003C7AEF173638D", "SOFTWARE\\Classes\\Installer\\Products\\62A625FC462200000000209E05916B82",
                    "SOFTWARE\\Classes\\Installer\\Products\\765BD3513FF6DA94CAF4688F3ACCDFBF", "SOFTWARE\\Classes\\Installer\\Products\\806CFA3B118D3000300312BF524BD8E6",
                    "SOFTWARE\\Classes\\Installer\\Products\\9407F0F5000033011020376AADD3F76A", "SOFTWARE\\Classes\\Installer\\Products\\9A795662462200000225CDFBB29661B6",
                    "SOFTWARE\\Classes\\Installer\\Products\\D2088577684938849972CCCA63A6B34A", "SOFTWARE\\Classes\\Installer\\Products\\F380EE3E6586BA44CB2844E5F2BFC8A1",
                    "SOFTWARE\\Classes\\Installer\\Products\\F85EF6BE67582724BBC9B6749DDEAFD4", "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700000001720FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700040801820FCF3A3907BD7", "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82820090401000FCF3A3907BD7"
                };
                // With cleanSharedComponents set, each of these keys is passed to
                // DeleteRegistryKey a second time, after the earlier loop has already handled it.
                foreach (string g in appInstallerGuids) DeleteRegistryKey(RegistryHive.LocalMachine, g);

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(40);

                // Product subtrees under HKLM\SOFTWARE\Autodesk. The list includes
                // RegistryVersion21.0 and the parents of the three keys read near the top, which
                // is why those reads come first.
                string[] machineAppKeys = new string[] {
                    "SOFTWARE\\Autodesk\\Autodesk Desktop App", "SOFTWARE\\Autodesk\\Autodesk ReCap 360\\R3.0",
                    "SOFTWARE\\Autodesk\\Autodesk Sync", "SOFTWARE\\Autodesk\\CatalogBrowserAddin2017",
                    "SOFTWARE\\Autodesk\\DesktopContent2017", "SOFTWARE\\Autodesk\\DWG TrueView\\R15",
                    "SOFTWARE\\Autodesk\\Extensions\\2016", "SOFTWARE\\Autodesk\\Inventor\\RegistryVersion21.0",
                    "SOFTWARE\\Autodesk\\Moldflow MITSI\\2017", "SOFTWARE\\Autodesk\\ObjectDBX\\R21.0",
                    "SOFTWARE\\Autodesk\\PLM\\Autodesk Vault 22.0", "SOFTWARE\\Autodesk\\PLM\\Autodesk Vault Basic 22.0",
                    "SOFTWARE\\Autodesk\\PLM\\Inventor Vault Addin 2017", "SOFTWARE\\Autodesk\\RevitEngine\\2017",
                    "SOFTWARE\\Autodesk\\Rx_Inventor\\2017", "SOFTWARE\\Autodesk\\Structural\\RSA Engine\\29.5", "SOFTWARE\\Autodesk\\Vault Basic\\22.0"
                };
                // Deleted under LocalMachine only; the matching per-user keys are handled by the
                // CurrentUser calls that follow.
                foreach (string k in machineAppKeys) DeleteRegistryKey(RegistryHive.LocalMachine, k);

                // These CurrentUser deletions reach only the hive of the account running the
                // process, not other users' profiles.
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Autodesk ReCap 360\\R3.0");
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Autodesk Sync");
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\DWG TrueView\\R15");
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Inventor\\RegistryVersion21.0");
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Inventor Electrical Catalog Browser 2017");
                DeleteRegistryKey(RegistryHive.CurrentUser, "SOFTWARE\\Autodesk\\Rx_Inventor\\2017");

                // Uninstall entries are named either by braced product GUID or by product name.
                // The WOW6432Node paths cover entries that 32-bit installers register in the
                // 32-bit registry view on 64-bit Windows.
                string[] machineUninstallKeys = new string[] {
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{05D87862-35C9-4CB4-92EC-8A1FC97BFF6C}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{0BB716E0-1700-0210-0000-097DC2F354DF}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{1FA52755-1FBC-0001-0330-7CEA1F3736D8}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{266597A9-2264-0000-2052-DCBF2B69166B}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-0007-0000-7102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-0007-0804-8102-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{28B89EEF-0028-0409-0100-CF3F3A09B77D}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{5F0F7049-0000-1033-0102-73A6DA3D7FA6}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{7758802D-9486-4883-9927-CCAC366A3BA4}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{7F4DD591-2164-0001-0000-7107D70F3DB4}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{7F4DD591-2164-0001-2052-7107D70F3DB4}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{B3AFC608-D811-0003-0330-21FB25B48D6E}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{B46DECD1-2164-4EF1-0000-22D71E81877C}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{CF526A26-2264-0000-0000-02E95019B628}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{FC772454-BB19-0000-0330-44B459520227}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\A360 Desktop 7.2.3.1800",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Desktop Connect Service",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Guided Tutorial Plugin",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Inventor Content Center Libraries 2017 (Desktop Content)",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Inventor Electrical Catalog Browser 2017 - 简体中文 (Simplified Chinese)",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Inventor Professional 2017",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk ReCap 360",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Revit Interoperability for Inventor 2017",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Vault Basic 2017 (Client)",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\DWG TrueView 2017 - English",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Inventor Connected Desktop for A360",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{153DB567-6FF3-49AD-AC4F-86F8A3CCFDFB}",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{E3EE083F-6856-44AB-BC82-445E2FFB8C1A}",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Desktop App",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Design Review 2013"
                };
                // All of these keys sit under LocalMachine, in both the native and the WOW6432Node
                // view.
                foreach (string k in machineUninstallKeys) DeleteRegistryKey(RegistryHive.LocalMachine, k);

                // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer keeps
                // its per-machine product data. The key names here match the Installer\Products
                // names above.
                string[] systemUserDataProductKeys = new string[] {
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\0E617BB000710120000090D72C3F45FD",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\195DD4F746121000000017707DF0D34B",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\195DD4F746121000022517707DF0D34B",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\1DCED64B46121FE40000227DE11878C7",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\26878D509C534BC429CEA8F19CB7FFC6",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\454277CF91BB00003003444B95252072",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\55725AF1CBF110003003C7AEF173638D",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\62A625FC462200000000209E05916B82",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\765BD3513FF6DA94CAF4688F3ACCDFBF",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\806CFA3B118D3000300312BF524BD8E6",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\9407F0F5000033011020376AADD3F76A",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\9A795662462200000225CDFBB29661B6",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\D2088577684938849972CCCA63A6B34A",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\F380EE3E6586BA44CB2844E5F2BFC8A1",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\F85EF6BE67582724BBC9B6749DDEAFD4",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82700000001720FCF3A3907BD7",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82700040801820FCF3A3907BD7",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FEE98B82820090401000FCF3A3907BD7"
                };
                // After this loop each listed product code has had its Products entry and its
                // UserData entry deleted.
                foreach (string p in systemUserDataProductKeys) DeleteRegistryKey(RegistryHive.LocalMachine, p);

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(60);

                // The folder paths come from the current user's Shell Folders values rather than
                // being built from a profile path, so relocated AppData folders are followed.
                string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "Local AppData", logMessage);
                // AppData is the roaming folder and Local AppData the local one; the two hold
                // different Autodesk subfolders below.
                string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "AppData", logMessage);

                // The ?? "" guard exists because Path.Combine throws ArgumentNullException on a
                // null argument. Without it, one missing Shell Folders value would abort every
                // remaining step through the outer catch.
                DeleteDirectory(Path.Combine(localAppDataPath ?? "", "Autodesk,_Inc\\DefaultDomain_Path_z23y41yhh5xywdy2gxc4qqpej4v1iajb"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? "", "Autodesk\\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? "", "Autodesk\\Autodesk Sync"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? "", "Autodesk\\DWG TrueView 2017 - English"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? "", "Autodesk\\Inventor 2017"));
                // The roaming-profile deletions mirror the local ones above. The Inventor 2017
                // Vault Addin folder appears only here, under AppData.
                DeleteDirectory(Path.Combine(appDataPath ?? "", "Autodesk\\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appDataPath ?? "", "Autodesk\\DWG TrueView 2017 - English"));
                DeleteDirectory(Path.Combine(appDataPath ?? "", "Autodesk\\Inventor 2017"));
                DeleteDirectory(Path.Combine(appDataPath ?? "", "Autodesk\\Inventor 2017 Vault Addin"));

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(70);

                // AdSync.exe is ended just before the Autodesk Sync folders under ProgramData,
                // Program Files and Program Files (x86) are deleted, so that it does not hold
                // their files open.
                KillProcess("AdSync.exe");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Autodesk Sync");
                // Besides the 2017 folders, this list also removes 2016-named Inventor, Vault and
                // DWG TrueView folders and 2015 shared components. All of them are fixed paths on
                // drive C.
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Geospatial Coordinate Systems 14.02");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Inventor 2016");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Vault 2016");
                DeleteDirectory("C:\\Program Files\\Autodesk\\Autodesk Sync");
                DeleteDirectory("C:\\Program Files\\Autodesk\\DWG TrueView 2016 - English");
                DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Autodesk Robot Structural Analysis Engine 2015Q4");
                DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Extensions 2015");
                DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Autodesk Design Review 2013");
                DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Autodesk Sync");
                DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\AppManager");
                // These are the Public Documents folders for both 2016 and 2017. Files kept there,
                // not only program data, are removed with them.
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\Inventor 2016");
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\Inventor Electrical Library 2016");
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\DWG TrueView 2016 - English");
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\Inventor 2017");
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\Inventor Electrical Library 2017");
                DeleteDirectory("C:\\Users\\Public\\Documents\\Autodesk\\DWG TrueView 2017 - English");

                // The final status line and progress value are sent only when every earlier step
                // finished without throwing.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(90);
            }
            catch (Exception ex)
            {
                // Reached on the first exception in the main sequence. Progress stays at the last
                // value sent, and every later step is left undone for this run.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理 Inventor 2017 异常：{1}", DateTime.Now, ex.Message));
            }
        }
        #endregion
    }
    #endregion
}
