/*
 * Removes what a 3ds Max 2014 installation leaves behind, in one fixed sequence inside
 * Clean3Dmax2014. It reads the install locations from the registry first. It then ends related
 * processes and deletes the install and Composite directories, Start Menu folders, public desktop
 * shortcuts, Windows Installer and Uninstall registry entries, and per-user and ProgramData files.
 * When cleanSharedComponents is true, it also removes the 2014 material library entries plus
 * whatever CleanSharedComponents handles. Both callbacks are optional, and progress rises from 10
 * to 90 in fixed steps. The registry reads must come before step 7, which deletes the keys they
 * come from.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.ServiceProcess;

namespace Norreren
{
    /// <summary>
    /// 3dsMax清理工具
    /// </summary>
    public partial class MaxCleaner : ICleaner
    {
        #region 3ds Max 2014 清理
        
        /// <summary>
        /// 清理3ds Max 2014残留
        /// </summary>
        private void Clean3Dmax2014(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Either delegate may be null, and every log and progress call below is guarded the
            // same way. With no callbacks the cleanup runs silently. Each message starts with the
            // current time formatted as HH:mm:ss.
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] ===== 开始清理 3ds Max 2014 =====", DateTime.Now));

            // 1. 读取注册表INSTALLDIR
            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\16.0", "Installdir", logMessage);
            // When the lookup returns null, the log shows the placeholder text instead of an empty
            // value. The deletion in step 3 is skipped for both null and empty.
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", 
                    DateTime.Now, installDir ?? "未找到"));
            // Progress values are fixed milestones, not measured work: 10, 15, 25, 35, 40, 50, 60,
            // 70, 80 and 90. This method never reports 100.
            if (updateProgress != null)
                updateProgress(10);

            // 2. 关闭3ds Max相关进程
            KillProcess("3dsmax");
            // The three processes are ended before any deletion, so running 3ds Max executables
            // are not holding files under the install directory when DeleteDirectory runs.
            KillProcess("3dsmaxcmd");
            KillProcess("raysat_3dsmax2014_64server");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 2. 已终止3ds Max相关进程", DateTime.Now));
            if (updateProgress != null)
                updateProgress.Invoke(15);

            // 3. 删除程序安装目录
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                // Runs only when Installdir was non-empty and IsRootDirectory returned false for
                // it, so a flagged value never reaches DeleteDirectory.
                DeleteDirectory(installDir);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 3. 已删除安装目录：{1}", DateTime.Now, installDir));
            }
            
            // 删除Composite 2014安装目录
            string compositeInstallDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Composite\2014", "Install Directory", logMessage);
            // This value is read here, before step 7 deletes the Composite\2014 key it comes from.
            // The same empty-or-root guard as the main install directory applies. Both messages
            // carry the number 3 because they belong to one step.
            if (!string.IsNullOrEmpty(compositeInstallDir) && !IsRootDirectory(compositeInstallDir))
            {
                DeleteDirectory(compositeInstallDir);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 3. 已删除Composite 2014安装目录：{1}", DateTime.Now, compositeInstallDir));
            }
            if (updateProgress != null)
                updateProgress.Invoke(25);

            // 4. 清理开始菜单
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk 3ds Max 2014");
            // Start Menu paths are fixed under C:\ProgramData, so only the all-users folders on
            // drive C are removed. A per-user Start Menu is not touched by this method.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Backburner 2014");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Composite 2014");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理开始菜单相关信息", DateTime.Now));
            if (updateProgress != null)
                updateProgress.Invoke(35);

            // 5. 清理桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\3ds Max 2014.lnk");
            // Only the two named .lnk files on the public desktop are deleted.
            DeleteFile(@"C:\Users\Public\Desktop\3ds Max 2014 - Simplified Chinese.lnk");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理桌面软件关联图标", DateTime.Now));
            if (updateProgress != null)
                updateProgress.Invoke(40);

            // 6. 清理Installer安装产品注册表信息
            string[] installerKeys = new string[] {
                @"SOFTWARE\Classes\Installer\Products\0E617BB000410160000090D72C3F45FD",
                @"SOFTWARE\Classes\Installer\Products\2B2C7CF846F053B4AAD3B250D1002934",
                @"SOFTWARE\Classes\Installer\Products\36D4188E67BB98C42AE562E4FC110DD0",
                @"SOFTWARE\Classes\Installer\Products\6C1579007D2284543A31DA84AF7570F6",
                @"SOFTWARE\Classes\Installer\Products\7CE73B25638D90400046C342CBDE0201",
                @"SOFTWARE\Classes\Installer\Products\B6381947E956DD74BAFB8F57DA84DF01",
                @"SOFTWARE\Classes\Installer\Products\C279BAA513FF10B44854054C8206CE20"
            };
            // Each product is removed in two places. One is under Classes\Installer\Products; the
            // other is under the Installer UserData tree for S-1-5-18, the well-known LocalSystem
            // SID, where the same product code is the last path segment.
            foreach (string key in installerKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
                //删除UserData对应的产品ID
                string[] parts = key.Split('\\');
                // String.Split always returns at least one element, so the length check always
                // passes. The last element is the code after the final backslash, that is, the
                // segment following Products\ in each array entry.
                string productId = parts.Length > 0 ? parts[parts.Length - 1] : null;
                // productId would be empty only if a key ended in a backslash. None of the listed
                // keys do, so each one also yields a UserData deletion.
                if (!string.IsNullOrEmpty(productId))
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, 
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + productId);
                }
            }
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
            if (updateProgress != null)
                updateProgress.Invoke(50);

            // 7. 清理软件程序安装位置注册表信息
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\16.0");
            // The 3dsMax\16.0 key removed just before through DeleteRegistryKey32 is passed again
            // to DeleteRegistryKey below. Step 1 reads Installdir from this key, which is why that
            // read comes first.
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\backburner\2014.0");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Backburner 2014");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3D347E6D-5A03-4342-B5BA-6A771885F379}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\16.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Common\DirectConnect\8.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Composite\2014");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server x64 3dsMax\RegistryVersion18.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server x64 Direct Connect\RegistryVersion18.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R19.1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\RevitEngine\2014");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\VaultQualified 2014");
            // The five keys from here on are under CurrentUser, so only the hive of the account
            // running this process is cleaned.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3ds Max 2014");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\16.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server x64 3dsMax\RegistryVersion18.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server x64 Direct Connect\RegistryVersion18.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Rx_3dsMax\2014");

            // These Uninstall entries are listed by bracketed product code and by display name,
            // all through DeleteRegistryKey. The Backburner entry and one product-code entry
            // earlier in this step go through DeleteRegistryKey32 instead.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{009751C6-22D7-4548-A313-AD48FA57076F}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BB716E0-1400-0610-0000-097DC2F354DF}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52B37EC7-D836-0409-0064-3C24BCED2010}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5AAB972C-FF31-4B01-8445-50C42860EC02}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7491836B-659E-47DD-ABBF-F875AD48FD10}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8FC7C2B2-0F64-4B35-AA3D-2B051D009243}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E8814D63-BB76-4C89-A25E-264ECF11D00D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2014");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2014 64-bit Populate Data");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Composite 2014");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk DirectConnect 2014 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Essential Skills Movies for 3ds Max 2014 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Inventor Server Engine for 3ds Max 2014 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Interoperability for 3ds Max 2014");
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
            if (updateProgress != null)
                updateProgress.Invoke(60);

            // 8. 清理软件用户文件配置信息
            string appData = GetRegistryValue(RegistryHive.CurrentUser, 
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", 
                "AppData", logMessage);
            
            // Local AppData is read inline from the user's Shell Folders key. The ?? "" keeps a
            // missing value from reaching Path.Combine, which throws ArgumentNullException on a
            // null argument.
            DeleteDirectory(Path.Combine(
                GetRegistryValue(RegistryHive.CurrentUser, 
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", 
                "Local AppData", logMessage) ?? "", 
                @"Autodesk\3dsMax\2014 - 64bit"));

            // The roaming AppData value read above gets the same null-to-empty substitution before
            // it is combined with Autodesk\3DSMAX\16.
            appData = appData ?? "";
            DeleteDirectory(Path.Combine(appData, @"Autodesk\3DSMAX\16"));
            
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
            if (updateProgress != null)
                updateProgress.Invoke(70);

            // 9. 清理程序数据残留文件
            DeleteDirectory(@"C:\ProgramData\Autodesk\3DSMAX\16");
            // All paths in this step are hard-coded to drive C, not read from the registry or
            // environment.
            DeleteDirectory(@"C:\ProgramData\Autodesk\3dsMax 2014");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2014.16.0.64.syncfg");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\MaxRevit2014.16.0.64.syncfg");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\DirectConnect2014 (64-bit)");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2014");
            // This removes the whole Backburner folder under Program Files (x86), not a
            // 2014-specific subfolder.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");
            
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
            if (updateProgress != null)
                updateProgress.Invoke(80);

            // 10. 如果勾选了清理共享组件，删除共享组件
            if (cleanSharedComponents)
            {
                // 删除共享组件注册表信息
                DeleteRegistryKey(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Classes\Installer\Products\0123FB15528B2904E8D0666D9819E620");
                DeleteRegistryKey(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Classes\Installer\Products\91B9F446264AC994FBD403A0CBA2821B");
                DeleteRegistryKey(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Classes\Installer\Products\E4D3360A2FA5E3E47AA0EFC9B28D9A85");

                // The UserData deletions below use the same three product codes as the
                // Classes\Installer\Products keys just above. This repeats the two-location
                // removal of the step 6 loop as separate calls.
                DeleteRegistryKey(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0123FB15528B2904E8D0666D9819E620");
                DeleteRegistryKey(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\91B9F446264AC994FBD403A0CBA2821B");
                DeleteRegistryKey(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E4D3360A2FA5E3E47AA0EFC9B28D9A85");

                // Uninstall entries for the shared components, named by product code and by
                // Material Library name, all go through DeleteRegistryKey32.
                DeleteRegistryKey32(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{51BF3210-B825-4092-8E0D-66D689916E02}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{644F9B19-A462-499C-BF4D-300ABC2A28B1}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A0633D4E-5AF2-4E3E-A70A-FE9C2BD8A958}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2014");
                DeleteRegistryKey32(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2014");
                DeleteRegistryKey32(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2014");

                // 删除共享文件
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2014");
                // Only the 2014 materials folder and the UPI2014Base texture folder are removed
                // directly. CleanSharedComponents, called below, receives only logMessage, so it
                // has no progress callback.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2014Base");
                
                // 清理其他3dsMax共享组件
                CleanSharedComponents(logMessage);
                
                // This message is logged only when shared components were cleaned. When the flag
                // is false, step 10 writes no log line.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 10. 共享组件清理完成（2014材质库等）", DateTime.Now));
            }
            // 90 is reported whether or not step 10 ran, so the caller sees the same last progress
            // value either way.
            if (updateProgress != null)
                updateProgress.Invoke(90);

            // The closing banner is logged after the 90 milestone, so it is the last callback this
            // method makes.
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] ===== 3ds Max 2014 清理完成 =====", DateTime.Now));
        }
        #endregion
    }
}
