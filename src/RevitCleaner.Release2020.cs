/*
 * Removes a Revit 2020 installation and what it leaves behind on the local machine. It reads
 * install locations from the registry, then deletes folders, shortcuts, Windows Installer and
 * uninstall registry keys, and per-user profile data, with an optional pass over shared material
 * library, AdSSO and licensing components. The single method runs as a fixed sequence of steps and
 * reports through two optional callbacks: updateProgress receives rising percentages and
 * logMessage receives timestamped lines. File, registry, service and process work goes through
 * helpers of the partial RevitCleaner class, such as GetRegistryValue, DeleteDirectory,
 * DeleteFile, DeleteRegistryKey, StopService and KillProcess. Order matters: the registry values
 * the method needs are read in step 2, before the keys holding them are deleted in the registry
 * step.
 */
using System;
using System.IO;
using System.Management;
using System.ServiceProcess;
using System.Security.Principal;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// Revit 清理模块
    /// </summary>
    public partial class RevitCleaner
    {
        /// <summary>
        /// Either delegate may be null, because each use is guarded, so a caller can run the
        /// cleanup without progress or logging. cleanSharedComponents decides only whether the
        /// shared-component block near the end runs; every earlier step runs either way. The
        /// highest progress value this method reports is 90.
        /// </summary>
        private void CleanRevit2020(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Each log line below starts with the current local time in 24-hour HH:mm:ss form, so
            // a call at 14:05:09 produces a line beginning "[14:05:09] ".
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 Revit 2020 =====");
            }

            // 1. 显示清理的版本
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2020");
            }

            // 进度条 20%
            if (updateProgress != null) updateProgress(20);

            // 2. 读取软件的安装目录
            string installLocation = GetRegistryValue(RegistryHive.LocalMachine, 
                "SOFTWARE\\Autodesk\\Revit\\2020\\REVIT-05:0804", "InstallationLocation", logMessage);
            
            // 删除进程配置文件
            if (!string.IsNullOrEmpty(installLocation))
            {
                // RPCapi.ini is removed by name before the install folder itself is deleted in
                // step 3. The null-or-empty check keeps Path.Combine away from a null path, which
                // would throw ArgumentNullException, and from an empty one, which would give the
                // relative path RPCapi.ini.
                DeleteFile(Path.Combine(installLocation, "RPCapi.ini"));
            }
            // This second directory comes from the UPI2 key with this GUID. The same key is in the
            // list deleted in the registry step, so the value has to be read here, before that
            // deletion.
            string installDir2 = GetRegistryValue(RegistryHive.LocalMachine, 
                "SOFTWARE\\Autodesk\\UPI2\\{941030D0-2000-0410-0000-818BB38A95FC}", "INSTALLDIR", logMessage);

            // 附加插件的目录读取
            string[] addOnRegistryPaths = new string[] {
                "SOFTWARE\\Autodesk\\Revit\\2020\\Add-Ons\\Autodesk Cloud Models for Revit 2020",
                "SOFTWARE\\Autodesk\\Revit\\2020\\Add-Ons\\Autodesk Revit Model Review 2020",
                "SOFTWARE\\Autodesk\\Revit\\2020\\Add-Ons\\Batch Print for Autodesk Revit 2020",
                "SOFTWARE\\Autodesk\\Revit\\2020\\Add-Ons\\eTransmit for Autodesk Revit 2020",
                "SOFTWARE\\Autodesk\\Revit\\2020\\Add-Ons\\FormIt Converter For Revit 2020",
                "SOFTWARE\\Autodesk\\Revit\\2020\\Add-Ons\\Worksharing Monitor for Autodesk Revit 2020"
            };

            // The ?? operator turns a null installLocation into the text 未找到 in the log; an empty
            // string is not null, so it is logged as blank.
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 读取安装目录: {installLocation ?? "未找到"}");
            }

            // 3. 删除软件的安装目录
            if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation))
            {
                // Reached only when the path is non-empty and IsRootDirectory returns false, so a
                // registry value such as C:\ is not passed to DeleteDirectory.
                DeleteDirectory(installLocation);
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除软件安装目录：{installLocation}");
                }
            }
            else if (logMessage != null)
            {
                // This one branch covers both a missing value and a root path, so the log does not
                // say which case caused the skip.
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除");
            }

            // The additional directory gets the same null, empty and root checks as the main one,
            // but nothing is logged when it is skipped.
            if (!string.IsNullOrEmpty(installDir2) && !IsRootDirectory(installDir2))
            {
                DeleteDirectory(installDir2);
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已删除附加安装目录：{installDir2}");
                }
            }

            // 删除附加插件的目录
            foreach (string regPath in addOnRegistryPaths)
            {
                // Each add-on key sits under SOFTWARE\Autodesk\Revit\2020, which the registry step
                // deletes as a whole, so every InstallDir value has to be read in this loop first.
                // An add-on whose lookup comes back null or empty is skipped by the check below.
                string addOnDir = GetRegistryValue(RegistryHive.LocalMachine, regPath, "InstallDir", logMessage);
                if (!string.IsNullOrEmpty(addOnDir) && !IsRootDirectory(addOnDir))
                {
                    // Add-on folders are deleted without a log line, unlike the main and
                    // additional directories.
                    DeleteDirectory(addOnDir);
                }
            }

            // 进度条 30%
            if (updateProgress != null) updateProgress(30);

            // 4. 删除软件开始菜单的信息
            string[] startMenuDirs = new string[] {
                @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit 2020",
                @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序"
            };

            // The start menu and desktop paths are fixed under C:\ProgramData and C:\Users\Public.
            // They therefore hit only the all-users locations on drive C, not a per-user start
            // menu or a system on another drive.
            string[] startMenuFiles = new string[] {
                @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Worksharing Monitor for Autodesk Revit 2020.lnk"
            };

            // The two whole folders are removed first, then the single shortcut that sits directly
            // in the Autodesk start menu folder, outside both of those subfolders.
            foreach (string dir in startMenuDirs)
            {
                DeleteDirectory(dir);
            }

            foreach (string file in startMenuFiles)
            {
                DeleteFile(file);
            }
            // Step 4 is reported as done after both loops, with no check of whether any folder or
            // shortcut existed.
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");
            }

            // 进度条 40%
            if (updateProgress != null) updateProgress(40);

            // 5. 删除桌面图标
            string[] desktopFiles = new string[] {
                @"C:\Users\Public\Desktop\Revit 2020.lnk",
                @"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk",
                @"C:\Users\Public\Desktop\Worksharing Monitor for Autodesk Revit 2020.lnk"
            };

            // Public desktop shortcuts are matched by exact file name, so a renamed shortcut, or
            // one on a user's own desktop, is left in place.
            foreach (string file in desktopFiles)
            {
                DeleteFile(file);
            }
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");
            }

            // 6. 关闭服务和进程
            StopService("AdAppMgrSvc");
            // The AdAppMgrSvc service is stopped just above, and these processes are killed,
            // before the Desktop App and Genuine Service folders are deleted below. Windows keeps
            // a running executable's file in use, and removing these programs first lets the
            // deletions reach those files.
            KillProcess("AutodeskDesktopApp.exe");
            KillProcess("AdAppMgrSvc.exe");
            KillProcess("GenuineService.exe");

            // 7. 删除相关目录
            string revitUsername = GetCurrentUserName();

            // The Desktop App folder lives under Program Files (x86), the 32-bit program location
            // on 64-bit Windows.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            DeleteDirectory(Path.Combine(@"C:\Users", revitUsername, "Autodesk", "Genuine Service"));

            // 进度条 50%
            if (updateProgress != null) updateProgress(50);

            // 8. 删除所有旧的卸载注册表项
            string[] registryProductGUIDPaths = new string[] {
                @"SOFTWARE\Classes\Installer\Products\4EB483AA100201000000797E7D0DB081",
                @"SOFTWARE\Classes\Installer\Products\465CEFDD256EFA04797B623DD0E5B909",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA100201000000797E7D0DB092",
                @"SOFTWARE\Classes\Installer\Products\EFA56E8C1F897BE46B5019288925A1AE",
                @"SOFTWARE\Classes\Installer\Products\F0F80625176EBC24699FE74049A8ECA4",
                @"SOFTWARE\Classes\Installer\Products\608ED3355CE737A448B100170121A657",
                @"SOFTWARE\Classes\Installer\Products\0A4B643700020150000007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\0D03014900020140000018B83BA859CF",
                @"SOFTWARE\Classes\Installer\Products\411BEA83734D59643B09D63027F3230E",
                @"SOFTWARE\Classes\Installer\Products\4E00FA28100201000000CF0E8F07369F",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA100201000000797E7D0DB071",
                @"SOFTWARE\Classes\Installer\Products\837E3605100201000000B7B7A90B6B69",
                @"SOFTWARE\Classes\Installer\Products\8E218517100201000000BB8B4919B164",
                @"SOFTWARE\Classes\Installer\Products\B80F7744100201000000A9908D43FD5F",
                @"SOFTWARE\Classes\Installer\Products\D6304056D6FF0E143BEF13399ECB0274"
            };

            // Each key under SOFTWARE\Classes\Installer\Products is deleted separately in HKLM.
            // The log line after the loop reports the step without any per-key result.
            foreach (string path in registryProductGUIDPaths)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, path);
            }
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            }

            // This list mixes several groups: product keys under SOFTWARE\Autodesk, including the
            // whole Revit\2020 key whose values step 2 read; uninstall entries in both the 64-bit
            // view and the WOW6432Node 32-bit view; and Installer UserData product keys. S-1-5-18
            // is the well-known LocalSystem SID. The last two entries are built with
            // GetCurrentUserSid, which is called once for each of them while the array is created,
            // before any key is deleted.
            string[] autodeskRegistryPaths = new string[] {
                @"SOFTWARE\Autodesk\Autodesk Desktop App",
                @"SOFTWARE\Autodesk\Extensions\2020",
                @"SOFTWARE\Autodesk\Fabrication 2020",
                @"SOFTWARE\Autodesk\Revit\2020",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2020",
                @"SOFTWARE\Autodesk\Revit\Worksharing Monitor for Autodesk Revit 2020",
                @"SOFTWARE\Autodesk\UPI2\{AA384BE4-2001-0010-0000-97E7D7D00B18}",
                @"SOFTWARE\Autodesk\UPI2\{4477F08B-2001-0010-0000-9A09D834DFF5}",
                @"SOFTWARE\Autodesk\UPI2\{5063E738-2001-0010-0000-7B7B9AB0B696}",
                @"SOFTWARE\Autodesk\UPI2\{715812E8-2001-0010-0000-BBB894911B46}",
                @"SOFTWARE\Autodesk\UPI2\{82AF00E4-2001-0010-0000-FCE0F87063F9}",
                @"SOFTWARE\Autodesk\UPI2\{AA384BE4-2001-0010-0000-97E7D7D00B29}",
                @"SOFTWARE\Autodesk\UPI2\{7346B4A0-2000-0510-0000-705C0D862004}",
                @"SOFTWARE\Autodesk\UPI2\{941030D0-2000-0410-0000-818BB38A95FC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2001-0010-0000-97E7D7D00B18}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52608F0F-E671-42CB-96F9-7E04948ACE4A}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2001-0010-0000-97E7D7D00B29}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C8E65AFE-98F1-4EB7-B605-918298521AEA}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{38AEB114-D437-4695-B390-6D03723F32E0}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4477F08B-2001-0010-0000-9A09D834DFF5}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5063E738-2001-0010-0000-7B7B9AB0B696}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{6504036D-FF6D-41E0-B3FE-3193E9BC2047}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{715812E8-2001-0010-0000-BBB894911B46}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-2000-0510-0000-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7A22DBAA-79A6-4C7B-98FA-9157A97EF6DA}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{82AF00E4-2001-0010-0000-FCE0F87063F9}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{941030D0-2000-0410-0000-818BB38A95FC}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AA384BE4-2001-0010-0000-97E7D7D00B17}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{533DE806-7EC5-4A73-841B-007110126A75}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DDFEC564-E652-40AF-97B7-26D30D5E9B90}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Cloud Models for Revit 2020",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2020 Revit MEP Imperial Content",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2020 Revit MEP Metric Content",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Model Review 2020",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Batch Print for Autodesk Revit 2020",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\eTransmit for Autodesk Revit 2020",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Personal Accelerator for Revit",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Revit 2020",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Revit Content Libraries 2020",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Worksharing Monitor for Autodesk Revit 2020",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2020 SP13",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{010b5f06-c1fc-41af-8c00-a7c5b77c64d3}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{170c8cf6-0e72-4d7a-8a75-da14f83b5fd7}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{213e2b10-d3ef-42a6-80e9-18df614a702f}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{4a21ca73-dd23-48d6-a1cf-de20eb388a2a}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{82bb3345-562a-457c-a242-fd06e7a0aff9}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8a60dfd8-7000-4a99-ae35-bfb62a3c2d3b}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{a0310ec9-888b-48e7-b111-1781480e1bda}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{cf0b4cf4-1467-40ae-bdf2-4308dca46403}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{317D67F2-9027-4E85-9ED1-ADF4D765AE02}",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\FormIt Converter For Revit 2020",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA100201000000797E7D0DB081",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\465CEFDD256EFA04797B623DD0E5B909",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA100201000000797E7D0DB092",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\EFA56E8C1F897BE46B5019288925A1AE",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F0F80625176EBC24699FE74049A8ECA4",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700020150000007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0D03014900020140000018B83BA859CF",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\411BEA83734D59643B09D63027F3230E",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4E00FA28100201000000CF0E8F07369F",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EB483AA100201000000797E7D0DB071",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\837E3605100201000000B7B7A90B6B69",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8E218517100201000000BB8B4919B164",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B80F7744100201000000A9908D43FD5F",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D6304056D6FF0E143BEF13399ECB0274",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\608ED3355CE737A448B100170121A657",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + GetCurrentUserSid() + @"\Products\2F76D713720958E4E91DDA4F7D56EA20",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + GetCurrentUserSid() + @"\Products\AABD22A76A97B7C489AF19759AE76FAD"
            };

            // Every entry, including the two SID-based ones, is deleted from HKLM, because Windows
            // Installer keeps its UserData tree under HKLM for machine and per-user installs
            // alike.
            foreach (string path in autodeskRegistryPaths)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, path);
            }

            // 删除用户相关注册表项
            string[] userRegistryPaths = new string[] {
                @"SOFTWARE\Microsoft\Installer\Products\2F76D713720958E4E91DDA4F7D56EA20",
                @"SOFTWARE\Microsoft\Installer\Products\AABD22A76A97B7C489AF19759AE76FAD",
                @"SOFTWARE\Microsoft\Installer\Features\2F76D713720958E4E91DDA4F7D56EA20",
                @"SOFTWARE\Microsoft\Installer\Features\AABD22A76A97B7C489AF19759AE76FAD"
            };

            // These are the same two product codes as the SID-based UserData entries above, here
            // removed from HKCU under both Installer Products and Features. This clears the
            // per-user registration on the user side as well as the machine side.
            foreach (string path in userRegistryPaths)
            {
                DeleteRegistryKey(RegistryHive.CurrentUser, path);
            }
            // One log line covers both the HKLM loop and the HKCU loop.
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            }

            // 进度条 70%
            if (updateProgress != null) updateProgress(70);

            // 9. 读取用户配置文件路径
            string localAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, 
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            // Both profile folders are read from the current user's Shell Folders values rather
            // than from environment variables. The paths therefore follow the HKCU hive the
            // process has open, which can differ from the signed-in user when the tool runs under
            // another account.
            string roamingAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, 
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

            // If a Shell Folders value is missing, the deletions for that profile folder are
            // skipped without a log line, and the step is still reported as done below.
            if (!string.IsNullOrEmpty(localAppDataPath))
            {
                // Only the Genuine Autodesk Service subfolder and the Revit 2020 subfolder under
                // Local AppData are removed; other folders under Local AppData\Autodesk are kept.
                DeleteDirectory(Path.Combine(localAppDataPath, "Autodesk", "Genuine Autodesk Service"));
                DeleteDirectory(Path.Combine(localAppDataPath, "Autodesk", "Revit", "Autodesk Revit 2020"));
            }

            if (!string.IsNullOrEmpty(roamingAppDataPath))
            {
                // In the roaming profile, the Addins\2020 folder and the Revit 2020 folder are
                // removed, while folders for other Revit years beside them are left in place.
                DeleteDirectory(Path.Combine(roamingAppDataPath, "Autodesk", "Revit", "Addins", "2020"));
                DeleteDirectory(Path.Combine(roamingAppDataPath, "Autodesk", "Revit", "Autodesk Revit 2020"));
            }
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            }

            // 进度条 80%
            if (updateProgress != null) updateProgress(80);

            // 10. 删除用户模板和配置文件
            string[] dataDirs = new string[] {
                @"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.06",
                @"C:\ProgramData\Autodesk\Revit\Addins\2020",
                @"C:\ProgramData\Autodesk\Revit Server 2020",
                @"C:\ProgramData\Autodesk\Revit Steel Connections 2020",
                @"C:\ProgramData\Autodesk\RVT 2020",
                @"C:\ProgramData\Autodesk\Structural\Common Data\2020",
                @"C:\Program Files\Autodesk\FormItConverterForRevit2020",
                @"C:\Program Files\Common Files\Autodesk Shared\Extensions 2020",
                @"C:\Program Files\Common Files\Autodesk Shared\Structural\COM\2020",
                @"C:\Program Files\Common Files\Autodesk Shared\Shell\2020",
                @"C:\Program Files (x86)\Autodesk\Autodesk Desktop App",
                @"C:\Users\Public\Documents\Autodesk\Fabrication 2020"
            };

            // Each folder is deleted in list order, with fixed paths on drive C and no existence
            // check in this loop.
            foreach (string dir in dataDirs)
            {
                DeleteDirectory(dir);
            }

            // 删除特定文件
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\RVT_2020.xml");
            // The CADManagerCtrlUtility file is removed just above, before the step 9 log line,
            // which is written without checking whether any of these deletions found something.
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            }

            // 进度条 85%
            if (updateProgress != null) updateProgress(85);

            // 11. 删除共享组件（根据用户选择）
            if (cleanSharedComponents)
            {
                // Everything in this block works on components the log labels as shared, such as
                // the material libraries, AdSSO and licensing. It runs only when the caller passes
                // cleanSharedComponents as true.
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 开始清理共享组件（2020 材质库、AdSSO 和许可服务）");
                }

                // AdSSO.exe is killed first, so its folders, deleted later in this block, are not
                // in use by a running process.
                KillProcess("AdSSO.exe");

                // 2020 材质库相关注册表
                string[] materialLibraryRegistryPaths = new string[] {
                    @"SOFTWARE\Autodesk\UPI2\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                    @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}",
                    @"SOFTWARE\Autodesk\UPI2\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}",
                    @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450",
                    @"SOFTWARE\Classes\Installer\Products\D90EF0F7D52E95C41AAABD7151F33C35",
                    @"SOFTWARE\Classes\Installer\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D90EF0F7D52E95C41AAABD7151F33C35",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8CF7083EA0DDD6D4989EAEDA0EC048C5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7F0FE09D-E25D-4C59-A1AA-DB17153FC353}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E3807FC8-DD0A-4D6D-89E9-EAADE00C845C}"
                };
                // Material library keys are removed from the UPI2 keys, Installer Products,
                // LocalSystem UserData and the 64-bit uninstall list, all in HKLM.
                foreach (string path in materialLibraryRegistryPaths)
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);

                // Besides the AdSSO product keys, this list also holds the WOW6432Node uninstall
                // entries named for the 2020 material and image libraries. Those 32-bit
                // registrations are therefore removed only on this path, after the 64-bit ones
                // above.
                string[] adSSORegistryPaths = new string[] {
                    @"SOFTWARE\Classes\Installer\Products\15A2139B5B14D974F9277E44A8D298FA",
                    @"SOFTWARE\Classes\Installer\Products\889679E0357E18C4DB6934C43E501B67",
                    @"SOFTWARE\Classes\Installer\Products\C0C3B25BD65FBC44CA188FB6BC7B55F0",
                    @"SOFTWARE\Classes\Installer\Products\2F1E9797E286C3A46B473B33F6534D27",
                    @"SOFTWARE\Classes\Installer\Products\51C286F00B97F6E42A4F65CBC84DF3F1",
                    @"SOFTWARE\Classes\Installer\Products\74AF72FFF0E645644A539119B6925756",
                    @"SOFTWARE\Classes\Installer\Products\FE29B240A9291B045987AD383602D820",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\15A2139B5B14D974F9277E44A8D298FA",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\889679E0357E18C4DB6934C43E501B67",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C0C3B25BD65FBC44CA188FB6BC7B55F0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F1E9797E286C3A46B473B33F6534D27",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\51C286F00B97F6E42A4F65CBC84DF3F1",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\74AF72FFF0E645644A539119B6925756",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FE29B240A9291B045987AD383602D820",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{0E976988-E753-4C81-BD96-434CE305B176}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{B52B3C0C-F56D-44CB-AC81-F86BCBB7550F}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{B9312A51-41B5-479D-9F72-E7448A2D89AF}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{042B92EF-929A-40B1-9578-DA8363208D02}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{0F682C15-79B0-4E6F-A2F4-56BC8CD43F1F}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{7979E1F2-682E-4A3C-B674-B3336F35D472}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{FF27FA47-6E0F-4654-A435-19916B297565}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Base Resolution Image Library 2020",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Low Resolution Image Library 2020",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Advanced Material Library Medium Resolution Image Library 2020",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library 2020",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Base Resolution Image Library 2020",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Low Resolution Image Library 2020",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Material Library Medium Resolution Image Library 2020"
                };

                // Like the earlier loops, each key is deleted on its own, in HKLM only, and
                // nothing is logged per key.
                foreach (string path in adSSORegistryPaths)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }

                // The Base, Medium, Low and Prism texture folders for 2020 are named one by one,
                // so texture folders for other years in the same Textures folder are kept.
                string[] sharedComponentDirs = new string[] {
                    @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2020",
                    @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2020Base",
                    @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2020Medium",
                    @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2020Low",
                    @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2020PrismBase",
                    @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2020PrismLow",
                    @"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\Textures\UPI2020PrismMedium",
                    @"C:\Program Files\Autodesk\Autodesk AdSSO",
                    @"C:\ProgramData\Autodesk\AdSSO"
                };

                // The folder deletions come after AdSSO.exe has been killed and after the registry
                // keys are gone, so the registrations are removed even if a folder cannot be
                // deleted.
                foreach (string dir in sharedComponentDirs)
                {
                    DeleteDirectory(dir);
                }

                // 最后清理 Autodesk Desktop Licensing
                string licensingServiceName = "AdskLicensingService";
                // The licensing service is stopped and its agent killed before its two folders are
                // deleted. This is the same stop-then-kill-then-delete order used for the Desktop
                // App earlier.
                StopService(licensingServiceName);
                KillProcess("AdskLicensingAgent.exe");
                // Both licensing folders are fixed paths on drive C: one under the 32-bit Common
                // Files folder and one under ProgramData.
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                if (logMessage != null)
                {
                    // This completion line is written once the licensing folders have been
                    // handled, with no check on the outcome of any earlier call in the block.
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2020 材质库、AdSSO 与许可服务相关已移除）");
                }
            }
            else
            {
                // When cleanSharedComponents is false, only this log line is written, and no
                // shared file, key, service or process is touched.
                if (logMessage != null)
                {
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 已跳过共享组件清理（未勾选共享组件选项）");
                }
            }

            // 进度条 90%
            if (updateProgress != null) updateProgress(90);

            // The end marker follows the 90% progress update, and nothing after it in this method
            // reports progress.
            if (logMessage != null)
            {
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== Revit 2020 清理完成 =====");
            }
        }
    }
}
