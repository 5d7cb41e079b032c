/*
 * Removes what an installed release leaves behind on a Windows machine: registry keys in the
 * local-machine, current-user and classes-root hives, install, data and profile directories,
 * shortcuts, a service and two processes. One method runs a fixed sequence of steps and reports
 * progress through an optional callback at rising milestones up to 100, with a timestamped line
 * through an optional log callback after most groups. The shared-component step runs only when the
 * caller asks for it and has its own exception handler, so a failure there still lets the main
 * cleanup continue. An outer handler catches any other exception, logs its message and still
 * reports 100, so callers get no return value or exception.
 */
using System;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    public partial class Plant3DCleaner : ICleaner
    {
        private void CleanPlant3D2018(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Any exception from a call below that is not caught by the inner handler ends every
            // remaining step; the outer catch then logs the message and forces progress to 100.
            try
            {
                // Both callbacks may be null, and each ?.Invoke then does nothing, so the method
                // can run without any UI attached.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Plant3D 2018");
                // Progress milestones are 10, 15, 20, 30, 40, 50, 60, 70, 80, 90 and 100, and 15
                // is reported only when the shared step runs. With cleanSharedComponents false,
                // the bar jumps straight from 10 to 20.
                updateProgress?.Invoke(10);

                // 清理共享组件
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理2018版本共享组件");

                    // If a call here throws, the calls after it in this block are skipped. The
                    // message is logged, and execution resumes at the progress 15 report and the
                    // main cleanup.
                    try
                    {
                        // Each component below is removed as a group of keys: its UPI2 or
                        // installer product entry, the matching product under the UserData tree of
                        // S-1-5-18 (the LocalSystem SID) and its Uninstall entries.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3609A8D9-FC0C-4C9B-9F58-0B1D1A4FE556}");
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理Autodesk License Service注册表");

                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\E11674879E2971943B59179CD1251340");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E11674879E2971943B59179CD1251340");
                        // These Uninstall entries sit under WOW6432Node, the 32-bit registry view
                        // on 64-bit Windows, unlike the first component's entry above, which uses
                        // the native path.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{7847611E-92E9-4917-B395-71C91D523104}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2018");

                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\6F7DA77177C905E4AB357B52C9F582D2");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6F7DA77177C905E4AB357B52C9F582D2");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{177AD7F6-9C77-4E50-BA53-B7259C5F282D}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Image Library 2018");

                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\911DEDCF969A84E4A8232DA16D0B2335");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\911DEDCF969A84E4A8232DA16D0B2335");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FCDED119-A969-4E48-8A32-D21AD6B03253}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2018");
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理2018版本材质库注册表");

                        // These directory paths are literal and rooted at C:, not derived from the
                        // environment.
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2018");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018Base");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2018AILBase");
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除2018版本共享组件目录");
                    }
                    catch (Exception ex)
                    {
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2018共享组件清理异常：{ex.Message}");
                    }

                    updateProgress?.Invoke(15);
                }

                // 清理软件安装目录
                string? installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R22.0\ACAD-1017:804", "AcadLocation", logMessage);
                // The install location is read here, before the deletions at the softwarePaths
                // loop remove the R22.0 key tree that holds it; moving this read later would
                // always yield nothing. The IsRootDirectory check keeps a value like a bare drive
                // root from being deleted, and a null or empty value skips the step.
                if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
                {
                    DeleteDirectory(installPath);
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installPath}");
                }

                // 清理ReCap安装目录
                string? recapInstallPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap 360\R4.0\ProductSpecific", "InstallLocation", logMessage);
                // Read for the same ordering reason as the main install path, since the key
                // containing it is deleted further down. Unlike the main directory, this deletion
                // writes no log line.
                if (!string.IsNullOrEmpty(recapInstallPath) && !IsRootDirectory(recapInstallPath))
                {
                    DeleteDirectory(recapInstallPath);
                }

                updateProgress?.Invoke(20);

                // 清理开始菜单
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2018 - 简体中文 (Simplified Chinese)");
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\A360 Desktop.lnk");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");

                // 停止服务和进程
                StopService("Autodesk Desktop App Service");
                // The service is stopped and both processes are killed before their directory is
                // deleted below, because Windows keeps the files of running executables locked.
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");

                updateProgress?.Invoke(30);

                // 清理桌面图标
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant 3D 2018 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant 3D Spec Editor 2018 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Plant Report Creator 2018 - 简体中文 (Simplified Chinese).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\A360 Desktop.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

                updateProgress?.Invoke(40);

                // 清理打开方式关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.1017.804");
                DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.22");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");

                updateProgress?.Invoke(50);

                // 清理主程序注册表
                string[] mainRegKeys = {
            @"SOFTWARE\Classes\Installer\Products\0733D412E6476884E8AA7596BE780D44",
            @"SOFTWARE\Classes\Installer\Products\48C72DE60000330110204DADFECF322C",
            @"SOFTWARE\Classes\Installer\Products\9D8A9063C0CFB9C4F985B0D1A1F45E65",
            @"SOFTWARE\Classes\Installer\Products\FEE98B82100100001020FCF3A3907BD7",
            @"SOFTWARE\Classes\Installer\Products\FEE98B82100140801120FCF3A3907BD7",
            @"SOFTWARE\Classes\Installer\Products\FEE98B82400100001520FCF3A3907BD7",
            @"SOFTWARE\Classes\Installer\Products\FEE98B82710100001020FCF3A3907BD7",
            @"SOFTWARE\Classes\Installer\Products\FEE98B82710100001320FCF3A3907BD7",
            @"SOFTWARE\Classes\Installer\Products\FEE98B82710140801120FCF3A3907BD7",
            @"SOFTWARE\Classes\Installer\Products\FEE98B82710140801220FCF3A3907BD7",
            @"SOFTWARE\Classes\Installer\Products\E95DC56B177A4534AAB43C0EB194B6DC"
        };

                // For each product key, the last path segment is reused to delete the twin entry
                // under the LocalSystem UserData tree. For example, splitting
                // "SOFTWARE\Classes\Installer\Products\0733D412E6476884E8AA7596BE780D44" on '\'
                // gives five parts, and the last, "0733D412E6476884E8AA7596BE780D44", becomes the
                // UserData key name. Split always returns at least one element, so for these
                // literals lastPart is never null. The entry starting 9D8A9063 also appears in the
                // shared step, so it is removed here even when cleanSharedComponents is false.
                foreach (string key in mainRegKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                    string[] parts = key.Split('\\');
                    string lastPart = parts.Length > 0 ? parts[parts.Length - 1] : null;
                    if (!string.IsNullOrEmpty(lastPart))
                    {
                        DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\{lastPart}");
                    }
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

                updateProgress?.Invoke(60);

                // 清理UPI2注册表
                string[] upiKeys = {
            "{28B89EEF-1001-0000-0102-CF3F3A09B77D}",
            "{28B89EEF-1001-0804-1102-CF3F3A09B77D}",
            "{28B89EEF-1004-0000-5102-CF3F3A09B77D}",
            "{28B89EEF-1017-0000-0102-CF3F3A09B77D}",
            "{28B89EEF-1017-0000-3102-CF3F3A09B77D}",
            "{28B89EEF-1017-0804-1102-CF3F3A09B77D}",
            "{28B89EEF-1017-0804-2102-CF3F3A09B77D}",
            "{6ED27C84-0000-1033-0102-D4DAEFFC23C2}",
            "{B65CD59E-A771-4354-AA4B-C3E01B496BCD}"
        };

                // Each bracketed code is appended under the UPI2 key. The same nine codes reappear
                // as the first nine Uninstall entries below.
                foreach (string key in upiKeys)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Autodesk\UPI2\{key}");
                }

                // 清理软件安装位置注册表
                string[] softwarePaths = {
            @"SOFTWARE\Autodesk\AutoCAD\R22.0",
            @"SOFTWARE\Autodesk\AutoCAD Plant 3D 2018 - 简体中文 (Simplified Chinese)",
            @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2018",
            @"SOFTWARE\Autodesk\Autodesk ReCap 360",
            @"SOFTWARE\Autodesk\Autodesk Sync",
            @"SOFTWARE\Autodesk\Autodesk Desktop App"
        };

                // Deleting these parent keys removes every version and language subkey beneath
                // them, including the one the install paths were read from earlier.
                foreach (string path in softwarePaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                // The current-user hive gets a subset of the same key names, which hold per-user
                // settings.
                string[] userPaths = {
            @"SOFTWARE\Autodesk\AutoCAD\R22.0",
            @"SOFTWARE\Autodesk\Inventor Server SDK ACAD 2018",
            @"SOFTWARE\Autodesk\Autodesk ReCap 360",
            @"SOFTWARE\Autodesk\Autodesk Sync"
        };

                foreach (string path in userPaths)
                {
                    DeleteRegistryKey(RegistryHive.CurrentUser, path);
                }

                string[] uninstallPaths = {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1001-0000-0102-CF3F3A09B77D}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1001-0804-1102-CF3F3A09B77D}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1004-0000-5102-CF3F3A09B77D}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1017-0000-0102-CF3F3A09B77D}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1017-0000-3102-CF3F3A09B77D}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1017-0804-1102-CF3F3A09B77D}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-1017-0804-2102-CF3F3A09B77D}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6ED27C84-0000-1033-0102-D4DAEFFC23C2}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{B65CD59E-A771-4354-AA4B-C3E01B496BCD}",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\A360 Desktop 8.2.3.1800",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Plant 3D 2018 - 简体中文 (Simplified Chinese)",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap 360",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Plant 3D 2018.1.1 Update",
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Plant3D 2018.0.1 Update"
        };

                // Uninstall entries here are keyed both by bracketed codes and by display names,
                // including two update entries, each deleted independently.
                foreach (string path in uninstallPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                string[] wow6432Paths = {
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{983b1743-f442-4576-aa87-75255a619007}",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{214540a8-4e7b-418f-a128-f84204d3fafe}",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{20EC0CA2-346E-4660-9903-51B278DF15F6}",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{384C4B74-B749-4AB6-9367-4D51A6AA9CB8}",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{214D3370-746E-4886-8EAA-5769EB87D044}"
        };

                // These entries use the 32-bit registry view, matching the components that were
                // registered through WOW6432Node.
                foreach (string path in wow6432Paths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                // 清理安装Session注册表
                string currentUserSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // The SID belongs to the account the process runs under, so an elevated run under
                // another account cleans that account's UserData tree, not the signed-in user's.
                // When the identity has no user SID, the value is empty and only the two
                // current-user deletions after this block run.
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\2AC0CE02E64306649930152B87FD516F");
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\47B4C483947B6BA43976D4156AAAC98B");
                }
                // These current-user product keys use the same two product names as the UserData
                // deletions just above, but they run whether or not a SID was found.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\2AC0CE02E64306649930152B87FD516F");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\47B4C483947B6BA43976D4156AAAC98B");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

                updateProgress?.Invoke(70);

                // 清理用户配置信息
                string? localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Both folder paths come from the current user's Shell Folders key under HKCU, so
                // they point into the profile of the account running the process.
                string? appDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                DeleteDirectory(System.IO.Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\AutoCAD Plant 3D 2018"));
                DeleteDirectory(System.IO.Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2018"));
                DeleteDirectory(System.IO.Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(System.IO.Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Autodesk Sync"));
                // The roaming AppData folder gets its own set of subfolders, overlapping the local
                // set only in the desktop app and sync entries.
                DeleteDirectory(System.IO.Path.Combine(appDataPath ?? string.Empty, @"Autodesk\AutoCAD Plant 3D 2018"));
                DeleteDirectory(System.IO.Path.Combine(appDataPath ?? string.Empty, @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(System.IO.Path.Combine(appDataPath ?? string.Empty, @"Autodesk\Autodesk ReCap 360"));
                DeleteDirectory(System.IO.Path.Combine(appDataPath ?? string.Empty, @"Autodesk\Autodesk Sync"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                updateProgress?.Invoke(80);

                // 清理程序数据残留
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Plant 3D 2018");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap 360");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Desktop App");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.04");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Plant 3D 2018");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                updateProgress?.Invoke(90);
                // No work runs between the 90 and 100 reports, so the bar reaches completion in
                // two immediate steps.
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, not its type or stack, and the step that
                // failed is not recorded beyond the last log line written before it.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 Plant3D 2018 异常：{ex.Message}");
                // Reporting 100 here as well means the progress display always ends complete,
                // whether or not the cleanup finished.
                updateProgress?.Invoke(100);
            }
        }
    }
}
