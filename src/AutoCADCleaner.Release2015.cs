/*
 * Removes what an AutoCAD 2015 installation leaves on a Windows machine, as one private method of
 * the partial AutoCADCleaner class. CleanAutoCAD2015 runs an optional block for shared components
 * and then nine fixed steps in order. It calls the class helpers StopService, KillProcess,
 * GetRegistryValue, DeleteRegistryKey, DeleteDirectory, DeleteFile and IsRootDirectory. Targets
 * come from registry values read at run time (install folders and the current user's shell
 * folders) and from literal paths on drive C. Both delegates are optional; every step logs a
 * timestamped line and then reports progress rising by ten, from 15 (only with shared cleanup) or
 * 25 up to 95.
 */
using System;
using System.IO;

namespace Norreren
{
    /// <summary>
    /// AutoCAD清理器（支持2015-2025）
    /// </summary>
    public partial class AutoCADCleaner : ICleaner
    {
        /// <summary>
        /// 清理AutoCAD2015
        /// </summary>
        private void CleanAutoCAD2015(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 2015版共享组件清理
            if (cleanSharedComponents)
            {
                // The shared block runs only when the caller asks for it. When
                // cleanSharedComponents is false, the first progress report is 25, not 15.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2015版本共享组件");
                
                // One try covers the whole shared block, so an exception from any call inside
                // skips only the rest of this block. The exception is logged and the method goes
                // on with step 1. Nothing after this block is wrapped, so exceptions thrown by
                // helpers in steps 1 to 9 are not caught in this method.
                try
                {
                    // The service is stopped before its registry entries and its folder under
                    // Program Files\Autodesk are removed, so its files are not in use when that
                    // folder is deleted further down.
                    StopService("Autodesk Content Service");
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 已停止Autodesk Content Service服务");

                    // The same product codes are deleted under both Classes\Installer\Products and
                    // Installer\UserData\S-1-5-18\Products. The uninstall entries are deleted
                    // under both the native and the WOW6432Node views.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\85BDC73A8EAA0000C8310E7FABBCD0F5");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\85BDC73A8EAA1000C8310E7FABBCD0F5");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Content Service");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85BDC73A8EAA0000C8310E7FABBCD0F5");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85BDC73A8EAA1000C8310E7FABBCD0F5");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0000-8C13-E0F7BACB0D5F}");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0001-8C13-E0F7BACB0D5F}");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Content Service");
                    
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理Content Service注册表");

                    // Most of these material library keys are deleted again in steps 6 and 7, so
                    // they go even when cleanSharedComponents is false. Only
                    // Classes\Installer\Products\B07F2EBA49D89E44AA400FBD5360D326 and the content
                    // service keys above depend on the flag.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F337F724C6D4CB543942BE4713403C12");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\B07F2EBA49D89E44AA400FBD5360D326");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F337F724C6D4CB543942BE4713403C12");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B07F2EBA49D89E44AA400FBD5360D326");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{427F733F-4D6C-45BC-9324-EB743104C321}");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{ABE2F70B-8D94-44E9-AA04-F0DB35063D62}");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2015");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2015");
                    
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理材质库注册表");

                    // The Content Service and UPI2015Base folders are deleted only here.
                    // Materials\2015 is also deleted unconditionally in step 3.
                    DeleteDirectory(@"C:\Program Files\Autodesk\Content Service");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2015");
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2015Base");
                    
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除2015版本共享组件目录");
                }
                catch (Exception ex)
                {
                    // Only ex.Message is logged. The progress report of 15 below still runs after
                    // a failure.
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 2015共享组件清理异常：{ex.Message}");
                }
                
                // 15 is reported after the shared block whether or not it threw.
                if (updateProgress != null)
                    updateProgress(15);
            }
          

            // 1）读取注册表键值
            string installLocation = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.0\ACAD-E001:804", "AcadLocation", logMessage);
            // Both values are read here, before step 7 deletes SOFTWARE\Autodesk\AutoCAD\R20.0 and
            // SOFTWARE\Autodesk\Autodesk ReCap, which hold the keys read. Moving these reads after
            // step 7 would make them query keys that have already been deleted.
            string reCapLocation = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0\ProductSpecific", "InstallLocation", logMessage);

            // The ?? substitutes 已清理 only when the value is null; an empty string prints as an
            // empty path. Only the AutoCAD location is logged here. The ReCap location appears in
            // the log only when its folder is actually deleted.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installLocation ?? "已清理"}");

            // 2）删除获取的安装目录
            if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation))
            {
                // This runs only for a non-empty path that IsRootDirectory does not flag, so a
                // flagged registry value is never handed to DeleteDirectory.
                DeleteDirectory(installLocation);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{installLocation}");
            }
            else
            {
                // This branch covers both a null or empty value and a flagged root path, and its
                // log line does not tell them apart.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除");
            }

            // The same guard applies to ReCap, but there is no else branch, so a missing or root
            // ReCap path produces no log line.
            if (!string.IsNullOrEmpty(reCapLocation) && !IsRootDirectory(reCapLocation))
            {
                DeleteDirectory(reCapLocation);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除ReCap安装目录：{reCapLocation}");
            }

            // 25 is reported whether or not either folder was deleted.
            if (updateProgress != null)
                updateProgress(25);

            // 3）开始菜单
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD 2015 - 简体中文 (Simplified Chinese)");
            // Step 3 works on the all-users Start Menu under ProgramData, not on the current
            // user's Start Menu.
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
            // This runs regardless of cleanSharedComponents, so with the flag set the
            // Materials\2015 folder is handled both here and in the shared block.
            DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2015");
            // 先终止进程再删除目录
            KillProcess("AdAppMgr.exe");
            KillProcess("AdAppMgrSvc.exe");
            DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");

            if (updateProgress != null)
                updateProgress(35);

            // 4）桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2015 - 简体中文 (Simplified Chinese).lnk");
            // Only shortcuts on the Public desktop are removed here; per-user desktops are not
            // touched.
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2015.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");

            if (updateProgress != null)
                updateProgress(45);

            // 5）文件关联
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, @"acad.E001.804");
            // Only these two keys are removed under HKEY_CLASSES_ROOT. No extension keys are
            // touched in this step.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, @"AutoCAD.Drawing.20");
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");

            if (updateProgress != null)
                updateProgress(55);

            // 6）HKLM主注册表（Uninstall/Classes）
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875100E0000102000060BECB6AB");
            // Step 6 deletes product keys under Classes\Installer\Products. The UserData\S-1-5-18
            // keys for the same codes are deleted in step 7.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875100E4080112000060BECB6AB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875100E4080122000060BECB6AB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\134537583DC661B4EB8C593302435EB3");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9D6696556F7FB12479700D971006D4FD");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F337F724C6D4CB543942BE4713403C12");
            // This key lies under Explorer's MyComputer\NameSpace rather than under Installer, but
            // it is removed as part of the same step.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

            if (updateProgress != null)
                updateProgress(65);

            // 7）安装路径等杂项
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD 2015 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2015");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap");
            // The CurrentUser deletions reach only the hive of the account running the cleaner;
            // other users' registry hives are not visited.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R20.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2015");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{556966D9-F7F6-421B-9707-D07901604DDF}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E001-0000-0102-0060B0CE6BBA}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E001-0804-1102-0060B0CE6BBA}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E001-0804-2102-0060B0CE6BBA}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9D589081-AFC2-4932-9071-AC585AC1EA83}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD 2015 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 360");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2015 Add-in 64 bit");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap");
            // Several of these WOW6432Node entries repeat ones from the shared block, which is why
            // they are removed even when that block is skipped.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{427F733F-4D6C-45BC-9324-EB743104C321}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{85735431-6CD3-4B16-BEC8-95332034E53B}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{ABE2F70B-8D94-44E9-AA04-F0DB35063D62}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C403E867-FCF1-432B-BCC1-8FFD40A10A6E}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C8125548-F2D5-4059-823F-1F3C5BBD9F19}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{EDDEE94B-214D-4B07-9727-A3E46F3E379A}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2015");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2015");
            // This list includes 2144B257921A2BC4DA696B9DE7DA0309, which has no
            // Classes\Installer\Products counterpart in step 6, and
            // B07F2EBA49D89E44AA400FBD5360D326, whose Classes key is deleted only in the shared
            // block.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100E0000102000060BECB6AB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100E4080112000060BECB6AB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875100E4080122000060BECB6AB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D6696556F7FB12479700D971006D4FD");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\134537583DC661B4EB8C593302435EB3");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2144B257921A2BC4DA696B9DE7DA0309");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B07F2EBA49D89E44AA400FBD5360D326");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F337F724C6D4CB543942BE4713403C12");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577");
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");

            if (updateProgress != null)
                updateProgress(75);

            // 8）用户数据、配置文件
            string appDataLocal = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // All three values come from the current user's Shell Folders key, so only that
            // account's profile is cleaned. A null or empty value skips its whole group below.
            string appData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            string personal = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Personal", logMessage);

            if (!string.IsNullOrEmpty(appDataLocal))
            {
                DeleteDirectory(Path.Combine(appDataLocal, @"Autodesk\AutoCAD 2015"));
                DeleteDirectory(Path.Combine(appDataLocal, @"Autodesk\.AdskAppManager"));
                DeleteDirectory(Path.Combine(appDataLocal, @"Autodesk\Autodesk Sync"));
            }

            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, @"Autodesk\AutoCAD 2015"));
            }

            // Personal holds the path of the user's Documents folder, so these two folders are
            // removed from Documents.
            if (!string.IsNullOrEmpty(personal))
            {
                DeleteDirectory(Path.Combine(personal, @"Autodesk Application Manager"));
                DeleteDirectory(Path.Combine(personal, @"Inventor Server SDK ACAD 2015"));
            }
            
            // This line is logged even when all three values were empty and nothing was deleted.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");

            if (updateProgress != null)
                updateProgress(85);

            // 9）公共目录
            KillProcess("AdSync.exe");
            // AdSync.exe is killed just above, so the Autodesk Sync folder deleted two lines below
            // is not in use by that process.
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2015");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2015 2015");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD 2015");
            
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

            // The last value reported here is 95; this method never reports 100.
            if (updateProgress != null)
                updateProgress(95);
        }
    }
}
