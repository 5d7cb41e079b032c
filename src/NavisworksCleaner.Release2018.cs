/*
 * Removes what a Navisworks 2018 installation leaves on a Windows machine, as one method of the
 * partial NavisworksCleaner class. CleanNavisworks2018 works in a fixed order. It first deletes
 * install folders whose paths it reads from registry values, then fixed Start menu folders and
 * public desktop shortcuts, then several lists of HKLM and HKCU keys. Next it stops the desktop
 * app service and processes before deleting per-user folders, and then deletes program data
 * folders. A last stage runs only when cleanSharedComponents is true and has its own try/catch.
 * Removal goes through the class helpers GetRegistryValue, DeleteDirectory, DeleteFile,
 * DeleteRegistryKey, StopService and KillProcess, and progress and log lines go out through the
 * updateProgress and logMessage callbacks, each checked for null before use.
 */
using System;
using System.IO;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// Navisworks软件专用清理器
    /// 清理Navisworks软件安装残留
    /// </summary>
    public partial class NavisworksCleaner : ICleaner
    {
        /// <summary>
        /// 清理 Navisworks 2018（注册表/目录/服务/文件）
        /// </summary>
        private void CleanNavisworks2018(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Any exception that escapes a helper ends the whole run at that point, and the later
            // steps are skipped. The catch below still reports 100 so the progress display always
            // finishes.
            try
            {
                // Every message starts with the local time in 24-hour form, for example
                // "[14:05:09] ".
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 本次清理版本号：AutoDesk Navisworks 2018");

                // Progress steps through 10, 20 … 80 and then jumps to 100; no step reports 90.
                if (updateProgress != null) updateProgress(10);

                // 安装目录（从注册表获取后删除）
                var navisworksPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Manage x64\15.0\Location", "Path", logMessage);
                // These paths must be read here, before the vendor keys are deleted further down,
                // because that step removes the same Location and ProductSpecific keys; moved
                // later, each lookup would find nothing to delete.
                DeleteDirectory(navisworksPath);
                // The ReCap folder comes from the InstallLocation value under
                // R4.0\ProductSpecific, whereas each Navisworks product keeps its folder in the
                // Path value under its Location key.
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R4.0\ProductSpecific", "InstallLocation", logMessage));
                // The Exporters and Freedom lookups pass their result straight to DeleteDirectory
                // without keeping it, so neither gets a log line of its own.
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Exporters x64\15.0\Location", "Path", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Freedom x64\15.0\Location", "Path", logMessage));
                // The message depends only on whether a path was read, so nothing is logged when
                // the Manage Location key is missing or empty.
                if (!string.IsNullOrEmpty(navisworksPath) && logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已删除软件安装目录：" + navisworksPath);

                // Progress 20 is sent whether or not any of the four lookups returned a path.
                if (updateProgress != null) updateProgress(20);

                // 开始菜单快捷方式
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                // These Start menu folders are fixed paths under C:\ProgramData; nothing here
                // reads the common Programs location from the registry.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Navisworks 2018 Exporters - 64 bit");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Navisworks Freedom 2018");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Navisworks Manage 2018");
                // The ReCap folder sits directly under Programs, while the other four sit under
                // Programs\Autodesk.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                // This line is written after all five deletions, without checking which folders
                // were present.
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理开始菜单相关信息");

                if (updateProgress != null) updateProgress(30);

                // 桌面快捷方式
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2018.lnk");
                // Both the plain and the "(BIM 360)" Manage 2018 shortcut names are listed, so
                // either one is removed if present.
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2018 (BIM 360).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Freedom 2018.lnk");
                // The ReCap and desktop app shortcuts are removed together with the Navisworks
                // ones, matching the ReCap and desktop app folders removed from the Start menu
                // above.
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                // As with the Start menu, the message does not depend on which shortcut files
                // existed.
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理桌面软件关联图标");

                // Progress 40 marks the start of the registry stage, which runs until progress 60
                // and covers five key lists.
                if (updateProgress != null) updateProgress(40);

                // 产品注册表键
                string[] installerKeys = {
                    @"SOFTWARE\Classes\Installer\Products\0E617BB000810170000090D72C3F45FD",
                    @"SOFTWARE\Classes\Installer\Products\48C72DE60000330110204DADFECF322C",
                    @"SOFTWARE\Classes\Installer\Products\7437DD6B89F10F447A97AA85199A9FCD",
                    @"SOFTWARE\Classes\Installer\Products\B2FDBDCEE3CD00005A5F0F3B67BCB6A4",
                    @"SOFTWARE\Classes\Installer\Products\B2FDBDCEE3CD40805A5F0F3B67BCB6A4",
                    @"SOFTWARE\Classes\Installer\Products\CDC46CD50C554080FA1E8429EB1C462D",
                    @"SOFTWARE\Classes\Installer\Products\CDC46CD50C55B295FA1E8429EB1C462D",
                    @"SOFTWARE\Classes\Installer\Products\DBC6C54565B600009BC6BE7CEA0FB3FE",
                    @"SOFTWARE\Classes\Installer\Products\DBC6C54565B640809BC6BE7CEA0FB3FE"
                };
                // Each name is a product code in the packed form Windows Installer uses for these
                // keys. A key that is not present is handed to the helper like any other.
                foreach (var subKey in installerKeys) DeleteRegistryKey(RegistryHive.LocalMachine, subKey);
                // Only this first list gets a message before progress 50; the next four lists run
                // with no message until the UserData list is done.
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理主程序注册表关联信息");

                // Progress 50 falls between the first and second registry lists, so most of the
                // registry stage still lies ahead when it is reported.
                if (updateProgress != null) updateProgress(50);

                // 厂商注册表项
                string[] enterpriseKeys = {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360\R4.0",
                    @"SOFTWARE\Autodesk\InvSvr_x64_NAVMAN_15",
                    @"SOFTWARE\Autodesk\Navisworks API Runtime\15",
                    @"SOFTWARE\Autodesk\Navisworks Exporters x64\15.0",
                    @"SOFTWARE\Autodesk\Navisworks Freedom x64\15.0",
                    @"SOFTWARE\Autodesk\Navisworks Manage x64\15.0",
                    @"SOFTWARE\Autodesk\Rx_Navisworks Manage 2018",
                    @"SOFTWARE\Autodesk\VaultQualified 2018"
                };
                // Three of these names, ReCap 360\R4.0, InvSvr_x64_NAVMAN_15 and Rx_Navisworks
                // Manage 2018, are deleted here from LocalMachine and again from CurrentUser in
                // the user list below.
                foreach (var subKey0 in enterpriseKeys) DeleteRegistryKey(RegistryHive.LocalMachine, subKey0);

                // UPI2 注册表项
                string[] upiKeys = {
                    @"{0BB716E0-1800-0710-0000-097DC2F354DF}",
                    @"{545C6CBD-6B56-0000-B96C-EBC7AEF03BEF}",
                    @"{545C6CBD-6B56-0804-B96C-EBC7AEF03BEF}",
                    @"{5DC64CDC-55C0-0804-AFE1-4892BEC164D2}",
                    @"{5DC64CDC-55C0-592B-AFE1-4892BEC164D2}",
                    @"{6ED27C84-0000-1033-0102-D4DAEFFC23C2}",
                    @"{B6DD7347-1F98-44F0-A779-AA5891A9F9DC}",
                    @"{ECDBDF2B-DC3E-0000-A5F5-F0B376CB6B4A}",
                    @"{ECDBDF2B-DC3E-0804-A5F5-F0B376CB6B4A}"
                };
                // The nine UPI2 GUIDs are the same as the first nine Uninstall entries below; when
                // a product is added or dropped, both lists need the change.
                foreach (var subKey3 in upiKeys) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + subKey3);

                // 用户注册表项
                string[] userKeys = {
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360\R4.0",
                    @"SOFTWARE\Autodesk\InvSvr_x64_NAVMAN_15",
                    @"SOFTWARE\Autodesk\Rx_Navisworks Manage 2018"
                };
                // Only the hive of the account running the cleaner is touched; other user profiles
                // keep these keys.
                foreach (var subKey2 in userKeys) DeleteRegistryKey(RegistryHive.CurrentUser, subKey2);

                // 卸载信息
                string[] uninstallKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-1800-0710-0000-097DC2F354DF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{545C6CBD-6B56-0000-B96C-EBC7AEF03BEF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{545C6CBD-6B56-0804-B96C-EBC7AEF03BEF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5DC64CDC-55C0-0804-AFE1-4892BEC164D2}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5DC64CDC-55C0-592B-AFE1-4892BEC164D2}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6ED27C84-0000-1033-0102-D4DAEFFC23C2}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B6DD7347-1F98-44F0-A779-AA5891A9F9DC}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{ECDBDF2B-DC3E-0000-A5F5-F0B376CB6B4A}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{ECDBDF2B-DC3E-0804-A5F5-F0B376CB6B4A}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks 2018 Exporters - 64 bit",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks 2018 Exporters - 64 位 - 简体中文(Simplified Chinese)语言包 (SP1)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Freedom 2018",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Freedom 2018 - 简体中文(Simplified Chinese)语言包",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Manage 2018",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Manage 2018 - 简体中文(Simplified Chinese)语言包",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for Navisworks Manage 2018",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                // The list has nineteen entries: nine GUID-named keys, nine display-name keys
                // including the Simplified Chinese language pack entries, and a final Desktop App
                // entry written with the full WOW6432Node path.
                foreach (var path in uninstallKeys) DeleteRegistryKey(RegistryHive.LocalMachine, path);

                // 安装器用户数据
                string[] streamingKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E617BB000810170000090D72C3F45FD",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\48C72DE60000330110204DADFECF322C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7437DD6B89F10F447A97AA85199A9FCD",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B2FDBDCEE3CD00005A5F0F3B67BCB6A4",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B2FDBDCEE3CD40805A5F0F3B67BCB6A4",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CDC46CD50C554080FA1E8429EB1C462D",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CDC46CD50C55B295FA1E8429EB1C462D",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DBC6C54565B600009BC6BE7CEA0FB3FE",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DBC6C54565B640809BC6BE7CEA0FB3FE"
                };
                // S-1-5-18 is the LocalSystem SID, under which Windows Installer keeps its data
                // for per-machine installs. These names follow the same packed form as the
                // Classes\Installer\Products list.
                foreach (var path0 in streamingKeys) DeleteRegistryKey(RegistryHive.LocalMachine, path0);
                // This message comes after all five registry lists, including the CurrentUser one.
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理软件安装位置注册表信息");

                if (updateProgress != null) updateProgress(60);

                // 用户文件路径
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Local AppData and AppData are read from the running account's Shell Folders key,
                // so only that account's profile folders are cleaned below.
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // 停止并杀掉进程
                StopService("AdAppMgrSvc");
                // StopService is given the service name, while KillProcess is given executable
                // names with the .exe suffix.
                KillProcess("AdAppMgrSvc.exe");
                // Both processes are ended before any Desktop App folder is deleted, including the
                // one under Program Files (x86) in the program data list further down.
                KillProcess("AutodeskDesktopApp.exe");

                // The "?? """ keeps Path.Combine from throwing ArgumentNullException when a Shell
                // Folders value cannot be read.
                DeleteDirectory(Path.Combine(localAppData ?? "", "Autodesk\\Autodesk Desktop App"));
                // For example, with AppData set to C:\Users\name\AppData\Roaming, this deletes
                // C:\Users\name\AppData\Roaming\Autodesk Navisworks Manage 2018.
                DeleteDirectory(Path.Combine(appData ?? "", "Autodesk Navisworks Manage 2018"));
                // The Autodesk Desktop App folder is removed from both Local AppData (above) and
                // the roaming AppData (here).
                DeleteDirectory(Path.Combine(appData ?? "", "Autodesk\\Autodesk Desktop App"));
                // The folder name is the registry-style InvSvr_x64_NAVMAN_15 followed by " 2018",
                // the same pattern as the InvSvr folder under ProgramData in the list below.
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\InvSvr_x64_NAVMAN_15 2018"));
                // Logged after all four deletions, whether or not the Shell Folders values were
                // found.
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理软件用户配置信息文件");

                if (updateProgress != null) updateProgress(70);

                // 程序数据残留
                string[] dataPaths = {
                    @"C:\ProgramData\Autodesk\Autodesk ReCap",
                    @"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.04",
                    @"C:\ProgramData\Autodesk\InvSvr_x64_NAVMAN_15 2018",
                    @"C:\ProgramData\Autodesk\Navisworks Manage 2018 2018",
                    @"C:\Program Files\Autodesk\Navisworks 2018 64 bit Exporter Plug-ins",
                    @"C:\Program Files\Common Files\Autodesk Shared\Navisworks\2018",
                    @"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability for Inventor 2018",
                    @"C:\Program Files (x86)\Autodesk\Autodesk Desktop App"
                };
                // The list mixes ProgramData folders with folders under Program Files, Common
                // Files and Program Files (x86), and each one goes through the same
                // DeleteDirectory call.
                foreach (var path1 in dataPaths) DeleteDirectory(path1);
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理程序数据残留文件");

                // Progress 80 is the last value sent before the optional shared stage.
                if (updateProgress != null) updateProgress(80);

                // 共享组件（仅开关控制）
                if (cleanSharedComponents)
                {
                    // This inner try keeps a failure among the shared components to its own log
                    // line, so the outer handler's message is never used for it and progress still
                    // reaches 100 below. The first exception skips every remaining shared step.
                    try
                    {
                        // This service is stopped only when shared components are being removed;
                        // in the default run it is left running.
                        StopService("FlexNet Licensing Service 64");

                        // GetCurrentUserSid runs while this array is built. An exception from it
                        // reaches the inner catch after the FlexNet service has already been
                        // stopped but before any shared key is deleted.
                        string[] sharedKeys1 = {
                            @"SOFTWARE\Autodesk\UPI2\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{79D5E475-5EAB-4474-84F5-BD612337A175}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + CleanerHelpers.GetCurrentUserSid() + @"\Products\574E5D97BAE54744485FDB1632731A57"
                        };
                        // Every entry, including the one under the current user's SID, is deleted
                        // from the LocalMachine hive.
                        foreach (var path2 in sharedKeys1) DeleteRegistryKey(RegistryHive.LocalMachine, path2);

                        // The first name here pairs with the S-1-5-18 entry in sharedKeys1, and
                        // the other five pair with sharedKeys4, so adding or removing a shared
                        // product needs both places changed.
                        string[] sharedKeys2 = {
                            @"SOFTWARE\Classes\Installer\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65",
                            @"SOFTWARE\Classes\Installer\Products\23AD5CE6D20D4D743A4C89C8B11C5AEF",
                            @"SOFTWARE\Classes\Installer\Products\6F7DA77177C905E4AB357B52C9F582D2",
                            @"SOFTWARE\Classes\Installer\Products\911DEDCF969A84E4A8232DA16D0B2335",
                            @"SOFTWARE\Classes\Installer\Products\E11674879E2971943B59179CD1251340",
                            @"SOFTWARE\Classes\Installer\Products\A110F0B14B665684897BF01E23480153"
                        };
                        foreach (var path3 in sharedKeys2) DeleteRegistryKey(RegistryHive.LocalMachine, path3);

                        string[] sharedKeys4 = {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\23AD5CE6D20D4D743A4C89C8B11C5AEF",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6F7DA77177C905E4AB357B52C9F582D2",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\911DEDCF969A84E4A8232DA16D0B2335",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E11674879E2971943B59179CD1251340",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A110F0B14B665684897BF01E23480153"
                        };
                        foreach (var path4 in sharedKeys4) DeleteRegistryKey(RegistryHive.LocalMachine, path4);

                        // All ten entries sit under WOW6432Node: five named by GUID and five by
                        // Material Library display name.
                        string[] sharedKeys5 = {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{177AD7F6-9C77-4E50-BA53-B7259C5F282D}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6EC5DA32-D02D-47D4-A3C4-988C1BC1A5FE}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{7847611E-92E9-4917-B395-71C91D523104}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FCDED119-A969-4E48-8A32-D21AD6B03253}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{1B0F011A-66B4-4865-98B7-0FE132841035}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2018",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2018",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2018",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2018",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2018"
                        };
                        foreach (var path5 in sharedKeys5) DeleteRegistryKey(RegistryHive.LocalMachine, path5);

                        // 共享组件安装目录（x86 下为 Autodesk Shared）
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2018");
                        // The Textures folders are listed one by one, so any other folder under
                        // Materials\Textures is left in place.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018AILBase");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018Medium");

                        // This message is written only if every shared step above returned without
                        // an exception.
                        if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 已清理 2018 共享组件");
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged, so the log holds no exception type or stack
                        // trace.
                        if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 共享组件清理异常：" + ex.Message);
                    }
                }

                // This is reached when the shared stage finishes, when it fails into the inner
                // catch, and when cleanSharedComponents is false.
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // The message names Navisworks 2018, unlike the inner catch's shared-component
                // message, so the log shows which stage failed.
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 清理 Navisworks 2018 异常：" + ex.Message);
                // Reporting 100 here as well means a failed run still ends with a full progress
                // value.
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
