/*
 * Removes what an AutoCAD Architecture 2022 installation leaves on the machine, as one method of
 * the partial cleaner class. It reads the install location from the registry and deletes that
 * folder. It then deletes fixed Start menu folders, desktop shortcuts, file-association keys,
 * installer and uninstall registry keys in HKLM and HKCU and under the current user's SID,
 * per-user AppData folders and ProgramData folders. When the caller passes the flag, it also
 * removes shared components. The work is done by helpers of the same class: GetRegistryValue,
 * IsRootDirectory, DeleteDirectory, DeleteFile, DeleteRegistryKey and KillProcess. Progress and
 * timestamped log lines go out through two optional callbacks, in a fixed order of steps.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Management;
using System.IO;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.Web;
using System.Security.Principal;

namespace Norreren
{
    public partial class AutoCADArchitectureCleaner : ICleaner
    {
        /// <summary>
        /// Both delegates may be null; every call checks for null before invoking.
        /// cleanSharedComponents only gates the final shared-component block. Nothing is returned,
        /// so a caller learns the outcome only from the log lines and progress values it receives.
        /// </summary>
        private void CleanAutoCADArchitecture2022(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // If any step throws, this outer try abandons every remaining step. It logs the
            // exception message and pushes progress to 100, so the caller sees an end point on
            // both paths.
            try
            {
                // Every log line starts with the local time in 24-hour form, e.g. "[14:05:09] ",
                // followed by the message text.
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Architecture 2022");
                if (updateProgress != null) updateProgress.Invoke(10);

                // Both lookups read the same value name under the R24.1 product key, differing
                // only in the suffix after the colon. Either, both or neither may exist, and each
                // result is handled on its own below.
                string acadLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.1\ACAD-5104:804", "AcadLocation", logMessage);
                string acadLocation2 = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.1\ACAD-5104:409", "AcadLocation", logMessage);

                // 安全检查：避免删除根目录
                if (!string.IsNullOrEmpty(acadLocation) && !IsRootDirectory(acadLocation))
                    DeleteDirectory(acadLocation);
                // An empty value, or one that IsRootDirectory flags, is skipped. Only a non-empty,
                // non-root location reaches DeleteDirectory.
                if (!string.IsNullOrEmpty(acadLocation2) && !IsRootDirectory(acadLocation2))
                    DeleteDirectory(acadLocation2);

                // Only one location is reported: the first non-empty one. With "D:\A" and "E:\B"
                // the log shows "D:\A"; with only the second set it shows "E:\B"; with both empty
                // nothing is logged.
                string deletedDir = !string.IsNullOrEmpty(acadLocation) ? acadLocation : acadLocation2;
                if (!string.IsNullOrEmpty(deletedDir) && logMessage != null)
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{deletedDir}");
                // Progress moves in fixed points (10, 20 … 90, then 95 and 100). It is not
                // computed from the amount of work done.
                if (updateProgress != null) updateProgress.Invoke(20);

                // 2. 删除开始菜单相关文件
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2022 - English");
                // Start menu folders are fixed absolute paths on drive C. Unlike the install
                // folder above, they are not looked up in the registry.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2022 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                if (updateProgress != null) updateProgress.Invoke(30);

                // 3. 删除桌面图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2022 - English (US Imperial).lnk");
                // Only shortcuts on the Public desktop are removed; no per-user desktop folder is
                // visited.
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2022 - English (US Metric).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2022 - English (Global).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2022 - 简体中文 (Simplified Chinese) 作为 AutoCAD.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2022 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                if (updateProgress != null) updateProgress.Invoke(40);

                // 4. 删除文件打开方式关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.5104.409");
                // These keys are removed by name under HKEY_CLASSES_ROOT. No file-extension key is
                // deleted here.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.5104.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.25");
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");
                if (updateProgress != null) updateProgress.Invoke(50);

                // 5. 删除主程序注册表
                string[] productKeys = new string[]
                {
                    @"SOFTWARE\Classes\Installer\Products\0DEECB4BEC6E915449B603A60BACF1A5",
                    @"SOFTWARE\Classes\Installer\Products\600BE97855A43784B85C12382B5B0E5F",
                    @"SOFTWARE\Classes\Installer\Products\F7D9DDE3503EB5840A5EF7D6428A0739",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101500001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101540801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101590401120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401500001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401500001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401500001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401540801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401540801220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401540801420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401590401120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401590401220FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82401590401420FCF3A3907BD7"
                };
                foreach (var key in productKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // The main-program log line and the 60 mark cover only the Products list above.
                // The UPI2 and HKCU deletions that follow log nothing of their own.
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                if (updateProgress != null) updateProgress.Invoke(60);

                // UPI2
                string[] upi2Keys = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.1",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\84",
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion26.0",
                    @"SOFTWARE\Autodesk\UPI2\{27401A23-9582-4E03-B9AE-5838C742CD2C}",
                    @"SOFTWARE\Autodesk\UPI2\{4FD9EA18-5F0E-428C-8FD0-87FCAAC103EA}",
                    @"SOFTWARE\Autodesk\UPI2\{61EDD6AC-5AD7-3795-8852-93EF0D940AF1}",
                    @"SOFTWARE\Autodesk\UPI2\{65B5C108-665E-494A-A644-F48310B3F691}",
                    @"SOFTWARE\Autodesk\UPI2\{77466519-C4D7-4B86-A4D3-2104422E58AC}",
                    @"SOFTWARE\Autodesk\UPI2\{949904B1-FFD2-4698-894C-DFF2F9C65DA9}",
                    @"SOFTWARE\Autodesk\UPI2\{A180BFB9-47F8-4991-BAD6-41B9C94A3B69}",
                    @"SOFTWARE\Autodesk\UPI2\{AA94B568-5901-4325-A780-5398A6303FF3}",
                    @"SOFTWARE\Autodesk\UPI2\{ACCFEF1C-1086-4C4D-97A1-56C1BDD16A7A}",
                    @"SOFTWARE\Autodesk\UPI2\{B4BCEED0-E6CE-4519-946B-306AB0CA1F5A}",
                    @"SOFTWARE\Autodesk\UPI2\{BF7198C4-D539-4419-AAFC-23FF41BBA95B}",
                    @"SOFTWARE\Autodesk\UPI2\{D6B32257-90D0-422C-9A5E-7BC4E86C5F2E}",
                    @"SOFTWARE\Autodesk\UPI2\{E49229C8-8E14-4641-817E-7C1919845238}",
                    @"SOFTWARE\Autodesk\UPI2\{EABEA71B-604C-4FF1-8171-EBB55CE5BAB7}"
                };
                foreach (var k in upi2Keys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, k);
                // HKCU 部分
                string[] currentUserKeys = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.1",
                    @"SOFTWARE\Autodesk\Autodesk Content Browser\84",
                    @"SOFTWARE\Autodesk\Inventor Server for AutoCAD\RegistryVersion26.0"
                };
                // HKCU counterparts of three HKLM subtrees are deleted only for the account
                // running the cleaner. No other user profile hive is loaded or visited.
                foreach (var k in currentUserKeys)
                    DeleteRegistryKey(RegistryHive.CurrentUser, k);

                // 6. 删除软件安装位置注册表
                WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
                string currentUserSid = currentIdentity.User?.Value ?? string.Empty;

                string[] keysToDelete = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{192B349F-C3F7-4BBE-B49E-00DD4BD28373}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1C66A0B0-784E-4777-97B3-93F843D1C8CF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5101-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5101-0409-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5101-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5104-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5104-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5104-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5104-0409-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5104-0409-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5104-0409-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5104-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5104-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-5104-0804-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6CE4BFB0-EB1D-3003-9B66-9D421F8291D8}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{879EB006-4A55-4873-8BC5-2183B2B5E0F5}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B25E299-7E0E-39B2-9845-05304EB1F2A1}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B4BCEED0-E6CE-4519-946B-306AB0CA1F5A}"
                };
                foreach (var key in keysToDelete)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // These uninstall entries use the explicit WOW6432Node path. The last one is keyed
                // by a display name rather than a GUID.
                string[] keysToDelete3 = new string[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{3EDD9D7F-E305-485B-A0E5-7F6D24A87093}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{46EA8955-D629-4B3E-AAF0-D136031D7C95}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{9C2E49CB-F671-47EC-8093-CC1A8749A92A}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                foreach (var key in keysToDelete3)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                string[] keysToDelete4 = new string[]
                {
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5101-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5101-0409-1102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5101-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5104-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5104-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5104-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5104-0409-1102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{28B89EEF-5104-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{6256584F-B04B-41D4-8A59-44E70940C473}",
                    @"SOFTWARE\WOW6432Node\Autodesk\Installer\SharedComponents\{B9F5BDED-021C-4926-8518-4FA7114B7040}"
                };
                foreach (var key in keysToDelete4)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                string[] keysToDelete5 = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0DEECB4BEC6E915449B603A60BACF1A5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\600BE97855A43784B85C12382B5B0E5F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F7D9DDE3503EB5840A5EF7D6428A0739",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101500001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101540801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101590401120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401500001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401500001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401500001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401540801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401540801220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401540801420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401590401120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401590401220FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82401590401420FCF3A3907BD7"
                };
                foreach (var key in keysToDelete5)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    string[] keysToDelete5b = new string[]
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\2E96739018206264881B34813056CCFD",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\2F76D713720958E4E91DDA4F7D56EA20",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\42D4910D6D758CF4B908B306FBBE2AA3",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\7F81BF62355BD034496F2C83A91932F5"
                    };
                    foreach (var key in keysToDelete5b)
                    {
                        // The SID is part of the path, but the key still lives in the LocalMachine
                        // hive, because UserData sits under HKLM.
                        DeleteRegistryKey(RegistryHive.LocalMachine, key);
                    }
                }

                string[] keysToDelete6 = new string[]
                {
                    @"SOFTWARE\Microsoft\Installer\Products\2E96739018206264881B34813056CCFD",
                    @"SOFTWARE\Microsoft\Installer\Products\2F76D713720958E4E91DDA4F7D56EA20",
                    @"SOFTWARE\Microsoft\Installer\Products\42D4910D6D758CF4B908B306FBBE2AA3",
                    @"SOFTWARE\Microsoft\Installer\Products\7F81BF62355BD034496F2C83A91932F5"
                };
                foreach (var key in keysToDelete6)
                {
                    // The same four names are removed from both HKCU Installer\Products and
                    // Installer\Features, only for the running user.
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                string[] keysToDelete7 = new string[]
                {
                    @"SOFTWARE\Microsoft\Installer\Features\2E96739018206264881B34813056CCFD",
                    @"SOFTWARE\Microsoft\Installer\Features\2F76D713720958E4E91DDA4F7D56EA20",
                    @"SOFTWARE\Microsoft\Installer\Features\42D4910D6D758CF4B908B306FBBE2AA3",
                    @"SOFTWARE\Microsoft\Installer\Features\7F81BF62355BD034496F2C83A91932F5"
                };
                foreach (var key in keysToDelete7)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                // The 70 mark is reached only after all of step 6, including the unlogged UPI2 and
                // HKCU deletions since the 60 mark.
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                if (updateProgress != null) updateProgress.Invoke(70);

                // 7. 删除软件用户配置信息文件
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("AutodeskDesktopApp.exe");

                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // Four deletions in all: "ACA 2022" and "Autodesk Desktop App" under each of the
                // local and roaming bases.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\ACA 2022"));
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\ACA 2022"));
                DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                if (updateProgress != null) updateProgress.Invoke(80);

                // 8. 删除程序数据残留文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\ACA 2022");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2022");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.06");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager 2020.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps 2020.bundle");
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                if (updateProgress != null) updateProgress.Invoke(90);

                // 9. 删除公共文档残留
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Architecture 2022");
                if (updateProgress != null) updateProgress.Invoke(95);

                // 清理共享组件
                if (cleanSharedComponents)
                {
                    if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理2022版本共享组件");
                    try
                    {
                        string[] sharedKeys = new string[]
                        {
                            @"SOFTWARE\Autodesk\UPI2\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                            @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}"
                        };
                        foreach (var key in sharedKeys)
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        string[] sharedKeys2 = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\86A1229A0DA551245BF4BCD5ABF42BC7",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F4856526B40B4D14A895447E90044C37"
                        };
                        foreach (var key in sharedKeys2)
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        string[] sharedUninstallKeys = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B9F5BDED-021C-4926-8518-4FA7114B7040}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager"
                        };
                        foreach (var key in sharedUninstallKeys)
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        string[] sharedUninstallKeysWow = new string[]
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{6256584F-B04B-41D4-8A59-44E70940C473}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A9221A68-5AD0-4215-B54F-CB5DBA4FB27C}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2022",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2022"
                        };
                        foreach (var key in sharedUninstallKeysWow)
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        // Unlike the x86 folders elsewhere, these three folders are under plain
                        // Program Files.
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        // Only the 2022 materials folder and the UPI2022Base texture folder are
                        // removed; sibling year folders under Materials are left in place.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2022");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2022Base");

                        // This line is logged only when every step in the block returns without
                        // throwing.
                        if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理2022版本共享组件");
                    }
                    catch (System.Exception ex)
                    {
                        if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }

                // End of the normal path. Progress reaches 100 whether or not the shared-component
                // block ran or failed.
                if (updateProgress != null) updateProgress.Invoke(100);
            }
            catch (System.Exception ex)
            {
                // The outer catch logs only the product name and the exception message, without a
                // stack trace, then forces progress to 100.
                if (logMessage != null) logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Architecture 2022 异常：{ex.Message}");
                if (updateProgress != null) updateProgress.Invoke(100);
            }
        }
    }
}
