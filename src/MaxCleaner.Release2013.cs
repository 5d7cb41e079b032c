/*
 * Removes what a 3ds Max 2013 installation leaves behind on Windows: running processes, install
 * folders, Start Menu folders, desktop shortcuts, installer and uninstall registry keys in both
 * the machine and user hives, per-user settings folders and program data. It runs as one fixed
 * sequence inside a single method of the partial MaxCleaner class, calling the class's helpers to
 * read and delete registry keys, delete files and folders, and end processes. Install locations
 * are read from the registry before the keys that hold them are deleted. An optional progress
 * callback receives rising percentages, and an optional log callback gets a timestamped line after
 * each stage.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace Norreren
{
    public partial class MaxCleaner : ICleaner
    {
        /// <summary>
        /// Both delegates may be null; every call to them is guarded, so the method can also run
        /// silently. cleanSharedComponents only controls the 2013 materials library, three extra
        /// installer products and the call to CleanSharedComponents; every other step runs
        /// regardless.
        /// </summary>
        private void Clean3Dmax2013(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Each log line starts with the local time in 24-hour form, for example "[14:05:09]".
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 3ds Max 2013 =====");

            // 1. 读取安装目录
            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\15.0", "Installdir", logMessage);
            // A null result is logged as 未找到 and makes the directory deletion below be skipped.
            // This read has to come before the registry step, which deletes the
            // SOFTWARE\Autodesk\3dsMax\15.0 key it reads from.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installDir ?? "未找到"}");

            // Progress values only rise through 10, 15, 25, 35, 40, 50, 60, 70 and 80, and the
            // last value this method sends is 90.
            if (updateProgress != null) updateProgress(10);

            // 2. 终止相关进程
            KillProcess("3dsmax");
            // All three processes are stopped before anything is deleted, because Windows will not
            // remove files that a running process still holds open.
            KillProcess("3dsmaxcmd");
            KillProcess("raysat_3dsmax2013_64server");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已终止3ds Max相关进程");

            if (updateProgress != null) updateProgress.Invoke(15);

            // 3. 删除主安装目录
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                // Only reached when the path is non-empty and IsRootDirectory returns false for
                // it, so an empty or root value read from the registry is never passed to
                // DeleteDirectory.
                DeleteDirectory(installDir);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除安装目录：{installDir}");
            }

            // 4. 删除 Composite 2013 安装目录（注册表中可能有效）
            string compositeInstallDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Composite\2013", "Install Directory", logMessage);
            // Same guard as for the main install directory. The Composite path is read at this
            // point because the registry step later deletes the SOFTWARE\Autodesk\Composite\2013
            // key it comes from.
            if (!string.IsNullOrEmpty(compositeInstallDir) && !IsRootDirectory(compositeInstallDir))
            {
                DeleteDirectory(compositeInstallDir);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除Composite 2013安装目录：{compositeInstallDir}");
            }

            if (updateProgress != null) updateProgress.Invoke(25);

            // 5. 删除开始菜单文件夹（ProgramData）
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 3ds Max 2013 64-bit");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk FBX Plug-ins");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Backburner");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Composite 2013 64-bit");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");

            if (updateProgress != null) updateProgress.Invoke(35);

            // 6. 删除公共桌面图标
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 3ds Max 2013 64-bit.lnk");
            // Besides the default shortcut, the Simplified Chinese and English variants are
            // removed as well.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 3ds Max 2013 64-bit - Simplified Chinese.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 3ds Max 2013 64-bit - English.lnk");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");

            if (updateProgress != null) updateProgress.Invoke(40);

            // 7. 删除关联产品注册表项
            string[] productSubKeys = {
        @"SOFTWARE\Classes\Installer\Products\00381E6046BB4661E8A65239CF76BB47",
        @"SOFTWARE\Classes\Installer\Products\139808F2532D7CF409DC8F8A099CB7F2",
        @"SOFTWARE\Classes\Installer\Products\86B5EDE70BF1D504880F3A246300D28A",
        @"SOFTWARE\Classes\Installer\Products\879B03F063539040CBC9A0F24B3CE5CF",
        @"SOFTWARE\Classes\Installer\Products\8F7924238982B454A94C7050A0BE533B",
        @"SOFTWARE\Classes\Installer\Products\C35BB6966E82466179E44DF2FFB5E840",
        @"SOFTWARE\Classes\Installer\Products\D6E743D330A524345BABA67781583F97"
    };
            // Each entry ends in a 32-character product code. For every entry the loop removes the
            // Products key and then the key with the same code under the S-1-5-18 UserData branch.
            foreach (var subKey in productSubKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, subKey);
                // 同时删除对应的 UserData 注册表项
                var parts = subKey.Split('\\');
                // Example: splitting
                // "SOFTWARE\Classes\Installer\Products\00381E6046BB4661E8A65239CF76BB47" on
                // backslashes gives five parts, and the last one,
                // "00381E6046BB4661E8A65239CF76BB47", becomes productGuid. Split always returns at
                // least one element, so the length check holds for every literal in the array.
                string productGuid = parts.Length > 0 ? parts[parts.Length - 1] : null;
                if (!string.IsNullOrEmpty(productGuid))
                {
                    // productGuid is appended unchanged, so the UserData key name matches the
                    // Products key name exactly.
                    string userDataPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + productGuid;
                    DeleteRegistryKey(RegistryHive.LocalMachine, userDataPath);
                }
            }
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

            if (updateProgress != null) updateProgress.Invoke(50);

            // 8. 删除软件安装位置注册表
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ADSKAssetLibrary\2013");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\backburner\2013.0");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Help\3dsMax\2013");
            DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3D347E6D-5A03-4342-B5BA-6A771885F379}");

            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\15.0");
            // This is the key the install directory was read from at the start, which is why that
            // read comes first.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\3dsMax\15.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Common\DirectConnect\7.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Composite\2013");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server x64 3dsMax\RegistryVersion17.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server x64 Direct Connect\RegistryVersion17.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R19.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\PLM\QualifyVersion\Max\15");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Reg\3dsMax\15");

            // CurrentUser keys belong to the account the cleaner runs under.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3ds Max 2013");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\3dsMax\15.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Composite\2013");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server x64 3dsMax\RegistryVersion17.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server x64 Direct Connect\RegistryVersion17.0");

            // Removing these Uninstall entries drops the related products from the Windows
            // installed-programs list.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{06E18300-BB64-1664-8E6A-2593FC67BB74}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0F30B978-3536-0409-BC9C-0A2FB4C35EFC}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2F808931-D235-4FC7-90CD-F8A890C97B2F}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{324297F8-2898-454B-9AC4-07050AEB35B3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{696BB53C-28E6-1664-974E-D42FFF5B8E04}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7EDE5B68-1FB0-405D-88F0-A34236002DA8}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 3ds Max 2013 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk DirectConnect 2013 64-bit");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk FBX Plug-in 2013.1 - 3ds Max 2013 64-bit");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");

            if (updateProgress != null) updateProgress.Invoke(60);

            // 9. 删除用户配置信息（AppData）
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // Two values are read from the current user's Shell Folders key. "Local AppData" feeds
            // appDataPath here, while the variable named localAppData holds the "AppData" value
            // and feeds roamingPath. The ?? "" keeps null out of Path.Combine, which throws
            // ArgumentNullException when given a null argument.
            string appDataPath = Path.Combine(GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage) ?? "", @"Autodesk\3dsMax\2013 - 64bit");
            DeleteDirectory(appDataPath);
            // Applies the same null-to-empty guard to the AppData value, after the read rather
            // than inline.
            if (localAppData == null) localAppData = "";
            // Example: an AppData value of D:\Profiles\AppData\Roaming gives
            // D:\Profiles\AppData\Roaming\Autodesk\3DSMAX\15.
            string roamingPath = Path.Combine(localAppData, @"Autodesk\3DSMAX\15");
            DeleteDirectory(roamingPath);
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

            if (updateProgress != null) updateProgress.Invoke(70);

            // 10. 删除程序数据残留（ProgramData、Program Files、Program Files (x86)）
            DeleteDirectory(@"C:\ProgramData\Autodesk\RevitInteropFor3dsMax 2013");
            DeleteDirectory(@"C:\ProgramData\Autodesk\3dsMax 2013");
            DeleteDirectory(@"C:\ProgramData\Autodesk\3DSMAX\15");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\MaxRevit2013.15.0.64.syncfg");
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2013.15.0.64.syncfg");

            DeleteDirectory(@"C:\Program Files\Autodesk\FBX\FBXPlugins\2013.1");
            DeleteDirectory(@"C:\Program Files\Autodesk\Composite 2013");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\DirectConnect2013 (64-bit)");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2013");

            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");
            // The 2013 materials folder sits under Common Files\Autodesk Shared, so it is only
            // targeted when the caller opts into shared cleanup.
            if (cleanSharedComponents)
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2013");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

            if (updateProgress != null) updateProgress.Invoke(80);

            // 11. 清理共享组件（如果启用）
            if (cleanSharedComponents)
            {
                // 删除2013组件的关联产品注册表（在Products下）
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9B21E606F14644642AA2FF83EA89A0DF");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\BEEBE7110BD58C34F96DDD85D31B25DD");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\CEE06785A6B84F3418AA96E683D1AFDD");

                // 删除对应的 UserData 注册表项
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9B21E606F14644642AA2FF83EA89A0DF");
                // Each UserData key uses the same code as one of the three Products keys above.
                // This repeats by hand the pairing that the loop in the product-key step builds
                // from the array.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BEEBE7110BD58C34F96DDD85D31B25DD");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CEE06785A6B84F3418AA96E683D1AFDD");

                // 删除2013组件的软件安装位置注册表
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{117EBEEB-5DB0-43C8-9FD6-DD583DB152DD}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{58760EEC-8B6A-43F4-81AA-696E381DFADD}");
                DeleteRegistryKey32(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{606E12B9-641F-4644-A22A-FF38AE980AFD}");

                // 删除2013材质库
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2013");

                // 继续执行通用的公共共享组件清理（Vault、Internet Update等）
                CleanSharedComponents(logMessage);

                // This line is written after CleanSharedComponents returns, so it comes after
                // anything that method logs through the same delegate.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2013材质库等）");
            }

            // 90 is the last progress value sent, and the closing log line follows it.
            if (updateProgress != null) updateProgress.Invoke(90);
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 3ds Max 2013 清理完成 =====");
        }
    }
}
