/*
 * Removes a Navisworks 2015 installation and related Autodesk components from the machine, as one
 * part of the partial NavisworksCleaner class, reporting to the caller through two optional
 * callbacks. CleanNavisworks2015 runs a fixed sequence of stages. It first deletes install folders
 * whose paths it reads from LocalMachine registry values, then Start Menu and public desktop
 * entries. Next it removes Windows Installer and Uninstall registry keys in LocalMachine and
 * CurrentUser, then per-user AppData folders and ProgramData and Program Files leftovers, and
 * finally, if asked, the shared material-library components. Each stage ends with a timestamped
 * log line and a progress value that rises from 10 to 100. All filesystem, registry and process
 * work goes through helper methods of the partial class, and exceptions that reach the method's
 * catch blocks are logged rather than rethrown.
 */
using System;
using System.IO;

namespace Norreren
{
    public partial class NavisworksCleaner : ICleaner
    {
        #region 2015版清理逻辑
        /// <summary>
        /// Either callback may be null, because every call uses ?. and a missing callback just
        /// skips logging or progress. cleanSharedComponents only controls the final Materials
        /// section; when it is false, progress goes straight from 80 to 100.
        /// </summary>
        private void CleanNavisworks2015(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer try turns any exception from the stages below into one log line and a
            // progress of 100, and the steps after the throwing call do not run. For example, a
            // throw while deleting Start Menu folders leaves every registry key in place.
            try
            {
                // Every log line starts with a 24-hour HH:mm:ss timestamp from the local clock,
                // such as [14:05:09].
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk Navisworks 2015");
                updateProgress?.Invoke(10);

                // 获取软件安装位置
                string installDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                    "SOFTWARE\\Autodesk\\Navisworks Manage x64\\12.0\\Location",
                    "Path",
                    logMessage);

                // 删除软件安装目录
                DeleteDirectory(installDir);
                // The ReCap, Exporters and Freedom locations are looked up and deleted in one
                // expression each. Unlike installDir, their paths are not kept in a variable, so
                // they never appear in the log.
                DeleteDirectory(GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                    "SOFTWARE\\Autodesk\\Autodesk ReCap\\R1.0\\ProductSpecific",
                    "InstallLocation",
                    logMessage));
                DeleteDirectory(GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                    "SOFTWARE\\Autodesk\\Navisworks Exporters x64\\12.0\\Location",
                    "Path",
                    logMessage));
                DeleteDirectory(GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                    "SOFTWARE\\Autodesk\\Navisworks Freedom x64\\12.0\\Location",
                    "Path",
                    logMessage));
                // Only the Manage path is reported, and only when its lookup returned non-empty
                // text. The message depends on the lookup result, not on any result from the four
                // DeleteDirectory calls above.
                if (!string.IsNullOrEmpty(installDir))
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installDir}");
                updateProgress?.Invoke(20);

                // 清理开始菜单
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                // These Start Menu folders are removed by fixed paths under the all-users Start
                // Menu on drive C:, not by paths read from the registry.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Navisworks 2015 Exporters - 64 bit");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Navisworks Freedom 2015");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Navisworks Manage 2015");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                updateProgress?.Invoke(30);

                // 清理桌面图标
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2015.lnk");
                // Shortcuts are removed from the Public desktop, the one shared by all accounts.
                // Each is a single .lnk file, which is why DeleteFile is used here instead of
                // DeleteDirectory.
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Freedom 2015.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                updateProgress?.Invoke(40);

                // 清理注册表(本地机器)
                string[] localKeys = new string[]
                {
                    "SOFTWARE\\Classes\\Installer\\Products\\08D2607242CD0A34881FCF6F9D54CDAC",
                    "SOFTWARE\\Classes\\Installer\\Products\\0E617BB000510170000090D72C3F45FD",
                    "SOFTWARE\\Classes\\Installer\\Products\\2F3ABA1300003301102011D134183577",
                    "SOFTWARE\\Classes\\Installer\\Products\\35B2D3180032000068C6959FCB722A53",
                    "SOFTWARE\\Classes\\Installer\\Products\\35B2D3180032408068C6959FCB722A53",
                    "SOFTWARE\\Classes\\Installer\\Products\\4A67027A7E197814F9D4882BD9757A47",
                    "SOFTWARE\\Classes\\Installer\\Products\\4D31CE0D51690000793C9A5D5C2C055E",
                    "SOFTWARE\\Classes\\Installer\\Products\\4D31CE0D51694080793C9A5D5C2C055E",
                    "SOFTWARE\\Classes\\Installer\\Products\\5A39E54666832554681FB8746DCBB772",
                    "SOFTWARE\\Classes\\Installer\\Products\\9552F7B896F9170419118A4F3FDE5BC8",
                    "SOFTWARE\\Classes\\Installer\\Products\\BA545B7E868B3314B9BFB57F7C2FD1C1",
                    "SOFTWARE\\Classes\\Installer\\Products\\BE64578FCE72E4F409366FDB8E8F225A",
                    "SOFTWARE\\Classes\\Installer\\Products\\D6E8861ACE7545341AE6B4832EC64D9E",
                    "SOFTWARE\\Classes\\Installer\\Products\\E2A4525C82B113E528A5B676B2734413",
                    "SOFTWARE\\Classes\\Installer\\Products\\E2A4525C82B1408028A5B676B2734413"
                };
                // The 15 codes in localKeys under Classes\Installer\Products are repeated one for
                // one, in the same order, in userDataKeys further down under the S-1-5-18 UserData
                // branch. Editing one list without the other leaves the two installer records out
                // of step.
                foreach (var key in localKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                updateProgress?.Invoke(50);

                // 清理软件注册表
                string[] localMachineKeys = new string[]
                {
                    "SOFTWARE\\Autodesk\\Autodesk ReCap\\R1.0",
                    "SOFTWARE\\Autodesk\\InvSvr_x64_NAVMAN_12",
                    "SOFTWARE\\Autodesk\\Navisworks API Runtime\\12",
                    "SOFTWARE\\Autodesk\\Navisworks Exporters x64\\12.0",
                    "SOFTWARE\\Autodesk\\Navisworks Freedom x64\\12.0",
                    "SOFTWARE\\Autodesk\\Navisworks Manage x64\\12.0",
                    "SOFTWARE\\Autodesk\\VaultQualified 2015"
                };
                // Most of these Autodesk keys also appear in currentUserKeys, but there they are
                // in a different hive. Navisworks API Runtime and VaultQualified 2015 are deleted
                // only here, in LocalMachine.
                foreach (var key in localMachineKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }

                // The CurrentUser hive covers only the account the process runs under.
                // Rx_Navisworks Manage 2015 appears only in this list.
                string[] currentUserKeys = new string[]
                {
                    "SOFTWARE\\Autodesk\\Autodesk ReCap\\R1.0",
                    "SOFTWARE\\Autodesk\\InvSvr_x64_NAVMAN_12",
                    "SOFTWARE\\Autodesk\\Navisworks Exporters x64\\12.0",
                    "SOFTWARE\\Autodesk\\Navisworks Freedom x64\\12.0",
                    "SOFTWARE\\Autodesk\\Navisworks Manage x64\\12.0",
                    "SOFTWARE\\Autodesk\\Rx_Navisworks Manage 2015\\2015"
                };
                foreach (var key in currentUserKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, key);
                }

                // 清理卸载信息(双位置)
                string[] uninstallKeys = new string[]
                {
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{0BB716E0-1500-0710-0000-097DC2F354DF}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{27062D80-DC24-43A0-88F1-FCF6D945DCCA}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{31ABA3F2-0000-1033-0102-111D43815377}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{645E93A5-3866-4552-86F1-8B47D6BC7B27}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{66A7710B-E19A-41B5-AF41-3097F7B4AA83}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{813D2B53-2300-0000-866C-59F9BC27A235}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{813D2B53-2300-0804-866C-59F9BC27A235}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8B7F2559-9F69-4071-9111-A8F4F3EDB58C}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{A1688E6D-57EC-4354-A16E-4B38E26CD4E9}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{A72076A4-91E7-4187-9F4D-88B29D57A774}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{C5254A2E-1B28-0804-825A-6B672B374431}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{C5254A2E-1B28-5E31-825A-6B672B374431}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{D0EC13D4-9615-0000-97C3-A9D5C5C250E5}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{D0EC13D4-9615-0804-97C3-A9D5C5C250E5}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{E7B545AB-B868-4133-9BFB-5BF7C7F21D1C}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{F87546EB-27EC-4F4E-9063-F6BDE8F822A5}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk BIM 360 Navisworks Manage 2015 Add-in 64 bit",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Navisworks 2015 Exporters - 64 bit",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Navisworks 2015 Exporters 64 位语言包 - 简体中文 (Simplified Chinese)",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Navisworks Freedom 2015",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Navisworks Freedom 2015 语言包 - 简体中文 (Simplified Chinese)",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Navisworks Manage 2015",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Navisworks Manage 2015 语言包 - 简体中文 (Simplified Chinese)",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk ReCap",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Revit Interoperability for Navisworks Manage 2015",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Application Manager"
                };
                
                // The 26 Uninstall entries are 16 brace-GUID keys and 10 named keys. A key
                // containing WOW6432Node\ has that segment removed and goes to DeleteRegistryKey32
                // instead. For example, SOFTWARE\WOW6432Node\Microsoft\... would reach the helper
                // as SOFTWARE\Microsoft\...; every other key goes to DeleteRegistryKey unchanged.
                foreach (var key in uninstallKeys)
                {
                    if (key.Contains("WOW6432Node\\"))
                    {
                        string keyNoWow = key.Replace("WOW6432Node\\", "");
                        DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, keyNoWow);
                    }
                    else
                    {
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                    }
                }

                // S-1-5-18 is the well-known LocalSystem SID, under whose UserData branch Windows
                // Installer records per-machine products.
                string[] userDataKeys = new string[]
                {
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\08D2607242CD0A34881FCF6F9D54CDAC",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\0E617BB000510170000090D72C3F45FD",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\2F3ABA1300003301102011D134183577",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\35B2D3180032000068C6959FCB722A53",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\35B2D3180032408068C6959FCB722A53",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\4A67027A7E197814F9D4882BD9757A47",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\4D31CE0D51690000793C9A5D5C2C055E",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\4D31CE0D51694080793C9A5D5C2C055E",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\5A39E54666832554681FB8746DCBB772",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\9552F7B896F9170419118A4F3FDE5BC8",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\BA545B7E868B3314B9BFB57F7C2FD1C1",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\BE64578FCE72E4F409366FDB8E8F225A",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\D6E8861ACE7545341AE6B4832EC64D9E",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\E2A4525C82B113E528A5B676B2734413",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\E2A4525C82B1408028A5B676B2734413"
                };
                foreach (var key in userDataKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }
                // This single log line and the progress value of 60 cover the Uninstall stage and
                // the UserData stage together.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                updateProgress?.Invoke(60);

                // 清理用户配置文件
                string userAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders",
                    "AppData",
                    logMessage);

                // This runs before the AppData folder deletions that follow. On Windows, files
                // that a running process holds open generally cannot be deleted.
                KillProcess("AdAppMgr.exe");

                // The ?? "" guard keeps null out of Path.Combine, which throws
                // ArgumentNullException when given null. With "" the result is just the second
                // segment, so a failed lookup yields "Autodesk\.AdskAppManager".
                DeleteDirectory(Path.Combine(GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders",
                    "Local AppData",
                    logMessage) ?? "", "Autodesk\\.AdskAppManager"));
                // The same ?? "" fallback applies here. A null userAppData gives the bare relative
                // path "Autodesk Navisworks Manage 2015".
                DeleteDirectory(Path.Combine(userAppData ?? "", "Autodesk Navisworks Manage 2015"));
                DeleteDirectory(Path.Combine(userAppData ?? "", "Autodesk\\NAVMAN\\2015"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                updateProgress?.Invoke(70);

                // ProgramData and Program Files leftovers are deleted by fixed paths on drive C:.
                // The two AppManager folders cover both the 64-bit Common Files tree and the (x86)
                // Common Files tree.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.01");
                DeleteDirectory(@"C:\ProgramData\Autodesk\InvSvr_x64_NAVMAN_12 2015");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Navisworks Manage 2015 2015");
                DeleteDirectory(@"C:\ProgramData\Autodesk\NAVMAN\2015");
                DeleteDirectory(@"C:\Program Files\Autodesk\Navisworks 2015 64 bit Exporter Plug-ins");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\AppManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Navisworks\2015");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability for Inventor OEM 2015");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                updateProgress?.Invoke(80);

                // 清理共享组件
                if (cleanSharedComponents)
                {
                    // The inner try keeps a shared-component failure away from the outer catch.
                    // The failure is logged with its own message, and progress still goes on to
                    // 100 below.
                    try
                    {
                        // These 4 Installer Products keys, the 8 Uninstall keys and the 4 UserData
                        // keys are removed only when cleanSharedComponents is true. The named
                        // Uninstall entries refer to the 2015 Material Library and its image
                        // libraries.
                        string[] sharedProductKeys = new string[]
                        {
                            "SOFTWARE\\Classes\\Installer\\Products\\5369CBF465CA8734F8ED4C3DDE706218",
                            "SOFTWARE\\Classes\\Installer\\Products\\9D6646F9CFE601A49B137CD2A1F37136",
                            "SOFTWARE\\Classes\\Installer\\Products\\B07F2EBA49D89E44AA400FBD5360D326",
                            "SOFTWARE\\Classes\\Installer\\Products\\F337F724C6D4CB543942BE4713403C12"
                        };
                        
                        string[] sharedUninstallKeys = new string[]
                        {
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{4FBC9635-AC56-4378-8FDE-C4D3ED072681}",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{427F733F-4D6C-45BC-9324-EB743104C321}",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{9F6466D9-6EFC-4A10-B931-C72D1A3F1763}",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{ABE2F70B-8D94-44E9-AA04-F0DB35063D62}",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library Low Resolution Image Library 2015",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library 2015",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library Base Resolution Image Library 2015",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library Medium Resolution Image Library 2015"
                        };
                        
                        string[] sharedUserDataKeys = new string[]
                        {
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\5369CBF465CA8734F8ED4C3DDE706218",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\9D6646F9CFE601A49B137CD2A1F37136",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\B07F2EBA49D89E44AA400FBD5360D326",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\F337F724C6D4CB543942BE4713403C12"
                        };

                        foreach (var key in sharedProductKeys)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                        }

                        // This uses the same WOW6432Node rule as the main Uninstall loop. Entries
                        // without that segment go to DeleteRegistryKey as they are.
                        foreach (var key in sharedUninstallKeys)
                        {
                            if (key.Contains("WOW6432Node\\"))
                            {
                                string keyNoWow = key.Replace("WOW6432Node\\", "");
                                DeleteRegistryKey32(Microsoft.Win32.RegistryHive.LocalMachine, keyNoWow);
                            }
                            else
                            {
                                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                            }
                        }

                        // Keep these codes matched with sharedProductKeys.
                        foreach (var key in sharedUserDataKeys)
                        {
                            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                        }

                        // The folders are deleted after all the shared registry keys. If a
                        // deletion here throws, the keys already removed stay removed and the
                        // success log line below is skipped.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2015");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2015Base");
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理 2015 共享组件");
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged, without the exception type or stack trace.
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }

                // This is reached on success and also after a logged shared-component failure. The
                // values reported over a full run are 10 through 80 in steps of 10, then 100; 90
                // is never reported.
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 Navisworks 2015 异常：{ex.Message}");
                // Progress is set to 100 on failure as well, so the caller sees the same final
                // value whether the method succeeded or failed.
                updateProgress?.Invoke(100);
            }
        }
        #endregion
    }
}
