/*
 * Removes what the 2018 release of the application leaves behind on a Windows machine: its install
 * folder, shortcuts, Windows Installer and uninstall registry entries, per-user settings and
 * program data, and, on request, the shared components installed with it. Clean3Dmax2018 works
 * through these as numbered steps in a fixed order. It logs each step through the optional
 * logMessage delegate and reports a rising percentage through updateProgress. Paths are either
 * fixed strings or built at run time from registry values, the user name and the user SID, and
 * every deletion goes through helpers of the partial MaxCleaner class.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Management;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;

namespace Norreren
{
    public partial class MaxCleaner : ICleaner
    {
        /// <summary>
        /// cleanSharedComponents decides two things: whether the first product code in the loop is
        /// removed, and whether step 10 runs. Progress goes 10, 15, 18, 20, 25, 30, 40, 50, 60, 70
        /// and then 90 on both paths.
        /// </summary>
        private void Clean3Dmax2018(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Both delegates are optional, since every log and progress call in the method is
            // null-checked. Passing null for either one only silences that channel.
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 3ds Max 2018 =====");
            }

            // The install folder is read from the machine-wide 20.0 key, and step 7 deletes that
            // same key. This read must therefore stay ahead of the registry cleanup. A null result
            // is logged with the 未找到 placeholder and skips the deletion below.
            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\20.0", "Installdir", logMessage);
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installDir ?? "未找到"}");
            if (updateProgress != null) updateProgress(10);

            // Deletion is skipped when the value is null or empty, or when IsRootDirectory reports
            // it, so a value that IsRootDirectory flags is never handed to DeleteDirectory.
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                DeleteDirectory(installDir);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{installDir}");
            }
            if (updateProgress != null) updateProgress(15);

            // The service is stopped and both processes are ended before the desktop app folder is
            // deleted in the next step, because a running program can hold its files open and
            // block their deletion.
            StopService("AdAppMgrSvc");
            KillProcess("AutodeskDesktopApp");
            KillProcess("AdAppMgrSvc");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已停止AdAppMgrSvc服务并终止相关进程");
            if (updateProgress != null) updateProgress(18);

            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            if (updateProgress != null) updateProgress(20);

            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 3ds Max 2018");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Desktop App");
            // Both the English and the Chinese folder names are tried, so the shortcuts go
            // whichever language was installed.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Backburner 2018.0");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");
            if (updateProgress != null) updateProgress(25);

            // These three shortcuts sit on the shared public desktop. The two after the lookup
            // below sit on the current user's own desktop.
            DeleteFile(@"C:\Users\Public\Desktop\3ds Max 2018.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
            // The current user's desktop folder comes from the Shell Folders key rather than from
            // a fixed path.
            string publicDesktop = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Desktop", logMessage);
            // If the lookup returns null, the ?? "" makes Path.Combine return only the bare .lnk
            // name, which is a path relative to the process's current directory.
            DeleteFile(Path.Combine(publicDesktop ?? "", "3ds Max 2018 - Simplified Chinese.lnk"));
            DeleteFile(Path.Combine(publicDesktop ?? "", "3ds Max 2018 - English.lnk"));
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");
            if (updateProgress != null) updateProgress(30);

            // The first code is also listed among the shared components. This loop removes its
            // entries only when cleanSharedComponents is set.
            string[] productCodes = new string[]
            {
                @"SOFTWARE\Classes\Installer\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65",
                @"SOFTWARE\Classes\Installer\Products\06DBB67CBD903B345B0BFB008CB005C0",
                @"SOFTWARE\Classes\Installer\Products\0E617BB000810160000090D72C3F45FD",
                @"SOFTWARE\Classes\Installer\Products\7C9601742E909824E87B582273DF68E7",
                @"SOFTWARE\Classes\Installer\Products\7CE73B25638D01407046C342CBDE0201",
                @"SOFTWARE\Classes\Installer\Products\7FDE8C15ADFFA034B8E58159FF41CA7B",
                @"SOFTWARE\Classes\Installer\Products\A02E4891B4813704784F76553FEE7596",
                @"SOFTWARE\Classes\Installer\Products\AA5F830028482BB4A882F3AED1857DA8"
            };
            // Each code removes two keys: its Classes\Installer\Products entry, and the matching
            // S-1-5-18 UserData entry built from the last segment of its path.
            foreach (string code in productCodes)
            {
                // With the flag off, the loop handles 7 of the 8 codes, skipping only index 0.
                if (!cleanSharedComponents && code == productCodes[0]) continue;
                DeleteRegistryKey(RegistryHive.LocalMachine, code);
                // Example: splitting
                // "SOFTWARE\Classes\Installer\Products\06DBB67CBD903B345B0BFB008CB005C0" on '\'
                // gives five parts. The last part, "06DBB67CBD903B345B0BFB008CB005C0", becomes
                // subKey.
                string[] parts = code.Split('\\');
                string subKey = parts.Length > 0 ? parts[parts.Length - 1] : null;
                if (!string.IsNullOrEmpty(subKey))
                {
                    // S-1-5-18 is the LocalSystem SID, under which Windows Installer records
                    // per-machine product data.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + subKey);
                }
            }
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            if (updateProgress != null) updateProgress(40);

            // Step 7 removes the remaining registry traces: vendor settings, uninstall entries
            // that feed the installed-programs list, and installer product data. These are spread
            // over both the machine hive and the current user's hive.
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Application Manager");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\backburner\2018.0");
            // This shared-components key is deleted even when cleanSharedComponents is false. The
            // flag guards only the first loop entry and step 10.
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Installer\SharedComponents\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{082F51CE-D023-4939-AAF9-8869A6F64686}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0038F5AA-8482-4BB2-8A28-3FEA1D58D78A}");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Backburner 2018.0");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");
            // This is the key that step 1 read the install folder from. By this point the folder
            // path has already been used.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\20.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion22.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\RevitEngine\2018");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0BB716E0-1800-0610-0000-097DC2F354DF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{52B37EC7-D836-0410-0764-3C24BCED2010}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2018");
            // These four keys live under HKEY_CURRENT_USER, so only the account running the
            // cleaner is cleared. Other users' profiles keep their copies.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3ds Max 2018");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\20.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\RegistryVersion22.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Rx_3dsMax\2018");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-1800-0610-0000-097DC2F354DF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1984E20A-184B-4073-87F4-6755F3EE5769}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{471069C7-09E2-4289-8EB7-852237FD867E}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{51C8EDF7-FFDA-430A-8B5E-1895FF14ACB7}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52B37EC7-D836-0410-0764-3C24BCED2010}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C76BBD60-09DB-43B3-B5B0-BF00C80B500C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2018");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Civil View for 3ds Max 2018 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Server Engine for 3ds Max 2018");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for 3ds Max 2018");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\NVIDIA mental ray and IRay feature plugins for 3ds Max 2018");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\06DBB67CBD903B345B0BFB008CB005C0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0E617BB000810160000090D72C3F45FD");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7C9601742E909824E87B582273DF68E7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7CE73B25638D01407046C342CBDE0201");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7FDE8C15ADFFA034B8E58159FF41CA7B");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A02E4891B4813704784F76553FEE7596");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\AA5F830028482BB4A882F3AED1857DA8");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            if (updateProgress != null) updateProgress(50);

            // The roaming AppData and Local AppData folders are both read from the current user's
            // Shell Folders key. As in step 5, a null lookup turns each combined path into a
            // relative one.
            string userProfile = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Desktop App"));
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\3dsMax\2018 - 64bit"));
            DeleteDirectory(Path.Combine(userProfile ?? "", @"Autodesk\3DSMAX\2018"));
            DeleteDirectory(Path.Combine(userProfile ?? "", @"Autodesk\3dsMax 2018"));
            DeleteDirectory(Path.Combine(userProfile ?? "", @"Autodesk\Autodesk Desktop App"));
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            if (updateProgress != null) updateProgress(60);

            // The user name is spliced into a fixed C:\Users path. This line therefore reaches the
            // profile only when profiles are stored under that folder on drive C.
            string userName = GetCurrentUserName();
            DeleteDirectory(@"C:\Users\" + userName + @"\Autodesk\3ds Max 2018");
            DeleteDirectory(@"C:\ProgramData\Autodesk\3dsMax 2018");
            DeleteDirectory(@"C:\ProgramData\Autodesk\3DSMAX\2018");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Civil View\2018");
            // This is the only single file removed in step 9; every other line here removes a
            // whole folder.
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2018.20.0.64.syncfg");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2018");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            if (updateProgress != null) updateProgress(70);

            // Everything below runs only when the caller asks for it. Without it, progress jumps
            // straight from 70 to 90.
            if (cleanSharedComponents)
            {
                // The licensing service is stopped first, so it is no longer running while its
                // registry entries and the shared files below are removed.
                StopService("FlexNet Licensing Service 64");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{79D5E475-5EAB-4474-84F5-BD612337A175}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65");
                // Unlike the other UserData paths, this one is keyed by the current user's own SID
                // rather than S-1-5-18. The SID is looked up at run time and spliced into the
                // path.
                string userSid = GetCurrentUserSid();
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + userSid + @"\Products\574E5D97BAE54744485FDB1632731A57");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\23AD5CE6D20D4D743A4C89C8B11C5AEF");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\6F7DA77177C905E4AB357B52C9F582D2");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\911DEDCF969A84E4A8232DA16D0B2335");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E11674879E2971943B59179CD1251340");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\23AD5CE6D20D4D743A4C89C8B11C5AEF");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6F7DA77177C905E4AB357B52C9F582D2");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\911DEDCF969A84E4A8232DA16D0B2335");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E11674879E2971943B59179CD1251340");
                // The uninstall entries for the shared material libraries and related packages go
                // through DeleteRegistryKey32, like the step 7 entries at its start.
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{177AD7F6-9C77-4E50-BA53-B7259C5F282D}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6EC5DA32-D02D-47D4-A3C4-988C1BC1A5FE}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7847611E-92E9-4917-B395-71C91D523104}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FCDED119-A969-4E48-8A32-D21AD6B03253}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2018");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2018");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2018");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2018");
                // The material library folders for this release are removed last among the
                // explicit paths, before the general shared-component cleanup.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2018");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018AILBase");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018Base");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018Medium");
                // CleanSharedComponents receives only the logger and not updateProgress. Progress
                // therefore stays at 70 until it returns and the method reports 90.
                CleanSharedComponents(logMessage);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2018 License Service/Certificate Package/材质库等）");
            }
            // This is reported outside the if, so both paths end at the same value.
            if (updateProgress != null) updateProgress(90);

            // This closing log line is written whether or not step 10 ran.
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 3ds Max 2018 清理完成 =====");
        }
    }
}
