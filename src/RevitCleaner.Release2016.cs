/*
 * Removes the 2016 release's leftovers from a Windows machine in one fixed sequence of numbered
 * steps. It first reads two install locations from the registry and deletes those directories. It
 * then removes start-menu folders, the public desktop shortcut, installer and uninstall registry
 * keys under HKLM and HKCU, per-user AppData folders, and residues under ProgramData and Program
 * Files. Each step writes a timestamped line to the optional log callback, and progress rises
 * through fixed checkpoints from 20 to 90. Material-library shared components are removed only
 * when the caller asks for it.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class RevitCleaner : ICleaner
    {
        /// <summary>
        /// Either callback may be null, and every use is guarded, so the method also runs silently.
        /// No exception handling appears in this method, so an exception thrown by any helper call
        /// ends the run at that step and skips everything after it.
        /// </summary>
        private void CleanRevit2016(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Every log line shares this prefix, and HH gives a 24-hour clock, for example
            // [14:05:09].
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 Revit 2016 =====");

            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2016");
            // The checkpoints are 20, 30, 40, 60, 70, 80 and 90, so this method never reports 100
            // itself.
            if (updateProgress != null) updateProgress(20);

            // Both locations must be read before any registry deletion. This key sits under
            // SOFTWARE\Autodesk\Revit\2016, and the key on the next line is listed verbatim in
            // regKeys2. Step 7 deletes both, so reading them afterwards would find nothing.
            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Revit\2016\REVIT-05:0804", "InstallationLocation", logMessage);
            string installDirAlt = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{EB74BC54-293E-4942-AE3E-E9E6241D91F4}", "INSTALLDIR", logMessage);
            // Only the primary location is logged here, with 未找到 standing in when it is null. The
            // alternate location is logged only if it is actually deleted.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 读取安装目录: {installDir ?? "未找到"}");

            // A null or empty value, or one for which IsRootDirectory returns true, is skipped.
            // Such a registry value therefore never reaches DeleteDirectory.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除软件安装目录：{installDir}");
            }
            else
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除");
            }

            // This check has no else branch, so a missing alternate location leaves no log line.
            // Both install-directory messages reuse step number 3.
            if (!string.IsNullOrEmpty(installDirAlt) && !IsRootDirectory(installDirAlt))
            {
                DeleteDirectory(installDirAlt);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除附加安装目录：{installDirAlt}");
            }

            if (updateProgress != null) updateProgress(30);

            // These paths are hard-coded to C:\ProgramData rather than read from the registry.
            // They match only when Windows keeps that folder on drive C.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit 2016");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");

            // Only the shortcut on the public desktop is removed, not one on the current user's
            // own desktop.
            DeleteFile(@"C:\Users\Public\Desktop\Revit 2016.lnk");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");

            // The process is ended before its folder under Local AppData is deleted, because
            // Windows can refuse to delete files that a running process holds open.
            KillProcess("AdAppMgr.exe");
            // Shell Folders is read under HKCU, so the path belongs to the account running the
            // cleaner. The same value is read again into appDataLocal below.
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            if (!string.IsNullOrEmpty(localAppData))
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\.AdskAppManager"));

            if (updateProgress != null) updateProgress(40);

            // These four packed product codes reappear under Installer\UserData\S-1-5-18\Products
            // in regKeys2. Together the two lists remove both installer records of each product,
            // one under Classes and one under the LocalSystem SID.
            string[] regKeys1 = new string[]
            {
                @"SOFTWARE\Classes\Installer\Products\0A4B643700610150000007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\0D03014900610140000018B83BA859CF",
                @"SOFTWARE\Classes\Installer\Products\0DEDC535096D837438EE9050A663B5CA",
                @"SOFTWARE\Classes\Installer\Products\61138A5C45683A743A1B7B96508C1A89"
            };
            foreach (var key in regKeys1)
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

            // All of these keys are deleted from HKLM. Most use the 64-bit paths, and only the
            // application-manager uninstall entry is under WOW6432Node. The list includes the two
            // keys read at the start of the method.
            string[] regKeys2 = new string[]
            {
                @"SOFTWARE\Autodesk\Extensions\2016",
                @"SOFTWARE\Autodesk\Revit\2016",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2016",
                @"SOFTWARE\Autodesk\Workflow\6.0",
                @"SOFTWARE\Autodesk\UPI2\{5FCF0027-832F-4A11-9CEB-03553E68F2ED}",
                @"SOFTWARE\Autodesk\UPI2\{EB74BC54-293E-4942-AE3E-E9E6241D91F4}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{535CDED0-D690-4738-83EE-09056A365BAC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-1600-0510-0000-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{941030D0-1600-0410-0000-818BB38A95FC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C5A83116-8654-47A3-A3B1-B76905C8A198}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Revit 2016 Add-in 64 bit",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2016",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Content Libraries 2016 - 简体中文 (Simplified Chinese)",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Workflows 2016",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Revit 2016",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Revit Content Libraries 2016 - 简体中文 (Simplified Chinese)",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700610150000007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0D03014900610140000018B83BA859CF",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0DEDC535096D837438EE9050A663B5CA",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\61138A5C45683A743A1B7B96508C1A89"
            };
            foreach (var key in regKeys2)
                DeleteRegistryKey(RegistryHive.LocalMachine, key);

            // The Autodesk Revit 2016 path was already removed under HKLM above. Listing it here
            // removes the per-user copy of that key as well.
            string[] regKeys3 = new string[]
            {
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2016",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit 2016"
            };
            foreach (var key in regKeys3)
                DeleteRegistryKey(RegistryHive.CurrentUser, key);
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");

            if (updateProgress != null) updateProgress(60);

            // This repeats the earlier Local AppData lookup, so both normally yield the same path.
            // The Roaming path comes from the AppData value of the same key.
            string appDataLocal = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appDataRoaming = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // Path.Combine throws on a null argument, so each folder group is skipped when its
            // shell-folder value is missing. An empty value is skipped the same way.
            if (!string.IsNullOrEmpty(appDataLocal))
            {
                DeleteDirectory(Path.Combine(appDataLocal, @"Autodesk\Revit\Autodesk Revit 2016"));
                DeleteDirectory(Path.Combine(appDataLocal, @"Autodesk\Revit\.AdskAppManager"));
            }
            if (!string.IsNullOrEmpty(appDataRoaming))
            {
                // Add-in manifests, the product's own settings and the RVT data are removed from
                // the roaming profile for this version only. Other versions' folders are left in
                // place.
                DeleteDirectory(Path.Combine(appDataRoaming, @"Autodesk\Revit\Addins\2016"));
                DeleteDirectory(Path.Combine(appDataRoaming, @"Autodesk\Revit\Autodesk Revit 2016"));
                DeleteDirectory(Path.Combine(appDataRoaming, @"Autodesk\RVT\2016"));
            }
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

            if (updateProgress != null) updateProgress(70);

            // All of these machine-wide paths are fixed literals on drive C. Two entries are
            // single files rather than directories, so they go through DeleteFile.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit\Addins\2016");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Server 2016");
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\RVT_2016.xml");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\WorkflowHost2016.syncfg");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT\2016");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT 2016");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Structural\Common Data\2016");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Workflows\6.0");
            DeleteDirectory(@"C:\Program Files\Autodesk\BIM360GlueAddins\Revit2016Addin");
            DeleteDirectory(@"C:\Program Files\Autodesk\Workflows Application 2016");
            // The AppManager folders in both Program Files trees are removed whether or not
            // shared-component cleanup is selected. Only the material libraries depend on the
            // flag.
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\AppManager");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2016");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Shell\2016");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Structural\COM\2016");
            DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

            if (updateProgress != null) updateProgress(80);

            // When the flag is false, no material-library key or folder is touched and only a skip
            // message is logged.
            if (cleanSharedComponents)
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 开始清理共享组件（2016 材质库）");

                // These six packed codes match the six UserData entries below, one for one.
                // Removing both lists clears both installer records for each library.
                string[] matRegistryKeys = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\ED5F852F44CED9247AB85FA981728EB0",
                    @"SOFTWARE\Classes\Installer\Products\1D4FD5AF95DC38143B4D77A965947868",
                    @"SOFTWARE\Classes\Installer\Products\45A5A514E52351849904268A98AC8377",
                    @"SOFTWARE\Classes\Installer\Products\7E35DA49B39419247841A7B367D17238",
                    @"SOFTWARE\Classes\Installer\Products\CE6D7A922C36DF2418348521BA2D29F3",
                    @"SOFTWARE\Classes\Installer\Products\E6CFC4B60BCEEF74593D566C08DE6078"
                };
                foreach (var key in matRegistryKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // The library uninstall entries are deleted only under the 32-bit WOW6432Node
                // view. Six are keyed by GUID and six by display name.
                string[] matUninstallKeys = new string[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F258F5DE-EC44-429D-A78B-F59A1827E80B}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FA5DF4D1-CD59-4183-B3D4-779A56498786}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{29A7D6EC-63C2-42FD-8143-5812ABD2923F}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{415A5A54-325E-4815-9940-62A889CA3877}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6B4CFC6E-ECB0-47FE-95D3-65C680ED0687}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{94AD53E7-493B-4291-8714-7A3B761D2783}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library 2016",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2016",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2016",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2016",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2016",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2016"
                };
                foreach (var key in matUninstallKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);

                string[] matUserDataKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\ED5F852F44CED9247AB85FA981728EB0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1D4FD5AF95DC38143B4D77A965947868",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\45A5A514E52351849904268A98AC8377",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7E35DA49B39419247841A7B367D17238",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CE6D7A922C36DF2418348521BA2D29F3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E6CFC4B60BCEEF74593D566C08DE6078"
                };
                foreach (var key in matUserDataKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // The library folders live under Program Files (x86), unlike the 64-bit shared
                // folders removed in step 9.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2016");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016Base");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2016Medium");

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2016 材质库相关已移除）");
            }
            else
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 已跳过共享组件清理（未勾选共享组件选项）");
            }

            // The last checkpoint is 90, and completion is announced only through the log line
            // that follows.
            if (updateProgress != null) updateProgress(90);
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] ===== Revit 2016 清理完成 =====");
        }
    }
}
