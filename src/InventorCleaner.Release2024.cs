/*
 * Removes a 2024 release from the machine: running processes, a service, Windows Installer and
 * uninstall registry keys, product registry keys, program, shared, per-user and public-document
 * folders, and shortcuts. CleanInventor2024 runs these steps in a fixed order. When asked, it
 * first runs a shared-component pass that also stops the access and licensing services. It relies
 * on the class's StopService, KillProcess, DeleteRegistryKey, DeleteDirectory, DeleteFile and
 * GetRegistryValue helpers. It reports through two optional callbacks, one taking a progress
 * percentage and one taking timestamped log text. Install folders are read from registry values
 * before the loops that delete the keys holding them, so that order must be kept.
 */
using System;
using Microsoft.Win32;
using Norreren;

namespace Norreren
{
    public partial class InventorCleaner : ICleaner
    {
        /// <summary>
        /// Either delegate may be null, because every call is guarded; passing null just silences
        /// progress or logging. When cleanSharedComponents is false the shared pass is skipped
        /// entirely and only the release-specific steps run. Progress is reported as 10, 20, 30,
        /// 40, 60, 70, 80 and finally 100.
        /// </summary>
        private void CleanInventor2024(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // An exception from any step outside the shared pass lands in the final catch. That
            // catch logs it and skips every later step, so progress stays at the last value
            // reported.
            try
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk Inventor 2024");
                if (updateProgress != null)
                    updateProgress(10);

                // This block has its own try, so a failure anywhere in the shared pass is logged
                // there and the release-specific cleanup below still runs.
                if (cleanSharedComponents)
                    {
                        if (logMessage != null)
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2024版本共享组件");
                        // Services and processes are stopped before any keys or folders are
                        // touched, so those programs are no longer running when their files are
                        // deleted further down.
                        try
                        {
                            // 停止Autodesk Access Service Host服务
                            StopService("Autodesk Access Service Host");
                            
                            // 停止ADPClientService进程
                            KillProcess("ADPClientService.exe");
                            
                            // 终止所有Autodesk Access相关进程
                            KillProcess("AdskAccessCore.exe");
                            KillProcess("AdskAccessUIHost.exe");
                            KillProcess("AdskAccessServiceHost.exe");
                            KillProcess("AdskAccessService.exe");
                            KillProcess("AdskIdentityManager.exe");
                            KillProcess("AdSSO.exe");
                                
                            // 清理安装项目注册表
                            string[] installerPaths = new string[]
                            {
                                @"SOFTWARE\Classes\Installer\Products\8DC7878E570370F4CB88E4A41AD7D7A9",
                                @"SOFTWARE\Classes\Installer\Products\15546C8F628A58146999AF3C67167ABE",
                                @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C",
                                @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A",
                                @"SOFTWARE\Classes\Installer\Products\73C5822B0CF5A5447A0DF7334118DD65",
                                @"SOFTWARE\Classes\Installer\Products\7FBBDB4ED7F49F4428C53916102838A5",
                                @"SOFTWARE\Classes\Installer\Products\92C8B214CB1F19730AAB94A0050277AF",
                                @"SOFTWARE\Classes\Installer\Products\C965DBD9BC82F0A45839E8917B2CCAA6",
                                @"SOFTWARE\Classes\Installer\Products\FEE98B82701700001830FCF3A3907BD7"
                            };
                            
                            // Each path is relative to HKEY_LOCAL_MACHINE and is handed to
                            // DeleteRegistryKey one at a time, in list order.
                            foreach (string path in installerPaths)
                            {
                                DeleteRegistryKey(RegistryHive.LocalMachine, path);
                            }
                                
                            // 清理注册表卸载项
                            string[] uninstallPaths = new string[]
                            {
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DF2E0F44-4EE7-3037-A2FF-C4AE1ECB23A1}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9A8BEA26-20F5-36EF-AFD0-79013EB2D08A}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E8787CD8-3075-4F07-BC88-4E4AA17D7D9A}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F8C64551-A826-4185-9699-FAC37661A7EB}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7107-0000-8103-CF3F3A09B77D}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{412B8C29-F1BC-3791-A0BA-490A502077FA}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6A358503-3AE7-35FF-BDC5-5B39F75B2E88}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2864-0001-0000-7107D70F3DB4}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2864-0001-2052-7107D70F3DB4}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9DBD569C-28CB-4A0F-8593-8E19B7C2AC6A}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B2285C37-5FC0-445A-A7D0-7F331481DD56}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B46DECD1-2864-4EF1-0000-22D71E81877C}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D29C8D32-C8E0-42A8-AA21-71A4C17B6ACD}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E4BDBBF7-4F7D-44F9-825C-93610182835A}",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E8787CD8-3075-4F07-BC88-4E4AA17D7D9A}"
                            };
                            
                            // Uninstall entries are removed under the same LocalMachine hive as
                            // the installer product keys above.
                            foreach (string path in uninstallPaths)
                            {
                                DeleteRegistryKey(RegistryHive.LocalMachine, path);
                            }
                                
                            // 清理Products注册表
                            string[] productsPaths = new string[]
                            {
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\15546C8F628A58146999AF3C67167ABE",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\078E702D7936E7147BDD27B0BF5E983A",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8DC7878E570370F4CB88E4A41AD7D7A9",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746821000000017707DF0D34B",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746821000022517707DF0D34B",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1DCED64B46821FE40000227DE11878C7",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\23D8C92D0E8C8A24AA12174A1CB7A6DC",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\73C5822B0CF5A5447A0DF7334118DD65",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7FBBDB4ED7F49F4428C53916102838A5",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\92C8B214CB1F19730AAB94A0050277AF",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C965DBD9BC82F0A45839E8917B2CCAA6",
                                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701700001830FCF3A3907BD7"
                            };
                            
                            // The same product key names recur under the LocalSystem account's
                            // (S-1-5-18) installer user-data tree. This loop clears that copy as
                            // well.
                            foreach (string path in productsPaths)
                            {
                                DeleteRegistryKey(RegistryHive.LocalMachine, path);
                            }
                            
                            // 删除共享组件安装目录
                            string[] sharedPathsToDelete = new string[]
                            {
                                @"C:\ProgramData\Autodesk\AdSSO",
                                @"C:\Program Files\Autodesk\Autodesk AdSSO",
                                @"C:\Program Files\Autodesk\AdODIS",
                                @"C:\Program Files\Autodesk\AdskIdentityManager",
                                @"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK",
                                @"C:\ProgramData\Autodesk\ODIS",
                                @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access"
                            };
                            
                            // These folders are deleted only after the processes above have been
                            // ended and the related registry keys removed.
                            foreach (string path in sharedPathsToDelete)
                            {
                                DeleteDirectory(path);
                            }
                            
                            // 清理ODIS注册表
                            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");

                            // 停止AdskLicensingService服务
                            StopService("AdskLicensingService");
                            
                            // 终止许可代理进程
                            KillProcess("AdskLicensingAgent.exe");
                            
                            // 删除许可服务目录
                            DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                            // This runs after the licensing service was stopped and its agent
                            // process ended just above, so nothing from that service is still
                            // running when its folders go.
                            DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                            
                            // This is reached only if every shared step returned without throwing.
                            // Otherwise the catch below logs the exception message instead and
                            // this line is skipped.
                            if (logMessage != null)
                                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理 2024 共享组件");
                        }
                        catch (Exception ex)
                        {
                            // The remaining shared steps after the failing one are skipped. Only
                            // ex.Message is logged, not the stack trace.
                            if (logMessage != null)
                                logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                        }
                    }
                
                // 软件安装位置，从注册表读取
                string installLocation2024 = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor\RegistryVersion28.0", "InstallLocation", logMessage);
                
                // 停止所有相关进程
                KillProcess("ADPClientService.exe");
                // These processes are ended before the install folders below are deleted.
                KillProcess("GenuineService.exe");
                
                // 删除软件安装目录
                DeleteDirectory(installLocation2024);
                // This location and the one on the next line, like installLocation2024 above, are
                // read before the loop further down deletes the RegistryVersion28.0,
                // DesktopContent2024 and R22 keys. Moving these reads after that loop would leave
                // GetRegistryValue nothing to read.
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DWG TrueView\R22\dwgviewr-7128:409", "Location", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DesktopContent2024", "InstallLocation", logMessage));
                // If installLocation2024 is null, the message shows an empty path, because
                // interpolating null yields an empty string.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installLocation2024}");
                
                if (updateProgress != null)
                    updateProgress(20);

                // 删除开始菜单和桌面图标
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Inventor 2024");
                // Start-menu folders go through DeleteDirectory, while single shortcut .lnk files
                // go through DeleteFile.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\DWG TrueView 2024 - English");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\DWG TrueView 2024 - English.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Inventor Professional 2024.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\DWG TrueView 2024 - English.lnk");
                // One message covers all five shortcut removals above, whatever each individual
                // call did.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单和桌面图标");

                if (updateProgress != null)
                    updateProgress(30);

                // 清理主程序注册表关联信息
                string[] mainProgramPathsToDelete = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\8DC7878E570370F4CB88E4A41AD7D7A9",
                    @"SOFTWARE\Classes\Installer\Products\195DD4F746821000000017707DF0D34B",
                    @"SOFTWARE\Classes\Installer\Products\195DD4F746821000022517707DF0D34B",
                    @"SOFTWARE\Classes\Installer\Products\1DCED64B46821FE40000227DE11878C7",
                    @"SOFTWARE\Classes\Installer\Products\23D8C92D0E8C8A24AA12174A1CB7A6DC",
                    @"SOFTWARE\Classes\Installer\Products\15546C8F628A58146999AF3C67167ABE",
                    @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Classes\Installer\Products\73C5822B0CF5A5447A0DF7334118DD65",
                    @"SOFTWARE\Classes\Installer\Products\7FBBDB4ED7F49F4428C53916102838A5",
                    @"SOFTWARE\Classes\Installer\Products\92C8B214CB1F19730AAB94A0050277AF",
                    @"SOFTWARE\Classes\Installer\Products\C965DBD9BC82F0A45839E8917B2CCAA6",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82701700001830FCF3A3907BD7"
                };

                // This list repeats several Installer\Products keys from the shared list and adds
                // four more. Those keys are therefore removed even when cleanSharedComponents is
                // false; with the flag set, they are simply processed a second time.
                foreach (string path in mainProgramPathsToDelete)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

                // Progress jumps from 40 straight to 60 once the product keys below are also
                // cleared.
                if (updateProgress != null)
                    updateProgress(40);

                // 清理安装位置注册表
                string[] productPathsToDelete = new string[]
                {
                    @"SOFTWARE\Autodesk\CatalogBrowserAddin2024",
                    @"SOFTWARE\Autodesk\DesktopContent2024",
                    @"SOFTWARE\Autodesk\DWG TrueView\R22",
                    @"SOFTWARE\Autodesk\Extensions\2024",
                    @"SOFTWARE\Autodesk\Inventor\RegistryVersion28.0",
                    @"SOFTWARE\Autodesk\Inventor Read-only Mode\RegistryVersion28.0",
                    @"SOFTWARE\Autodesk\ObjectDBX\R24.3",
                    @"SOFTWARE\Autodesk\Structural\RSA Engine\37.0"
                };

                // These deletions remove the RegistryVersion28.0, DesktopContent2024 and R22 keys
                // whose values were read at the start of the method. That is why those reads had
                // to come first.
                foreach (string path in productPathsToDelete)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                // Only the braced identifiers are listed here; the loop below prefixes each one
                // with the UPI2 key path.
                string[] upiKeys = new string[]
                {
                    "{D059FDA0-6D12-30A4-AFA1-01A78A4D9660}",
                    "{7E7F7A9D-A52D-36F4-9462-40DEA1271EC6}",
                    "{10A26EAC-0F3C-3A28-89B6-DCEC2D281764}",
                    "{2B08BBA6-5FFB-4A41-87E8-9EB214778476}",
                    "{4BBCA487-D9BD-4AC5-9212-FF21173E39D5}",
                    "{4C578A2D-760A-4F7B-BCDC-3175A6EAC7F2}",
                    "{5752D348-EB45-4BF3-9682-1D13270DB864}",
                    "{7C73D8D7-D3E2-4E7C-B506-7B3596130867}",
                    "{928A7A5B-2EF5-4011-9135-4B357F2E9323}",
                    "{71B5B9C4-BA45-49A0-9BA0-3BE298FCF45B}",
                    "{73A22A5D-B2CD-446C-A3FF-0500C6860E53}",
                    "{7B8611A5-1AAA-3E82-A2E4-3E28EF761B2F}",
                    "{A84CE10B-20C3-4CF8-B27C-EB660BF9F5A3}",
                    "{B6457ED6-5B90-3E10-B8B6-D2C3CA009C62}",
                    "{C971D5BF-9A38-49AE-8B72-D173005639E3}",
                    "{D3760687-233A-3F71-B822-1689E819AEDB}",
                    "{D7DB73A3-D408-3416-8920-701DBF1E4341}",
                    "{E7D54E4A-B94E-4291-AC94-90A4FB001F92}"
                };
                foreach (string upiKey in upiKeys)
                {
                    // For example, "{D059FDA0-6D12-30A4-AFA1-01A78A4D9660}" becomes
                    // SOFTWARE\Autodesk\UPI2\{D059FDA0-6D12-30A4-AFA1-01A78A4D9660} under
                    // HKEY_LOCAL_MACHINE.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + upiKey);
                }

                // 清理 HKCU 的注册表
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor\RegistryVersion28.0");
                // These two keys live under HKEY_CURRENT_USER, so they are cleared only for the
                // account this process runs as, not for other users on the machine.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Electrical Catalog Browser 2024");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                
                if (updateProgress != null)
                    updateProgress(60);

                // 清理本地配置文件
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", 
                    "Local AppData", logMessage);
                // Both folder roots come from the current user's Shell Folders values rather than
                // fixed paths, so they follow wherever that user's profile actually lives.
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", 
                    "AppData", logMessage);

                // The ?? "" keeps Path.Combine from throwing on a null root. With an empty root,
                // Path.Combine returns just the second argument, such as "Autodesk\Inventor 2024".
                DeleteDirectory(System.IO.Path.Combine(localAppData ?? "", @"Autodesk,_Inc\DefaultDomain_Path_vbbeyiqpi5hqdqynmn1ttkq55gzfg1az"));
                DeleteDirectory(System.IO.Path.Combine(localAppData ?? "", @"Autodesk\DWG TrueView 2024 - English"));
                DeleteDirectory(System.IO.Path.Combine(localAppData ?? "", @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(System.IO.Path.Combine(localAppData ?? "", @"Autodesk\Inventor 2024"));
                // The last two deletions use the AppData root instead of Local AppData, clearing
                // the same product folders in the user's other profile data folder.
                DeleteDirectory(System.IO.Path.Combine(appData ?? "", @"Autodesk\DWG TrueView 2024 - English"));
                DeleteDirectory(System.IO.Path.Combine(appData ?? "", @"Autodesk\Inventor 2024"));

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                if (updateProgress != null)
                    updateProgress(70);

                // 清理程序数据文件
                string[] programDataPathsToDelete = new string[]
                {
                    @"C:\ProgramData\Autodesk\DWG TrueView 2024 - English",
                    @"C:\ProgramData\Autodesk\Genuine Autodesk Service",
                    @"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.10",
                    @"C:\ProgramData\Autodesk\Inventor 2024",
                    @"C:\ProgramData\Autodesk\Revit Interoperability 2024",
                    @"C:\ProgramData\Autodesk\Revit Steel Connections 2024",
                    @"C:\Program Files\Autodesk\Genuine Service",
                    @"C:\Program Files\Common Files\Autodesk Shared\Autodesk Robot Structural Analysis Engine 2024",
                    @"C:\Program Files\Common Files\Autodesk Shared\Extensions 2024",
                    @"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2024",
                    @"C:\Program Files\Common Files\Autodesk Shared\Revit Schemas 2024",
                    @"C:\Program Files (x86)\Autodesk\Autodesk Desktop App"
                };

                // The list mixes ProgramData folders with Program Files and Common Files folders.
                // Each entry is a fixed absolute path passed straight to DeleteDirectory.
                foreach (string path in programDataPathsToDelete)
                {
                    DeleteDirectory(path);
                }

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                if (updateProgress != null)
                    updateProgress(80);
 
                // 清理公共文档
                string[] publicDocsPathsToDelete = new string[]
                {
                    @"C:\Users\Public\Documents\Autodesk\Inventor 2024",
                    @"C:\Users\Public\Documents\Autodesk\Inventor Electrical Library 2024",
                    @"C:\Users\Public\Documents\Autodesk\DWG TrueView 2024 - English"
                };

                // These folders sit under the public documents tree shared by all users, so
                // removing them affects every account on the machine.
                foreach (string path in publicDocsPathsToDelete)
                {
                    DeleteDirectory(path);
                }

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理公共文档残留");

                // Progress reaches 100 only if no step above threw.
                if (updateProgress != null)
                    updateProgress(100);
            }
            catch (Exception ex)
            {
                // Steps after the failing one are skipped, and the method returns normally without
                // rethrowing. Callers learn of the failure only through this log line.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Inventor 2024 异常：{ex.Message}");
            }
        }
    }
}
