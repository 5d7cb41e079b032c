/*
 * Removes what the 2023 and 2024 releases of the product named in the hard-coded paths leave
 * behind: files, folders, shortcuts, running processes and registry keys, with one private method
 * per release. Both methods follow the same order. They read the install folder from the registry,
 * then delete the start menu and desktop entries, file associations, Windows Installer records,
 * uninstall entries, per-user settings folders and program data folders. Progress is reported in
 * steps of ten percent, and a timestamped log line is written after each group. All deletion,
 * lookup and process work goes through helpers of the partial class, and any exception ends the
 * sequence with progress still driven to 100.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Diagnostics;
using System.ServiceProcess;
using System.Management;
using System.Security.Principal;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Plant 3D 清理组件
    /// </summary>
    public partial class Plant3DCleaner : ICleaner
    {
        /// <summary>
        /// Cleans the 2023 release. updateProgress and logMessage may each be null, because every
        /// call to them is guarded; a null just silences that channel. cleanSharedComponents
        /// affects only the lines that test it, and every other removal always runs. The whole body
        /// sits in one try, so the first exception raised by any helper skips every later step and
        /// lands in the catch at the end.
        /// </summary>
        private void CleanPlant3D2023(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            try
            {
                // 显示执行的版本号
                if (logMessage != null)
                {
                    // Timestamps use the 24-hour HH:mm:ss format, so a line logged at 2:05:09 PM
                    // starts with [14:05:09].
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Plant3D 2023");
                }

                // 更新进度为10%
                if (updateProgress != null)
                {
                    // Progress values are whole percentages. They rise from 10 to 100 in steps of
                    // 10, and each is reported after the group of removals before it finishes.
                    updateProgress(10);
                }

                // 从注册表读取软件安装位置
                string acadInstallPath = GetRegistryValue(
                    RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R24.2\ACAD-6117:804",
                    "AcadLocation",
                    logMessage);

                // 如果读取到了路径，删除该路径
                if (!string.IsNullOrEmpty(acadInstallPath) && !IsRootDirectory(acadInstallPath))
                {
                    // The lookup key sits beneath the R24.2 key that keysToDeleteLM deletes
                    // further down, so the read must come before that deletion or the install
                    // folder could no longer be found. The guard skips deletion when the value is
                    // null or empty, or when IsRootDirectory reports a root, so a value such as
                    // C:\ never reaches DeleteDirectory.
                    DeleteDirectory(acadInstallPath);
                    // This line is logged only when a deletion was attempted. If it is missing
                    // from the log, the value was absent, empty or a root.
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{acadInstallPath}");
                }
                    
                // 更新进度为20%
                if (updateProgress != null)
                {
                    updateProgress(20);
                }

                // The start menu, public desktop and ProgramData paths are fixed to drive C and to
                // the Simplified Chinese folder names; none of them comes from a registry lookup.
                string startMenuPath = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2023 - 简体中文 (Simplified Chinese)";
                DeleteDirectory(startMenuPath);
                // The process is stopped whether or not cleanSharedComponents is set, and before
                // any ProgramData folder is removed at the 80 percent step. Windows does not allow
                // deleting an executable file while it is running.
                KillProcess("GenuineService.exe");
                
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                }
                
                // 更新进度为30%
                if (updateProgress != null)
                {
                    updateProgress(30);
                }

                string publicDesktopShortcut = @"C:\Users\Public\Desktop\AutoCAD Plant 3D 2023 - 简体中文 (Simplified Chinese).lnk";
                // Only the shortcut on the all-users public desktop is removed; shortcuts on
                // per-user desktops are not touched.
                DeleteFile(publicDesktopShortcut);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                
                // 更新进度为40%
                if (updateProgress != null)
                {
                    updateProgress(40);
                }
                
                // 清理 .dwg 文件关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.6117.804");
                // Both ProgIDs are deleted from HKEY_CLASSES_ROOT. CleanPlant3D2024 deletes the
                // same AutoCAD.Drawing.24 key, so running either method removes it.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.24");
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");
                
                // 更新进度为50%
                if (updateProgress != null)
                {
                    updateProgress(50);
                }

                // These keys, addressed through HKLM\SOFTWARE\Classes, are per-machine Windows
                // Installer product registrations. Their names are packed product codes and are
                // used exactly as written.
                string[] classesInstallerPaths = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\50173589BCCF77548A938261DF7EB5D5",
                    @"SOFTWARE\Classes\Installer\Products\2BA8C392AF95E6C47A70EE47758D5F76",
                    @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Classes\Installer\Products\9E57E3B8AAF3A6441BF1B9876D01B6A3",
                    @"SOFTWARE\Classes\Installer\Products\E9F45B2E62FFEA74A91E7DFACB23EDC0",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101600001420FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82101640801520FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711600001020FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711600001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711640801120FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711640801220FCF3A3907BD7"
                };

                foreach (var path in classesInstallerPaths)
                {
                    // Each key is deleted in its own call, so an absent key does not affect the
                    // rest unless DeleteRegistryKey throws for it. In that case the catch ends the
                    // whole run and the remaining keys stay.
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                // One log line covers the ProgIDs and all the Installer product keys above, so the
                // log does not show which individual key existed.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                
                // 更新进度为60%
                if (updateProgress != null)
                {
                    updateProgress(60);
                }

                // 清理UPI2\{GUID}
                string[] upi2Paths = new[]
                {
                    @"{185F7656-6FDE-35EB-A4C3-66100F60BE47}",
                    @"{19D3B984-2235-3502-B419-4D91718C93E1}",
                    @"{1BB0FCC3-FC77-4155-BD66-73696974E1E5}",
                    @"{343DCDB2-E4BF-3A8C-B6D0-7AA53F99BA5B}",
                    @"{58A1D05B-07A6-48A0-90A3-E64C08E07326}",
                    @"{61186D30-0103-3601-8D0D-8012CFE8D6FC}",
                    @"{7095320A-6978-4E6C-9558-E7FCECEDA3A8}",
                    @"{70DF7755-5F8D-46FA-AD5E-33D31DAB28CB}",
                    @"{7D873299-02D6-41AB-9F0B-C52A5A814069}",
                    @"{81DB8E47-C2DA-36B8-B7FF-66CB5C012C94}",
                    @"{89D9326A-2506-3DAC-8592-2DBCBDC6BC22}",
                    @"{9366CC0E-5E6D-4964-8601-2B2E29D98F98}",
                    @"{ACFFD1BF-1B8E-34A8-86D8-7CA673DBA9DB}",
                    @"{C50ACB5F-0533-497C-8B92-1A71BAD83A1E}",
                    @"{98537105-FCCB-4577-A839-2816FDE75B5D}"
                };
                // The code rebuilds nothing here; each braced GUID is a fixed key name under the
                // UPI2 parent.
                foreach (var path in upi2Paths)
                {
                    // The braces are part of the key name, so the first entry becomes
                    // ...\UPI2\{185F7656-6FDE-35EB-A4C3-66100F60BE47}. The last GUID in this list
                    // also appears as an uninstall key in hklmu below.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + path);
                }
                
                // HKLM\SOFTWARE\Autodesk\AutoCAD 主程序商店产品和主程序位置存储
                string[] keysToDeleteLM = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.2",
                    @"SOFTWARE\Autodesk\Inventor Interoperability\RegistryVersion27.0",
                };
                
                foreach (var key in keysToDeleteLM)
                {
                    // This deletion covers the key that held AcadLocation, which is why the
                    // install path is read at the very start of the method.
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }
                
                // HKCU\SOFTWARE\Autodesk\AutoCAD 主程序商店产品和主程序位置存储
                string[] keysToDeletecu = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.2"
                };
                
                foreach (var key in keysToDeletecu)
                {
                    // HKCU maps to the hive of the account the process runs as. If the process is
                    // elevated under a different account, that account's R24.2 key is cleaned, not
                    // the signed-in user's.
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }
                
                // HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall 卸载项
                string[] hklmu = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0000-4102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6101-0804-5102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6117-0000-0102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6117-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6117-0804-1102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-6117-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2B8E195A-0082-4B8F-9284-0FCCB6017C23}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5AB49421-ADA1-4512-9E47-0AE9906F6A28}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B3E75E9-3FAA-446A-B11F-9B78D6106B3A}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{91E0D765-9FC1-3842-A233-8FDE743BAB5B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E2B54F9E-FF26-47AE-9AE1-D7AFBC32DE0C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8FB3A471-BAFE-379D-AE7F-9ECF1E74401D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{98537105-FCCB-4577-A839-2816FDE75B5D}"
                };

                foreach (var key in hklmu)
                {
                    // Keys under ...\CurrentVersion\Uninstall are what the Windows
                    // installed-programs list reads, so deleting them removes those entries from
                    // that list.
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // WOW6432Node is the 32-bit registry view on 64-bit Windows. These keys are
                // addressed by literal path rather than by opening a 32-bit view.
                string[] hklmu64 = new[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{293C8AB2-59FA-4C6E-A707-EE7457D8F567}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4EF1F1D4-E74F-45A8-AF89-95907847D484}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{DE8DA5A8-C311-4F2B-B1C3-27A8BC154154}",
                };

                foreach (var key in hklmu64)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // WindowsInstaller 项清理（HKLM / LocalSystem 组件）
                string[] localSystemInstallerPaths = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\50173589BCCF77548A938261DF7EB5D5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2BA8C392AF95E6C47A70EE47758D5F76",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9E57E3B8AAF3A6441BF1B9876D01B6A3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101600001420FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101640801520FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711600001020FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711600001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711640801120FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711640801220FCF3A3907BD7"
                };

                // S-1-5-18 is the well-known LocalSystem SID, under which Windows Installer keeps
                // per-machine UserData. All nine codes here also appear in classesInstallerPaths,
                // which has two more.
                foreach (var path in localSystemInstallerPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                // WindowsInstaller 项清理（HKLM / 当前用户组件）
                var currentUserSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // User?.Value is the SID string of the process account, for example
                // S-1-5-21-...-1001. If User is null, the string is empty and this block is
                // skipped, so no path is built with an empty SID segment.
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    // These four packed codes are the same ones removed from HKCU Products and
                    // Features just below. Here they are removed from the per-user UserData branch
                    // that sits in HKLM.
                    string[] currentUserInstallerPaths = new[]
                    {
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\12494BA51ADA2154E974A09E09F6A682",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\4D1F1FE4F47E8A54FA98590987744D48",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\8A5AD8ED113CB2F41B3C728ACB511445",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\A591E8B22800F8B42948F0CC6B10C732"
                    };

                    foreach (var path in currentUserInstallerPaths)
                    {
                        // The hive is LocalMachine even though the records belong to the current
                        // user, because the UserData\{SID} branch lives under HKLM.
                        DeleteRegistryKey(RegistryHive.LocalMachine, path);
                    }
                }

                // WindowsInstaller 项清理（HKCU 当前用户 / 全局组件缓存）
                string[] currentUserInstallerKeys = new[]
                {
                    @"SOFTWARE\Microsoft\Installer\Products\12494BA51ADA2154E974A09E09F6A682",
                    @"SOFTWARE\Microsoft\Installer\Products\4D1F1FE4F47E8A54FA98590987744D48",
                    @"SOFTWARE\Microsoft\Installer\Products\8A5AD8ED113CB2F41B3C728ACB511445",
                    @"SOFTWARE\Microsoft\Installer\Products\A591E8B22800F8B42948F0CC6B10C732",
                    @"SOFTWARE\Microsoft\Installer\Features\12494BA51ADA2154E974A09E09F6A682",
                    @"SOFTWARE\Microsoft\Installer\Features\4D1F1FE4F47E8A54FA98590987744D48",
                    @"SOFTWARE\Microsoft\Installer\Features\8A5AD8ED113CB2F41B3C728ACB511445",
                    @"SOFTWARE\Microsoft\Installer\Features\A591E8B22800F8B42948F0CC6B10C732"
                };

                foreach (var path in currentUserInstallerKeys)
                {
                    // Both the Products key and the Features key are removed for each of the four
                    // codes, in the hive of the process account.
                    DeleteRegistryKey(RegistryHive.CurrentUser, path);
                }

                // This one line covers every uninstall, UPI2 and Installer deletion since the 60
                // percent step.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                
                // 更新进度为70%
                if (updateProgress != null)
                {
                    updateProgress(70);
                }

                // Values under Shell Folders are plain expanded paths such as
                // C:\Users\<user>\AppData\Local, so they can go straight into Path.Combine. Like
                // every HKCU access here, this lookup reflects the account the process runs as.
                string localAppDataPath = GetRegistryValue(
                    RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "Local AppData",
                    logMessage);

                string appDataPath = GetRegistryValue(
                    RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "AppData",
                    logMessage);

                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2023"));
                // This folder name has no release year in it, and it is deleted without checking
                // cleanSharedComponents.
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\ODIS\AutoCAD_2023"));
                // Roaming AppData gets its own lookup result, so a missing Local AppData value
                // does not affect these two deletions.
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2023"));
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\Inventor Interoperability 2023"));

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                // 更新进度为80%
                if (updateProgress != null)
                {
                    updateProgress(80);
                }

                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk AutoCAD Plant 3D 2023");
                // When cleanSharedComponents is false, only the lines guarded by it are skipped;
                // the release-specific and uninstaller folders around them are always deleted.
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.09");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\AutoCAD 2023");
                // Whether the GenuineService.exe process is running does not depend on this flag;
                // it was already stopped unconditionally at the 20 percent step.
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Plant 3D 2023 - 简体中文 (Simplified Chinese)");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                // 更新进度为90%
                if (updateProgress != null)
                {
                    updateProgress(90);
                }

                // 操作完成，更新进度为100%
                if (updateProgress != null)
                {
                    // The 90 and 100 reports come back to back with no work between them.
                    updateProgress(100);
                }
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                {
                    // Only ex.Message is logged, without the type or stack trace. Everything after
                    // the step that threw has been skipped, so the earlier log lines show how far
                    // the run got.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Plant3D 2023 异常：{ex.Message}");
                }

                if (updateProgress != null)
                {
                    // Progress is forced to 100 so a caller waiting for completion sees the run
                    // end even after a failure. Success and failure can therefore only be told
                    // apart through the log.
                    updateProgress(100);
                }
            }
        }

        /// <summary>
        /// Cleans the 2024 release with the same step order, progress points, null handling and
        /// catch behavior as CleanPlant3D2023. The lists are different, two more processes are
        /// stopped, more paths depend on cleanSharedComponents, and it also deletes folders under
        /// Program Files, a single XML file and a folder at the root of drive C.
        /// </summary>
        private void CleanPlant3D2024(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            try
            {
                // 显示执行的版本号
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Plant3D 2024");
                }

                // 更新进度为10%
                if (updateProgress != null)
                {
                    updateProgress(10);
                }

                // 从注册表读取软件安装位置
                string acadInstallPath = GetRegistryValue(
                    RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R24.3\ACAD-7117:804",
                    "AcadLocation",
                    logMessage);

                // 如果读取到了路径，删除该路径
                if (!string.IsNullOrEmpty(acadInstallPath) && !IsRootDirectory(acadInstallPath))
                {
                    // As in the 2023 method, the lookup key lies under the R24.3 key that
                    // keysToDeleteLM deletes later, so this read must come first. The same null,
                    // empty and root checks apply.
                    DeleteDirectory(acadInstallPath);
                    if (logMessage != null)
                        logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{acadInstallPath}");
                }

                // 更新进度为20%
                if (updateProgress != null)
                {
                    updateProgress(20);
                }

                string startMenuPath = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Plant 3D 2024 - 简体中文 (Simplified Chinese)";
                DeleteDirectory(startMenuPath);
                // Each process is stopped by image name in its own call. All three run whether or
                // not cleanSharedComponents is set, and all come before any folder deletion at the
                // 80 percent step.
                KillProcess("GenuineService.exe");
                KillProcess("AcEventSync.exe");
                KillProcess("AcQMod.exe");

                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                }

                // 更新进度为30%
                if (updateProgress != null)
                {
                    updateProgress(30);
                }

                string publicDesktopShortcut = @"C:\Users\Public\Desktop\AutoCAD Plant 3D 2024 - 简体中文 (Simplified Chinese).lnk";
                DeleteFile(publicDesktopShortcut);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

                // 更新进度为40%
                if (updateProgress != null)
                {
                    updateProgress(40);
                }

                // 清理 .dwg 文件关联
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.7117.804");
                // This is the same ProgID the 2023 method deletes; only the acad.* key differs
                // between the two releases.
                DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.24");
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");

                // 更新进度为50%
                if (updateProgress != null)
                {
                    updateProgress(50);
                }

                // WindowsInstaller 项清理（CLASSES_ROOT）
                string[] classesInstallerPaths = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\15546C8F628A58146999AF3C67167ABE",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711700001320FCF3A3907BD7",
                    @"SOFTWARE\Classes\Installer\Products\FEE98B82711740801220FCF3A3907BD7"
                };

                foreach (var path in classesInstallerPaths)
                {
                    // Unlike the 2023 method, every code in this list is repeated in
                    // localSystemInstallerPaths below, so the per-machine registrations are
                    // removed both through Classes and through the S-1-5-18 UserData branch.
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

                // 更新进度为60%
                if (updateProgress != null)
                {
                    updateProgress(60);
                }

                // HKLM\SOFTWARE\Autodesk\AutoCAD 主程序商店产品和主程序位置存储
                string[] keysToDeleteLM = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.3",
                    @"SOFTWARE\Autodesk\AutoCAD Activity Insights",
                };
                foreach (var key in keysToDeleteLM)
                {
                    // The AutoCAD Activity Insights key removed here matches the Program Files
                    // folder deleted near the end of the method. Apart from the opening lookup, no
                    // step reads a key that another step deletes, so the order of the registry
                    // loops does not matter to the code.
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // 清理UPI2\{GUID}
                string[] upi2Paths = new[]
                {
                    @"{0383491B-E293-4C72-962C-90182CCF63B3}",
                    @"{152C854A-38A1-34FA-8511-3E28F1C33D66}",
                    @"{1A01B04D-079B-3767-8689-D3299ACA21C0}",
                    @"{1FF1C549-80C6-470E-9137-CD3A3C9C8FE7}",
                    @"{26351FFB-6EAC-375F-9AC3-1EBBDBEE9336}",
                    @"{498281E9-156D-35B6-8DC2-35311AB828AF}",
                    @"{4A52DA86-B32B-3C64-9D7F-EE8D1942DB3A}",
                    @"{67AB3F6F-4A8A-334B-BC65-C46ED919AFD8}",
                    @"{928A7A5B-2EF5-4011-9135-4B357F2E9323}",
                    @"{9B9FD18B-898E-39FB-B5EF-4644740FC314}",
                    @"{9BEB3391-A67E-339E-8BED-B5D3F91C4FAE}",
                    @"{B3CA6FA7-3041-3390-AEB3-18F9FB78DBFE}",
                    @"{B5F1EBDC-E4E6-3729-B269-A6AA06EB214A}",
                    @"{C83EF6B2-D357-3BE1-9DE5-87EE93027962}",
                    @"{D3760687-233A-3F71-B822-1689E819AEDB}",
                    @"{DBA3CDDA-69E7-3874-A725-567354E78B94}",
                    @"{E3FD338A-9561-3258-A1BE-2A0EFA4DA7EF}",
                    @"{E9DA81DE-F1CC-3690-81BA-F3712B2DAE2D}",
                    @"{ECAABD9F-3FE7-38D7-A744-8A6E2ADDD1D3}",
                    @"{F0CD3082-3017-3DE5-A187-48752B93E7E7}"
                };
                foreach (var path in upi2Paths)
                {
                    // This loop uses the same brace-included key-name scheme as the 2023 method,
                    // with a different and longer list of GUIDs.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + path);
                }

                // HKCU 清理
                string[] keysToDeletecu = new[]
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R24.3",
                    @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R24.3"
                };
                foreach (var key in keysToDeletecu)
                {
                    // AppDataLow is the low-integrity area of the user hive. The R24.3 path is
                    // deleted both there and at the top of the hive, each in the hive of the
                    // process account.
                    DeleteRegistryKey(RegistryHive.CurrentUser, key);
                }

                // HKLM 卸载项清理 ， 只保留 缓存包 卸载项。
                string[] hklmu = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7117-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7117-0804-2102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{475BCAC2-5558-3EB2-9CAE-38FF907BECFD}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AC9D2EAD-0DA0-4E0B-8672-546F5B1E6E73}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E03EC70C-079C-4B5D-86D1-75759A46ED71}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F8C64551-A826-4185-9699-FAC37661A7EB}"
                };
                foreach (var key in hklmu)
                {
                    // Each entry is a full HKLM path. Keys not listed here stay in place.
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // HKLM 卸载项 32 位清理
                string[] hklmu64 = new[]
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{00A2237F-C1A4-4498-8B21-24CA66D8C756}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8ECA94E8-BB0D-4E0C-AD18-817EA930E700}"
                };
                foreach (var key in hklmu64)
                {
                    // These are literal WOW6432Node paths into the 32-bit view, handled exactly
                    // like the 64-bit list above.
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                }

                // WindowsInstaller 项清理（HKLM / LocalSystem 组件）
                string[] localSystemInstallerPaths = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\15546C8F628A58146999AF3C67167ABE",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711700001320FCF3A3907BD7",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82711740801220FCF3A3907BD7"
                };
                foreach (var path in localSystemInstallerPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                // WindowsInstaller 项清理（HKLM / 当前用户组件）
                var currentUserSid = WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // This has the same SID rule as the 2023 method: an empty SID skips the whole
                // per-user UserData block.
                if (!string.IsNullOrEmpty(currentUserSid))
                {
                    string[] currentUserInstallerPaths = new[]
                    {
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\8E49ACE8D0BBC0E4DA8118E79A037E00",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\C07CE30EC970D5B4681D5757A964DE17",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\DAE2D9CA0AD0B0E4682745F6B5E1E637",
                        $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentUserSid}\Products\F7322A004A1C8944B81242AC668D7C65"
                    };

                    foreach (var path in currentUserInstallerPaths)
                    {
                        // LocalMachine is correct here because UserData\{SID} lives under HKLM,
                        // even though these records belong to the current user.
                        DeleteRegistryKey(RegistryHive.LocalMachine, path);
                    }
                }

                // WindowsInstaller 项清理（HKCU 当前用户 / 全局组件缓存）
                string[] currentUserInstallerKeys = new[]
                {
                    @"SOFTWARE\Microsoft\Installer\Products\8E49ACE8D0BBC0E4DA8118E79A037E00",
                    @"SOFTWARE\Microsoft\Installer\Products\C07CE30EC970D5B4681D5757A964DE17",
                    @"SOFTWARE\Microsoft\Installer\Products\DAE2D9CA0AD0B0E4682745F6B5E1E637",
                    @"SOFTWARE\Microsoft\Installer\Products\F7322A004A1C8944B81242AC668D7C65",
                    @"SOFTWARE\Microsoft\Installer\Features\8E49ACE8D0BBC0E4DA8118E79A037E00",
                    @"SOFTWARE\Microsoft\Installer\Features\C07CE30EC970D5B4681D5757A964DE17",
                    @"SOFTWARE\Microsoft\Installer\Features\DAE2D9CA0AD0B0E4682745F6B5E1E637",
                    @"SOFTWARE\Microsoft\Installer\Features\F7322A004A1C8944B81242AC668D7C65"
                };

                foreach (var path in currentUserInstallerKeys)
                {
                    // These are the same four codes used in the UserData block above; for each
                    // one, both Products and Features are removed in HKCU.
                    DeleteRegistryKey(RegistryHive.CurrentUser, path);
                }

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

                // 更新进度为70%
                if (updateProgress != null)
                {
                    updateProgress(70);
                }

                // Values from Shell Folders are expanded paths for the process account. A null
                // result becomes an empty base through the ?? guards that follow.
                string localAppDataPath = GetRegistryValue(
                    RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "Local AppData",
                    logMessage);

                string appDataPath = GetRegistryValue(
                    RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                    "AppData",
                    logMessage);

                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2024"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                // This per-user folder is removed only when cleanSharedComponents is true, unlike
                // the release-named folders around it.
                if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\ODIS\AutoCAD_2024"));
                // The folder name uses underscores in place of spaces and parentheses, so it is a
                // different folder from the similarly named ones elsewhere.
                DeleteDirectory(Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\ODIS\AutoCAD_Plant_3D_2024_-_简体中文_Simplified_Chinese"));
                DeleteDirectory(Path.Combine(appDataPath ?? string.Empty, @"Autodesk\Autodesk AutoCAD Plant 3D 2024"));

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

                // 更新进度为80%
                if (updateProgress != null)
                {
                    updateProgress(80);
                }

                // From here on the paths are fixed to drive C. Flagged lines are skipped when
                // cleanSharedComponents is false, and the others always run.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk AutoCAD Plant 3D 2024");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.10");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Plant 3D 2024 - 简体中文 (Simplified Chinese)");
                if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                // The Program Files folder is deleted unconditionally. Its registry key was
                // already removed in keysToDeleteLM.
                DeleteDirectory(@"C:\Program Files\Autodesk\AutoCAD Activity Insights");
                // This is a single file beside the release folder, so it goes through DeleteFile
                // rather than DeleteDirectory.
                DeleteFile(@"C:\ProgramData\Autodesk\Autodesk AutoCAD Plant 3D 2024.xml");
                // The Program Files folder and the two ApplicationPlugins bundles below are
                // deleted only when cleanSharedComponents is true.
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                // This folder sits at the root of drive C, outside Program Files and ProgramData,
                // and is always deleted.
                DeleteDirectory(@"C:\AutoCAD Plant 3D 2024 Content");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

                // 更新进度为90%
                if (updateProgress != null)
                {
                    updateProgress(90);
                }

                // 操作完成，更新进度为100%
                if (updateProgress != null)
                {
                    // As in the 2023 method, 90 and 100 are reported with no work between them.
                    updateProgress(100);
                }
            }
            catch (Exception ex)
            {
                if (logMessage != null)
                {
                    // Only the message text is logged, and every step after the one that threw has
                    // been skipped.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Plant3D 2024 异常：{ex.Message}");
                }

                if (updateProgress != null)
                {
                    // Progress is forced to 100 after a failure, just as on success, so only the
                    // log shows that the run stopped early.
                    updateProgress(100);
                }
            }
        }
    }
}
