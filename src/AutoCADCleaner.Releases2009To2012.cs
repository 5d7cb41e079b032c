/*
 * Removes what four releases of a CAD application, 2009 through 2012, leave behind on a Windows
 * machine, with one private routine per release and all four in the same shape. Each reads the
 * install folder from the machine registry and removes it unless the path is empty or a root. It
 * then clears shortcuts, a drawing-file class key, installer and uninstall entries, the current
 * user's profile folders and the shared program data folder. After each step it logs a timestamped
 * message numbered 1 to 9 and reports progress from 20 to 90 in steps of ten. Apart from the
 * install path, nothing here checks whether a lookup or removal succeeded, and the steps always
 * run in this fixed order.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.ServiceProcess;

namespace Norreren
{
    public partial class AutoCADCleaner : ICleaner
    {
        /// <summary>
        /// Cleans release 2009, whose keys sit under the R17.2 branch. Either delegate may be null,
        /// and each call is guarded, so passing null simply silences logging or progress.
        /// </summary>
        private void CleanAutoCAD2009(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The install folder comes from the AcadLocation value under the WOW6432Node (32-bit)
            // view of the release key. The subkey name differs per release and is used exactly as
            // written.
            string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R17.2\ACAD-7001:804", "AcadLocation", logMessage);
            // The ?? fallback makes a missing value log as 未找到 instead of a blank. HH gives
            // 24-hour time, so a run at 2:05:09 pm prints [14:05:09].
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {(installPath ?? "未找到")}");

            // This guard is what stops a bad registry value from wiping a whole drive. A null or
            // empty path, or one for which IsRootDirectory returns true, falls to the else branch.
            // For example, installPath null logs the skip message and removes nothing.
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                // Nothing in this routine catches exceptions, so one thrown by any helper ends the
                // routine and the later steps don't run.
                DeleteDirectory(installPath);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{installPath}");
            }
            else
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }
            // Progress is a bare number sent after each step: 20, 30, and so on up to 90. None of
            // the routines ever reports 100.
            if (updateProgress != null) updateProgress(20);

            // The Start menu and desktop locations are fixed paths on drive C, unlike the profile
            // folders in step 8, which are read from the registry.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\AutoCAD 2009 - Simplified Chinese");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单快捷方式");
            if (updateProgress != null) updateProgress(30);

            // Both public-desktop shortcut names, with and without the language suffix, are passed
            // in turn.
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2009 - Simplified Chinese.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2009.lnk");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
            if (updateProgress != null) updateProgress(40);

            // Release 2009 removes the .17 drawing class under HKEY_CLASSES_ROOT.
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.17");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
            if (updateProgress != null) updateProgress(50);

            // This installer product key name reappears under the UserData branch in step 7. Keep
            // the two strings in step with each other.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F387510074080002000060BECB6AB");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            if (updateProgress != null) updateProgress(60);

            // Step 7 removes the release branch under HKLM's 32-bit view and under HKCU. It then
            // removes the uninstall entry by its bracketed identifier and by its display name,
            // each under both the 32-bit and 64-bit registry views.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R17.2");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R17.2");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-7001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-7001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2009 - Simplified Chinese");
            // 中文版
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2009 - Simplified Chinese");
            // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer records
            // per-machine products.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F387510074080002000060BECB6AB");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            if (updateProgress != null) updateProgress(70);

            // Profile folders are read from the current user's Shell Folders key, so only the
            // profile running the cleaner is handled. The ?? "" below keeps null out of
            // Path.Combine, which would otherwise throw ArgumentNullException.
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\AutoCAD 2009"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\AutoCAD 2009"));
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            if (updateProgress != null) updateProgress(80);

            // Machine-wide program data is the last step, and it leaves progress at 90.
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2009");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            if (updateProgress != null) updateProgress(90);
        }

        /// <summary>
        /// Runs the same nine steps as the 2009 routine, for release 2010. It uses the R18.0
        /// branch, the .18 drawing class and 2010 folder names.
        /// </summary>
        private void CleanAutoCAD2010(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The lookup subkey name for 2010 is kept as written, like the one in the 2009
            // routine.
            string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R18.0\ACAD-8001:804", "AcadLocation", logMessage);
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {(installPath ?? "未找到")}");

            // The same guard as in 2009 applies: an empty path, or one IsRootDirectory accepts, is
            // logged as skipped instead of being removed.
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                DeleteDirectory(installPath);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{installPath}");
            }
            else
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }
            if (updateProgress != null) updateProgress(20);

            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\AutoCAD 2010 - Simplified Chinese");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单快捷方式");
            if (updateProgress != null) updateProgress(30);

            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2010 - Simplified Chinese.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2010.lnk");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
            if (updateProgress != null) updateProgress(40);

            // AutoCAD.Drawing.18 is the same key name that the 2011 and 2012 routines remove, so
            // running any of the three clears it.
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.18");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
            if (updateProgress != null) updateProgress(50);

            // This product key name must match the one in the UserData path of step 7 below.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F387510084080002000060BECB6AB");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            if (updateProgress != null) updateProgress(60);

            // As in 2009, the release branch and both uninstall names are removed from both
            // registry views, and from HKCU for the release branch.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R18.0");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R18.0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-8001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-8001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2010 - Simplified Chinese");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2010 - Simplified Chinese");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F387510084080002000060BECB6AB");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            if (updateProgress != null) updateProgress(70);

            // Both profile paths come from the current user's Shell Folders values, combined with
            // the 2010 folder name.
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\AutoCAD 2010"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\AutoCAD 2010"));
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            if (updateProgress != null) updateProgress(80);

            // This is the final step. Progress stops at 90 here, as it does in the other routines.
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2010");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            if (updateProgress != null) updateProgress(90);
        }

        /// <summary>
        /// Runs the same nine steps again, for release 2011. It uses the R18.1 branch and 2011
        /// folder names.
        /// </summary>
        private void CleanAutoCAD2011(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The 2011 lookup subkey is read the same way, and only this value decides whether a
            // folder is removed in step 2.
            string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R18.1\ACAD-9001:804", "AcadLocation", logMessage);
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {(installPath ?? "未找到")}");

            // When this guard skips the folder, step 2 still logs and progress still advances to
            // 20, so the later steps run either way.
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                DeleteDirectory(installPath);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{installPath}");
            }
            else
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }
            if (updateProgress != null) updateProgress(20);

            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\AutoCAD 2011 - Simplified Chinese");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单快捷方式");
            if (updateProgress != null) updateProgress(30);

            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2011 - Simplified Chinese.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2011.lnk");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
            if (updateProgress != null) updateProgress(40);

            // Release 2011 reuses the .18 drawing class name from 2010.
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.18");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
            if (updateProgress != null) updateProgress(50);

            // Steps 6 and 7 share this product key name, so both lines must change together.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F387510094080002000060BECB6AB");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            if (updateProgress != null) updateProgress(60);

            // This step covers the same seven registry locations as the earlier releases, with
            // R18.1 and 2011 names.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R18.1");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R18.1");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-9001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-9001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2011 - Simplified Chinese");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2011 - Simplified Chinese");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F387510094080002000060BECB6AB");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            if (updateProgress != null) updateProgress(70);

            // The roaming and local profile folders for 2011 are found through the Shell Folders
            // key, as before.
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\AutoCAD 2011"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\AutoCAD 2011"));
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            if (updateProgress != null) updateProgress(80);

            // This removes the machine-wide data folder for 2011, ending at progress 90.
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2011");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            if (updateProgress != null) updateProgress(90);
        }

        /// <summary>
        /// Runs the same nine steps for release 2012. It uses the R18.2 branch, and step 8 names
        /// the profile folders differently.
        /// </summary>
        private void CleanAutoCAD2012(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The 2012 lookup subkey ends differently from the earlier three and is used exactly
            // as written.
            string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R18.2\ACAD-A001:804", "AcadLocation", logMessage);
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {(installPath ?? "未找到")}");

            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                DeleteDirectory(installPath);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{installPath}");
            }
            else
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }
            if (updateProgress != null) updateProgress(20);

            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\AutoCAD 2012 - Simplified Chinese");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单快捷方式");
            if (updateProgress != null) updateProgress(30);

            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2012 - Simplified Chinese.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2012.lnk");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
            if (updateProgress != null) updateProgress(40);

            // Release 2012 also targets the .18 drawing class, shared with 2010 and 2011.
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.18");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
            if (updateProgress != null) updateProgress(50);

            // As in the earlier releases, this product key name is repeated in the UserData path
            // of step 7.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875100A4080002000060BECB6AB");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            if (updateProgress != null) updateProgress(60);

            // This step removes the release branch in both hives and the uninstall entry in both
            // views, under its identifier and its display name.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\AutoCAD\R18.2");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R18.2");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-A001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-A001-0804-0002-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2012 - Simplified Chinese");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2012 - Simplified Chinese");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100A4080002000060BECB6AB");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            if (updateProgress != null) updateProgress(70);

            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            // Unlike the three earlier routines, the 2012 profile folders carry the language
            // suffix, so both paths end in "AutoCAD 2012 - Simplified Chinese". The program data
            // folder in step 9 does not.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\AutoCAD 2012 - Simplified Chinese"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\AutoCAD 2012 - Simplified Chinese"));
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            if (updateProgress != null) updateProgress(80);

            // The machine-wide data folder for 2012 has no language suffix.
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2012");
            if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            // The 2012 routine also finishes by reporting 90.
            if (updateProgress != null) updateProgress(90);
        }
    }
}
