/*
 * Removes what an Autodesk Navisworks 2016 installation leaves behind on this machine: install
 * folders, start-menu and desktop entries, installer and uninstall registry keys, per-user
 * settings and program data. The work runs as a fixed sequence of steps. Each step calls the
 * class's shared helpers (GetRegistryValue, DeleteDirectory, DeleteFile, DeleteRegistryKey,
 * DeleteRegistryKey32, KillProcess), then logs a timestamped message and raises the progress
 * value. Shared material libraries are removed only when the caller asks for them. Any exception
 * is reported through the log instead of being passed back to the caller.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class NavisworksCleaner : ICleaner
    {
        /// <summary>
        /// Both delegates may be null; every call to them is guarded, so the cleanup also runs with
        /// no UI attached. When cleanSharedComponents is false, the run stops after the
        /// program-data step and reports 100 without touching the shared keys and folders.
        /// </summary>
        private void CleanNavisworks2016(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer try wraps the whole sequence. An exception in any step skips all later
            // steps and goes to the catch at the end.
            try
            {
                // Each log line starts with the local time as HH:mm:ss, so "[14:05:09] ..." is the
                // format used throughout this method.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk Navisworks 2016");
                if (updateProgress != null) updateProgress(10);

                // The install path is read from the registry before those keys are deleted further
                // down. Reading after the deletion would find nothing. The value is kept in a
                // variable because the log message below reuses it.
                string installLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Manage x64\13.0\Location", "Path", logMessage);
                DeleteDirectory(installLocation);
                // These three lookups pass their results straight to DeleteDirectory without
                // storing them, so only the main install location is reported in the log.
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5\ProductSpecific", "InstallLocation", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Exporters x64\13.0\Location", "Path", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Freedom x64\13.0\Location", "Path", logMessage));
                // The install directory is logged only when the registry lookup returned a
                // non-empty path. The message is written after all four directory deletions, not
                // right after the first one.
                if (!string.IsNullOrEmpty(installLocation) && logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installLocation}");

                // Progress moves in fixed steps of 10, 20, 30, 40, 50, 70, 80, 90 and 100. The
                // value reflects which step has started, not how much work is left.
                if (updateProgress != null) updateProgress(20);
                // Start-menu folders are removed by fixed paths under the all-users ProgramData
                // tree, so they are deleted whatever the registry says.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 2016");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Navisworks 2016 Exporters - 64 bit");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Navisworks Freedom 2016");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Navisworks Manage 2016");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");

                if (updateProgress != null) updateProgress(30);
                // Only the public desktop shortcuts are removed. Shortcuts on an individual user's
                // desktop are not covered here.
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2016.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Freedom 2016.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 2016.lnk");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

                if (updateProgress != null) updateProgress(40);
                // These 15 keys under Classes\Installer\Products match, suffix for suffix, the 15
                // keys in installerDataKeys below. When adding or removing a product, keep both
                // lists in step.
                string[] mainProductKeys = new[] {
                    @"SOFTWARE\Classes\Installer\Products\0E617BB000610170000090D72C3F45FD", @"SOFTWARE\Classes\Installer\Products\1561DF6F00003301102083B7FAB9B3A0",
                    @"SOFTWARE\Classes\Installer\Products\31ECCC5C7243E9D429F8B059C410F352", @"SOFTWARE\Classes\Installer\Products\677D517426B29E746B480DC77C6EE095",
                    @"SOFTWARE\Classes\Installer\Products\7664F71199CA6674493AFCC00A44C68B", @"SOFTWARE\Classes\Installer\Products\84FCA6E6884D00003AAAD11BE856C9C3",
                    @"SOFTWARE\Classes\Installer\Products\84FCA6E6884D40803AAAD11BE856C9C3", @"SOFTWARE\Classes\Installer\Products\9BA021ACC5A940804925DAF444DBD738",
                    @"SOFTWARE\Classes\Installer\Products\9BA021ACC5A9EC054925DAF444DBD738", @"SOFTWARE\Classes\Installer\Products\A858EA1BC9103884A99BFAB50EA9A3E2",
                    @"SOFTWARE\Classes\Installer\Products\AB1A26934A9BA2E48B910D65849A42FF", @"SOFTWARE\Classes\Installer\Products\ACCC372E81D276F43840C5FCB4E10191",
                    @"SOFTWARE\Classes\Installer\Products\E7BA6D382005CAF49A6D6DC60CBF3AAE", @"SOFTWARE\Classes\Installer\Products\E96834B9D97500009AC56915ACB34479",
                    @"SOFTWARE\Classes\Installer\Products\E96834B9D97540809AC56915ACB34479"
                };
                // The keys are deleted one after another with no error check here, so each call
                // runs regardless of whether the key exists.
                foreach (var key in mainProductKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

                if (updateProgress != null) updateProgress(50);
                // Vendor keys are deleted under HKLM. This list and softwareKeysUser overlap but
                // are not the same: the API Runtime and VaultQualified entries exist only here,
                // and the Rx_Navisworks entry exists only in the HKCU list.
                string[] softwareKeysNormal = new[] {
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5", @"SOFTWARE\Autodesk\InvSvr_x64_NAVMAN_13", @"SOFTWARE\Autodesk\Navisworks API Runtime\13",
                    @"SOFTWARE\Autodesk\Navisworks Exporters x64\13.0", @"SOFTWARE\Autodesk\Navisworks Freedom x64\13.0", @"SOFTWARE\Autodesk\Navisworks Manage x64\13.0",
                    @"SOFTWARE\Autodesk\VaultQualified 2016"
                };
                foreach (var key in softwareKeysNormal) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // The same kind of product keys under HKEY_CURRENT_USER, so only the profile of
                // the user running this process is cleaned.
                string[] softwareKeysUser = new[] {
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5", @"SOFTWARE\Autodesk\InvSvr_x64_NAVMAN_13", @"SOFTWARE\Autodesk\Navisworks Exporters x64\13.0",
                    @"SOFTWARE\Autodesk\Navisworks Freedom x64\13.0", @"SOFTWARE\Autodesk\Navisworks Manage x64\13.0", @"SOFTWARE\Autodesk\Rx_Navisworks Manage 2016"
                };
                foreach (var key in softwareKeysUser) DeleteRegistryKey(RegistryHive.CurrentUser, key);

                // Uninstall entries are listed both by GUID and by display name, including the
                // Simplified Chinese language-pack names. The names must match the registry key
                // text exactly, including full-width parentheses and Chinese characters.
                string[] uninstallKeys = new[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-1600-0710-0000-097DC2F354DF}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{117F4667-AC99-4766-94A3-CF0CA0446CB8}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3962A1BA-B9A4-4E2A-B819-D05648A924FF}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4715D776-2B62-47E9-B684-D07CC7E60E59}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6E6ACF48-D488-0000-A3AA-1DB18E659C3C}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6E6ACF48-D488-0804-A3AA-1DB18E659C3C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{83D6AB7E-5002-4FAC-A9D6-D66CC0FBA3EA}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B43869E-579D-0000-A95C-9651CA3B4497}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9B43869E-579D-0804-A95C-9651CA3B4497}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B1AE858A-019C-4883-9AB9-AF5BE09A3A2E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C5CCCE13-3427-4D9E-928F-0B954C013F25}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CA120AB9-9A5C-0804-9452-AD4F44BD7D83}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CA120AB9-9A5C-50CE-9452-AD4F44BD7D83}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E273CCCA-2D18-4F67-8304-5CCF4B1E1019}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F6FD1651-0000-1033-0102-387BAF9B3B0A}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks 2016 Exporters - 64 bit",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks 2016 Exporters - 64 位 - 简体中文(Simplified Chinese)语言包 (SP1)", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Freedom 2016",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Freedom 2016 - 简体中文(Simplified Chinese)语言包", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Manage 2016",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Navisworks Manage 2016 - 简体中文(Simplified Chinese)语言包", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 2016",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for Navisworks Manage 2016", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager"
                };
                // Each entry is routed by whether its path contains the WOW6432Node segment. None
                // of the entries in this list do, so each one goes through DeleteRegistryKey
                // unchanged.
                foreach (var key in uninstallKeys)
                {
                    // If a path does contain the segment, it is removed before the call. For
                    // example, SOFTWARE\WOW6432Node\Microsoft\... becomes SOFTWARE\Microsoft\...,
                    // which is then given to DeleteRegistryKey32.
                    if (key.Contains("WOW6432Node\\"))
                    {
                        string nonWow = key.Replace("WOW6432Node\\", "");
                        DeleteRegistryKey32(RegistryHive.LocalMachine, nonWow);
                    }
                    else DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // These are the per-product records under the UserData branch for the S-1-5-18
                // account, which is the well-known SID for LocalSystem. The suffixes are the same
                // as in mainProductKeys.
                string[] installerDataKeys = new[] {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E617BB000610170000090D72C3F45FD", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1561DF6F00003301102083B7FAB9B3A0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\31ECCC5C7243E9D429F8B059C410F352", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\677D517426B29E746B480DC77C6EE095",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7664F71199CA6674493AFCC00A44C68B", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\84FCA6E6884D00003AAAD11BE856C9C3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\84FCA6E6884D40803AAAD11BE856C9C3", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9BA021ACC5A940804925DAF444DBD738",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9BA021ACC5A9EC054925DAF444DBD738", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A858EA1BC9103884A99BFAB50EA9A3E2",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\AB1A26934A9BA2E48B910D65849A42FF", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\ACCC372E81D276F43840C5FCB4E10191",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E7BA6D382005CAF49A6D6DC60CBF3AAE", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E96834B9D97500009AC56915ACB34479",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E96834B9D97540809AC56915ACB34479"
                };
                foreach (var key in installerDataKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // This single message covers the HKLM, HKCU, uninstall and UserData deletions from
                // the 50-percent step on.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

                if (updateProgress != null) updateProgress(70);
                // The Roaming and Local AppData paths are taken from the current user's Explorer
                // Shell Folders values, not from Environment.GetFolderPath.
                string userAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // The process is ended before the folder under Local AppData is deleted. Files
                // that a running process holds open can block the deletion.
                KillProcess("AdAppMgr.exe");
                string userLocalAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // If a Shell Folders lookup returns null, the ?? "" makes Path.Combine return only
                // the second part. For example, Autodesk\NAVMAN\2016 would be passed to
                // DeleteDirectory as a relative path.
                DeleteDirectory(Path.Combine(userLocalAppData ?? "", @"Autodesk\.AdskAppManager"));
                DeleteDirectory(Path.Combine(userAppData ?? "", "Autodesk Navisworks Manage 2016"));
                DeleteDirectory(Path.Combine(userAppData ?? "", @"Autodesk\NAVMAN\2016"));
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                if (updateProgress != null) updateProgress(80);
                // The ProgramData and Program Files locations use hard-coded C: paths. They are
                // not resolved from environment variables or the registry.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.02");
                DeleteDirectory(@"C:\ProgramData\Autodesk\InvSvr_x64_NAVMAN_13 2016");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Navisworks Manage 2016 2016");
                DeleteDirectory(@"C:\ProgramData\Autodesk\NAVMAN\2016");
                DeleteDirectory(@"C:\Program Files\Autodesk\Navisworks 2016 64 bit Exporter Plug-ins");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\AppManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Navisworks\2016");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability for Inventor OEM 2016");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                if (updateProgress != null) updateProgress(90);
                // The shared material libraries are only removed on request, because the caller
                // controls this through the flag.
                if (cleanSharedComponents)
                {
                    // The inner try keeps a failure among the shared components inside this block.
                    // Its catch logs the error, and execution still reaches the 100-percent report
                    // below instead of the outer catch.
                    try
                    {
                        string[] sharedKeysProducts = new[] {
                            @"SOFTWARE\Classes\Installer\Products\ED5F852F44CED9247AB85FA981728EB0", @"SOFTWARE\Classes\Installer\Products\1D4FD5AF95DC38143B4D77A965947868",
                            @"SOFTWARE\Classes\Installer\Products\45A5A514E52351849904268A98AC8377", @"SOFTWARE\Classes\Installer\Products\7E35DA49B39419247841A7B367D17238",
                            @"SOFTWARE\Classes\Installer\Products\CE6D7A922C36DF2418348521BA2D29F3", @"SOFTWARE\Classes\Installer\Products\E6CFC4B60BCEEF74593D566C08DE6078"
                        };
                        foreach (var key in sharedKeysProducts) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // Unlike the earlier uninstall list, every entry here contains
                        // WOW6432Node. The loop below therefore strips that segment from each one
                        // and calls DeleteRegistryKey32.
                        string[] sharedKeysUninstall = new[] {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F258F5DE-EC44-429D-A78B-F59A1827E80B}", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FA5DF4D1-CD59-4183-B3D4-779A56498786}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{29A7D6EC-63C2-42FD-8143-5812ABD2923F}", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{415A5A54-325E-4815-9940-62A889CA3877}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6B4CFC6E-ECB0-47FE-95D3-65C680ED0687}", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{94AD53E7-493B-4291-8714-7A3B761D2783}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library 2016", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2016",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2016", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2016",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2016", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2016"
                        };
                        // This uses the same routing rule as the earlier uninstall loop. If an
                        // entry without the segment were added, it would go to DeleteRegistryKey
                        // with its path unchanged.
                        foreach (var key in sharedKeysUninstall)
                        {
                            if (key.Contains("WOW6432Node\\"))
                            {
                                string nonWow = key.Replace("WOW6432Node\\", "");
                                DeleteRegistryKey32(RegistryHive.LocalMachine, nonWow);
                            }
                            else DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }

                        // These keys pair one-to-one with sharedKeysProducts, in the same way as
                        // the main product lists. The six suffixes are the same.
                        string[] sharedKeysInstallerUserData = new[] {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\ED5F852F44CED9247AB85FA981728EB0", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1D4FD5AF95DC38143B4D77A965947868",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\45A5A514E52351849904268A98AC8377", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7E35DA49B39419247841A7B367D17238",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CE6D7A922C36DF2418348521BA2D29F3", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E6CFC4B60BCEEF74593D566C08DE6078"
                        };
                        foreach (var key in sharedKeysInstallerUserData) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // Only the 2016 material folder and two texture folders are deleted. Other
                        // texture folders under Materials\Textures are left in place.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2016");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016Medium");
                        // This success message is written only if every shared-component deletion
                        // above finished without an exception.
                        if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理 2016 共享组件");
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged. The stack trace and exception type are
                        // dropped.
                        if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }

                // This is reached on a normal finish, whether or not the shared block ran or
                // failed inside its own catch.
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // An exception from any step outside the shared block ends the run here. Later
                // steps are skipped, so some residue may remain.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Navisworks 2016 异常：{ex.Message}");
                // Progress is still set to 100 after a failure, so a listener sees the run as
                // finished in both the normal and the error path.
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
