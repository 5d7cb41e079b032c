/*
 * Removes what a 3ds Max 2016 installation leaves behind, as one step of the MaxCleaner partial
 * class. It reads the install folder and the current user's shell folders from the registry, then
 * deletes folders, shortcuts and registry keys in a fixed sequence of numbered stages. Each stage
 * writes a timestamped line through the optional logMessage callback and reports a rising
 * percentage through the optional updateProgress callback, so either callback may be null. The
 * path lookups, deletions, process kill and shared-component cleanup all go through helper methods
 * of the same class. Shared material-library items are touched only when the caller passes
 * cleanSharedComponents as true.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Principal;
using Microsoft.Win32;
using System.ServiceProcess;

namespace Norreren
{
    // 清理器实现
    public partial class MaxCleaner : ICleaner
    {
        /// <summary>
        /// Runs the stages top to bottom with no early return. Progress goes 10, 15, 18, 20, 25,
        /// 30, 40, 50, 60, 70 and then 90, so with cleanSharedComponents false it jumps from 70
        /// straight to 90, and this method never reports 100 itself.
        /// </summary>
        private void Clean3Dmax2016(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Every log line is prefixed with the local time in 24-hour HH:mm:ss form, for example
            // "[14:05:09] ", and each call is guarded because logMessage is optional.
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] ===== 开始清理 3ds Max 2016 =====");
            // The install folder is read from the 18.0 key before anything else, because that same
            // key is passed to DeleteRegistryKey in stage 7, so the read has to come first.
            string installPath = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\3dsMax\18.0",
                "Installdir",
                logMessage);
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 1. 读取安装目录: " + (installPath ?? "未找到"));
            if (updateProgress != null) updateProgress(10);

            // 清理安装目录
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                // Deletion is skipped when the value is null or empty, or when IsRootDirectory
                // returns true for it, so a registry value pointing at a drive root is not handed
                // to DeleteDirectory.
                DeleteDirectory(installPath);
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 2. 已删除安装目录：" + installPath);
            }
            if (updateProgress != null) updateProgress(15);

            // 关闭资产管理组件
            KillProcess("AdAppMgr");
            // The log line reports the kill without looking at any result from KillProcess.
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 3. 已终止AdAppMgr进程");
            if (updateProgress != null) updateProgress(18);

            // 清理应用管理器缓存及开始菜单文件夹
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Local AppData",
                logMessage);
            // If Local AppData is missing, localAppData is null and Path.Combine gets an empty
            // first part, which returns the second part unchanged, so the delete then targets a
            // path relative to the process's current directory.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\.AdskAppManager"));
            if (updateProgress != null) updateProgress(20);

            // The Start Menu folders use a fixed C:\ProgramData path rather than a looked-up
            // location, so they match only when that is the machine's common data folder.
            DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk 3ds Max 2016");
            DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk\\Autodesk Application Manager");
            DeleteDirectory("C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs\\Autodesk Backburner 2016");
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 4. 已清理开始菜单相关信息");
            if (updateProgress != null) updateProgress(25);

            // 清理桌面图标
            DeleteFile(@"C:\Users\Public\Desktop\3ds Max 2016.lnk");
            // The Desktop value comes from the same Shell Folders key as Local AppData, read again
            // here for its own value name.
            string desktopPath = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Desktop",
                logMessage);
            DeleteFile(Path.Combine(desktopPath ?? "", "3ds Max 2016 - Simplified Chinese.lnk"));
            // The first shortcut used the ?? "" form, while this line replaces a null desktopPath
            // itself so the next combine needs no guard; both routes give the same result for a
            // missing value.
            if (desktopPath == null) desktopPath = "";
            DeleteFile(Path.Combine(desktopPath, "3ds Max 2016 - English.lnk"));
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 5. 已清理桌面软件关联图标");
            if (updateProgress != null) updateProgress(30);

            // 清理Installer/Products相关注册表项
            string[] productKeys = new string[] {
                @"SOFTWARE\Classes\Installer\Products\0E617BB000610160000090D72C3F45FD",
                @"SOFTWARE\Classes\Installer\Products\0FAFF4C1BBD6A7F43A686447D7608062",
                @"SOFTWARE\Classes\Installer\Products\2D83F5C8EFE94A943B5FFB2301EF1D86",
                @"SOFTWARE\Classes\Installer\Products\43AC761985E43E948829C33479932D3D",
                @"SOFTWARE\Classes\Installer\Products\7CE73B25638D01404046C342CBDE0201",
                @"SOFTWARE\Classes\Installer\Products\DED29E75C7CD5E149B1E678DB32DAEEB"
            };
            // Each key is first deleted under Classes\Installer\Products, and then its last path
            // segment is reused as the name of a matching key under
            // Installer\UserData\S-1-5-18\Products, so both branches are cleared from one list.
            foreach (var keyPath in productKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, keyPath);
                // 删除对应GUID的UserData项
                string[] parts = keyPath.Split('\\');
                // Split on the backslash takes the final segment, which for the first entry is
                // "0E617BB000610160000090D72C3F45FD". The empty check matters only for an entry
                // ending in a backslash, whose last segment is empty and would skip the second
                // delete.
                string guid = parts.Length > 0 ? parts[parts.Length - 1] : null;
                if (!string.IsNullOrEmpty(guid))
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine,
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + guid);
                }
            }
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 6. 已清理主程序注册表关联信息");
            if (updateProgress != null) updateProgress(40);

            // 清理附加组件的安装位置指向信息
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Application Manager");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\backburner\2016.0");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Help\3dsMax\2016");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\RevitContent\2016.0");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8C5F38D2-9EFE-49A4-B3F5-BF3210FED168}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Backburner 2016");
            // From here the keys go through DeleteRegistryKey instead of the DeleteRegistryKey32
            // used for the seven keys above. A key is handled only by the helper it is listed
            // under, so moving it between the groups changes how it is removed. This 18.0 key is
            // the one the install folder was read from.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\18.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion20.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\PLM\QualifyVersion\Max\16");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\RevitEngine\2016");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{2637F5DE-31E0-41FA-8EF7-7022C1F6DDAE}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2016");
            // These four keys sit under HKEY_CURRENT_USER, so only the settings of the account
            // running the cleaner are removed.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3ds Max 2016");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion20.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\18.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Rx_3dsMax\2016");
            // Uninstall entries appear both under brace-wrapped GUID names and under product
            // titles, and each is listed explicitly.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-1600-0610-0000-097DC2F354DF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1C4FFAF0-6DBB-4F7A-A386-46747D060826}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52B37EC7-D836-0410-0464-3C24BCED2010}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{57E92DED-DC7C-41E5-B9E1-76D83BD2EABE}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9167CA34-4E58-49E3-8892-3C439739D2D3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2016");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2016 Populate Data");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Civil View for 3ds Max 2016 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Server Engine for 3ds Max 2016");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for 3ds Max ");
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 7. 已清理软件安装位置注册表信息");
            if (updateProgress != null) updateProgress(50);

            // 清理用户配置和数据
            string appData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "AppData",
                logMessage);
            // Reuses localAppData from the lookup before stage 4 instead of reading Shell Folders
            // again. The same null fallback applies, so a missing value turns these into relative
            // paths.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\.AdskAppManager"));
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\3dsMax\2016 - 64bit"));
            // Same null-to-empty normalisation as desktopPath above, so a missing AppData value
            // leaves a relative path.
            if (appData == null) appData = "";
            DeleteDirectory(Path.Combine(appData, @"Autodesk\3DSMAX\2016"));
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 8. 已清理软件用户配置信息文件");
            if (updateProgress != null) updateProgress(60);

            // 清理用户数据残留
            string userName = GetCurrentUserName();
            // The profile path is built by plain concatenation under a fixed C:\Users from
            // GetCurrentUserName, not from the AppData or Local AppData values read above.
            DeleteDirectory("C:\\Users\\" + userName + "\\Autodesk\\3ds Max 2016");
            DeleteDirectory("C:\\ProgramData\\Autodesk\\3dsMax 2016");
            DeleteDirectory("C:\\ProgramData\\Autodesk\\Civil View\\2016");
            DeleteDirectory("C:\\ProgramData\\Autodesk\\3DSMAX\\2016");
            // The Synergy configuration files are removed one by one with DeleteFile, because the
            // Synergy folder itself is left in place.
            DeleteFile("C:\\ProgramData\\Autodesk\\Synergy\\Max2016.18.0.64.syncfg");
            DeleteFile("C:\\ProgramData\\Autodesk\\Synergy\\MaxRevit2016.18.0.64.syncfg");
            // Common Files folders are listed under both Program Files and Program Files (x86),
            // and AppManager appears in each.
            DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\AppManager");
            DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\PeoplePower\\3.0");
            DeleteDirectory("C:\\Program Files\\Common Files\\Autodesk Shared\\Revit Interoperability 2016");
            DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\AppManager");
            DeleteDirectory("C:\\Program Files (x86)\\Autodesk\\Backburner");
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 9. 已清理程序数据残留文件");
            if (updateProgress != null) updateProgress(70);

            // 清理2016材质库等共享组件
            if (cleanSharedComponents)
            {
                // Runs only on opt-in. The four Products keys here and the four UserData keys
                // below share the same four names, written out rather than derived by the split
                // loop used in stage 6.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\45A5A514E52351849904268A98AC8377");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7E35DA49B39419247841A7B367D17238");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\CE6D7A922C36DF2418348521BA2D29F3");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E6CFC4B60BCEEF74593D566C08DE6078");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\45A5A514E52351849904268A98AC8377");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7E35DA49B39419247841A7B367D17238");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CE6D7A922C36DF2418348521BA2D29F3");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E6CFC4B60BCEEF74593D566C08DE6078");
                // Every Uninstall entry in this shared group goes through DeleteRegistryKey32,
                // unlike the Products and UserData keys just above.
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{29A7D6EC-63C2-42FD-8143-5812ABD2923F}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{415A5A54-325E-4815-9940-62A889CA3877}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6B4CFC6E-ECB0-47FE-95D3-65C680ED0687}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{94AD53E7-493B-4291-8714-7A3B761D2783}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2016");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2016");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2016");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2016");
                DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\2016");
                DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\Textures\\UPI2016Base");
                DeleteDirectory("C:\\Program Files (x86)\\Common Files\\Autodesk Shared\\Materials\\Textures\\UPI2016Medium");
                // CleanSharedComponents receives only the log callback, so progress stays at 70
                // until it returns and 90 is reported.
                CleanSharedComponents(logMessage);
                if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] 10. 共享组件清理完成（2016材质库等）");
            }
            // Reported whether or not the shared stage ran, so both paths reach the same final
            // value.
            if (updateProgress != null) updateProgress(90);

            // 清理完成
            if (logMessage != null) logMessage("[" + DateTime.Now.ToString("HH:mm:ss") + "] ===== 3ds Max 2016 清理完成 =====");
        }
    }
}
