/*
 * Removes what one desktop application's 2016 release leaves behind on a Windows machine by
 * running a fixed script of registry key deletions, folder and shortcut deletions, and process
 * terminations. The method first reads four install locations from the registry and deletes those
 * folders. It then removes shortcuts, installer and uninstall registrations, per-user settings
 * folders and shared program data, in that order. Progress goes out through the optional
 * updateProgress callback at fixed percentages, and each finished stage writes one timestamped
 * line through the optional logMessage callback. The work itself is done by DeleteRegistryKey,
 * DeleteDirectory, DeleteFile, KillProcess and GetRegistryValue.
 */
using System;
using System.ServiceProcess;
using Microsoft.Win32;
using System.IO;

namespace Norreren
{
    public partial class InventorCleaner : ICleaner
    {
        /// <summary>
        /// Either delegate may be null, because every use is guarded by a null check, so a caller
        /// can pass null to run silently. cleanSharedComponents adds the removal of shared library
        /// registrations and folders before the main stages. With false those are left in place and
        /// everything else still runs.
        /// </summary>
        private void CleanInventor2016(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Wraps the whole cleanup so that the method itself does not throw; the caller learns
            // of a failure only through logMessage, never through a rethrow or a return value.
            try
            {
                // Timestamps use the HH:mm:ss pattern, a 24-hour clock in local time, so 2:05:09
                // pm is written as 14:05:09. The rest of the message is a fixed Chinese string
                // naming the release being cleaned.
                if (logMessage != null) 
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoDesk Inventor 2016", DateTime.Now));

                // In order, this method reports 10, 20, 30, 40, 60, 70, 80 and 90; 90 is the last
                // value it sends.
                if (updateProgress != null) updateProgress(10);

                if (cleanSharedComponents)
                {
                    // The shared block has its own try, so a failure there is logged under its own
                    // message and the main cleanup below still runs instead of being abandoned.
                    try
                    {
                        // Six hex key names appear twice, once under Classes\Installer\Products
                        // and once under Installer\UserData\S-1-5-18\Products, so both installer
                        // registrations of each shared package go together. The remaining entries
                        // are uninstall entries in the WOW6432Node view, keyed either by a braced
                        // GUID or by a display name.
                        string[] sharedOnlyGuids = {
                            @"SOFTWARE\Classes\Installer\Products\ED5F852F44CED9247AB85FA981728EB0", @"SOFTWARE\Classes\Installer\Products\1D4FD5AF95DC38143B4D77A965947868",
                            @"SOFTWARE\Classes\Installer\Products\45A5A514E52351849904268A98AC8377", @"SOFTWARE\Classes\Installer\Products\7E35DA49B39419247841A7B367D17238",
                            @"SOFTWARE\Classes\Installer\Products\CE6D7A922C36DF2418348521BA2D29F3", @"SOFTWARE\Classes\Installer\Products\E6CFC4B60BCEEF74593D566C08DE6078",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F258F5DE-EC44-429D-A78B-F59A1827E80B}", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FA5DF4D1-CD59-4183-B3D4-779A56498786}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{29A7D6EC-63C2-42FD-8143-5812ABD2923F}", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{415A5A54-325E-4815-9940-62A889CA3877}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6B4CFC6E-ECB0-47FE-95D3-65C680ED0687}", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{94AD53E7-493B-4291-8714-7A3B761D2783}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library 2016",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2016",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2016",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2016",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2016",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2016",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\ED5F852F44CED9247AB85FA981728EB0", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1D4FD5AF95DC38143B4D77A965947868",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\45A5A514E52351849904268A98AC8377", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7E35DA49B39419247841A7B367D17238",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CE6D7A922C36DF2418348521BA2D29F3", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E6CFC4B60BCEEF74593D566C08DE6078"
                        };
                        // Although the loop variable is called guid, each entry is a full key path
                        // relative to HKEY_LOCAL_MACHINE and is passed on unchanged.
                        foreach (string guid in sharedOnlyGuids) { DeleteRegistryKey(RegistryHive.LocalMachine, guid); }

                        // Both folders sit under the 32-bit Common Files tree and are removed only
                        // when shared cleanup was requested.
                        string matBase = @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2016";
                        string matTexture = @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016Base";
                        DeleteDirectory(matBase); DeleteDirectory(matTexture);

                        // This line is logged only if every call in the block returned without
                        // throwing; otherwise the catch below writes the exception text instead.
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 已清理 2016 共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message goes into the log line. Execution then falls through to
                        // the main cleanup below.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }

                // The four install locations are read here, before step 5 deletes the keys that
                // hold them; all four keys read in this block also appear in installLocKeys.
                // Moving these reads after step 5 would leave the paths unreadable.
                // GetRegistryValue is also handed logMessage.
                string inventorInstallPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor\RegistryVersion20.0", "InstallLocation", logMessage);
                
                KillProcess("mitsijm.exe"); // 删除安装目录前先结束mitsijm.exe解除锁定
                
                // inventorInstallPath can come back null or empty when the value is missing.
                // DeleteDirectory receives it as is, and the success log line further down is
                // skipped in that case.
                DeleteDirectory(inventorInstallPath);
                // The next three lookups follow the same read-then-delete pattern for companion
                // components, but their deletions are not logged individually.
                string trueViewPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\DWG TrueView\R14\dwgviewr-F001:409", "Location", logMessage);
                DeleteDirectory(trueViewPath);
                string reCapPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5\ProductSpecific", "InstallLocation", logMessage);
                DeleteDirectory(reCapPath);
                string vaultPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Vault Basic\21.0\VEXP-2110:804", "InstallLocation", logMessage);
                DeleteDirectory(vaultPath);
                
                // Only the main install path appears in the log, and only when it was found; the
                // other three directories produce no message.
                if (!string.IsNullOrEmpty(inventorInstallPath) && logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, inventorInstallPath));

                if (updateProgress != null) updateProgress(20);

                // 3. 清理开始菜单和桌面图标
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Design Review 2013.lnk");
                // Shortcut removal mixes single .lnk files and whole Start Menu folders. Only the
                // all-users Start Menu under ProgramData and the public desktop are addressed,
                // each by a fixed absolute path.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Data Management");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\DWG TrueView 2016 - English");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Inventor 2016");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 2016");
                DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap 2016.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Vault Basic 2016.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\DWG TrueView 2016 - English.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Inventor Professional 2016.lnk");

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单和桌面图标", DateTime.Now));

                if (updateProgress != null) updateProgress(30);

                // 4. 清理主程序注册表关联信息
                KillProcess("AdAppMgr.exe");
                // The named process is ended just above, before these deletions. mainProgGuids
                // holds fourteen Classes\Installer\Products entries, and the same fourteen hex
                // names are removed again under UserData\S-1-5-18\Products through userDataGuids.
                // Keeping the two lists in step makes both registrations of a product go together.
                string[] mainProgGuids = {
                    @"SOFTWARE\Classes\Installer\Products\00EB65A1E619D2345A67BE002DFF4805", @"SOFTWARE\Classes\Installer\Products\0E617BB000610120000090D72C3F45FD",
                    @"SOFTWARE\Classes\Installer\Products\116E902B11556DA44B3BD9639FD3CB4D", @"SOFTWARE\Classes\Installer\Products\1561DF6F00003301102083B7FAB9B3A0",
                    @"SOFTWARE\Classes\Installer\Products\195DD4F746021000000017707DF0D34B", @"SOFTWARE\Classes\Installer\Products\195DD4F746021000022517707DF0D34B",
                    @"SOFTWARE\Classes\Installer\Products\1DCED64B46021FE40000227DE11878C7", @"SOFTWARE\Classes\Installer\Products\62A625FC461200000000209E05916B82",
                    @"SOFTWARE\Classes\Installer\Products\765BD3513FF6DA94CAF4688F3ACCDFBF", @"SOFTWARE\Classes\Installer\Products\7D2F3875820F9040100000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\9A795662461200000225CDFBB29661B6", @"SOFTWARE\Classes\Installer\Products\AA149365550CAAF4B8404A0E426AF1E7",
                    @"SOFTWARE\Classes\Installer\Products\B34299DA700F00001BCC224ADD4D9BF6", @"SOFTWARE\Classes\Installer\Products\B34299DA700F40801BCC224ADD4D9BF6"
                };
                foreach (string guid in mainProgGuids) { DeleteRegistryKey(RegistryHive.LocalMachine, guid); }

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));

                // The jump from 40 to 60 spans step 5, which performs the most registry deletions.
                if (updateProgress != null) updateProgress(40);

                // 5. 清理软件安装位置注册表信息
                string[] installLocKeys = {
                    @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5", @"SOFTWARE\Autodesk\Autodesk Sync", @"SOFTWARE\Autodesk\CatalogBrowserAddin2016",
                    @"SOFTWARE\Autodesk\DesktopContent2016", @"SOFTWARE\Autodesk\DWG TrueView\R14", @"SOFTWARE\Autodesk\Extensions\2015",
                    @"SOFTWARE\Autodesk\Inventor\RegistryVersion20.0", @"SOFTWARE\Autodesk\Moldflow MITSI\2016", @"SOFTWARE\Autodesk\ObjectDBX\R20.1",
                    @"SOFTWARE\Autodesk\PLM\Autodesk Vault Basic 21.0", @"SOFTWARE\Autodesk\RevitEngine\2016", @"SOFTWARE\Autodesk\Vault Basic\21.0",
                    @"SOFTWARE\Autodesk\Structural\RSA Engine\28.5"
                };
                // Each entry is a version-specific branch, so sibling version keys for other
                // releases are not in this list.
                foreach (string keyPath in installLocKeys) { DeleteRegistryKey(RegistryHive.LocalMachine, keyPath); }

                // Each braced GUID is appended to the fixed UPI2 parent path, so the first entry
                // becomes ...\UPI2\{06714C82-596A-4004-8B1D-4310126FFB8A}. The braces are part of
                // the subkey name.
                string[] guidFolders = { "{06714C82-596A-4004-8B1D-4310126FFB8A}", "{5EA2E8B8-9946-4D06-9B0F-FD50D6726F12}", "{8C5C1574-1DAB-45CA-BBA5-0BFD985D7C5C}", "{A2B12E37-A367-4981-8966-148483A9591B}", "{CF5F2ADE-4F89-4C02-910F-3237AFEA2A9A}", "{D2502BDB-CBC9-4C82-9E40-394AE609AE15}", "{FD9ECCFD-E8E5-478E-A49E-5ABA276FD53F}" };
                foreach (string guid in guidFolders) { DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + guid); }

                // Some of the same branches are also removed from HKEY_CURRENT_USER, which reaches
                // only the profile of the account running this process. The last of these five
                // keys has no LocalMachine counterpart in this method.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.5");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Sync");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\DWG TrueView\R14");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor\RegistryVersion20.0");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Rx_Inventor\2016");

                // Uninstall entries are listed under both the native Uninstall key and the
                // WOW6432Node view. Names include braced product codes and plain display names,
                // and one display name contains Chinese characters that must match the key name
                // exactly.
                string[] uninstallKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-1600-0210-0000-097DC2F354DF}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1A56BE00-916E-432D-A576-EB00D2FF8450}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{266597A9-2164-0000-2052-DCBF2B69166B}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-F028-0409-0100-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2064-0001-0000-7107D70F3DB4}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F4DD591-2064-0001-2052-7107D70F3DB4}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AD99243B-F007-0000-B1CC-22A4DDD4B96F}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AD99243B-F007-0804-B1CC-22A4DDD4B96F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B209E611-5511-4AD6-B4B3-9D36F93DBCD4}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B46DECD1-2064-4EF1-0000-22D71E81877C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CF526A26-2164-0000-0000-02E95019B628}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F6FD1651-0000-1033-0102-387BAF9B3B0A}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 6.0.3.1100", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Content Center Libraries 2016 (Desktop Content)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Electrical Catalog Browser 2016 - 简体中文 (Simplified Chinese)", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Professional 2016",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 2016", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for Inventor 2016",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Vault Basic 2016 (Client)", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\DWG TrueView 2016 - English",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{153DB567-6FF3-49AD-AC4F-86F8A3CCFDFB}", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{563941AA-C055-4FAA-8B04-A4E024A61F7E}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager", @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Design Review 2013"
                };
                // Every entry goes to HKEY_LOCAL_MACHINE, including the WOW6432Node paths, which
                // are addressed by their literal names.
                foreach (string keyPath in uninstallKeys) { DeleteRegistryKey(RegistryHive.LocalMachine, keyPath); }

                string[] userDataGuids = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\00EB65A1E619D2345A67BE002DFF4805",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E617BB000610120000090D72C3F45FD",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\116E902B11556DA44B3BD9639FD3CB4D",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1561DF6F00003301102083B7FAB9B3A0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\765BD3513FF6DA94CAF4688F3ACCDFBF",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746021000000017707DF0D34B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\195DD4F746021000022517707DF0D34B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1DCED64B46021FE40000227DE11878C7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\62A625FC461200000000209E05916B82",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875820F9040100000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9A795662461200000225CDFBB29661B6",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\AA149365550CAAF4B8404A0E426AF1E7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B34299DA700F00001BCC224ADD4D9BF6",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B34299DA700F40801BCC224ADD4D9BF6"
                };
                // This loop deletes the second registration of each product removed from
                // Classes\Installer\Products in step 4.
                foreach (string k in userDataGuids) { DeleteRegistryKey(RegistryHive.LocalMachine, k); }

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));

                if (updateProgress != null) updateProgress(60);

                // 6. 清理软件用户配置信息数据文件残留
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Both folder locations are read from the current user's Explorer Shell Folders
                // values rather than built from a fixed drive path, so they follow wherever that
                // profile's folders point.
                string roamingAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // The ?? "" keeps Path.Combine from throwing ArgumentNullException when a value is
                // missing. In that case the argument is the relative part alone, for example
                // Autodesk\Inventor 2016.
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\.AdskAppManager"));
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\DWG TrueView 2016 - English"));
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Inventor 2016"));
                DeleteDirectory(Path.Combine(roamingAppData ?? "", @"Autodesk\DWG TrueView 2016 - English"));
                // The same two product subfolders are removed from both the local and the roaming
                // location; the app-manager folder is removed from the local location only.
                DeleteDirectory(Path.Combine(roamingAppData ?? "", @"Autodesk\Inventor 2016"));

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));

                if (updateProgress != null) updateProgress(70);

                // 7. 清理程序数据残留文件
                KillProcess("AdSync.exe");
                // The sync process is ended on the line above before its folders are deleted, in
                // the same way the earlier kills come before deleting folders those processes may
                // hold open.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.02");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor 2016");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Vault 2016");
                // These paths mix the native Program Files tree and the 32-bit Program Files (x86)
                // tree, all as fixed paths on drive C.
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\Program Files\Autodesk\DWG TrueView 2016 - English");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Autodesk Robot Structural Analysis Engine 2015Q4");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2015");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Design Review 2013");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
                // The Public Documents folders are shared by all users of the machine and are
                // removed along with the program data.
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor 2016");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Inventor Electrical Library 2016");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\DWG TrueView 2016 - English");

                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));

                // Two progress values are sent back to back with no work between them, so a
                // listener sees 80 immediately followed by 90.
                if (updateProgress != null) updateProgress(80);

                if (updateProgress != null) updateProgress(90);
            }
            catch (Exception ex)
            {
                // Reaching here skips every stage after the failing call, along with that stage's
                // progress updates. The last percentage reported therefore shows roughly how far
                // the cleanup got before the exception.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理 Inventor 2016 异常：{1}", DateTime.Now, ex.Message));
            }
        }
    }
}
