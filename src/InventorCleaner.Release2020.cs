/*
 * Removes the traces of an Inventor 2020 install from a Windows machine: registry keys in the
 * local-machine and current-user hives, program and data folders, all-users shortcuts, and the
 * processes and service that could keep those files open. One method runs fixed stages in order,
 * reporting progress at 10, 20, 30, 40, 60, 70, 80 and 100 through an optional callback and
 * writing a timestamped line after each stage through an optional log callback. The actual
 * deletions go through helpers of the partial class and of CleanerHelpers, which supplies the
 * current user's SID and name. Shared components are removed only when the caller asks, inside
 * their own try block, so a failure there does not stop the main cleanup. Any exception in a later
 * stage ends the run early and is logged.
 */
using System;
using System.IO;
using System.IO.Compression;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Security.Principal;
using System.Management;
using System.Diagnostics.Eventing.Reader;
using System.Windows.Forms;

namespace Norreren
{
    public partial class InventorCleaner : ICleaner
    {
        /// <summary>
        /// Either delegate may be null, because every call goes through ?.Invoke. The
        /// cleanSharedComponents flag only decides whether the first block runs; every later stage
        /// runs regardless of it.
        /// </summary>
        private void CleanInventor2020(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // An exception from any stage inside this try skips every stage after it. Progress
            // then stays at the last value reported, and the catch at the end logs the message.
            try
            {
                // The HH:mm:ss format is a 24-hour clock time with no date, for example 14:05:09,
                // and every log line in this method starts with it.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk Inventor 2020");

                // 更新进度 10%
                updateProgress?.Invoke(10);

                // 清理通用共享组件（可配置）
                if (cleanSharedComponents)
                {
                    // This nested try keeps a failure in the shared-component block local: the
                    // remaining shared deletions are skipped, but control goes on to the main
                    // cleanup below.
                    try
                    {
                        // The same brace-wrapped GUID is removed in two places: under
                        // Autodesk\UPI2 here and as an Uninstall entry on the next line.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F53D6D10-7A75-4A39-8C53-A3D855C7C50A}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1C891560-9ECD-4234-8BBD-752AFE0682D7}");
                        // Unlike its neighbours, this key is passed to DeleteRegistryKey32 rather
                        // than DeleteRegistryKey.
                        DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{1C891560-9ECD-4234-8BBD-752AFE0682D7}");
                        // Installer product keys under UserData sit below a SID. S-1-5-18 is the
                        // well-known LocalSystem SID, used here for machine-wide installs.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\01D6D35F57A793A4C8353A8D557C5CA0");
                        // The SID is read at run time, so the path follows whoever runs the tool.
                        // For example, SID S-1-5-21-…-1001 gives
                        // UserData\S-1-5-21-…-1001\Products\065198C1….
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + CleanerHelpers.GetCurrentUserSid() + @"\Products\065198C1DCE94324B8DB57A2EF60287D");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Macrovision Shared");
                        // The process is ended before the AdSSO folders are deleted further down,
                        // because Windows does not allow a running executable's file to be
                        // deleted.
                        KillProcess("AdSSO.exe");
                        // These four UPI2 GUIDs reappear as the four Uninstall entries in a later
                        // array, in a different order.
                        string[] adSSO_UPIKeys = new string[]
                        {
                "SOFTWARE\\Autodesk\\UPI2\\{7D4DA6F4-7498-4946-ABA3-8010F2FB8405}",
                "SOFTWARE\\Autodesk\\UPI2\\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                "SOFTWARE\\Autodesk\\UPI2\\{951BB060-1350-4C93-BD83-D966C51D4005}",
                "SOFTWARE\\Autodesk\\UPI2\\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}"
                        };
                        // Each key is deleted on its own, so the order of the array entries does
                        // not affect the result.
                        foreach (string key in adSSO_UPIKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        // The same four 32-character product names also appear under
                        // UserData\S-1-5-18 in the next array; both locations are cleared.
                        string[] adSSO_ProductsKeys = new string[]
                        {
                "SOFTWARE\\Classes\\Installer\\Products\\060BB159053139C4DB389D665CD10450",
                "SOFTWARE\\Classes\\Installer\\Products\\D90EF0F7D52E95C41AAABD7151F33C35",
                "SOFTWARE\\Classes\\Installer\\Products\\8CF7083EA0DDD6D4989EAEDA0EC048C5",
                "SOFTWARE\\Classes\\Installer\\Products\\4F6AD4D789476494BA3A08012FBF4850"
                        };
                        foreach (string key in adSSO_ProductsKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        // This array holds the same set of names as the Products array, in a
                        // different order, rooted under the LocalSystem SID.
                        string[] adSSO_UserDataKeys = new string[]
                        {
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\D90EF0F7D52E95C41AAABD7151F33C35",
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\060BB159053139C4DB389D665CD10450",
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\8CF7083EA0DDD6D4989EAEDA0EC048C5",
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\4F6AD4D789476494BA3A08012FBF4850"
                        };
                        foreach (string key in adSSO_UserDataKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        // These Uninstall entries use the same GUIDs as the UPI2 array above.
                        string[] adSSO_UninstallKeys = new string[]
                        {
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{951BB060-1350-4C93-BD83-D966C51D4005}",
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}",
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{7D4DA6F4-7498-4946-ABA3-8010F2FB8405}"
                        };
                        foreach (string key in adSSO_UninstallKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        // Both AdSSO folders are deleted only after AdSSO.exe has been ended
                        // earlier in this block.
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");

                        // These three product names are repeated under UserData\S-1-5-18 in the
                        // next array.
                        string[] adSync_ProductsKeys = new string[]
                        {
                "SOFTWARE\\Classes\\Installer\\Products\\B1C4AAA3AD15D784183A2443BD9B8A9F",
                "SOFTWARE\\Classes\\Installer\\Products\\C2EE96F843CD6474B974571141B74D0B",
                "SOFTWARE\\Classes\\Installer\\Products\\8B977F7726234104799E636D39A39140"
                        };
                        foreach (string key in adSync_ProductsKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        string[] adSync_UserDataKeys = new string[]
                        {
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\B1C4AAA3AD15D784183A2443BD9B8A9F",
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\C2EE96F843CD6474B974571141B74D0B",
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\8B977F7726234104799E636D39A39140"
                        };
                        foreach (string key in adSync_UserDataKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        // These paths name WOW6432Node explicitly and are passed to
                        // DeleteRegistryKey exactly as written. They mix GUID entries with entries
                        // identified by display name.
                        string[] adSync_UninstallKeys = new string[]
                        {
                "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{3AAA4C1B-51DA-487D-81A3-4234DBB9A8F9}",
                "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8F69EE2C-DC34-4746-9B47-7511147BD4B0}",
                "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{77F779B8-3262-4014-97E9-36D6933A1904}",
                "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library 2019",
                "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library Base Resolution Image Library 2019",
                "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library Low Resolution Image Library 2019"
                        };
                        foreach (string key in adSync_UninstallKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        // Each version folder and texture folder is deleted separately. The parent
                        // Materials and Textures folders are left in place.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2019");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Medium");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019PrismBase");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019PrismLow");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019PrismMedium");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2019Low");
                        // This line is reached only when every step of the shared block finished
                        // without throwing.
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理 2020 共享组件");
                    }
                    catch (Exception exSC)
                    {
                        // Only the exception message is logged. Execution then continues with the
                        // main Inventor cleanup.
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{exSC.Message}");
                    }
                }

                // 删除安装目录
                string autodeskLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor\RegistryVersion24.0", "InstallLocation", logMessage);
                // The InstallLocation value was read from RegistryVersion24.0 on the line above,
                // before that key is deleted in the installKeys stage. Swapping the order would
                // lose the path. Processes and the service are stopped next so their files can be
                // deleted.
                KillProcess("mitsijm.exe");
                // The service is stopped through the service API first, and its executable is
                // ended by name two lines later.
                StopService("AdAppMgrSvc");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("GenuineService.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                // This folder path comes from the registry value read above, not from a hard-coded
                // path.
                DeleteDirectory(autodeskLocation);
                // The TrueView location is read inline while its parent key DWG TrueView\R18 still
                // exists; installKeys deletes that key later.
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DWG TrueView\R18\dwgviewr-3001:409", "Location", logMessage));
                // The log line shows only the Inventor path, not the TrueView or Desktop App
                // folders removed alongside it.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{autodeskLocation}");

                // 更新进度 20%
                updateProgress?.Invoke(20);

                // 删除开始菜单和桌面图标
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                // Start Menu folders under ProgramData and shortcuts under C:\Users\Public\Desktop
                // are the all-users locations, so one deletion affects every profile on the
                // machine.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Inventor 2020");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\DWG TrueView 2020 - English");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Licensing");
                // DeleteFile is used for the .lnk shortcut files, while DeleteDirectory is used
                // for the Start Menu folders above.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Inventor Professional 2020.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\DWG TrueView 2020 - English.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");

                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单和桌面图标");

                // 更新进度 30%
                updateProgress?.Invoke(30);

                // 删除主程序注册表信息
                string[] inventor2020_ProductsKeys = new string[]
                {
                    "SOFTWARE\\Classes\\Installer\\Products\\0E617BB002020120000090D72C3F45FD",
                    "SOFTWARE\\Classes\\Installer\\Products\\195DD4F746421000000017707DF0D34B",
                    "SOFTWARE\\Classes\\Installer\\Products\\195DD4F746421000022517707DF0D34B",
                    "SOFTWARE\\Classes\\Installer\\Products\\1DCED64B46421FE40000227DE11878C7",
                    "SOFTWARE\\Classes\\Installer\\Products\\454277CF91BB00005020444B95252072",
                    "SOFTWARE\\Classes\\Installer\\Products\\806CFA3B118D3000702012BF524BD8E6",
                    "SOFTWARE\\Classes\\Installer\\Products\\9756D680AEA961647ACE0AEF927EA234",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700300001720FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82700340801820FCF3A3907BD7",
                    "SOFTWARE\\Classes\\Installer\\Products\\FEE98B82820390401000FCF3A3907BD7"
                };
                // This array lists ten Installer product keys under Classes\Installer\Products.
                // The first ten entries of userDataKeys name the same ten keys under
                // UserData\S-1-5-18.
                foreach (string key in inventor2020_ProductsKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // This log line covers only the Classes\Installer\Products deletions just made.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

                // 更新进度 40%
                updateProgress?.Invoke(40);

                // 删除软件安装位置注册表信息
                string[] installKeys = new string[]
                {
                    "SOFTWARE\\Autodesk\\Autodesk Desktop App",
                    "SOFTWARE\\Autodesk\\CatalogBrowserAddin2020",
                    "SOFTWARE\\Autodesk\\DesktopContent2020",
                    "SOFTWARE\\Autodesk\\DWG TrueView\\R18",
                    "SOFTWARE\\Autodesk\\Extensions\\2019",
                    "SOFTWARE\\Autodesk\\Inventor\\RegistryVersion24.0",
                    "SOFTWARE\\Autodesk\\Inventor Read-only Mode\\RegistryVersion24.0",
                    "SOFTWARE\\Autodesk\\Inventor Server DWG TrueView 2020 - English",
                    "SOFTWARE\\Autodesk\\Moldflow MITSI\\2020",
                    "SOFTWARE\\Autodesk\\ObjectDBX\\R23.1",
                    "SOFTWARE\\Autodesk\\RevitEngine\\2020",
                    "SOFTWARE\\Autodesk\\Rx_Inventor\\2020",
                    "SOFTWARE\\Autodesk\\Structural\\RSA Engine\\32.5"
                };
                // installKeys includes RegistryVersion24.0 and DWG TrueView\R18, the two keys
                // whose values were read at the start of the main cleanup. Both are deleted here,
                // after those reads.
                foreach (string key in installKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // These six GUIDs are the same six that open the uninstallKeys array below, in the
                // same order.
                string[] upiGuids = new string[]
                {
                    "{0BB716E0-2020-0210-0000-097DC2F354DF}",
                    "{28B89EEF-3007-0000-7102-CF3F3A09B77D}",
                    "{28B89EEF-3007-0804-8102-CF3F3A09B77D}",
                    "{28B89EEF-3028-0409-0100-CF3F3A09B77D}",
                    "{7F4DD591-2464-0001-0000-7107D70F3DB4}",
                    "{7F4DD591-2464-0001-2052-7107D70F3DB4}"
                };
                // Each key path is built by prefixing the GUID, for example
                // "{0BB716E0-2020-0210-0000-097DC2F354DF}" becomes
                // SOFTWARE\Autodesk\UPI2\{0BB716E0-2020-0210-0000-097DC2F354DF}.
                foreach (string guid in upiGuids)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\UPI2\\" + guid);
                }
                // These CurrentUser deletions mirror local-machine paths, but they reach only the
                // hive of the account running the tool.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\DWG TrueView\R18");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor\RegistryVersion24.0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Electrical Catalog Browser 2020");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Rx_Inventor\2020");

                // The first nine entries are GUID-named and the next seven are named by product
                // title. The last three are written with WOW6432Node in the path.
                string[] uninstallKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-2020-0210-0000-097DC2F354DF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3007-0000-7102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3007-0804-8102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-3028-0409-0100-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2464-0001-0000-7107D70F3DB4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2464-0001-2052-7107D70F3DB4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B3AFC608-D811-0003-0702-21FB25B48D6E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B46DECD1-2464-4EF1-0000-22D71E81877C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FC772454-BB19-0000-0502-44B459520227}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop Connect Service 5.02.0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Guided Tutorial Plugin 7.02.0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Content Center Libraries 2020 (Desktop Content)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Electrical Catalog Browser 2020 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Professional 2020",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for Inventor 2020",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DWG TrueView 2020 - English",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{086D6579-9AEA-4616-A7EC-A0FE29E72A43}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{317D67F2-9027-4E85-9ED1-ADF4D765AE02}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                // Every entry in uninstallKeys is deleted under LocalMachine, including the
                // entries that already contain WOW6432Node.
                foreach (string key in uninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // The last two entries name the same product key: first under the running user's
                // SID, read when this array is built, and then under one SID fixed in the code.
                string[] userDataKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E617BB002020120000090D72C3F45FD",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746421000000017707DF0D34B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746421000022517707DF0D34B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1DCED64B46421FE40000227DE11878C7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\454277CF91BB00005020444B95252072",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\806CFA3B118D3000702012BF524BD8E6",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9756D680AEA961647ACE0AEF927EA234",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700300001720FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82700340801820FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82820390401000FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + CleanerHelpers.GetCurrentUserSid() + @"\Products\2F76D713720958E4E91DDA4F7D56EA20",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-21-3662367673-2430949880-890509622-1001\Products\2F76D713720958E4E91DDA4F7D56EA20"
                };
                // All twelve UserData paths are passed with the LocalMachine hive, including the
                // two per-user SID paths.
                foreach (string key in userDataKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                // This log line covers the install-key, UPI2, CurrentUser, Uninstall and UserData
                // deletions of this stage.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

                // 更新进度 60%
                updateProgress?.Invoke(60);

                // 删除用户配置信息文件
                string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Both folder paths come from the current user's Explorer Shell Folders values:
                // Local AppData is the local folder and AppData is the roaming one.
                string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                DeleteDirectory(Path.Combine(localAppDataPath ?? "", @"Autodesk,_Inc\DefaultDomain_Path_mlj5zcclui3u0xli5cauzz5fihc1qoa4"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? "", @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? "", @"Autodesk\DWG TrueView 2020 - English"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? "", @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? "", @"Autodesk\Inventor 2020"));
                // These three Roaming paths repeat the last three Local subfolder names, apart
                // from Genuine Autodesk Service.
                DeleteDirectory(Path.Combine(appDataPath ?? "", @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appDataPath ?? "", @"Autodesk\DWG TrueView 2020 - English"));
                DeleteDirectory(Path.Combine(appDataPath ?? "", @"Autodesk\Inventor 2020"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                // 更新进度 70%
                updateProgress?.Invoke(70);

                // 删除程序数据残留
                DeleteDirectory(@"C:\Users\" + CleanerHelpers.GetCurrentUserName() + @"\Autodesk\Genuine Service");
                // The line before builds a profile path from C:\Users plus the current user name,
                // instead of reading it from Shell Folders. The folders from here on are fixed
                // ProgramData and Common Files paths.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.06");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor 2020");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2020");
                // These three folders are under the 64-bit Program Files\Common Files, whereas the
                // shared material folders removed earlier are under the x86 tree.
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Autodesk Robot Structural Analysis Engine 2019Q4");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2019");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability for Inventor 2020");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                // This log line marks the end of the program-data stage, after which progress
                // moves to 80.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                // 更新进度 80%
                updateProgress?.Invoke(80);

                // 删除公共文档残留
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor 2020");
                // The Public Documents folders are shared by all users, in the same way as the
                // all-users shortcuts removed earlier.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor Electrical Library 2020");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\DWG TrueView 2020 - English");
                // This is the last stage. Progress reaches 100 only when every stage before it
                // finished without throwing.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理公共文档残留");

                // 更新进度 100%
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged and the method returns normally. Callers
                // therefore cannot tell from the return that the run stopped part-way, apart from
                // progress stopping short of 100.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 Inventor 2020 异常：{ex.Message}");
            }
        }
    }
}
