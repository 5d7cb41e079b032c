/*
 * Removes the leftovers of the 2018 release from a Windows machine in ten fixed steps. It deletes
 * install folders found through registry values, Start Menu and public desktop shortcuts,
 * file-association and Windows Installer registry keys, and per-user and machine-wide data
 * folders. When cleanSharedComponents is set, it also removes the shared material libraries. The
 * method relies on the class's GetRegistryValue, IsRootDirectory, DeleteDirectory, DeleteFile and
 * DeleteRegistryKey helpers, and after each step it sends a timestamped line to logMessage and
 * raises updateProgress. Either callback may be null, and every call to them is guarded.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Architecture 2018-2023 清理器
    /// </summary>
    public partial class AutoCADArchitectureCleaner : ICleaner
    {
        // ---- AutoCAD Architecture 2018 清理 ----
        private void CleanAutoCADArchitecture2018(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Any exception thrown in steps one to nine abandons the rest of the run; the outer
            // catch logs its message and still sets progress to 100.
            try
            {
                // Every message starts with the local time in HH:mm:ss inside brackets, e.g. a run
                // at 14:05:09 logs a line beginning "[14:05:09]".
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Architecture 2018", DateTime.Now));
                // Progress values are absolute percentages, not increments: from this 10 each of
                // steps one to eight adds 10 up to 90, then 95 and finally 100.
                if (updateProgress != null) updateProgress(10);

                // 第一步：删除软件安装目录
                string installPath = GetRegistryValue(
                    RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R22.0\ACAD-1004:804",
                    "AcadLocation",
                    logMessage);
                // The folder is deleted only when the AcadLocation value is non-empty and
                // IsRootDirectory returns false for it.
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath)) DeleteDirectory(installPath);
                // A second install path is read from a separate key in the machine hive and goes
                // through the same empty and root checks before its folder is deleted.
                string recapPath = GetRegistryValue(
                    RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360\R4.0\ProductSpecific",
                    "InstallLocation",
                    logMessage);
                if (!string.IsNullOrEmpty(recapPath) && !IsRootDirectory(recapPath)) DeleteDirectory(recapPath);
                if (!string.IsNullOrEmpty(installPath) && logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, installPath));
                if (updateProgress != null) updateProgress.Invoke(20);

                // 第二步：清理开始菜单相关信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2018 - 简体中文 (Simplified Chinese)");
                // Shortcut and folder paths in steps two and three are fixed absolute paths on
                // drive C, not resolved from the environment or the registry.
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(30);

                // 第三步：清理桌面软件关联图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2018 (美国公制) - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(40);

                // 第四步：清理文件文件打开方式关联残留
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.1004.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.22");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理文件文件打开方式关联残留", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(50);

                // 第五步：清理主程序注册表关联信息
                string[] mainProductKeys =
                {
                    @"SOFTWARE\Classes\Installer\Products\0733D412E6476884E8AA7596BE780D44",
                    @"SOFTWARE\Classes\Installer\Products\48C72DE60000330110204DADFECF322C",
                    @"SOFTWARE\Classes\Installer\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65",
                    @"SOFTWARE\Classes\Installer\Products\E95DC56B177A4534AAB43C0EB194B6DC",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100100001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82100140801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400100001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400100001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400100001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400100001520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400140801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400140801220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82400140801420FCF3A3907BD7"
                };
                // Keys under SOFTWARE\Classes\Installer\Products are Windows Installer's
                // machine-wide product registrations; the same thirteen identifiers reappear under
                // UserData in userDataKeys below.
                foreach (var key in mainProductKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // Subkeys of Explorer's MyComputer\NameSpace add items to the This PC view, so
                // removing this one removes the entry it added.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(60);

                // 第六步：清理软件安装位置注册表信息（机器级 + 当前用户级）
                string[] lmRegKeys =
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R22.0",
                    @"SOFTWARE\Autodesk\AutoCAD Architecture 2018 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\80",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2018",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360",
                    @"SOFTWARE\Autodesk\Autodesk Sync",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App"
                };
                // Step six runs in order: machine-wide vendor keys, the current user's copies
                // (lmRegKeys has two entries more than currentUserKeys), uninstall entries,
                // installer UserData records, and finally per-user installer product and feature
                // keys.
                foreach (var key in lmRegKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                string[] currentUserKeys =
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R22.0",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\80",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2018",
                    @"SOFTWARE\Autodesk\Autodesk ReCap 360",
                    @"SOFTWARE\Autodesk\Autodesk Sync"
                };
                foreach (var key in currentUserKeys) DeleteRegistryKey(RegistryHive.CurrentUser, key);
                // WindowsIdentity.User can be null, in which case the SID becomes an empty string
                // and the per-user UserData block below is skipped.
                string currentUserSid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                string[] autodeskProductCodes =
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1001-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1001-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1004-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1004-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1004-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1004-0000-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1004-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1004-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1004-0804-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6ED27C84-0000-1033-0102-D4DAEFFC23C2}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B65CD59E-A771-4354-AA4B-C3E01B496BCD}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 8.2.3.1800",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Architecture 2018 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap"
                };
                // Uninstall entries are what the installed-programs list shows; some are named by
                // GUID and some by display name, so both forms are listed.
                foreach (var key in autodeskProductCodes) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                string[] wow6432Uninstall =
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{20EC0CA2-346E-4660-9903-51B278DF15F6}"
                };
                // The WOW6432Node path is written out to reach the 32-bit uninstall branch of the
                // machine hive.
                foreach (var key in wow6432Uninstall) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                string[] userDataKeys =
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\48C72DE60000330110204DADFECF322C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0733D412E6476884E8AA7596BE780D44",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E95DC56B177A4534AAB43C0EB194B6DC",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100100001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82100140801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400100001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400100001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400100001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400100001520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400140801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400140801220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82400140801420FCF3A3907BD7"
                };
                // S-1-5-18 is the LocalSystem SID, under which Windows Installer records
                // per-machine installs; these thirteen keys match mainProductKeys one for one.
                foreach (var key in userDataKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // Per-user installs are recorded under the user's SID; these three identifiers
                    // are the same three removed afterwards from the current user's Installer
                    // Products and Features keys.
                    string[] currentUserUserDataKeys =
                    {
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\860621E179A32E240AAD96C0BE07347B",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\886594D78120A2148A04843579266CF1",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\8BE8A2B0C0F1A7342877A70D93D3C471"
                    };
                    // UserData lives in the machine hive even for per-user records, which is why
                    // LocalMachine is used with a user SID in the path.
                    foreach (var key in currentUserUserDataKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                string[] installerProductKeysForAcad2018 =
                {
                    @"SOFTWARE\Microsoft\Installer\Products\860621E179A32E240AAD96C0BE07347B",
                    @"SOFTWARE\Microsoft\Installer\Products\886594D78120A2148A04843579266CF1",
                    @"SOFTWARE\Microsoft\Installer\Products\8BE8A2B0C0F1A7342877A70D93D3C471"
                };
                // Product and feature records share identifiers, so each of the three appears in
                // both this list and featureKeysForAcad2018.
                foreach (var key in installerProductKeysForAcad2018) DeleteRegistryKey(RegistryHive.CurrentUser, key);
                string[] featureKeysForAcad2018 =
                {
                    @"SOFTWARE\Microsoft\Installer\Features\860621E179A32E240AAD96C0BE07347B",
                    @"SOFTWARE\Microsoft\Installer\Features\886594D78120A2148A04843579266CF1",
                    @"SOFTWARE\Microsoft\Installer\Features\8BE8A2B0C0F1A7342877A70D93D3C471"
                };
                foreach (var key in featureKeysForAcad2018) DeleteRegistryKey(RegistryHive.CurrentUser, key);

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(70);

                // 第七步：清理软件用户配置信息文件
                string appDataLocal = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "Local AppData", logMessage) ?? string.Empty;
                // Both values come from the current user's Shell Folders key; a null result is
                // turned into an empty string before Path.Combine, which throws on a null
                // argument.
                string appDataNormal = GetRegistryValue(RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "AppData", logMessage) ?? string.Empty;
                // Each vendor folder is removed from both the local and the roaming profile area,
                // and the desktop app folder is covered under both its Chinese and its English
                // name.
                DeleteDirectory(Path.Combine(appDataLocal, @"Autodesk\ACA 2018"));
                DeleteDirectory(Path.Combine(appDataLocal, @"Autodesk\Autodesk 桌面应用程序"));
                DeleteDirectory(Path.Combine(appDataLocal, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appDataNormal, @"Autodesk\ACA 2018"));
                DeleteDirectory(Path.Combine(appDataNormal, @"Autodesk\Autodesk 桌面应用程序"));
                DeleteDirectory(Path.Combine(appDataNormal, @"Autodesk\Autodesk Desktop App"));

                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(80);

                // 第八步：清理程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\ACA 2018");
                // Step eight mixes ProgramData folders with leftovers under Program Files and
                // Program Files (x86), all as fixed drive C paths.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2018");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap 360");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.04");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2018 2018");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Sync");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                if (updateProgress != null) updateProgress.Invoke(90);

                // 第九步：清理根目录相关的子目录
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Architecture 2018");
                // Step nine sends no log line; it only moves progress from 90 to 95.
                if (updateProgress != null) updateProgress.Invoke(95);

                // 第十步（可选）：清理共享组件
                if (cleanSharedComponents)
                {
                    // Step ten runs only when the caller passes cleanSharedComponents as true;
                    // otherwise progress goes from 95 straight to 100.
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2018版本共享组件", DateTime.Now));
                    // The inner try keeps a shared-cleanup failure from reaching the outer catch,
                    // so it is logged with its own message and the run still ends through the
                    // normal progress call below.
                    try
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}");

                        // The first identifier also appears in mainProductKeys and was already
                        // passed to DeleteRegistryKey in step five.
                        string[] installerKeys2018Extra =
                        {
                            @"SOFTWARE\Classes\Installer\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65",
                            @"SOFTWARE\Classes\Installer\Products\E11674879E2971943B59179CD1251340",
                            @"SOFTWARE\Classes\Installer\Products\6F7DA77177C905E4AB357B52C9F582D2",
                            @"SOFTWARE\Classes\Installer\Products\911DEDCF969A84E4A8232DA16D0B2335"
                        };
                        foreach (var key in installerKeys2018Extra) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // These are the same four identifiers as installerKeys2018Extra, this time
                        // under the LocalSystem UserData branch.
                        string[] userData2018Extra =
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E11674879E2971943B59179CD1251340",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6F7DA77177C905E4AB357B52C9F582D2",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\911DEDCF969A84E4A8232DA16D0B2335"
                        };
                        foreach (var key in userData2018Extra) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // Uninstall entries for the shared libraries sit in the 32-bit WOW6432Node
                        // branch, named either by GUID or by display name.
                        string[] uninstall2018Keys =
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{7847611E-92E9-4917-B395-71C91D523104}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{177AD7F6-9C77-4E50-BA53-B7259C5F282D}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FCDED119-A969-4E48-8A32-D21AD6B03253}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2018",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2018",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2018"
                        };
                        foreach (var key in uninstall2018Keys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // The matching material and texture folders are removed last, under the
                        // 32-bit Common Files tree.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2018");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018AILBase");

                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理2018版本共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }

                // This call is reached after step nine or step ten, whether or not shared cleanup
                // raised an error.
                if (updateProgress != null) updateProgress.Invoke(100);
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged; progress is still set to 100, so a failed run ends at
                // the same value as a completed one.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Architecture 2018 异常：{1}", DateTime.Now, ex.Message));
                if (updateProgress != null) updateProgress.Invoke(100);
            }
        }
    }
}
