/*
 * Removes what an AutoCAD Mechanical 2015 install leaves behind: install folders read from the
 * registry, Start Menu and desktop shortcuts, file associations, installer and uninstall registry
 * keys in both machine and user hives, per-user and machine-wide data folders, and optionally
 * components that other 2015 products may share. One method runs these steps in a fixed order and
 * calls class helpers to read values, delete keys, files and folders, end processes and stop a
 * service. It reports through two optional callbacks: a timestamped log line after each group of
 * steps, and a progress value that climbs 10, 20 and on to 90, then 95 and 100. An exception that
 * escapes a helper stops the remaining steps, is logged with its message and still drives progress
 * to 100. The shared-component step has its own handler, so a failure there does not skip the
 * normal final 100.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Security.Principal;

namespace Norreren
{
    public partial class AutoCADMechanicalCleaner : ICleaner
    {
        /// <summary>
        /// Entry point for the 2015 release inside this partial class. Either callback may be null,
        /// and the flag selects the shared-component step. The method returns nothing, so a caller
        /// can tell a caught failure from success only by the log text it receives.
        /// </summary>
        private void CleanAutoCADMechanical2015(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer try covers every step. Once a helper throws, no later deletion runs and
            // control passes to the catch at the end.
            try
            {
                // Each callback is checked before every use, so a caller may pass null for either
                // one and still get the full cleanup.
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Mechanical 2015", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    // Progress values are fixed milestones rather than measured work. Each group
                    // of deletions ends with the next value, for example 40 after the desktop
                    // shortcuts and 50 after the file associations.
                    updateProgress.Invoke(10);
                }

                // 先读取注册表中的卸载路径信息
                string AcadLocation = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\AutoCAD\\R20.0\\ACAD-E005:804", "AcadLocation", logMessage);
                // 删除文件夹 - 安装目录
                if (!string.IsNullOrEmpty(AcadLocation) && !IsRootDirectory(AcadLocation))
                {
                    // The folder is deleted only when the value is non-empty and IsRootDirectory
                    // returns false for it. A null result from GetRegistryValue is skipped the
                    // same way as an empty one.
                    DeleteDirectory(AcadLocation);
                }
                // The ReCap folder is read from its own product key and guarded the same way. The
                // two reads are independent, so a missing AutoCAD key does not stop the ReCap
                // folder from being removed.
                string InstallLocation = GetRegistryValue(RegistryHive.LocalMachine, "SOFTWARE\\Autodesk\\Autodesk ReCap\\R1.0\\ProductSpecific", "InstallLocation", logMessage);
                // 删除文件夹 - 安装目录
                if (!string.IsNullOrEmpty(InstallLocation) && !IsRootDirectory(InstallLocation))
                {
                    DeleteDirectory(InstallLocation);
                }
                if (!string.IsNullOrEmpty(AcadLocation))
                {
                    if (logMessage != null)
                    {
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, AcadLocation));
                    }
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(20);
                }

                // 清理所有快捷方式和程序组
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Mechanical 2015 - 简体中文 (Simplified Chinese)");
                // Shortcut folders are given as literal C:\ paths rather than looked up from the
                // system, so these steps act only on folders at those exact locations.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Content Service");
                // Autodesk 360 is a single shortcut inside the shared Autodesk program group, so
                // it is deleted as a file and the surrounding group folder stays in place.
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Application Manager");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(30);
                }

                // These icons are on the Public desktop, which every account shows. Per-user
                // desktop folders are not touched here.
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Mechanical 2015 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(40);
                }

                // 清理文件关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.E005.804");
                // Both keys are under HKEY_CLASSES_ROOT. Removing them drops the open-with
                // associations left by this install.
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.20");
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理文件文件打开方式关联残留", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(50);
                }
                // Installer product entries under the machine hive. Each one is deleted on its
                // own, so a key that is already gone does not stop the rest unless the helper
                // throws.
                var installGuids1 = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\134537583DC661B4EB8C593302435EB3",
                    @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875500E0000102000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875500E4080112000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\7D2F3875500E4080122000060BECB6AB",
                    @"SOFTWARE\Classes\Installer\Products\9D6696556F7FB12479700D971006D4FD"
                };
                foreach (string guid in installGuids1)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, guid);
                }

                // 清理资源管理器此电脑中的项
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(60);
                }

                // 清理注册表信息
                foreach (string key in new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.0",
                    @"SOFTWARE\Autodesk\AutoCAD Mechanical 2015 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Autodesk\Autodesk Mechanical\Desktop\15",
                    @"SOFTWARE\Autodesk\Autodesk ReCap",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2015",
                    @"SOFTWARE\Autodesk\VaultQualified 2014"
                })
                {
                    // R20.0 is removed here, after AcadLocation was read from beneath it at the
                    // start. Reading first lets the install folder be found before its registry
                    // record disappears.
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                foreach (string key in new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R20.0",
                    @"SOFTWARE\Autodesk\Autodesk Sync",
                    @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2015",
                    @"SOFTWARE\Autodesk\Autodesk ReCap"
                })
                {
                    // The same product keys are also cleared from the current user's hive, which
                    // holds per-user settings apart from the machine-wide ones. Only the account
                    // running this process is affected.
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                // Uninstall entries under the machine hive, named by GUID or by display name.
                // Deleting them removes the products from the installed-programs list.
                foreach (string key in new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{556966D9-F7F6-421B-9707-D07901604DDF}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E005-0000-0102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E005-0804-1102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-E005-0804-2102-0060B0CE6BBA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9D589081-AFC2-4932-9071-AC585AC1EA83}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Mechanical 2015 - 简体中文 (Simplified Chinese)",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 360",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk BIM 360 Glue AutoCAD 2015 Add-in 64 bit",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap"
                })
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // 清理 64 位系统
                foreach (string key in new[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{85735431-6CD3-4B16-BEC8-95332034E53B}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C403E867-FCF1-432B-BCC1-8FFD40A10A6E}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C8125548-F2D5-4059-823F-1F3C5BBD9F19}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{EDDEE94B-214D-4B07-9727-A3E46F3E379A}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Application Manager"
                })
                {
                    // These keys are under WOW6432Node, the registry area Windows uses for 32-bit
                    // programs on a 64-bit system.
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // 获取当前用户的SID
                var userSidVal = System.Security.Principal.WindowsIdentity.GetCurrent().User;
                // If User is null the SID becomes empty, and the whole block below is skipped.
                // That includes its first loop, even though the paths in that loop do not use the
                // SID.
                string accountSid = userSidVal != null ? userSidVal.Value : string.Empty;
                if (!string.IsNullOrEmpty(accountSid))
                {
                    foreach (string key in new[]
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\134537583DC661B4EB8C593302435EB3",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875500E0000102000060BECB6AB",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875500E4080112000060BECB6AB",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875500E4080122000060BECB6AB",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D6696556F7FB12479700D971006D4FD",
                    })
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, key);
                    }

                    // The account SID is inserted into each path, so with a SID value X the key
                    // becomes UserData\X\Products\ followed by the code. Only the entries of the
                    // user running the cleaner are matched.
                    foreach (string key in new[]
                    {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + accountSid + @"\Products\180985D92CFA23940917CA85A51CAE38",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + accountSid + @"\Products\768E304C1FCFB234CB1CF8DF041AA0E6",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + accountSid + @"\Products\8455218C5D2F950428F3F1C3B5DBF991",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + accountSid + @"\Products\B49EEDDED41270B479723A4EF6E373A9"
                    })
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, key);
                    }

                    foreach (string key in new[]
                    {
                        @"SOFTWARE\Microsoft\Installer\Products\180985D92CFA23940917CA85A51CAE38",
                        @"SOFTWARE\Microsoft\Installer\Products\768E304C1FCFB234CB1CF8DF041AA0E6",
                        @"SOFTWARE\Microsoft\Installer\Products\8455218C5D2F950428F3F1C3B5DBF991",
                        @"SOFTWARE\Microsoft\Installer\Products\B49EEDDED41270B479723A4EF6E373A9"
                    })
                    {
                        // Product and Feature entries for the same four codes are cleared under
                        // the current user's Installer key, matching the per-user UserData entries
                        // just removed.
                        DeleteRegistryKey(RegistryHive.CurrentUser, key);
                    }

                    foreach (string key in new[]
                    {
                        @"SOFTWARE\Microsoft\Installer\Features\180985D92CFA23940917CA85A51CAE38",
                        @"SOFTWARE\Microsoft\Installer\Features\768E304C1FCFB234CB1CF8DF041AA0E6",
                        @"SOFTWARE\Microsoft\Installer\Features\8455218C5D2F950428F3F1C3B5DBF991",
                        @"SOFTWARE\Microsoft\Installer\Features\B49EEDDED41270B479723A4EF6E373A9"
                    })
                    {
                        DeleteRegistryKey(RegistryHive.CurrentUser, key);
                    }
                }
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(70);
                }

                // 结束进程
                KillProcess("AdAppMgr.exe");
                // Both processes are ended before the AppManager folders below are deleted,
                // because a running program can keep its files open and block their removal.
                KillProcess("AdAppMgrSvc.exe");

                // 删除文件和文件夹 - 卸载配置目录
                string APPDATA = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Folder locations come from the user's Shell Folders key rather than from
                // environment variables. Local and Roaming AppData are read separately because the
                // deletions below use one or the other.
                string RoamingAPPDATA = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // The ?? string.Empty keeps Path.Combine from throwing on a null value. That
                // exception would otherwise reach the outer catch and cancel every later step.
                DeleteDirectory(Path.Combine(APPDATA ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2015"));
                DeleteDirectory(Path.Combine(APPDATA ?? string.Empty, @"Autodesk\.AdskAppManager"));
                DeleteDirectory(Path.Combine(RoamingAPPDATA ?? string.Empty, @"Autodesk\AutoCAD Mechanical 2015"));
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(80);
                }

                // 删除文件和文件夹 - 数据文件
                DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                // Machine-wide data folders are removed by literal path, with no registry lookup.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Mechanical 2015");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.01");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Inventor Server SDK ACAD 2015 2015");

                // Program Files folders for the sync tool and the shared AppManager component lie
                // outside AcadLocation, so deleting the install folder does not reach them.
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AppManager");
                if (logMessage != null)
                {
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(90);
                }

                // 删除文件和文件夹 - 公共文档数据文件
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Mechanical 2015");

                if (updateProgress != null)
                {
                    // The Public Documents folder is the last step done on every run. The value 95
                    // marks that point, and the optional shared step comes between it and 100.
                    updateProgress.Invoke(95);
                }

                // 清理共享组件
                if (cleanSharedComponents)
                {
                    // This block runs only when the caller sets cleanSharedComponents. When the
                    // flag is false, progress moves straight from 95 to 100.
                    if (logMessage != null)
                    {
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 开始清理2015版本共享组件", DateTime.Now));
                    }

                    // This block has its own try, so a failure among the shared components is
                    // logged with a separate message and does not reach the outer catch. The final
                    // 100 below is then still reported by the normal path.
                    try
                    {
                        // 停止服务
                        StopService("Autodesk Content Service");

                        // 清理2015版本共享组件
                        foreach (string key in new[]
                        {
                            @"SOFTWARE\Classes\Installer\Products\85BDC73A8EAA0000C8310E7FABBCD0F5",
                            @"SOFTWARE\Classes\Installer\Products\85BDC73A8EAA1000C8310E7FABBCD0F5",
                            @"SOFTWARE\Classes\Installer\Products\F337F724C6D4CB543942BE4713403C12",
                            @"SOFTWARE\Classes\Installer\Products\B07F2EBA49D89E44AA400FBD5360D326"
                        })
                        {
                            // Installer product codes for the shared parts. Their matching
                            // UserData and uninstall entries are removed in the loops that follow.
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }

                        // A one-element array keeps this step in the same loop form as the others,
                        // so more keys can be added without changing the structure.
                        foreach (string key in new[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Content Service"
                        })
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }

                        foreach (string key in new[]
                        {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85BDC73A8EAA0000C8310E7FABBCD0F5",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\85BDC73A8EAA1000C8310E7FABBCD0F5",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F337F724C6D4CB543942BE4713403C12",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B07F2EBA49D89E44AA400FBD5360D326"
                        })
                        {
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }

                        foreach (string key in new[]
                        {
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0000-8C13-E0F7BACB0D5F}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{A37CDB58-AAE8-0001-8C13-E0F7BACB0D5F}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{427F733F-4D6C-45BC-9324-EB743104C321}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{ABE2F70B-8D94-44E9-AA04-F0DB35063D62}",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Content Service",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2015",
                            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2015"
                        })
                        {
                            // The 32-bit uninstall entries include the material libraries, whose
                            // folders are deleted right after.
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        }

                        // 删除共享文件
                        DeleteDirectory(@"C:\Program Files\Autodesk\Content Service");
                        // The Content Service folder is deleted after the service was stopped at
                        // the start of this block, because a running service can hold its files
                        // open.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2015");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2015Base");
                        if (logMessage != null)
                        {
                            logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理2015版本共享组件", DateTime.Now));
                        }
                    }
                    catch (Exception ex)
                    {
                        if (logMessage != null)
                        {
                            logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                        }
                    }
                }

                if (updateProgress != null)
                {
                    // This line is reached after the optional shared step, whether that step
                    // succeeded, failed inside its own handler, or was skipped.
                    updateProgress.Invoke(100);
                }
            }
            catch (Exception ex)
            {
                // 记录错误但不中断流程
                if (logMessage != null)
                {
                    // Only ex.Message is logged, without the stack trace. The step that failed has
                    // to be worked out from the last success message logged before this one.
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Mechanical 2015 异常：{1}", DateTime.Now, ex.Message));
                }

                if (updateProgress != null)
                {
                    // Progress is set to 100 on failure as well, so a caller that treats 100 as
                    // completion is released even when steps were skipped.
                    updateProgress.Invoke(100);
                }
            }
        }
    }
}
