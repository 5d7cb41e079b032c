/*
 * Removes what is left of an AutoCAD Plant 3D 2017 install, in a fixed order: optional shared
 * components, install folders found through the registry, Start menu and desktop shortcuts, file
 * associations, installer and uninstall registry keys, per-user profile folders, and ProgramData
 * and public-document folders. The method does not delete anything itself; it hands fixed paths
 * and keys to the helpers it calls by name (StopService, KillProcess, DeleteRegistryKey,
 * DeleteDirectory, DeleteFile, GetRegistryValue, IsRootDirectory). Progress goes through the
 * optional callback in steps of ten from 10 to 100, and each finished stage writes a timestamped
 * line through the optional log callback. Install locations are read from registry keys that step
 * 6 later deletes, so those reads must stay ahead of the deletions.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;
namespace Norreren
{
/// <summary>
/// Plant3D 的残留清理
/// </summary>
public partial class Plant3DCleaner : ICleaner
{
    /// <summary>
    /// Runs the whole 2017 cleanup on the calling thread. updateProgress receives whole percentages
    /// and logMessage receives finished lines; either may be null, and every call is guarded for
    /// that. cleanSharedComponents only decides whether the shared-component block runs first;
    /// every later step runs either way.
    /// </summary>
    private void CleanPlant3D2017(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
    {
        // Anything thrown in the main sequence lands in the outer catch. That catch skips the
        // remaining steps, logs the message and still reports 100, so a failed run also ends the
        // progress bar.
        try
        {
            // 输出版本信息
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：{"AutoCAD Plant3D 2017"}");

            // 基准进度
            if (updateProgress != null) updateProgress(10);

            // 共享组件清理（根据选项开关）
            if (cleanSharedComponents)
            {
                // Every log line has the form "[HH:mm:ss] text" on a 24-hour clock, e.g.
                // "[14:05:09] ...", built from the local time at the moment of the call.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2017版本共享组件");
                // This inner try isolates the shared block. If any helper here throws, the rest of
                // the shared list is skipped, the error is logged, and control falls through to
                // step 1 instead of reaching the outer catch.
                try
                {
                    // 停止并结束相关服务/进程
                    StopService("Autodesk Access Service Host");
                    // The service is stopped and the processes are ended before the AdSSO folders
                    // further down are deleted, so no running program is using files inside them
                    // when DeleteDirectory runs.
                    KillProcess("AdSSO.exe");
                    KillProcess("AdskAccessCore.exe");
                    KillProcess("AdskAccessUIHost.exe");
                    KillProcess("ADPClientService.exe");
                    KillProcess("AdskAccessServiceHost.exe");
                    KillProcess("AdskAccessService.exe");
                    KillProcess("AdskIdentityManager.exe");

                    // 共享组件注册表清理
                    var sharedRegPaths = new[]
                    {
                        "SOFTWARE\\Autodesk\\UPI2\\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Identity Manager",
                        "SOFTWARE\\Autodesk\\UPI2\\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                        "SOFTWARE\\Autodesk\\UPI2\\{951BB060-1350-4C93-BD83-D966C51D4005}",
                        "SOFTWARE\\Autodesk\\UPI2\\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}",
                        "SOFTWARE\\Classes\\Installer\\Products\\060BB159053139C4DB389D665CD10450",
                        "SOFTWARE\\Classes\\Installer\\Products\\D90EF0F7D52E95C41AAABD7151F33C35",
                        "SOFTWARE\\Classes\\Installer\\Products\\8CF7083EA0DDD6D4989EAEDA0EC048C5",
                        "SOFTWARE\\Classes\\Installer\\Products\\4F6AD4D789476494BA3A08012FBF4850",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\D90EF0F7D52E95C41AAABD7151F33C35",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\060BB159053139C4DB389D665CD10450",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\8CF7083EA0DDD6D4989EAEDA0EC048C5",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\4F6AD4D789476494BA3A08012FBF4850",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{951BB060-1350-4C93-BD83-D966C51D4005}",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}",
                        "SOFTWARE\\Autodesk\\UPI2\\{1A181501C3107EE43A8699F97DDE59A0}",
                        "SOFTWARE\\Autodesk\\UPI2\\{577918E2C49ECC24C9D5BA2BDABA7C2C}",
                        "SOFTWARE\\Autodesk\\UPI2\\{90DD0CCA02E72974785DDBEB04025648}",
                        "SOFTWARE\\Autodesk\\UPI2\\{B1C4AAA3AD15D784183A2443BD9B8A9F}",
                        "SOFTWARE\\Autodesk\\UPI2\\{C2EE96F843CD6474B974571141B74D0B}",
                        "SOFTWARE\\Autodesk\\UPI2\\{FA8968701BB81364680D9DF1EE412765}",
                        "SOFTWARE\\Autodesk\\UPI2\\{8B977F7726234104799E636D39A39140}",
                        "SOFTWARE\\Classes\\Installer\\Products\\1A181501C3107EE43A8699F97DDE59A0",
                        "SOFTWARE\\Classes\\Installer\\Products\\577918E2C49ECC24C9D5BA2BDABA7C2C",
                        "SOFTWARE\\Classes\\Installer\\Products\\90DD0CCA02E72974785DDBEB04025648",
                        "SOFTWARE\\Classes\\Installer\\Products\\B1C4AAA3AD15D784183A2443BD9B8A9F",
                        "SOFTWARE\\Classes\\Installer\\Products\\C2EE96F843CD6474B974571141B74D0B",
                        "SOFTWARE\\Classes\\Installer\\Products\\FA8968701BB81364680D9DF1EE412765",
                        "SOFTWARE\\Classes\\Installer\\Products\\8B977F7726234104799E636D39A39140",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\1A181501C3107EE43A8699F97DDE59A0",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\577918E2C49ECC24C9D5BA2BDABA7C2C",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\90DD0CCA02E72974785DDBEB04025648",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\B1C4AAA3AD15D784183A2443BD9B8A9F",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\C2EE96F843CD6474B974571141B74D0B",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\FA8968701BB81364680D9DF1EE412765",
                        "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UserData\\S-1-5-18\\Products\\8B977F7726234104799E636D39A39140",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{078698AF-8BB1-4631-86D0-D91FEE147256}",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{105181A1-013C-4EE7-A368-999FD7ED950A}",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{2E819775-E94C-42CC-9C5D-ABB2ADABC7C2}",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{3AAA4C1B-51DA-487D-81A3-4234DBB9A8F9}",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8F69EE2C-DC34-4746-9B47-7511147BD4B0}",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{ACC0DD09-7E20-4792-87D5-BDBE40206584}",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{77F779B8-3262-4014-97E9-36D6933A1904}",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Advanced Material Library Base Resolution Image Library 2017",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Advanced Material Library Low Resolution Image Library 2017",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Advanced Material Library Medium Resolution Image Library 2017",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library 2017",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library Base Resolution Image Library 2017",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library Medium Resolution Image Library 2017",
                        "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\Autodesk Material Library Low Resolution Image Library 2017"
                    };
                    // Every shared key is removed from HKEY_LOCAL_MACHINE. The WOW6432Node entries
                    // are spelled out as literal subpaths, so the 32-bit view is reached through
                    // the path text and not through a registry view option.
                    foreach (var p in sharedRegPaths) DeleteRegistryKey(RegistryHive.LocalMachine, p);

                    // 共享组件目录清理
                    var sharedDirs = new[]
                    {
                        @"C:\Program Files\Autodesk\Autodesk AdSSO",
                        @"C:\ProgramData\Autodesk\AdSSO",
                        @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2017",
                        @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Base",
                        @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Low",
                        @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017Medium",
                        @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017PrismBase",
                        @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017PrismLow",
                        @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2017PrismMedium"
                    };
                    // The folders are deleted one after another in list order. The
                    // shared-component success line below is written only if every one of these
                    // calls returns without throwing.
                    foreach (var d in sharedDirs) DeleteDirectory(d);

                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理2017版本共享组件");
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged here; the stack trace and exception
                    // type are dropped.
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                }
            }

            // 1. 清理软件安装目录
            // 从注册表中获取各个软件的安装位置
            // AutoCAD Plant 3D 安装位置
            string autocadPlant3DInstallPath = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\AutoCAD\R21.0\ACAD-0017:804",
                "AcadLocation", logMessage);

            // 删除各个软件的安装目录（如果路径不为空且不是根目录）
            if (!string.IsNullOrEmpty(autocadPlant3DInstallPath) && !IsRootDirectory(autocadPlant3DInstallPath))
            {
                // This path comes from the AcadLocation value read just above, out of the R21.0
                // subkey. That whole R21.0 key is deleted in step 6, so this read has to happen
                // before then.
                DeleteDirectory(autocadPlant3DInstallPath);
                // The log line quotes the path exactly as it was stored in the registry.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{autocadPlant3DInstallPath}");
            }

            // Autodesk ReCap 360 安装位置
            string recapInstallPath = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Autodesk ReCap 360\R3.0\ProductSpecific",
                "InstallLocation", logMessage);

            // This uses the same guard as the main install folder: a null or empty value, or a
            // path IsRootDirectory accepts, skips the deletion. The source key "Autodesk ReCap
            // 360" is removed later in step 6.
            if (!string.IsNullOrEmpty(recapInstallPath) && !IsRootDirectory(recapInstallPath))
            {
                // Unlike the main install folder, this deletion writes no log line.
                DeleteDirectory(recapInstallPath);
            }

            // At this point the sequence has reported 10, the base value set before the shared
            // block, and now 20 after the install folders.
            if (updateProgress != null)
                updateProgress(20);

            // 2. 清理开始菜单残留
            string startMenuPath1 = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2017 - 简体中文 (Simplified Chinese)";
            // This entry is a single .lnk shortcut, so it goes to DeleteFile; the other Start menu
            // entries are folders and go to DeleteDirectory.
            string startMenuPath2 = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk";
            // This path is the Desktop App program folder, not a Start menu entry. It is held back
            // and deleted only after the two processes below have been ended.
            string a360DesktopAppPath = @"C:\Program Files (x86)\Autodesk\Autodesk Desktop App";
            string startMenuPath3 = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Desktop App";
            string recapShortcutPath = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap 360";
            string adappmgrsvcProcess = "AdAppMgrSvc.exe";
            string a360desktopProcess = "AutodeskDesktopApp.exe";

            // 删除开始菜单文件夹
            DeleteDirectory(startMenuPath1);

            // 删除开始菜单快捷方式
            DeleteFile(startMenuPath2);

            // 删除 Autodesk Desktop App 相关文件
            DeleteDirectory(startMenuPath3);

            // 删除 Autodesk ReCap 360 开始菜单目录
            DeleteDirectory(recapShortcutPath);

            // 停止 Autodesk Desktop App 相关进程
            KillProcess(adappmgrsvcProcess);
            // Both processes are ended before the program folder is deleted on the next line. If
            // that order were swapped, the delete would run while those programs might still be
            // using files in the folder.
            KillProcess(a360desktopProcess);

            // 删除 Autodesk Desktop App 目录
            DeleteDirectory(a360DesktopAppPath);

            // This message covers the shortcuts, the Desktop App processes and the program folder
            // together.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");

            if (updateProgress != null)
                updateProgress(30);

            // 3. 清理桌面软件关联图标
            string desktopShortcut1 = @"C:\Users\Public\Desktop\AutoCAD Plant 3D 2017 - 简体中文 (Simplified Chinese).lnk";
            // All six shortcuts are in the Public desktop, which every account shares. Shortcuts
            // on individual users' own desktops are not touched by this step.
            string desktopShortcut2 = @"C:\Users\Public\Desktop\AutoCAD Plant 3D Spec Editor 2017 - 简体中文 (Simplified Chinese).lnk";
            string desktopShortcut3 = @"C:\Users\Public\Desktop\AutoCAD Plant Report Creator 2017 - 简体中文 (Simplified Chinese).lnk";
            string desktopShortcut4 = @"C:\Users\Public\Desktop\Autodesk Desktop App.lnk";
            string desktopShortcut5 = @"C:\Users\Public\Desktop\Autodesk ReCap 360.lnk";
            string desktopShortcut6 = @"C:\Users\Public\Desktop\A360 Desktop.lnk";

            // Each shortcut gets its own DeleteFile call, in the order they are declared.
            DeleteFile(desktopShortcut1);
            DeleteFile(desktopShortcut2);
            DeleteFile(desktopShortcut3);
            DeleteFile(desktopShortcut4);
            DeleteFile(desktopShortcut5);
            DeleteFile(desktopShortcut6);

            // This message is written once for all six shortcuts, not once per file.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

            // The value 40 marks the end of the shortcut stage.
            if (updateProgress != null)
                updateProgress(40);

            // 4. 清理文件打开方式关联残留
            DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.0017.804");
            // Both keys sit at the top of HKEY_CLASSES_ROOT and hold the file-association entries
            // named in the comment above.
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.21");

            // Both association keys are covered by this single message.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");

            // The value 50 marks the end of the association stage.
            if (updateProgress != null)
                updateProgress(50);

            // 5. 清理主程序注册表关联信息
            string[] installerProductsToDelete = {
                @"SOFTWARE\Classes\Installer\Products\FEE98B82100000001020FCF3A3907BD7",
                @"SOFTWARE\Classes\Installer\Products\FEE98B82100040801120FCF3A3907BD7",
                @"SOFTWARE\Classes\Installer\Products\FEE98B82400000001520FCF3A3907BD7",
                @"SOFTWARE\Classes\Installer\Products\FEE98B82710000001020FCF3A3907BD7",
                @"SOFTWARE\Classes\Installer\Products\FEE98B82710000001320FCF3A3907BD7",
                @"SOFTWARE\Classes\Installer\Products\FEE98B82710040801120FCF3A3907BD7",
                @"SOFTWARE\Classes\Installer\Products\FEE98B82710040801220FCF3A3907BD7",
                @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4",
                @"SOFTWARE\Classes\Installer\Products\0E76A672BE1772845B7FA2FC20CBA1B5",
                @"SOFTWARE\Classes\Installer\Products\448F00685AA9E2146B2F9F6CBCFC2D86",
                @"SOFTWARE\Classes\Installer\Products\9407F0F5000033011020376AADD3F76A",
                @"SOFTWARE\Classes\Installer\Products\D2088577684938849972CCCA63A6B34A"
            };

            // These Classes\Installer\Products keys are removed from HKEY_LOCAL_MACHINE one at a
            // time, in list order.
            foreach (string path in installerProductsToDelete)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, path);
            }

            // This removes one key under Explorer's MyComputer\NameSpace in HKEY_LOCAL_MACHINE.
            DeleteRegistryKey(RegistryHive.LocalMachine,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");

            // This message covers the installer product keys and the NameSpace key together.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

            // The value 60 marks the end of the main registry stage.
            if (updateProgress != null)
                updateProgress(60);

            // 6. 清理软件安装位置注册表信息
            string[] generalInstallPaths = {
                @"SOFTWARE\Autodesk\AutoCAD\R21.0",
                @"SOFTWARE\Autodesk\AutoCAD Plant 3D 2017 - 简体中文 (Simplified Chinese)",
                @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2017",
                @"SOFTWARE\Autodesk\Autodesk ReCap 360",
                @"SOFTWARE\Autodesk\Autodesk Desktop App"
            };
            
            // The first entry, AutoCAD\R21.0, is the parent of the key that supplied AcadLocation
            // in step 1. The "Autodesk ReCap 360" entry is the parent of the key that supplied the
            // ReCap path. Both reads must stay ahead of this loop.
            foreach (string path in generalInstallPaths)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, path);
            }
            // Each GUID here is a bare string, and the UPI2 prefix is added in the loop below. For
            // example, "{28B89EEF-0001-0000-0102-CF3F3A09B77D}" becomes
            // SOFTWARE\Autodesk\UPI2\{28B89EEF-0001-0000-0102-CF3F3A09B77D}. The trailing comma is
            // legal in a C# array initializer and adds no element.
            string[] upi2Guids = { "{28B89EEF-0001-0000-0102-CF3F3A09B77D}", "{28B89EEF-0001-0804-1102-CF3F3A09B77D}",
            "{28B89EEF-0004-0000-5102-CF3F3A09B77D}","{28B89EEF-0017-0000-0102-CF3F3A09B77D}", "{28B89EEF-0017-0000-3102-CF3F3A09B77D}","{28B89EEF-0017-0804-1102-CF3F3A09B77D}", "{28B89EEF-0017-0804-2102-CF3F3A09B77D}","{3E1EE91A-E347-5410-8EAE-06A0E8618BC4}","{5F0F7049-0000-1033-0102-73A6DA3D7FA6}","{7758802D-9486-4883-9927-CCAC366A3BA4}","{EB6FE58F-8576-4272-BB9C-6B47D9EDFA4D}" ,
            };
            // The GUID text is joined to the prefix by plain string concatenation, so each entry
            // must keep its braces and must not start with a backslash.
            foreach (string path in upi2Guids)
            {
                // Several of these GUIDs also appear as Uninstall subkeys in the list below; those
                // entries are removed again there, under a different parent key.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + path);
            }

            string[] currentUserKeys = {
                @"SOFTWARE\Autodesk\AutoCAD\R21.0",
                @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2017",
                 @"SOFTWARE\Autodesk\Autodesk ReCap 360"
            };
            
            // These keys are removed from HKEY_CURRENT_USER, so only the account the process runs
            // as is cleaned. Other users' hives are left as they are.
            foreach (string path in currentUserKeys)
            {
                DeleteRegistryKey(RegistryHive.CurrentUser,path);
            }

                 // These Uninstall subkeys are removed from HKEY_LOCAL_MACHINE; the list mixes
                 // brace-wrapped GUID names with plain display names.
                 string[] uninstallKeys = {
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{276A67E0-71EB-4827-B5F7-2ACF02BC1A5B}",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0000-0102-CF3F3A09B77D}",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0001-0804-1102-CF3F3A09B77D}",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0004-0000-5102-CF3F3A09B77D}",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0017-0000-0102-CF3F3A09B77D}",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0017-0000-3102-CF3F3A09B77D}",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0017-0804-1102-CF3F3A09B77D}",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-0017-0804-2102-CF3F3A09B77D}",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5F0F7049-0000-1033-0102-73A6DA3D7FA6}",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7758802D-9486-4883-9927-CCAC366A3BA4}",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B209E611-5511-4AD6-B4B3-9D36F93DBCD4}",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F6FD1651-0000-1033-0102-387BAF9B3B0A}",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 7.2.3.1800",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Plant 3D 2017 - 简体中文 (Simplified Chinese)",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2017 Add-in 64 bit",
                 @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360"
            };

            // The keys are deleted in list order, one DeleteRegistryKey call per entry.
            foreach (string path2 in uninstallKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine,path2);
            }

            // These are the WOW6432Node Uninstall entries, addressed by their literal path, just
            // as in the shared-component list.
            string[] wow6432UninstallKeys = {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{063925DB-9D8C-48E2-8F04-1B7038B6C783}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{27C15055-713B-4D0E-881F-19598A2DFD59}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8600F844-9AA5-412E-B6F2-F9C6CBCFD268}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C0954809-F5DC-426C-847E-8409DE14E4C0}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
            };

            // These keys are also deleted in list order, one call per entry.
            foreach (string path1 in wow6432UninstallKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine,path1);
            }

            // This single message covers every key deleted since the value 60 was reported.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

            // The value 70 marks the end of step 6.
            if (updateProgress != null)
                updateProgress(70);

            // 7. 清理软件用户配置信息文件
            string localAppData1 = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Local AppData", logMessage);
            // Both folder locations come from the current user's Explorer "Shell Folders" values.
            // Either value may come back null if it cannot be read.
            string roamingAppData1 = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "AppData", logMessage);

            // 删除各个软件的用户配置目录
            DeleteDirectory(Path.Combine(localAppData1 ?? string.Empty, @"Autodesk\AutoCAD Plant 3D 2017"));
            // The "?? string.Empty" keeps null out of Path.Combine, which throws
            // ArgumentNullException on a null argument. Without it, one unreadable value would
            // send the whole run into the outer catch.
            DeleteDirectory(Path.Combine(localAppData1 ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
            // The roaming AppData folder gets three subfolders deleted here, while the local
            // AppData folder gets only two; ReCap 360 is removed from roaming only.
            DeleteDirectory(Path.Combine(roamingAppData1 ?? string.Empty, @"Autodesk\AutoCAD Plant 3D 2017"));
            // The Desktop App subfolder is removed from both the local and the roaming AppData
            // locations.
            DeleteDirectory(Path.Combine(roamingAppData1 ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
            // This is the only deletion in this step that targets the ReCap 360 profile folder.
            DeleteDirectory(Path.Combine(roamingAppData1 ?? string.Empty, @"Autodesk\Autodesk ReCap 360"));

            // This message covers all five profile folders together.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

            // The value 80 marks the end of the profile stage.
            if (updateProgress != null)
                updateProgress(80);

            // 8. 清理程序数据残留文件
            string programData1 = @"C:\ProgramData\Autodesk\AutoCAD Plant 3D 2017";
            // This folder is under the Public documents tree, which every account shares.
            string pubDocData1 = @"C:\Users\Public\Documents\Autodesk\AutoCAD Plant 3D 2017";

            // 删除 ProgramData 和公共文档中的相关目录
            DeleteDirectory(programData1);
            // The remaining ProgramData folders here are given as literal paths, not through named
            // variables.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap 360");
            // This is the Desktop App data folder under ProgramData, separate from the program
            // folder deleted in step 2.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Desktop App");
            // The ApplicationPlugins and Geospatial folders are deleted whole from the Autodesk
            // ProgramData tree. Nothing in these paths limits the removal to 2017 content.
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
            // This folder path carries a fixed version suffix, so only a folder with exactly this
            // name is affected.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.03");
            // Both named variables, programData1 and pubDocData1, are consumed in this step.
            DeleteDirectory(pubDocData1);

            // This message covers all six data folders together.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

            // The value 90 marks the end of step 8.
            if (updateProgress != null)
                updateProgress(90);

            // The value 100 follows 90 immediately, with no work in between; it marks the end of a
            // run with no uncaught error.
            if (updateProgress != null)
                updateProgress(100);
        }
        catch (Exception ex)
        {
            // Only the exception message is logged here. Any steps after the one that threw are
            // skipped, and this message does not say which step it was.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Plant3D 2017 异常：{ex.Message}");
            // Reporting 100 from the catch means the caller sees the same final progress value for
            // a run that failed and one that finished.
            if (updateProgress != null) updateProgress(100);
        }
    }
}

}
