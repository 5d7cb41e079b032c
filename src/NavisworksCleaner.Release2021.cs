/*
 * Removes Navisworks 2021 leftovers as one method of the partial NavisworksCleaner class. It uses
 * the same helpers and step order as the 2018 method, but with 18.0 registry keys, 2021 folder and
 * shortcut names, and no ReCap entries. It adds Genuine Service cleanup in the user stage and a
 * folder under C:\Users built from CleanerHelpers.GetCurrentUserName. Its shared-component stage
 * is wider: besides the material libraries, it ends sign-in, access and licensing services and
 * processes and removes their folders and keys. One local array, array2, is reassigned to each key
 * list in turn and walked with an indexed loop.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// Navisworks制品清理器
    /// </summary>
    public partial class NavisworksCleaner : ICleaner
    {
        /// <summary>
        /// Removes Navisworks 2021 leftovers in a fixed order: install folders, Start menu, desktop
        /// shortcuts, registry, user profile data, program data, then optionally the shared
        /// components. Progress steps are 10, 20 and so on up to 80, then jumps straight to 100.
        /// Both callbacks may be null and are checked before every use. Any exception in the main
        /// stage skips the remaining steps, but progress still ends at 100.
        /// </summary>
        private void CleanNavisworks2021(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer try also covers the logMessage and updateProgress calls, so an exception
            // thrown by a callback lands in the catch below, which then calls both callbacks
            // again.
            try
            {
                // The timestamp uses 24-hour time, so a message logged at 2:05:09 PM reads
                // "[14:05:09] ...". Every log line in this method uses the same prefix.
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoDesk Navisworks 2021", DateTime.Now));
                // Progress 10 is sent after the version line and before any registry read.
                if (updateProgress != null) updateProgress.Invoke(10);
                // This key uses 18.0 where the 2018 method uses 15.0; the value name Path is the
                // same.
                string installPath = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Navisworks Manage x64\\18.0\\Location", "Path", logMessage);
                // installPath is read before the vendor key list deletes "Navisworks Manage
                // x64\18.0", which is the parent of this Location key; if this read were moved
                // after that list, the key would already be gone.
                DeleteDirectory(installPath);
                // There is no ReCap lookup here, unlike the 2018 method.
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Navisworks Exporters x64\\18.0\\Location", "Path", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Navisworks Freedom x64\\18.0\\Location", "Path", logMessage));
                // This line is written only when the Manage path was found. The Exporters and
                // Freedom paths are deleted without a log line.
                if (!string.IsNullOrEmpty(installPath) && logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, installPath));
                // Progress 20 does not depend on whether any install path was found.
                if (updateProgress != null) updateProgress.Invoke(20);
                // The desktop app folder is under Programs\Autodesk, while the three Navisworks
                // 2021 folders below sit directly under Programs with an "Autodesk " prefix.
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk 桌面应用程序");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk Navisworks 2021 Exporters - 64 bit");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk Navisworks Freedom 2021");
                DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk Navisworks Manage 2021");
                // Written after the four deletions, regardless of which folders existed.
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(30);
                // Both the plain and the "(BIM 360)" Manage 2021 shortcut names are listed.
                DeleteFile("C:\\Users\\Public\\Desktop\\Navisworks Manage 2021.lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\Navisworks Manage 2021 (BIM 360).lnk");
                DeleteFile("C:\\Users\\Public\\Desktop\\Navisworks Freedom 2021.lnk");
                // No ReCap shortcut is listed for 2021; only the desktop app shortcut is removed
                // along with the Navisworks ones.
                DeleteFile("C:\\Users\\Public\\Desktop\\Autodesk 桌面应用程序.lnk");
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(40);
                // The same nine Installer\Products names reappear under UserData\S-1-5-18 in the
                // list before progress 60, so a change to one list needs the same change in the
                // other.
                string[] array = new string[]
                {
                    "SOFTWARE\\Classes\\Installer\\Products\\0777599C09D9EFA4588A0110E4625A86",
                    "SOFTWARE\\Classes\\Installer\\Products\\0E617BB000120170000090D72C3F45FD",
                    "SOFTWARE\\Classes\\Installer\\Products\\13F6CCDC12020094E8B95D267B60796B",
                    "SOFTWARE\\Classes\\Installer\\Products\\BA0DF4C5A6DE408068EFEB29A30484DE",
                    "SOFTWARE\\Classes\\Installer\\Products\\BA0DF4C5A6DEEDF568EFEB29A30484DE",
                    "SOFTWARE\\Classes\\Installer\\Products\\C1FFB2CCBA8F00008B1C9B82608EC701",
                    "SOFTWARE\\Classes\\Installer\\Products\\C1FFB2CCBA8F40808B1C9B82608EC701",
                    "SOFTWARE\\Classes\\Installer\\Products\\F5F3BCED8E3A00008863C4DD86D394BD",
                    "SOFTWARE\\Classes\\Installer\\Products\\F5F3BCED8E3A40808863C4DD86D394BD"
                };
                // array2 is reassigned to each of the following lists in turn and walked with the
                // same loop shape.
                string[] array2 = array;
                for (int i = 0; i < array2.Length; i++)
                {
                    string subkey = array2[i];
                    DeleteRegistryKey(RegistryHive.LocalMachine, subkey);
                }
                // Only this first registry list gets a message of its own; the next four run
                // without one until the UserData list is done.
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(50);
                // Eight LocalMachine vendor keys, with no ReCap 360 entry unlike 2018.
                // InvSvr_x64_NAVMAN_18 and Rx_Navisworks Manage 2021 are removed again from
                // CurrentUser further down.
                array2 = new string[]
                {
                    "SOFTWARE\\Autodesk\\Autodesk Desktop App",
                    "SOFTWARE\\Autodesk\\InvSvr_x64_NAVMAN_18",
                    "SOFTWARE\\Autodesk\\Navisworks API Runtime\\18",
                    "SOFTWARE\\Autodesk\\Navisworks Exporters x64\\18.0",
                    "SOFTWARE\\Autodesk\\Navisworks Freedom x64\\18.0",
                    "SOFTWARE\\Autodesk\\Navisworks Manage x64\\18.0",
                    "SOFTWARE\\Autodesk\\Rx_Navisworks Manage 2021",
                    "SOFTWARE\\Autodesk\\VaultQualified 2021"
                };
                for (int i = 0; i < array2.Length; i++)
                {
                    string subkey = array2[i];
                    DeleteRegistryKey(RegistryHive.LocalMachine, subkey);
                }
                // These nine UPI2 GUIDs match the first nine Uninstall entries in the list after
                // the CurrentUser keys, so adding or removing a product needs both lists changed.
                array2 = new string[]
                {
                    "{0BB716E0-2100-0710-0000-097DC2F354DF}",
                    "{5C4FD0AB-ED6A-0804-86FE-BE923A4048ED}",
                    "{5C4FD0AB-ED6A-5FDE-86FE-BE923A4048ED}",
                    "{C9957770-9D90-4AFE-85A8-10014E26A568}",
                    "{CC2BFF1C-F8AB-0000-B8C1-B92806E87C10}",
                    "{CC2BFF1C-F8AB-0804-B8C1-B92806E87C10}",
                    "{CDCC6F31-2021-4900-8E9B-D562B70697B6}",
                    "{DECB3F5F-A3E8-0000-8836-4CDD683D49DB}",
                    "{DECB3F5F-A3E8-0804-8836-4CDD683D49DB}"
                };
                for (int i = 0; i < array2.Length; i++)
                {
                    string upiGuid = array2[i];
                    // The list entries already include their braces, so only the UPI2 prefix is
                    // added here.
                    string subkey = "SOFTWARE\\Autodesk\\UPI2\\" + upiGuid;
                    // For example, "{C9957770-9D90-4AFE-85A8-10014E26A568}" becomes
                    // "SOFTWARE\Autodesk\UPI2\{C9957770-9D90-4AFE-85A8-10014E26A568}".
                    DeleteRegistryKey(RegistryHive.LocalMachine, subkey);
                }
                // Only the running account's CurrentUser hive is cleaned; other profiles keep
                // these two keys.
                array2 = new string[]
                {
                    "SOFTWARE\\Autodesk\\InvSvr_x64_NAVMAN_18",
                    "SOFTWARE\\Autodesk\\Rx_Navisworks Manage 2021"
                };
                for (int i = 0; i < array2.Length; i++)
                {
                    string subkey = array2[i];
                    DeleteRegistryKey(RegistryHive.CurrentUser, subkey);
                }
                // The native-view Uninstall entries come first. The last two entries spell out the
                // WOW6432Node path explicitly.
                array2 = new string[]
                {
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{0BB716E0-2100-0710-0000-097DC2F354DF}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{5C4FD0AB-ED6A-0804-86FE-BE923A4048ED}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{5C4FD0AB-ED6A-5FDE-86FE-BE923A4048ED}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{C9957770-9D90-4AFE-85A8-10014E26A568}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{CC2BFF1C-F8AB-0000-B8C1-B92806E87C10}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{CC2BFF1C-F8AB-0804-B8C1-B92806E87C10}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{CDCC6F31-2021-4900-8E9B-D562B70697B6}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{DECB3F5F-A3E8-0000-8836-4CDD683D49DB}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{DECB3F5F-A3E8-0804-8836-4CDD683D49DB}",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Navisworks 2021 Exporters - 64 bit",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Navisworks 2021 Exporters - 64 位 - 简体中文(Simplified Chinese)语言包 (SP1)",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Navisworks Freedom 2021",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Navisworks Freedom 2021 - 简体中文(Simplified Chinese)语言包",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Navisworks Manage 2021",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Navisworks Manage 2021 - 简体中文(Simplified Chinese)语言包",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Revit Interoperability for Navisworks Manage 2021",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Revit Unit Schemas 2021",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{54A00624-3EF9-49A2-92A9-7244EADD0212}",
                    "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Desktop App"
                };
                for (int i = 0; i < array2.Length; i++)
                {
                    string subkey = array2[i];
                    DeleteRegistryKey(RegistryHive.LocalMachine, subkey);
                }
                // All entries use the S-1-5-18 (LocalSystem) hive except the last, which uses the
                // current user's SID. If that SID comes back null or empty, the concatenation
                // still produces a path, just with an empty SID segment.
                array2 = new string[]
                {
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\0777599C09D9EFA4588A0110E4625A86",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\0E617BB000120170000090D72C3F45FD",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\13F6CCDC12020094E8B95D267B60796B",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\BA0DF4C5A6DE408068EFEB29A30484DE",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\BA0DF4C5A6DEEDF568EFEB29A30484DE",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\C1FFB2CCBA8F00008B1C9B82608EC701",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\C1FFB2CCBA8F40808B1C9B82608EC701",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\F5F3BCED8E3A00008863C4DD86D394BD",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\F5F3BCED8E3A40808863C4DD86D394BD",
                    "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\" + CleanerHelpers.GetCurrentUserSid() + "\\Products\\42600A459FE32A94299A2744AEDD2021"
                };
                for (int i = 0; i < array2.Length; i++)
                {
                    string subkey = array2[i];
                    // The entry built from the current user's SID is also deleted from
                    // LocalMachine, because Windows Installer keeps every UserData branch under
                    // HKLM.
                    DeleteRegistryKey(RegistryHive.LocalMachine, subkey);
                }
                // This message covers all five registry lists since progress 50, including the
                // CurrentUser one.
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(60);
                // Local AppData and AppData are read from the current user's Shell Folders key.
                // Either value can be null if it is missing.
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "AppData", logMessage);
                // The service and processes are stopped before their folders below are deleted.
                // Files held open by a running process could otherwise stay behind.
                StopService("AdAppMgrSvc");
                // StopService is given the service name AdAppMgrSvc, while KillProcess is given
                // executable names with the .exe suffix.
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("AutodeskDesktopApp.exe");
                // GenuineService.exe has no counterpart in the 2018 method. It is ended before the
                // Genuine Service folders below are deleted.
                KillProcess("GenuineService.exe");
                // Path.Combine throws ArgumentNullException on a null part. The ?? "" turns a
                // missing Shell Folders value into an empty string instead. The same guard is used
                // on the following lines.
                DeleteDirectory(Path.Combine(localAppData ?? "", "Programs\\Autodesk\\Genuine Service"));
                // For example, with Local AppData set to C:\Users\name\AppData\Local, this deletes
                // C:\Users\name\AppData\Local\Autodesk\Autodesk Desktop App.
                DeleteDirectory(Path.Combine(localAppData ?? "", "Autodesk\\Autodesk Desktop App"));
                // Two Genuine folders come from Local AppData: Programs\Autodesk\Genuine Service
                // above and Autodesk\Genuine Autodesk Service here. A third is removed from the
                // profile root further down.
                DeleteDirectory(Path.Combine(localAppData ?? "", "Autodesk\\Genuine Autodesk Service"));
                // This line and the next two use the roaming AppData value instead of Local
                // AppData.
                DeleteDirectory(Path.Combine(appData ?? "", "Autodesk Navisworks Manage 2021"));
                DeleteDirectory(Path.Combine(appData ?? "", "Autodesk\\Autodesk Desktop App"));
                // The folder name is the registry-style InvSvr_x64_NAVMAN_18 followed by " 2021".
                DeleteDirectory(Path.Combine(appData ?? "", "Autodesk\\InvSvr_x64_NAVMAN_18 2021"));
                // Written whether or not either Shell Folders value was found.
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(70);
                // The user name comes from CleanerHelpers, not from the Shell Folders values read
                // above, and only the one folder below uses it.
                string currentUserName = CleanerHelpers.GetCurrentUserName();
                // The guard prevents building a path with an empty user segment, such as
                // "C:\Users\\Autodesk\...".
                if (!string.IsNullOrEmpty(currentUserName))
                {
                    // For a user named "name", this deletes C:\Users\name\Autodesk\Genuine
                    // Service; the C:\Users prefix is fixed in the code rather than read from the
                    // profile path.
                    DeleteDirectory("C:\\Users\\" + currentUserName + "\\Autodesk\\Genuine Service");
                }
                // The Geospatial folder here is 14.07, where the 2018 method removes 14.04.
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Geospatial Coordinate Systems 14.07");
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Navisworks Manage 2021 2021");
                // Revit Steel Connections 2021 has no counterpart in the 2018 method.
                DeleteDirectory("C:\\ProgramData\\Autodesk\\Revit Steel Connections 2021");
                DeleteDirectory("C:\\Program Files\\Autodesk\\Navisworks 2021 Exporters - 64 bit");
                DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Navisworks\\2021");
                DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Revit Interoperability for Inventor 2021");
                // This folder is deleted after AdAppMgrSvc and the desktop app processes were
                // stopped earlier in this method.
                DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Autodesk Desktop App");
                // Written regardless of which of the seven folders existed.
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                // Progress 80 is the last value before the optional shared stage; when
                // cleanSharedComponents is false, control goes straight to progress 100.
                if (updateProgress != null) updateProgress.Invoke(80);
                if (cleanSharedComponents)
                {
                    // An exception in this block reaches the inner catch, so the shared stage
                    // stops at its first failure, but progress 100 is still sent afterwards.
                    try
                    {
                        // Sign-in and access processes are stopped first, so the registry and
                        // folder removals that follow do not hit running components.
                        StopService("Autodesk Access Service Host");
                        // Seven processes are ended in the order listed. Each is a separate
                        // KillProcess call, so the rest still run when one process is not running,
                        // unless a call throws.
                        KillProcess("AdSSO.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("ADPClientService.exe");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        // After these kills come four registry lists, and no shared folder is
                        // deleted until all four are done.
                        KillProcess("AdskIdentityManager.exe");
                        // This mixed list holds both UPI2 and Uninstall entries for the same
                        // GUIDs, such as 7F0FE09D and 951BB060. It also holds Installer\Products
                        // keys together with their UserData\S-1-5-18 counterparts.
                        array2 = new string[]
                        {
                            "SOFTWARE\\Autodesk\\UPI2\\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                            "SOFTWARE\\Autodesk\\UPI2\\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                            "SOFTWARE\\Autodesk\\UPI2\\{951BB060-1350-4C93-BD83-D966C51D4005}",
                            "SOFTWARE\\Autodesk\\UPI2\\{5153510A-9F66-4E50-AFF3-2DA86A105F7E}",
                            "SOFTWARE\\Classes\\Installer\\Products\\060BB159053139C4DB389D665CD10450",
                            "SOFTWARE\\Classes\\Installer\\Products\\D90EF0F7D52E95C41AAABD7151F33C35",
                            "SOFTWARE\\Classes\\Installer\\Products\\6B536BBE08EDAED45849F5E6F7E3B6DE",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\D90EF0F7D52E95C41AAABD7151F33C35",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\060BB159053139C4DB389D665CD10450",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\6B536BBE08EDAED45849F5E6F7E3B6DE",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{EBB635B6-DE80-4DEA-8594-5F6E7F3E6BED}",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{951BB060-1350-4C93-BD83-D966C51D4005}",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Identity Manager"
                        };
                        // Fifteen entries, mixing UPI2, Uninstall, Installer\Products and UserData
                        // keys, all deleted from LocalMachine.
                        for (int i = 0; i < array2.Length; i++)
                        {
                            string subkey = array2[i];
                            DeleteRegistryKey(RegistryHive.LocalMachine, subkey);
                        }
                        // These seven Installer\Products names match the seven UserData\S-1-5-18
                        // entries in the next list. Keep the two lists paired.
                        array2 = new string[]
                        {
                            "SOFTWARE\\Classes\\Installer\\Products\\072ADF9C9B0AEE5478843FD71F737076",
                            "SOFTWARE\\Classes\\Installer\\Products\\275955C801A42C343964E6C7E7104278",
                            "SOFTWARE\\Classes\\Installer\\Products\\6895454B20090904E985449F582FFFF4",
                            "SOFTWARE\\Classes\\Installer\\Products\\6B2136DA6503A06438F32056F4CAF5EC",
                            "SOFTWARE\\Classes\\Installer\\Products\\95463CFE98DC3F44AB407B5C081499FA",
                            "SOFTWARE\\Classes\\Installer\\Products\\DEFF8D96E41B8994BB2C3505601E596D",
                            "SOFTWARE\\Classes\\Installer\\Products\\F01CD7BA27D109F489F8DC2C6D23A384"
                        };
                        for (int i = 0; i < array2.Length; i++)
                        {
                            string subkey = array2[i];
                            DeleteRegistryKey(RegistryHive.LocalMachine, subkey);
                        }
                        // These seven S-1-5-18 names are the seven Installer\Products names from
                        // the list above, in the same order.
                        array2 = new string[]
                        {
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\072ADF9C9B0AEE5478843FD71F737076",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\275955C801A42C343964E6C7E7104278",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\6895454B20090904E985449F582FFFF4",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\6B2136DA6503A06438F32056F4CAF5EC",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\95463CFE98DC3F44AB407B5C081499FA",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\DEFF8D96E41B8994BB2C3505601E596D",
                            "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\F01CD7BA27D109F489F8DC2C6D23A384"
                        };
                        for (int i = 0; i < array2.Length; i++)
                        {
                            string subkey = array2[i];
                            DeleteRegistryKey(RegistryHive.LocalMachine, subkey);
                        }
                        // All seven entries are WOW6432Node Uninstall keys named by GUID. The
                        // second, 8C559572, is deleted again under Installer\SharedComponents
                        // after the material folders.
                        array2 = new string[]
                        {
                            "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{69D8FFED-B14E-4998-BBC2-535006E195D6}",
                            "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8C559572-4A10-43C2-9346-6E7C7E012487}",
                            "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{AB7DC10F-1D72-4F90-988F-CDC2D6323A48}",
                            "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{AD6312B6-3056-460A-833F-02654FAC5FCE}",
                            "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{B4545986-9002-4090-9E58-44F985F2FF4F}",
                            "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{C9FDA270-A0B9-45EE-8748-F37DF1370767}",
                            "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{EFC36459-CD89-44F3-BA04-B7C5804199AF}"
                        };
                        for (int i = 0; i < array2.Length; i++)
                        {
                            string subkey = array2[i];
                            DeleteRegistryKey(RegistryHive.LocalMachine, subkey);
                        }
                        // The material library folders are deleted only after all of their
                        // registry entries above.
                        DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\2021");
                        // The Textures folders are listed one by one: Base, Medium, Low and three
                        // Prism variants. Any other folder under Textures stays.
                        DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\Textures\\UPI2021Base");
                        DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\Textures\\UPI2021Medium");
                        DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\Textures\\UPI2021Low");
                        DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\Textures\\UPI2021PrismBase");
                        DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\Textures\\UPI2021PrismLow");
                        DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\Textures\\UPI2021PrismMedium");
                        // This single key is deleted outside the lists; it sits under
                        // WOW6432Node\Autodesk rather than SOFTWARE\Autodesk.
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\WOW6432Node\\Autodesk\\Installer\\SharedComponents\\{8C559572-4A10-43C2-9346-6E7C7E012487}");
                        // The AdSSO, AdODIS, identity manager and ODIS folders are deleted after
                        // the access processes were killed at the start of this stage.
                        DeleteDirectory("C:\\Program Files\\Autodesk\\Autodesk AdSSO");
                        DeleteDirectory("C:\\ProgramData\\Autodesk\\AdSSO");
                        DeleteDirectory("C:\\Program Files\\Autodesk\\AdODIS");
                        DeleteDirectory("C:\\Program Files\\Autodesk\\AdskIdentityManager");
                        DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk\\AdpDesktopSDK");
                        DeleteDirectory("C:\\ProgramData\\Autodesk\\ODIS");
                        // This Start menu folder is under Programs\Autodesk, like the desktop app
                        // folder removed at progress 20.
                        DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk Access");
                        // The ODIS registry key is removed after its Program Files and ProgramData
                        // folders.
                        DeleteRegistryKey(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\ODIS");
                        // The licensing service is stopped only at this point, after the access
                        // components. Its own folders are deleted right after, once the agent
                        // process is killed.
                        StopService("AdskLicensingService");
                        // The agent process is killed after the service stop, and both licensing
                        // folders are deleted only after that.
                        KillProcess("AdskLicensingAgent.exe");
                        // One licensing folder is in the x86 Common Files tree and the other in
                        // C:\ProgramData.
                        DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\AdskLicensing");
                        DeleteDirectory("C:\\ProgramData\\Autodesk\\AdskLicensingService");
                        // Written only when every shared step returned without an exception.
                        if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理 2021 共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged; the exception type and stack trace are not
                        // recorded.
                        if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }
                // This line is also reached after a shared-component failure, because the inner
                // catch handles it.
                if (updateProgress != null) updateProgress.Invoke(100);
            }
            catch (Exception ex)
            {
                // A failure at any step skips every later step. The progress is still set to 100
                // so the caller sees completion.
                if (logMessage != null) logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 清理 Navisworks 2021 异常：{1}", DateTime.Now, ex.Message));
                // This catch does not rethrow, so the caller gets a normal return after a failure
                // and learns of it only through the log line.
                if (updateProgress != null) updateProgress.Invoke(100);
            }
        }
    }
}
