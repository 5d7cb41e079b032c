/*
 * Removes files, shortcuts, registry keys, running processes and services left behind by the 2027
 * release, using helper methods of the partial class such as DeleteDirectory, DeleteFile,
 * DeleteRegistryKey and KillProcess. Clean3Dmax2027 runs fixed steps in order and reports progress
 * and timestamped log lines through two optional delegates. Each delegate is checked for null
 * before every call. Shared components are removed only when the caller asks for it.
 * CleanSharedComponents is a separate static sweep over whole vendor folders. It finds its roots
 * through Environment.GetFolderPath and turns any exception into a single log line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Authentication;

namespace Norreren
{
    public partial class MaxCleaner : ICleaner
    {
        /// <summary>
        /// Holds the release years 2012 through 2027, sixteen entries in ascending order.
        /// </summary>
        private readonly int[] _supportedVersions = 
        { 
            2012, 2013, 2014, 2015, 2016, 2017, 2018, 2019, 2020, 2021, 
            2022, 2023, 2024, 2025, 2026, 2027
        };

        /// <summary>
        /// Runs the cleanup as one straight sequence with no early return. Progress is reported at
        /// 20, 40, 60, 70 and 90, so this method never reports 100. Step 3 runs only when
        /// cleanSharedComponents is true; every other step runs each time. Each path is hard-coded
        /// for the 2027 release.
        /// </summary>
        private void Clean3Dmax2027(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 3ds Max 2027 =====");
            // The same key is read for Installdir here and deleted later in step 1.5. The read
            // must stay before that deletion, or the install directory can no longer be found.
            string installKeyPath = "SOFTWARE\\Autodesk\\3dsMax\\29.0";

            // 获取版本信息
            string installDir = GetRegistryValue(RegistryHive.LocalMachine,
                installKeyPath,
                "Installdir", logMessage);
            // 1.1登录主程序安装目录
            DeleteDirectory(installDir);
            // When Installdir is missing, installDir is null, DeleteDirectory does nothing, and the log
            // shows the not-found text.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installDir ?? "未找到"}");

            // 更新进度条到20%
            if (updateProgress != null)
                updateProgress(20);

            // 1.2 开始菜单快捷方式
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 3ds Max 2027");
            // This is logged after the call returns, whether or not the folder existed.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");

            // 1.3 桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\3ds Max 2027.lnk");
            // Asks the current user's Shell Folders key for the desktop location, since a user's
            // desktop can be moved away from the public one deleted just above.
            string desktopPath = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Desktop", logMessage);

            // If Desktop is not found, Path.Combine("", name) returns just the bare file name. The
            // file name is then resolved against the process's current directory.
            DeleteFile(Path.Combine(desktopPath ?? string.Empty, "3ds Max 2027 - Simplified Chinese.lnk"));
            DeleteFile(Path.Combine(desktopPath ?? string.Empty, "3ds Max 2027.lnk"));
            // Both the localized and the plain shortcut names are tried; a missing one is passed
            // to DeleteFile like any other.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");

            // 更新进度条到40%
            if (updateProgress != null)
                updateProgress(40);

            // 1.4 软件相关信息表清理 - 注册表项
            string[] componentGuids = new string[]
            {
                "17d07138d9e4f954eba91ec2d62bfa55",
                "1BDB48E5BE4AE6A4BB2F57CC08EB1ADC",
                "1E682A767DDB9B940BB723CCF840D578",
                "710B03D0EB4691549897BA2916F86B8D",
                "8C7C248D7E64A324E95BCCBF0864A0AF",
                "8EEDA308C284561448A28E22636C1622",
                "F920163018095B548AAB17FA484E8BCB"
            };

            // Each of the seven packed ids is removed from two places: the machine-wide Installer
            // Products key and the UserData branch of the well-known LocalSystem SID S-1-5-18.
            // That makes fourteen deletions in all.
            foreach (string guid in componentGuids)
            {
                // 删除HKEY_LOCAL_MACHINE Products下的GUID注册表项
                DeleteRegistryKey(RegistryHive.LocalMachine,
                    $@"SOFTWARE\Classes\Installer\Products\{guid}");
                // 删除HKEY_LOCAL_MACHINE UserData Products下的GUID注册表项
                DeleteRegistryKey(RegistryHive.LocalMachine,
                    $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\{guid}");
            }

            // This line is logged once after the loop, not for each id.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");

            // 删除 Autodesk 
            DeleteRegistryKey32(RegistryHive.LocalMachine,
                $@"SOFTWARE\Autodesk\" + $@"Autodesk Application Manager");

            // 其他共享组件的注册表信息
            DeleteRegistryKey32(RegistryHive.LocalMachine,
                $@"SOFTWARE\Autodesk\Installer\SharedComponents\" + $@"{{0D30B017-64BE-4519-8979-AB92618FB6D8}}");
            // In these verbatim interpolated strings the doubled braces produce literal braces.
            // For example, $@"{{0D30B017-...}}" becomes "{0D30B017-...}", the braced form the key
            // names use.
            DeleteRegistryKey32(RegistryHive.LocalMachine,
                $@"SOFTWARE\Autodesk\Installer\SharedComponents\" + $@"{{11D68ADA-767C-43E0-9716-C2E1ECD08AA2}}");
            // Several of these braced ids also appear in the UPI2 list and the Uninstall list
            // below. The same product is removed from each registry root on its own.
            DeleteRegistryKey32(RegistryHive.LocalMachine,
                $@"SOFTWARE\Autodesk\Installer\SharedComponents\" + $@"{{207B7C3B-0313-4EDC-A3F3-6C0C06BB347E}}");
            DeleteRegistryKey32(RegistryHive.LocalMachine,
                $@"SOFTWARE\Autodesk\Installer\SharedComponents\" + $@"{{5E84BDB1-A4EB-4A6E-BBF2-75CC80BEA1CD}}");
            DeleteRegistryKey32(RegistryHive.LocalMachine,
                $@"SOFTWARE\Autodesk\Installer\SharedComponents\" + $@"{{60CC2B43-4501-43EB-B886-EE3D221B2CF3}}");
            DeleteRegistryKey32(RegistryHive.LocalMachine,
                $@"SOFTWARE\Autodesk\Installer\SharedComponents\" + $@"{{803ADEE8-482C-4165-842A-E82236C66122}}");
            DeleteRegistryKey32(RegistryHive.LocalMachine,
                $@"SOFTWARE\Autodesk\Installer\SharedComponents\" + $@"{{83170d71-4e9d-459f-be9a-e12c6db2af55}}");
            // This shared-component id also appears as an Uninstall entry in step 3. Only this
            // SharedComponents key is removed whatever the flag is.
            DeleteRegistryKey32(RegistryHive.LocalMachine,
                $@"SOFTWARE\Autodesk\Installer\SharedComponents\" + $@"{{E23781A6-772C-36B9-9342-7486A04A7FC0}}");

            // 1.5 专属目录清理
            DeleteRegistryKey(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\3ds Max 2027");
            // Deletes the key whose Installdir was read at the start, so the version number stays
            // consistent between that read and this removal.
            DeleteRegistryKey(RegistryHive.LocalMachine,
                $@"{installKeyPath}");
            // 2027 - 1998 = 29, so this removes R29.0, matching the 29.0 in installKeyPath.
            DeleteRegistryKey(RegistryHive.LocalMachine,
                $@"SOFTWARE\Autodesk\ObjectDBX\R{2027 - 1998}.0");

            // Keys named by release year are deleted under HKLM. The numbered 29.0 form is also
            // deleted under HKCU just below.
            DeleteRegistryKey(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\VaultQualified 2027");
            DeleteRegistryKey(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\SharedComponents\2027");

            // This is the per-user settings key for the same 29.0 version, computed the same way
            // as the ObjectDBX key.
            DeleteRegistryKey(RegistryHive.CurrentUser,
                $@"SOFTWARE\Autodesk\3dsMax\{2027 - 1998}.0");

            // 移除软件服务与其它共享组件的关联信息
            // 当前软件的UPI2配置相关
            string[] upiGuids = new string[]
            {
                "{207B7C3B-0313-4EDC-A3F3-6C0C06BB347E}",
                "{4AF376E4-888A-4F6D-85E4-ACD32874A2A7}",
                "{60CC2B43-4501-43EB-B886-EE3D221B2CF3}",
                "{6B57663A-7AED-4079-844A-D741A4CD6DFF}",
                "{7CB0B114-2CB5-3CC8-924C-81F5D1681B7C}",
                "{8994D855-744A-38E0-A74C-2218BB2E425F}"
            };
            // This loop deletes six keys under UPI2, one for each braced id, all under HKLM.
            foreach (string upiGuid in upiGuids)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine,
                    $@"SOFTWARE\Autodesk\UPI2\{upiGuid}");
            }

            // 1.6 控制面板软件信息清理
            string[] uninstall_guids = new string[]
            {
                "{0361029F-9081-45B5-A8BA-71AF84E4B8BC}",
                "{0D30B017-64BE-4519-8979-AB92618FB6D8}",
                "{207B7C3B-0313-4EDC-A3F3-6C0C06BB347E}",
                "{5E84BDB1-A4EB-4A6E-BBF2-75CC80BEA1CD}",
                "{60CC2B43-4501-43EB-B886-EE3D221B2CF3}",
                "{67A286E1-BDD7-49B9-B07B-32CC8F045D87}",
                "{803ADEE8-482C-4165-842A-E82236C66122}",
                "{83170d71-4e9d-459f-be9a-e12c6db2af55}",
                "{D842C7C8-46E7-423A-9EB5-CCFB80460AFA}",
                "{F157F7D2-C9E6-3D58-BADD-20AF6B16F6BF}"
            };

            // guid is already a string, so ToString returns it unchanged. The ten entries are the
            // ones listed in the Windows uninstall list under HKLM.
            foreach (string guid in uninstall_guids)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\" + guid.ToString());
            }

            // 2 清理注册表 
            // 2.1 清理软件安装位置有关信息
            string sid = GetCurrentUserSid();

            // Uses the current user's SID instead of S-1-5-18, so this reaches per-user installs.
            // The two packed ids are also removed below from HKCU Installer Products and Features.
            DeleteRegistryKey(RegistryHive.LocalMachine,
                $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\34B2CC061054BE348B68EED322B1C23F");
            DeleteRegistryKey(RegistryHive.LocalMachine,
                $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{sid}\Products\B3C7B7023130CDE43A3FC6C060BB43E7");

            // Per-user Installer Products and Features keys are removed for both ids, so both
            // kinds of record are gone together.
            DeleteRegistryKey(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Installer\Products\34B2CC061054BE348B68EED322B1C23F");
            DeleteRegistryKey(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Installer\Products\B3C7B7023130CDE43A3FC6C060BB43E7");

            DeleteRegistryKey(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Installer\Features\34B2CC061054BE348B68EED322B1C23F");
            DeleteRegistryKey(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Installer\Features\B3C7B7023130CDE43A3FC6C060BB43E7");

            // Logged after all six per-user and per-SID deletions, then progress moves to 60.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");

            // 更新进度条到60%
            if (updateProgress != null)
                updateProgress(60);

            // 2.2 清理软件用户配置文件
            // 软件用户配置目录
            string appData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "AppData", logMessage);
            // AppData is the roaming folder and Local AppData the local one. Both come from the
            // same Shell Folders key and share the same string.Empty fallback when missing.
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Local AppData", logMessage);

            // 软件用户配置文件
            DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\Genuine Autodesk Service"));

            // 软件拷贝配置文件
            DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\3dsMax\2027 - 64bit"));
            // Only the 2027 subfolders are removed here, unlike the whole-folder sweep in
            // CleanSharedComponents.
            DeleteDirectory(Path.Combine(appData ?? string.Empty, @"Autodesk\ADPSDK\3DSMAX\2027"));

            // Logged before the service process is ended and before the remaining profile and
            // ProgramData folders are removed.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");

            // 任务管理器进程清理
            KillProcess("GenuineService.exe");

            // 软件用户配置文件
            string userName = GetCurrentUserName(); // 获取当前用户名

            // Builds the profile path from a fixed C:\Users root and the name returned by
            // GetCurrentUserName, rather than from Shell Folders.
            DeleteDirectory(@"C:\Users\" + userName + @"\Autodesk\3ds Max 2027");

            // 软件公共授权信息
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\3dsmax-civilview-2027-1.2.7.0");
            // Each plugin folder carries the release year in its name, so other releases' plugins
            // are left in place.
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\AdvancedModeling3dsMax2027");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\FlowRetopologyFor3dsMax2027");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\MAXtoA_2027");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\Retopology3dsMax2027");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\SubstanceIn3dsMax2027");
            DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins\USD for 3ds Max 2027");
            // Deletes a single configuration file whose name encodes the release, not the whole
            // Synergy folder.
            DeleteFile(@"C:\ProgramData\Autodesk\Synergy\Max2027.29.0.64.syncfg");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk 3ds Max 2027");
            // GenuineService.exe was ended just before, so files in this folder are less likely to
            // be held open when it is deleted.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");

            // Progress reaches 70 here whether or not step 3 will run.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");

            // 更新进度条到70%
            if (updateProgress != null)
                updateProgress(70);

            // 3 共享组件一起清理
            // 检查是否需要清理共享组件
            if (cleanSharedComponents)
            {
                // Services are stopped and processes ended before their folders and keys are
                // removed below. Windows cannot delete executables that are still running.
                StopService("Autodesk CER Service");
                StopService("Autodesk Access Service Host");
                KillProcess("AdskAccessCore.exe");
                KillProcess("AdskAccessUIHost.exe");
                KillProcess("ADPClientService.exe");
                KillProcess("AdskAccessServiceHost.exe");
                KillProcess("AdskAccessService.exe");
                KillProcess("AdskIdentityManager.exe");
                KillProcess("cer_service.exe");
                KillProcess("ADPClientService.exe");

                // 注册表清理 - 以下三种方式情况删除 - 这三种卸载信息必须同时删除
                DeleteRegistryKey(RegistryHive.LocalMachine,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\ADA86D11C7670E3479612C1ECE0DA82A");
                // The existing comment says these records must go together: UserData, Uninstall
                // and Classes Installer Products keys for the same components are all removed in
                // this block.
                DeleteRegistryKey(RegistryHive.LocalMachine,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6A18732EC2779B63392447680AA4F70C");
                DeleteRegistryKey(RegistryHive.LocalMachine,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                DeleteRegistryKey(RegistryHive.LocalMachine, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{11D68ADA-767C-43E0-9716-C2E1ECD08AA2}");
                DeleteRegistryKey(RegistryHive.LocalMachine,
                    @"SOFTWARE\Classes\Installer\Products\ADA86D11C7670E3479612C1ECE0DA82A");
                DeleteRegistryKey(RegistryHive.LocalMachine,
                    @"SOFTWARE\Classes\Installer\Products\6A18732EC2779B63392447680AA4F70C");
                // 其他共享组件的UPI2配置
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0C505DD3-EEFE-4E31-B891-AD9BEB03F701}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{686E7AC9-76DA-4E50-A1B0-AE169721BE8D}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{C3E6AEC3-C014-3046-A6F6-298822B4AC72}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{4BC2E80E-AC26-30D7-8B1F-6326EF890331}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{EF2CA7B0-3EB7-3027-921B-6DD4DCC1CEB5}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{83AB808E-AC5A-3F0E-A72B-E06AEF98AB85}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{325ED6C2-740A-30AB-904C-B89A7240FDC1}");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{C19CCAC2-0A23-3864-A78D-9E1B4EED03A7}");
                // This Uninstall id matches the SharedComponents key deleted earlier. Only with
                // the flag set are both records removed.
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E23781A6-772C-36B9-9342-7486A04A7FC0}");

                // 删除AdskIdentityManager
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\ProgramData\Autodesk\CER");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                // Reuses the localAppData value read in step 2.2, with the same empty-string
                // fallback.
                DeleteDirectory(Path.Combine(localAppData ?? string.Empty, @"Autodesk\CER"));

                // 共享组件服务
                // 删除正在服务的任务
                StopService("AdskLicensingService");
                // The licensing service is stopped and its agent ended first, so the two licensing
                // folders below are not in use when they are deleted.
                KillProcess("AdskLicensingAgent.exe");

                // 清理共享组件
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                // This is the last deletion in step 3; the final progress value and log line
                // follow for both branches.
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
            }
            // 更新进度条到90%
            if (updateProgress != null)
                updateProgress(90);
            // Progress stays at 90 when this method returns.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] ===== 3ds Max 2027 清理完成 =====");
        }
        
        /// <summary>
        /// Static, so every helper it calls must also be static. Unlike Clean3Dmax2027, all steps
        /// share one try block: the first exception skips every remaining deletion and is logged as
        /// a single failure line. It removes whole vendor keys and folders, not per-version ones.
        /// </summary>
        private static void CleanSharedComponents(LogMessageDelegate logMessage)
        {
            try
            {
                DeleteRegistryKey(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\Application Manager");

                DeleteRegistryKey(RegistryHive.LocalMachine,
                   @"SOFTWARE\Autodesk\Autodesk Desktop App");

                DeleteRegistryKey(RegistryHive.LocalMachine,
                   @"SOFTWARE\Autodesk\Autodesk Licensing Service");

                DeleteRegistryKey(RegistryHive.LocalMachine,
                   @"SOFTWARE\Autodesk\AdSSO");

                DeleteRegistryKey(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\ApplicationPlugins");

                DeleteRegistryKey(RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\Common Files");

                // 清理程序文件
                string programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                // Both Program Files roots get the same four subpaths, then the x86 root also has
                // its Common Files folders removed.
                string programFilesX86Path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

                DeleteDirectory(Path.Combine(programFilesPath, "Autodesk Shared"));
                DeleteDirectory(Path.Combine(programFilesPath, "Autodesk\\Application Manager"));
                DeleteDirectory(Path.Combine(programFilesPath, "Autodesk\\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(programFilesPath, "Autodesk\\Autodesk Licensing Service"));

                DeleteDirectory(Path.Combine(programFilesX86Path, "Autodesk Shared"));
                DeleteDirectory(Path.Combine(programFilesX86Path, "Autodesk\\Application Manager"));
                DeleteDirectory(Path.Combine(programFilesX86Path, "Autodesk\\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(programFilesX86Path, "Autodesk\\Autodesk Licensing Service"));

                DeleteDirectory(Path.Combine(programFilesX86Path, @"Common Files\Autodesk Shared"));
                // Common Files\Autodesk contains the AdskLicensing folder that step 3 of
                // Clean3Dmax2027 deletes. Removing the parent here covers it as well.
                DeleteDirectory(Path.Combine(programFilesX86Path, @"Common Files\Autodesk"));

                // 清理用户配置文件
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // These come from Environment.GetFolderPath, while Clean3Dmax2027 reads the same
                // locations from the Shell Folders registry key.
                string localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                // Removes the whole vendor folder in roaming and local app data, including every
                // release's settings, not just 2027.
                DeleteDirectory(Path.Combine(appDataPath, "Autodesk"));
                DeleteDirectory(Path.Combine(localAppDataPath, "Autodesk"));
                DeleteDirectory(Path.Combine(localAppDataPath, "Autodesk Inc"));

                // Success is logged only if every step above finished without throwing.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理完成");
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the steps that had already run are not
                // undone.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理失败: {ex.Message}");
            }
        }
    }
}
