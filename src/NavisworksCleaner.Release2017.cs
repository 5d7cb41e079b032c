/*
 * Removes what an installation of a 2017 product release and its companion programs leaves behind
 * on a Windows machine, inside one method of a partial cleaner class. It runs ten numbered parts
 * in a fixed order. Those parts cover install folders found through registry values, Start menu
 * folders, public desktop shortcuts, several groups of registry keys in the local machine and
 * current user hives, per-user application data, program data folders, and shared 2017 components
 * when the caller asks for them. Between parts it reports progress through an optional callback
 * and writes time-stamped messages through an optional log callback. Helpers defined elsewhere in
 * the class do the deleting, registry reading, service stopping and process killing. Exceptions
 * are caught and logged, and both the normal and the caught path end by reporting 100.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class NavisworksCleaner : ICleaner
    {
        /// <summary>
        /// Both callbacks may be null, and every call site checks them first, so the method runs
        /// silently when neither is passed. cleanSharedComponents only decides whether part ten
        /// runs; parts one to nine run on every call.
        /// </summary>
        private void CleanNavisworks2017(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // An exception thrown in parts one to nine lands in the outer catch at the end, which
            // logs it and skips every later part. Nothing is retried, so a failure early in the
            // sequence leaves the remaining files and keys in place.
            try
            {
                // Every log line uses the same prefix: the format item {0:HH:mm:ss} turns the
                // current time, e.g. 14:05:09, into "[14:05:09]" ahead of the message text.
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoDesk Navisworks 2017", DateTime.Now));
                }

                // Progress moves in fixed steps of 10 from 10 up to 80 and then jumps to 100.
                // Parts five and six report nothing, so the value stays at 50 until part seven
                // finishes.
                if (updateProgress != null)
                {
                    updateProgress.Invoke(10);
                }

                // 第一部分：删除软件安装目录
                string installLocation = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Manage x64\14.0\Location", "Path", logMessage);
                // The four install paths are read from keys that part five deletes: each
                // ...\14.0\Location subkey sits under a ...\14.0 key in part five's list. These
                // reads must therefore stay ahead of part five, or there would be nothing left to
                // read.
                DeleteDirectory(installLocation);
                
                // Each path goes straight from GetRegistryValue to DeleteDirectory, so a missing
                // value is handled however those two helpers treat a null or empty string.
                string reCap360Location = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R3.0\ProductSpecific", "InstallLocation", logMessage);
                DeleteDirectory(reCap360Location);
                
                string exportersLocation = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Exporters x64\14.0\Location", "Path", logMessage);
                DeleteDirectory(exportersLocation);
                
                string freedomLocation = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Freedom x64\14.0\Location", "Path", logMessage);
                DeleteDirectory(freedomLocation);

                // Only the main install path is reported, and only when its registry value was
                // non-empty; the other three paths are deleted without a log line of their own.
                if (!string.IsNullOrEmpty(installLocation) && logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, installLocation));
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(20);
                }

                // 第二部分：删除开始菜单残留
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Desktop App");
                // The Start menu folders are fixed paths under C:\ProgramData rather than paths
                // read from the system, so they match only when the program data folder is at that
                // location.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Navisworks Freedom 2017");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Navisworks Manage 2017");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 360");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Navisworks 2017 Exporters - 64 bit");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Navisworks Freedom 2017");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Navisworks Manage 2017");

                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(30);
                }

                // 第三部分：删除桌面残留
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2017.lnk");
                // Shortcuts are removed only from the public desktop; per-user desktop shortcuts
                // are not touched in this method.
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2017 (BIM 360).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Freedom 2017.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 360.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");

                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(40);
                }

                // 第四部分：删除主程序注册表关联
                string[] registryKeysToDelete1 = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\0E617BB000710170000090D72C3F45FD",
                    @"SOFTWARE\Classes\Installer\Products\402A125CA1C9F0B40AAE86173253DA17",
                    @"SOFTWARE\Classes\Installer\Products\91F49081FB58408058CD430BB5D60AE9",
                    @"SOFTWARE\Classes\Installer\Products\91F49081FB58BD7558CD430BB5D60AE9",
                    @"SOFTWARE\Classes\Installer\Products\9407F0F5000033011020376AADD3F76A",
                    @"SOFTWARE\Classes\Installer\Products\F1ACDA712D7F00007A8B0B202ADBEA0C",
                    @"SOFTWARE\Classes\Installer\Products\F1ACDA712D7F40807A8B0B202ADBEA0C",
                    @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4",
                    @"SOFTWARE\Classes\Installer\Products\F8DA01949BD90000D97CC3378D21164F",
                    @"SOFTWARE\Classes\Installer\Products\F8DA01949BD94080D97CC3378D21164F"
                };

                // Each entry is a whole subkey path relative to the local machine hive root,
                // deleted one key at a time.
                foreach (var key in registryKeysToDelete1)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }

                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(50);
                }

                // 第五部分：删除其他注册表信息
                string[] registryKeysToDelete2 = new string[]
                {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360\R3.0",
                    @"SOFTWARE\Autodesk\InvSvr_x64_NAVMAN_14",
                    @"SOFTWARE\Autodesk\Navisworks API Runtime\14",
                    @"SOFTWARE\Autodesk\Navisworks Exporters x64\14.0",
                    @"SOFTWARE\Autodesk\Navisworks Freedom x64\14.0",
                    @"SOFTWARE\Autodesk\Navisworks Manage x64\14.0",
                    @"SOFTWARE\Autodesk\VaultQualified 2017"
                };

                // Part five removes the vendor's own settings keys, including the 14.0 keys whose
                // Location subkeys supplied the install paths in part one.
                foreach (var key in registryKeysToDelete2)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }

                // 第六部分：删除UPI2和HKCU注册表信息
                string[] upi2Keys = new string[]
                {
                    "{0BB716E0-1700-0710-0000-097DC2F354DF}",
                    "{17ADCA1F-F7D2-0000-A7B8-B002A2BDAEC0}",
                    "{17ADCA1F-F7D2-0804-A7B8-B002A2BDAEC0}",
                    "{18094F19-85BF-0804-85DC-34B05B6DA09E}",
                    "{18094F19-85BF-57DB-85DC-34B05B6DA09E}",
                    "{4910AD8F-9DB9-0000-9DC7-3C73D81261F4}",
                    "{4910AD8F-9DB9-0804-9DC7-3C73D81261F4}",
                    "{5F0F7049-0000-1033-0102-73A6DA3D7FA6}",
                    "{C521A204-9C1A-4B0F-A0EA-68712335AD71}"
                };

                // Each braced identifier is appended to the UPI2 prefix, e.g.
                // "{C521A204-9C1A-4B0F-A0EA-68712335AD71}" becomes
                // ...\UPI2\{C521A204-9C1A-4B0F-A0EA-68712335AD71}. The same nine identifiers
                // reappear as Uninstall subkeys in part seven.
                foreach (var key in upi2Keys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + key);
                }

                string[] hkcuKeys = new string[]
                {
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360\R3.0",
                    @"SOFTWARE\Autodesk\InvSvr_x64_NAVMAN_14",
                    @"SOFTWARE\Autodesk\Navisworks Exporters x64\14.0",
                    @"SOFTWARE\Autodesk\Navisworks Freedom x64\14.0",
                    @"SOFTWARE\Autodesk\Navisworks Manage x64\14.0",
                    @"SOFTWARE\Autodesk\Rx_Navisworks Manage 2017"
                };

                // These keys go to the CurrentUser hive, so only the settings of the account
                // running the cleaner are removed; other users' profiles keep theirs.
                foreach (var key in hkcuKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, key);
                }

                // 第七部分：删除软件安装位置注册表信息
                string[] uninstallKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-1700-0710-0000-097DC2F354DF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{17ADCA1F-F7D2-0000-A7B8-B002A2BDAEC0}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{17ADCA1F-F7D2-0804-A7B8-B002A2BDAEC0}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{18094F19-85BF-0804-85DC-34B05B6DA09E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{18094F19-85BF-57DB-85DC-34B05B6DA09E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4910AD8F-9DB9-0000-9DC7-3C73D81261F4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4910AD8F-9DB9-0804-9DC7-3C73D81261F4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5F0F7049-0000-1033-0102-73A6DA3D7FA6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C521A204-9C1A-4B0F-A0EA-68712335AD71}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks 2017 Exporters - 64 bit",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks 2017 Exporters - 64 位 - 简体中文(Simplified Chinese)语言包 (SP1)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Freedom 2017",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Freedom 2017 - 简体中文(Simplified Chinese)语言包",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Manage 2017",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Manage 2017 - 简体中文(Simplified Chinese)语言包",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for Navisworks Manage 2017",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };

                // Part seven deletes uninstall entries named both by braced codes and by
                // display-style names. Some of those names contain Chinese text, which must match
                // the key names exactly.
                foreach (var key in uninstallKeys)
                {
                    // An entry containing the WOW6432Node segment is rewritten without it, e.g.
                    // SOFTWARE\WOW6432Node\X becomes SOFTWARE\X, and passed to
                    // DeleteRegistryKey32; every other entry goes to DeleteRegistryKey as written.
                    if (key.Contains("WOW6432Node\\"))
                    {
                        // 对于WOW6432Node下的键，使用32位注册表视图
                        string key32 = key.Replace("WOW6432Node\\", "");
                        DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, key32);
                    }
                    else
                    {
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                    }
                }

                // These nine keys are the S-1-5-18 UserData counterparts of part four's product
                // codes. Part four's code ending in ...DEAFD4 is absent here; its UserData key
                // appears only in part ten's list.
                string[] installerUserDataKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E617BB000710170000090D72C3F45FD",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\402A125CA1C9F0B40AAE86173253DA17",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\91F49081FB58408058CD430BB5D60AE9",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\91F49081FB58BD7558CD430BB5D60AE9",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9407F0F5000033011020376AADD3F76A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F1ACDA712D7F00007A8B0B202ADBEA0C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F1ACDA712D7F40807A8B0B202ADBEA0C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F8DA01949BD90000D97CC3378D21164F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F8DA01949BD94080D97CC3378D21164F"
                };

                foreach (var key in installerUserDataKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }

                // This message and the progress step to 60 cover parts five, six and seven
                // together.
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(60);
                }

                // 第八部分：删除软件用户配置信息文件
                string appData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string roamingAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // 停止服务和进程
                StopService("AdAppMgrSvc");
                // The service and its processes are stopped before the folders below are deleted,
                // so that files they may hold open do not stand in the way of DeleteDirectory.
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("AutodeskDesktopApp.exe");

                // 删除用户目录
                DeleteDirectory(Path.Combine(appData ?? "", "Autodesk\\Autodesk Desktop App"));
                // The ?? "" guards against a null folder value. Path.Combine throws
                // ArgumentNullException on a null argument, which would send control to the outer
                // catch and skip the rest of the cleanup. With an empty first part, Path.Combine
                // returns the second part unchanged.
                DeleteDirectory(Path.Combine(roamingAppData ?? "", "Autodesk Navisworks Manage 2017"));
                DeleteDirectory(Path.Combine(roamingAppData ?? "", "Autodesk\\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(roamingAppData ?? "", "Autodesk\\NAVMAN\\2017"));

                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(70);
                }

                // 第九部分：删除程序数据残留
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap 360");
                // Part nine mixes ProgramData folders with Program Files folders, all as fixed
                // paths on drive C. Some names end in a repeated year, such as "... 2017 2017",
                // and must match the on-disk name exactly.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.03");
                DeleteDirectory(@"C:\ProgramData\Autodesk\INVPROSA\2017");
                DeleteDirectory(@"C:\ProgramData\Autodesk\InvSvr_x64_NAVMAN_14 2017");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Navisworks Manage 2017 2017");
                DeleteDirectory(@"C:\ProgramData\Autodesk\NAVMAN\2017");
                DeleteDirectory(@"C:\Program Files\Autodesk\Navisworks 2017 64 bit Exporter Plug-ins");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Navisworks\2017");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability for Inventor OEM 2017");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");

                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                }

                // Progress stops at 80 here whether or not part ten runs; the next report is the
                // final 100.
                if (updateProgress != null)
                {
                    updateProgress.Invoke(80);
                }

                // 第十部分：清理2017共享组件（如果选择）
                if (cleanSharedComponents)
                {
                    // Part ten has its own try/catch. A failure among the shared components is
                    // logged with its own message, and control still reaches the final progress
                    // report instead of the outer catch.
                    try
                    {
                        // 停止许可服务
                        StopService("FlexNet Licensing Service 64");

                        // 删除共享组件注册表
                        string[] sharedRegistryKeys = new string[]
                        {
                            @"SOFTWARE\Autodesk\UPI2\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}",
                            @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F85EF6BE67582724BBC9B6749DDEAFD4",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}"
                        };

                        // The Classes\Installer\Products key ending in ...DEAFD4 in this list is
                        // also in part four's list. That registration is therefore removed in part
                        // four even when shared components are not selected, and here the call
                        // targets a key that has normally already been removed.
                        foreach (var key in sharedRegistryKeys)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                        }

                        // 删除Installer注册表
                        string[] installerRegistryKeys = new string[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\14DE2DE85544D94499C357C13009989B",
                            @"SOFTWARE\Classes\Installer\Products\34CBFBF32889AF349B97D2359876743B",
                            @"SOFTWARE\Classes\Installer\Products\537F9BF8C46D1994D819C4DDBAA1DBEE",
                            @"SOFTWARE\Classes\Installer\Products\E700E6BCD107DC24FAE0B49E3CC6F7C7",
                            @"SOFTWARE\Classes\Installer\Products\611CA0634DC6D7E41847824DB7508E89"
                        };

                        // The five product codes here and the five UserData keys below pair up one
                        // to one in the same order. Each code appears once under
                        // Classes\Installer\Products and once under the S-1-5-18 UserData Products
                        // tree.
                        foreach (var key in installerRegistryKeys)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                        }

                        string[] userDataRegistryKeys = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\14DE2DE85544D94499C357C13009989B",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\34CBFBF32889AF349B97D2359876743B",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\537F9BF8C46D1994D819C4DDBAA1DBEE",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E700E6BCD107DC24FAE0B49E3CC6F7C7",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\611CA0634DC6D7E41847824DB7508E89"
                        };

                        foreach (var key in userDataRegistryKeys)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                        }

                        // 删除材质组件WOW6432Node注册表
                        string[] materialWowKeys = new string[]
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8FB9F735-D64C-4991-8D91-4CDDAB1ABDEE}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8ED2ED41-4455-449D-993C-751C039089B9}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3FBFBC43-9882-43FA-B979-2D53896747B3}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{CB6E007E-701D-42CD-AF0E-4BE9C36C7F7C}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{360AC116-6CD4-4E7D-8174-28D47B05E898}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2017",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2017",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2017",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2017",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2017"
                        };

                        // These paths keep their WOW6432Node segment and go to DeleteRegistryKey
                        // as written, not through the rewrite-and-DeleteRegistryKey32 routing used
                        // in part seven.
                        foreach (var key in materialWowKeys)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                        }

                        // 删除材质文件
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2017");
                        // The texture folders sit under the x86 Common Files tree beside the 2017
                        // materials folder deleted just before; all five are fixed paths.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017AILBase");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Medium");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Low");

                        // This is logged only when the whole block finished without an exception;
                        // otherwise the catch below logs the exception message instead.
                        if (logMessage != null)
                        {
                            logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理 2017 共享组件", DateTime.Now));
                        }
                    }
                    catch (Exception ex)
                    {
                        if (logMessage != null)
                        {
                            logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                        }
                    }
                }

                // This is reached after part nine, and after part ten whether it completed or
                // failed, so the normal path ends at 100.
                if (updateProgress != null)
                {
                    updateProgress.Invoke(100);
                }
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, so the last part-completion message written before
                // this one is what shows how far the cleanup got.
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 清理 Navisworks 2017 异常：{1}", DateTime.Now, ex.Message));
                }

                // Progress is set to 100 even after a failure, so the progress value cannot tell a
                // completed run from an aborted one; only the log message distinguishes them.
                if (updateProgress != null)
                {
                    updateProgress.Invoke(100);
                }
            }
        }
    }
}
