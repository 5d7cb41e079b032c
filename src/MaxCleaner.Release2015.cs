/*
 * Removes leftover 3ds Max 2015 files, shortcuts and registry entries by running one fixed
 * sequence of deletions through the class's registry and file helpers. Progress is reported
 * through the optional updateProgress callback as 10, 15, 18, 20, 25, 30, 40, 50, 60, 70 and 90.
 * Each stage is logged through the optional logMessage callback with a timestamp and a step
 * number. The install directory is read from the registry before the keys that hold it are
 * deleted. Shared material-library components are removed only when the caller asks for them.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.ServiceProcess;

namespace Norreren
{
    public partial class MaxCleaner : ICleaner
    {
        #region 清理装置  
        /// <summary>
        /// Both callbacks may be null: progress calls use ?.Invoke, and every log call is guarded
        /// by a null check. The steps run in source order, and no step's result stops a later step
        /// from running.
        /// </summary>
        private void Clean3Dmax2015(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 3ds Max 2015 =====");
            // This read must come before the registry steps, because SOFTWARE\Autodesk\3dsMax\17.0
            // is deleted later by both DeleteRegistryKey32 and DeleteRegistryKey, and the path
            // would then be lost.
            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\17.0", "Installdir", logMessage);
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installDir ?? "未找到"}");
            updateProgress?.Invoke(10);
            // A null or empty value skips the directory deletion, as does a path that
            // IsRootDirectory accepts, so a value naming a drive root is never passed to
            // DeleteDirectory.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{installDir}");
            }

            updateProgress?.Invoke(15);
            // The process is ended before its per-user data folder is deleted in the next stage.
            KillProcess("AdAppMgr");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已终止AdAppMgr进程");

            updateProgress?.Invoke(18);
            // localAppData is read once here and reused for the user-profile stage further down.
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // When the Shell Folders value is missing, the null falls back to "", so Path.Combine
            // returns the relative path "Autodesk\.AdskAppManager".
            string adAppMgr = Path.Combine(localAppData ?? "", @"Autodesk\.AdskAppManager");
            DeleteDirectory(adAppMgr);

            updateProgress?.Invoke(20);
            // Start-menu and ProgramData locations are fixed paths on drive C: and are not looked
            // up from the registry.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk 3ds Max 2015");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Backburner 2015");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");

            updateProgress?.Invoke(25);
            // The public desktop path is fixed, while the per-user desktop comes from the Shell
            // Folders "Desktop" value.
            DeleteFile(@"C:\Users\Public\Desktop\3ds Max 2015.lnk");
            string desktop = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Desktop", logMessage);
            DeleteFile(Path.Combine(desktop ?? "", "3ds Max 2015 - Simplified Chinese.lnk"));
            // desktop is normalised to "" only after its first use, where ?? "" already covered
            // null, so both shortcut deletions combine with the same base path.
            if (desktop == null) desktop = "";
            DeleteFile(Path.Combine(desktop, "3ds Max 2015 - English.lnk"));
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");

            updateProgress?.Invoke(30);
            // Each entry is deleted here, and its last path segment is also used to build the
            // matching UserData product key in the loop below.
            string[] hklmKeys = new[] {
                @"SOFTWARE\Classes\Installer\Products\0E617BB000510160000090D72C3F45FD",
                @"SOFTWARE\Classes\Installer\Products\2D83F5C8EFE84A943B5FFB2301EF1D86",
                @"SOFTWARE\Classes\Installer\Products\43AC761984E43E948829C33479932D3D",
                @"SOFTWARE\Classes\Installer\Products\7CE73B25638D01402046C342CBDE0201",
                @"SOFTWARE\Classes\Installer\Products\C7DE9C3246BCEF547AAEB16A665F85D9",
                @"SOFTWARE\Classes\Installer\Products\DED29E75C6CD5E149B1E678DB32DAEEB"
            };
            foreach (var key in hklmKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // For example,
                // "SOFTWARE\Classes\Installer\Products\0E617BB000510160000090D72C3F45FD" splits to
                // a last part "0E617BB000510160000090D72C3F45FD". That name is appended to the
                // S-1-5-18 Products path, and the second key is deleted.
                var parts = key.Split('\\');
                var keyName = parts.Length > 0 ? parts[parts.Length - 1] : null;
                // Every entry in the array ends in a non-empty segment, so the empty-name guard
                // never skips a key for this list.
                if (!string.IsNullOrEmpty(keyName)) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + keyName);
            }
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

            updateProgress?.Invoke(40);
            // These keys go through DeleteRegistryKey32, while the lists below use
            // DeleteRegistryKey. SOFTWARE\Autodesk\3dsMax\17.0 appears in both lists.
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\17.0");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Application Manager");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\backburner\2015.0");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\RevitContent\2015.0");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8C5F38D2-8EFE-49A4-B3F5-BF3210FED168}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Backburner 2015");

            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\17.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion19.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Common\DirectConnect\9.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Direct Connect\RegistryVersion19.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\PLM\QualifyVersion\Max\15");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Reg\3dsMax\15");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\RevitEngine\2015");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2015");

            // CurrentUser keys are removed only for the account that runs this code.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3ds Max 2015");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion19.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Direct Connect\RegistryVersion19.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\17.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Rx_3dsMax\2015");

            // These Uninstall entries are removed through DeleteRegistryKey, unlike the three
            // Uninstall entries above that go through DeleteRegistryKey32.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-1500-0610-0000-097DC2F354DF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{23C9ED7C-CB64-45FE-A7EA-1BA666F5589D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52B37EC7-D836-0410-0264-3C24BCED2010}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{57E92DED-DC6C-41E5-B9E1-76D83BD2EABE}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9167CA34-4E48-49E3-8892-3C439739D2D3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2015");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2015 Populate Data");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk DirectConnect 2015 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Server Engine for 3ds Max 2015");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for 3ds Max 2015");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");

            updateProgress?.Invoke(50);
            // The variable named personal holds the Shell Folders "AppData" value, not "Personal".
            // It is normalised to "" below before use.
            string personal = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // This is the same .AdskAppManager path already deleted earlier in the method. It is
            // built again here from the saved localAppData.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\.AdskAppManager"));
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\3dsMax\2015 - 64bit"));
            if (personal == null) personal = "";
            DeleteDirectory(Path.Combine(personal, @"Autodesk\3DSMAX\2015"));
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

            updateProgress?.Invoke(60);
            // ProgramData and Common Files locations are fixed paths on drive C:, covering both
            // Program Files and Program Files (x86).
            DeleteDirectory(@"C:\ProgramData\Autodesk\Direct Connect 2015");
            DeleteDirectory(@"C:\ProgramData\Autodesk\3dsMax 2015");
            DeleteDirectory(@"C:\ProgramData\Autodesk\3DSMAX\2015");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2015.17.0.64.syncfg");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\MaxRevit2015.17.0.64.syncfg");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\AppManager");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\PeoplePower\2.0");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\DirectConnect2015 (64-bit)");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2015");
            DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

            updateProgress?.Invoke(70);
            // When cleanSharedComponents is false, this whole block is skipped and progress goes
            // straight from 70 to 90.
            if (cleanSharedComponents)
            {
                // Each product key is removed from both Classes\Installer\Products and the
                // S-1-5-18 UserData Products tree, as in the main-program loop above, but listed
                // out by hand.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9D6646F9CFE601A49B137CD2A1F37136");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F337F724C6D4CB543942BE4713403C12");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\B07F2EBA49D89E44AA400FBD5360D326");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D6646F9CFE601A49B137CD2A1F37136");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F337F724C6D4CB543942BE4713403C12");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B07F2EBA49D89E44AA400FBD5360D326");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{427F733F-4D6C-45BC-9324-EB743104C321}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{ABE2F70B-8D94-44E9-AA04-F0DB35063D62}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9F6466D9-6EFC-4A10-B931-C72D1A3F1763}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2015");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2015");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2015");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2015");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2015Base");
                // CleanSharedComponents runs only after the 2015 material-library keys and folders
                // above have been removed, and it receives only the log callback.
                CleanSharedComponents(logMessage);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2015材质库等）");
            }
            // The highest value this method reports is 90, and it reports that value whether or
            // not shared components were cleaned.
            updateProgress?.Invoke(90);
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 3ds Max 2015 清理完成 =====");
        }
        #endregion
    }
}
