/*
 * Removes what AutoCAD Architecture 2015 leaves on a Windows machine: install folders, Start Menu
 * and desktop shortcuts, file associations, installer and uninstall registry entries, per-user
 * settings, program data and sample files. It can also remove the shared components. The single
 * method runs these groups in a fixed order, reporting progress and a timestamped message after
 * each. It relies on helpers of the partial class (registry reads, directory, file and
 * registry-key deletion, process and service control) and on CleanerHelpers for the current user's
 * SID. Any exception outside the shared-component block stops the remaining groups, but progress
 * still ends at 100.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    public partial class AutoCADArchitectureCleaner : ICleaner
    {
        /// <summary>
        /// Steps report progress at 10, 20, …, 90, then 95 and 100, and each step uses the
        /// callbacks only when they are non-null, so both may be null. When cleanSharedComponents
        /// is false, the method goes straight from 95 to 100. A caller watching progress always
        /// sees a final 100, whether the run succeeds or hits the outer catch.
        /// </summary>
        private void CleanAutoCADArchitecture2015(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // This outer try covers every step. An exception thrown by any helper skips all later
            // groups and jumps to the catch at the end.
            try
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Architecture 2015");

                // 清理安装目录
                if (updateProgress != null) updateProgress(10);
                // The install location must be read here, before the R20.0 key is deleted in the
                // registry step further down; once that key is gone this lookup has nothing to
                // return.
                string autocadArcInstallDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R20.0\ACAD-E004:804", "AcadLocation", logMessage);
                // An empty value is skipped, and so is a path that IsRootDirectory flags, so a
                // registry value pointing at a drive root never reaches DeleteDirectory.
                if (!string.IsNullOrEmpty(autocadArcInstallDir) && !IsRootDirectory(autocadArcInstallDir))
                {
                    DeleteDirectory(autocadArcInstallDir);
                }
                // The ReCap folder gets the same empty-value and root-directory guard as the main
                // install folder, and its location is also read before its registry key is removed
                // further down.
                string recapInstallDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0\ProductSpecific", "InstallLocation", logMessage);
                if (!string.IsNullOrEmpty(recapInstallDir) && !IsRootDirectory(recapInstallDir))
                {
                    DeleteDirectory(recapInstallDir);
                }
                // This message depends only on the registry value being non-empty, not on whether
                // the root-directory check let DeleteDirectory run, and it does not mention the
                // ReCap folder.
                if (!string.IsNullOrEmpty(autocadArcInstallDir) && logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{autocadArcInstallDir}");

                // 清理开始菜单相关信息
                if (updateProgress != null) updateProgress(20);
                // These Start Menu paths are hard-coded under C:\ProgramData, so they are only
                // found on a machine where that folder lives on drive C.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Architecture 2015 - 简体中文 (Simplified Chinese)");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                // The Application Manager processes are ended before the AppManager folder below
                // is deleted; Windows locks the files of a running executable, which could stop
                // that folder from being removed.
                KillProcess("AdAppMgr.exe");
                KillProcess("AdAppMgrSvc.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");

                // 清理桌面软件关联图标
                if (updateProgress != null) updateProgress(30);
                // These shortcuts live on the shared Public desktop, so one delete clears them for
                // every account on the machine; per-user desktops are not touched.
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Architecture 2015 (美国公制) - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

                // 清理文件打开方式关联残留
                if (updateProgress != null) updateProgress(40);
                // The ClassesRoot hive holds the file-type and ProgID entries that Explorer uses
                // to pick the program that opens a file.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "ACAD-E004:804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.20");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件文件打开方式关联残留");

                // 清理主程序注册表关联信息
                if (updateProgress != null) updateProgress(50);
                // 先清理深层次的MUI主选项
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875400E0000102000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875400E4080112000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875400E4080122000060BECB6AB");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\134537583DC661B4EB8C593302435EB3");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9D6696556F7FB12479700D971006D4FD");
                // 清理我的电脑选项
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                // The MyComputer namespace entry removed just above is logged under this same
                // main-program message.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

                // 清理软件安装位置注册表信息
                if (updateProgress != null) updateProgress(60);
                // Keys are deleted under HKLM first and under HKCU in the next loop; the two lists
                // differ by one entry, the per-language product key, which is only cleared in
                // HKLM.
                string[] hklmKeys = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.0",
                    @"SOFTWARE\Autodesk\AutoCAD Architecture 2015 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2015",
                    @"SOFTWARE\Autodesk\Autodesk ReCap"
                };
                foreach (var key in hklmKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                string[] hkcuKeys = new string[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.0",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2015",
                    @"SOFTWARE\Autodesk\Autodesk ReCap"
                };
                foreach (var key in hkcuKeys)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                // The uninstall entries are in the 64-bit view of HKLM; the next list covers the
                // WOW6432Node view, where entries for 32-bit installers are stored.
                string[] uninstallKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{556966D9-F7F6-421B-9707-D07901604DDF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E004-0000-0102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E004-0804-1102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E004-0804-2102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9D589081-AFC2-4932-9071-AC585AC1EA83}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Architecture 2015 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 360",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2015 Add-in 64 bit",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap"
                };
                foreach (var key in uninstallKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                string[] wow6432Keys = new string[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{85735431-6CD3-4B16-BEC8-95332034E53B}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C403E867-FCF1-432B-BCC1-8FFD40A10A6E}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C8125548-F2D5-4059-823F-1F3C5BBD9F19}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{EDDEE94B-214D-4B07-9727-A3E46F3E379A}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager"
                };
                foreach (var key in wow6432Keys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // These keys sit under the fixed S-1-5-18 UserData branch, while the loop below
                // uses the current user's SID branch. The product codes here are the same six as
                // in the Classes\Installer\Products deletions of the previous step.
                string[] masterProductKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400E0000102000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400E4080112000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400E4080122000060BECB6AB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D6696556F7FB12479700D971006D4FD",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\134537583DC661B4EB8C593302435EB3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577"
                };
                foreach (var key in masterProductKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // The SID is put straight into the key path, so the four keys below are looked up
                // under that user's own UserData branch of HKLM.
                string currentUserSid = CleanerHelpers.GetCurrentUserSid();

                // These four product codes also appear in the HKCU Installer Products and Features
                // lists that follow, so one product is cleared in three places.
                string[] userProductKeys = new string[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\180985D92CFA23940917CA85A51CAE38",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\768E304C1FCFB234CB1CF8DF041AA0E6",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\8455218C5D2F950428F3F1C3B5DBF991",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + currentUserSid + @"\Products\B49EEDDED41270B479723A4EF6E373A9"
                };
                foreach (var key in userProductKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // Unlike the UserData keys above, these and the Features keys below are deleted
                // from HKCU, the per-user copy of the Installer data.
                string[] installerProducts = new string[]
                {
                    @"SOFTWARE\Microsoft\Installer\Products\180985D92CFA23940917CA85A51CAE38",
                    @"SOFTWARE\Microsoft\Installer\Products\768E304C1FCFB234CB1CF8DF041AA0E6",
                    @"SOFTWARE\Microsoft\Installer\Products\8455218C5D2F950428F3F1C3B5DBF991",
                    @"SOFTWARE\Microsoft\Installer\Products\B49EEDDED41270B479723A4EF6E373A9"
                };
                foreach (var key in installerProducts)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                string[] installerFeatures = new string[]
                {
                    @"SOFTWARE\Microsoft\Installer\Features\180985D92CFA23940917CA85A51CAE38",
                    @"SOFTWARE\Microsoft\Installer\Features\768E304C1FCFB234CB1CF8DF041AA0E6",
                    @"SOFTWARE\Microsoft\Installer\Features\8455218C5D2F950428F3F1C3B5DBF991",
                    @"SOFTWARE\Microsoft\Installer\Features\B49EEDDED41270B479723A4EF6E373A9"
                };
                foreach (var key in installerFeatures)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

                // 清理软件用户配置信息文件
                if (updateProgress != null) updateProgress(70);
                // Both folders are read from the current user's Shell Folders values rather than
                // built from a fixed path, so a relocated AppData folder is still found.
                string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // The null-coalescing to an empty string keeps Path.Combine from throwing
                // ArgumentNullException, which would jump to the outer catch and skip the rest of
                // the run. For example, "D:\Local" combined with "Autodesk\ACA 2015" gives
                // "D:\Local\Autodesk\ACA 2015".
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\ACA 2015"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\.AdskAppManager"));
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\ACA 2015"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Autodesk Sync"));
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                // 清理程序数据残留文件
                if (updateProgress != null) updateProgress(80);
                // These ProgramData folders are fixed paths on drive C, unlike the per-user
                // folders above, which come from the registry.
                DeleteDirectory(@"C:\ProgramData\Autodesk\ACA 2015");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.01");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2015 2015");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                // 清理样例文件
                if (updateProgress != null) updateProgress(90);
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Architecture 2015 - 简体中文 (Simplified Chinese)");
                // Progress 95 marks the end of the mandatory steps, so the optional
                // shared-component work below fills the gap between 95 and 100.
                if (updateProgress != null) updateProgress(95);

                // 可选清理：共享组件（在最后执行）
                if (cleanSharedComponents)
                {
                    // This block runs last, after every product-specific step has finished,
                    // because these components are shared with other products.
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 开始清理2015版本共享组件");
                    // The inner try keeps a shared-component failure from reaching the outer
                    // catch. It is logged with its own message, and the run still reaches the
                    // normal progress 100 below.
                    try
                    {
                        // The service is stopped before its registry entries and its Program Files
                        // folder are removed further down, so its running files are no longer held
                        // open when DeleteDirectory reaches that folder.
                        StopService("Autodesk Content Service");
                        // The four product codes in this list are repeated in the S-1-5-18
                        // UserData list below, so each shared product is cleared in both the
                        // Classes and the UserData trees.
                        string[] sharedProductKeys = new string[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\85BDC73A8EAA0000C8310E7FABBCD0F5",
                            @"SOFTWARE\Classes\Installer\Products\85BDC73A8EAA1000C8310E7FABBCD0F5",
                            @"SOFTWARE\Classes\Installer\Products\F337F724C6D4CB543942BE4713403C12",
                            @"SOFTWARE\Classes\Installer\Products\B07F2EBA49D89E44AA400FBD5360D326"
                        };
                        foreach (var key in sharedProductKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        // This is the 64-bit uninstall entry for the service; its WOW6432Node
                        // counterpart appears in the residual list below.
                        DeleteRegistryKey(RegistryHive.LocalMachine,
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Content Service");

                        string[] sharedS18Keys = new string[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85BDC73A8EAA0000C8310E7FABBCD0F5",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85BDC73A8EAA1000C8310E7FABBCD0F5",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F337F724C6D4CB543942BE4713403C12",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B07F2EBA49D89E44AA400FBD5360D326"
                        };
                        foreach (var key in sharedS18Keys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        // 补Autodesk Content Service主项删除
                        string[] wowResidualKeys = new string[]
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0000-8C13-E0F7BACB0D5F}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0001-8C13-E0F7BACB0D5F}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{427F733F-4D6C-45BC-9324-EB743104C321}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{ABE2F70B-8D94-44E9-AA04-F0DB35063D62}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Content Service",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2015",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2015"
                        };
                        // These residual uninstall entries are in the 32-bit WOW6432Node view, the
                        // same view the main product's WOW6432Node list used above.
                        foreach (var key in wowResidualKeys)
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }
                        // Only the 2015 material and texture folders under Autodesk Shared are
                        // removed; other years' folders beside them are left in place.
                        DeleteDirectory(@"C:\Program Files\Autodesk\Content Service");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2015");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2015Base");
                        if (logMessage != null)
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理2015版本共享组件");
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged here. Any shared-component work
                        // after the step that threw is skipped, while the product-specific cleanup
                        // has already finished.
                        if (logMessage != null)
                            logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }

                // This is the normal end of the run, reached whether or not the shared block ran
                // or failed inside its own try.
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // Reaching this catch means a step failed partway through. Everything before it
                // has already been done, and everything after it has not, so running the cleaner
                // again repeats the remaining steps.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 AutoCAD Architecture 2015 异常：{ex.Message}");
                // Progress is forced to 100 even on failure, so a caller waiting for completion is
                // not left at an intermediate value.
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
