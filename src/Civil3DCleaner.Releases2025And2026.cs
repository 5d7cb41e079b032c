/*
 * Two cleanup routines for Civil 3D releases, both using the class's registry, file and process
 * helpers. The 2025 routine spells out every step inline. It reads install folders from HKLM,
 * deletes them, then removes start-menu entries, desktop shortcuts, file associations, installer
 * registration keys in HKLM and HKCU, the current user's profile folders and the ProgramData and
 * Program Files residues, logging and reporting progress after each stage. The 2026 routine
 * instead describes the same kinds of residue as data in a ReleaseResidues object and passes it,
 * with the shared-component flag and both callbacks, to CleanRelease. In both, install folders
 * must be read from the registry before the keys holding them are deleted.
 */
using System;

namespace Norreren
{
    /// <summary>
    /// Civil3D 清理类，负责实现各个版本的 Civil3D 的清理。
    /// </summary>
    public partial class Civil3DCleaner : ICleaner
    {
        /// <summary>
        /// 执行 Civil3D 2025 的全面清理操作。
        /// </summary>
        /// <param name="updateProgress">进度更新回调。</param>
        /// <param name="logMessage">日志消息回调。</param>
        /// <param name="cleanSharedComponents">是否清理公共组件残留。</param>
        private void CleanCivil3D2025(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Every step sits in one try block, so the first exception skips all later steps. The
            // catch still reports 100 so the caller's progress always finishes.
            try
            {
                // This first line names the release, so the log shows which routine ran before
                // anything is removed.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoCAD Civil3D 2025");
                // Progress rises in steps of 10, from 10 to 100, one step per cleanup stage. Every
                // report stays in the 0–100 range.
                updateProgress?.Invoke(10);

                // 进入清理安装目录
                string actInstallDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R25.0\ACAD-8100:804", "AcadLocation", logMessage);
                // The Vehicle Tracking\2025 key is deleted later with machineKeys, so its
                // AVT_INSTALLDIR value has to be read here, before that happens.
                string avtInstallDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Vehicle Tracking\2025", "AVT_INSTALLDIR", logMessage);
                // The Object Enabler key is also in machineKeys, which is why its folder is looked
                // up now rather than just before deletion.
                string objectEnablerDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Civil 3D 2025 Object Enabler", "OEINSTALLDIR", logMessage);
                // The value name here is lowercase "location". The Subassembly Composer key it is
                // read from is deleted later in this method.
                string scInstallDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Subassembly Composer 2025", "location", logMessage);
                // This key has no year in its name and is not in machineKeys; only its HKCU
                // counterpart is removed further down.
                string bsInstallDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Batch Save Utility (Standalone)", "location", logMessage);

                // Folders are deleted in array order, so the main AutoCAD folder in actInstallDir
                // is removed after the four component folders.
                string[] c3dInstallDirs = { avtInstallDir, objectEnablerDir, scInstallDir, bsInstallDir, actInstallDir };
                // Each entry is checked on its own, so one missing registry value does not stop
                // the other folders from being deleted.
                foreach (var dir in c3dInstallDirs)
                {
                    // A missing registry value gives null or empty and is skipped. A root
                    // directory is never passed to DeleteDirectory, so a value such as a bare
                    // drive root cannot wipe a whole drive.
                    if (!string.IsNullOrEmpty(dir) && !IsRootDirectory(dir))
                        DeleteDirectory(dir);
                }
                // Only the main install folder is named in the log. The other folders in the list
                // are deleted without a message.
                if (!string.IsNullOrEmpty(actInstallDir))
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{actInstallDir}");

                // Reached only if every install-folder deletion returned without throwing.
                updateProgress?.Invoke(20);

                // 删除开始菜单文件信息
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Civil 3D 2025 - 简体中文(Simplified Chinese)");
                // This folder sits inside the shared Autodesk start-menu folder. Only this
                // subfolder goes, and the step does not depend on cleanSharedComponents.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Batch Save Utility (Standalone)");
                // Also a single subfolder of the shared Autodesk start-menu folder. The Autodesk
                // folder itself is left in place.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                // This shortcut sits directly under Programs rather than in a folder, so it is
                // removed with DeleteFile.
                DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Subassembly Composer 2025.lnk");

                // One log line covers all four start-menu deletions, whether or not each entry
                // existed.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                updateProgress?.Invoke(30);

                // 删除桌面图标文件信息
                DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2025 - 简体中文英制 (Simplified Chinese Imperial).lnk");
                // Both the Imperial and the Metric shortcut are attempted, so either install
                // variant is covered.
                DeleteFile(@"C:\Users\Public\Desktop\Civil 3D 2025 - 简体中文公制 (Simplified Chinese Metric).lnk");

                // As with the start menu, a single log line covers both shortcut deletions.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                updateProgress?.Invoke(40);

                // 移除关联注册表信息
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, @"acad.8100.804");
                // The 2026 routine lists the same AutoCAD.Drawing.25 ProgID, so cleaning either
                // release removes this association.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, @"AutoCAD.Drawing.25");
                // Two ProgID keys under HKCR are removed before this log line is written: the
                // release-specific acad.8100.804 key and the drawing-format key.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理文件打开方式关联残留");
                updateProgress?.Invoke(50);

                // 强制移除软件注册表卸载残留信息
                string[] productKeys = {
                        @"SOFTWARE\Classes\Installer\Products\07E56304001885A40020C3B0BA4CDE8B", @"SOFTWARE\Classes\Installer\Products\362713556FF0DA646BCAE5D824EE55CF",
                        @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C", @"SOFTWARE\Classes\Installer\Products\FEE98B82001800001320FCF3A3907BD7",
                        @"SOFTWARE\Classes\Installer\Products\FEE98B82001840801220FCF3A3907BD7"
                    };
                // These five names are repeated under UserData\S-1-5-18 in installerProductsKeys
                // below. Edits to one list usually belong in the other.
                foreach (var key in productKeys)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);

                // The log line is written after all five Installer\Products keys have been
                // attempted.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                updateProgress?.Invoke(60);

                // 删除计算机软件安装信息
                string[] machineKeys = {
                        @"SOFTWARE\Autodesk\AutoCAD\R25.0",
                        @"SOFTWARE\Autodesk\AutoCAD Activity Insights",
                        @"SOFTWARE\Autodesk\Autodesk Civil 3D 2025 Object Enabler",
                        @"SOFTWARE\Autodesk\Autodesk Subassembly Composer 2025",
                        @"SOFTWARE\Autodesk\Civil View\Exporter for Civil 3D 2025",
                        @"SOFTWARE\Autodesk\RealDWGShared\R25.0",
                        @"SOFTWARE\Autodesk\Vehicle Tracking\2025"
                    };
                // R25.0 is the parent of the ACAD-8100:804 key read at the top, and the last three
                // entries hold the other install-folder values. This is why all those values are
                // read in the first stage.
                foreach (var key in machineKeys)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);

                // Each GUID is kept in braces because it is used as the subkey name under
                // SOFTWARE\Autodesk\UPI2.
                string[] upiGuids = {
                        "{04A4F312-90AF-3AB4-B30F-B6C1C91940A9}", "{12B2F794-9BD0-3D08-89D3-97AD0572A229}",
                        "{26E2CA70-CDFD-3BAC-A30C-C51462295D61}", "{2A41E5BF-A0E0-3EF1-B8B9-CB8DF3606224}",
                        "{2D0A2837-8E5C-42A0-8051-1C2AD0F3D090}", "{3B16FC51-76FF-305F-8EBE-A4CB3D3500CB}",
                        "{3B8DD987-9178-4576-89DA-DC444CD88AF9}", "{49B29509-57BA-366F-84CE-27D1E6D14B83}",
                        "{4B0B8A50-1760-322C-9DB7-C504ADA3880C}", "{4DDC10ED-33D2-3111-84B5-881BFDCBDF50}",
                        "{51BC20D4-AABE-3DC9-BA09-693BC04CA7F1}", "{530C55A3-F4CD-3B55-9A61-D277BC88E215}",
                        "{56F468A8-928A-35F2-BE57-5E51EC91E52C}", "{5752D348-EB45-4BF3-9682-1D13270DB864}",
                        "{5B4C9E57-5FCB-495D-A87D-A44325D6CF53}", "{680C4876-4C85-32AE-90C1-76F0D742C45E}",
                        "{7CC052EC-4D63-3033-BD4E-5FFFAC669F0D}", "{877C5247-153A-3BC7-B845-8F3F5591C858}",
                        "{88711936-A089-3C91-988F-441E050F3E46}", "{8D5B64FF-A3DA-3414-B962-00F1AC1B3507}",
                        "{ACFB5070-1A8D-31FB-BECC-37D472AD90F9}", "{B8CD0829-23F3-3D7D-9C97-4A5011C5CE14}",
                        "{E32D5241-4674-4D59-9859-EC4679C34D4A}", "{ED834E14-18F1-3877-A350-F4A6AB0C4A9C}",
                        "{F0F83866-7B29-3845-B384-BC107B3A951B}", "{FA8F4811-2CC1-43AE-8637-4E4420612E99}"
                    };
                // Each of the 26 GUIDs is appended to SOFTWARE\Autodesk\UPI2\ and deleted from
                // HKLM.
                foreach (var u in upiGuids)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, $@"SOFTWARE\Autodesk\UPI2\{u}");

                // Per-user settings for the same release. The AppDataLow entry is a second copy of
                // the R25.0 settings kept under AppDataLow.
                string[] currentUserKeys = {
                        @"SOFTWARE\Autodesk\AutoCAD\R25.0",
                        @"SOFTWARE\Autodesk\Autodesk Batch Save Utility (Standalone)",
                        @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.0"
                    };
                // Deleted from HKCU, so only the profile running this code is affected.
                foreach (var key in currentUserKeys)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, key);

                // Two of these GUIDs carry 8100, the same segment as the ACAD-8100:804 key read at
                // the top. The others are listed as they stand.
                string[] uninstallKeys = {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8100-0000-3102-CF3F3A09B77D}",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-8100-0804-2102-CF3F3A09B77D}",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{40365E70-8100-4A58-0002-3C0BABC4EDB8}",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{55317263-0FF6-46AD-B6AC-5E8D42EE55FC}",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{568C3A13-A622-4B87-91DE-419F5FA8E1E1}",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A6E1380C-F5F8-3991-9D83-3374503614C7}",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E03EC70C-079C-4B5D-86D1-75759A46ED71}"
                    };
                // Each uninstall key is deleted through the same LocalMachine call as the other
                // HKLM lists.
                foreach (var key in uninstallKeys)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                // These uninstall entries sit in the 32-bit registry view and are addressed by
                // their explicit WOW6432Node path under HKLM.
                string[] wowUninstallKeys = {
                        @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{1C1EB2C3-A7AE-4675-ADEF-F5359C77DA0E}",
                        @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{B2600780-CE8A-4778-A8C5-D92A730DF487}"
                    };
                // Only these two GUIDs are removed from the 32-bit Uninstall list.
                foreach (var key in wowUninstallKeys)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);

                // These are the same kind of product keys as the Classes\Installer\Products list,
                // stored under the UserData tree for S-1-5-18, the LocalSystem account.
                string[] installerProductsKeys = {
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\07E56304001885A40020C3B0BA4CDE8B",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\362713556FF0DA646BCAE5D824EE55CF",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001800001320FCF3A3907BD7",
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82001840801220FCF3A3907BD7"
                    };
                // Deleting these together with the Classes\Installer\Products keys above removes
                // both machine-wide records of each of the five products.
                foreach (var key in installerProductsKeys)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);

                // User can be null, so the SID falls back to empty and the per-user block is
                // skipped. This keeps a path with an empty SID segment from ever being built.
                // UserData lives under HKLM, which is why LocalMachine is used with the SID.
                string curUserSid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                // Only the four UserData keys depend on this check. The HKCU Installer keys
                // further down are deleted either way.
                if (!string.IsNullOrEmpty(curUserSid))
                {
                    // These four product codes differ from the five machine-wide ones, so the two
                    // lists are kept apart.
                    string[] userInstallerProductKeys = {
                            $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{curUserSid}\Products\0870062BA8EC87748A5C9DA237D04F78",
                            $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{curUserSid}\Products\31A3C865226A78B419ED14F9F58A1E1E",
                            $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{curUserSid}\Products\3C2BE1C1EA7A5764DAFE5F53C977ADE0",
                            $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{curUserSid}\Products\C07CE30EC970D5B4681D5757A964DE17"
                        };
                    // HKLM is used here even though the keys are per-user, because the user's SID
                    // appears inside the HKLM path.
                    foreach (var key in userInstallerProductKeys)
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, key);
                }

                // The same four product codes as the SID block, removed from the current user's
                // own Installer Products and Features keys.
                string[] userInstallerKeysHKCU = {
                        @"SOFTWARE\Microsoft\Installer\Products\0870062BA8EC87748A5C9DA237D04F78",
                        @"SOFTWARE\Microsoft\Installer\Products\31A3C865226A78B419ED14F9F58A1E1E",
                        @"SOFTWARE\Microsoft\Installer\Products\3C2BE1C1EA7A5764DAFE5F53C977ADE0",
                        @"SOFTWARE\Microsoft\Installer\Products\C07CE30EC970D5B4681D5757A964DE17",
                        @"SOFTWARE\Microsoft\Installer\Features\0870062BA8EC87748A5C9DA237D04F78",
                        @"SOFTWARE\Microsoft\Installer\Features\31A3C865226A78B419ED14F9F58A1E1E",
                        @"SOFTWARE\Microsoft\Installer\Features\3C2BE1C1EA7A5764DAFE5F53C977ADE0",
                        @"SOFTWARE\Microsoft\Installer\Features\C07CE30EC970D5B4681D5757A964DE17"
                    };
                // Products and Features are both removed for each code, so nothing is left under
                // either HKCU Installer key for these four products.
                foreach (var key in userInstallerKeysHKCU)
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, key);

                // This one log line covers every registry list from UPI2 through the HKCU
                // Installer keys.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                updateProgress?.Invoke(70);


                // 删除用户设置残留信息
                KillProcess("GenuineService.exe");
                // The folder locations come from HKCU, so only the profile of the account running
                // this code is cleaned.
                string appDataLocalPath = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // AppData is the roaming profile folder, and Local AppData above is the local one.
                // Each is read from its own Shell Folders value.
                string appDataPath = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // The ?? guard keeps Path.Combine from throwing ArgumentNullException on .NET 4.0
                // when a Shell Folders value is missing.
                DeleteDirectory(System.IO.Path.Combine(appDataLocalPath ?? string.Empty, "Autodesk", "C3D 2025"));
                // This folder name has no year, so it is removed whichever release created it.
                DeleteDirectory(System.IO.Path.Combine(appDataLocalPath ?? string.Empty, "Autodesk", "AutoCAD-OpenInDesktop"));
                // Only this release's ODIS subfolder is removed. ODIS itself stays for other
                // products.
                DeleteDirectory(System.IO.Path.Combine(appDataLocalPath ?? string.Empty, "Autodesk", "ODIS", "AutoCAD_2025"));
                // The folder name uses underscores where the start-menu name uses spaces, so it
                // has to match this exact form.
                DeleteDirectory(System.IO.Path.Combine(appDataLocalPath ?? string.Empty, "Autodesk", "ODIS", "Autodesk_Civil_3D_2025_-_简体中文Simplified_Chinese"));

                // C3D 2025 is deleted from both the local and the roaming profile folder, because
                // each may hold its own copy.
                DeleteDirectory(System.IO.Path.Combine(appDataPath ?? string.Empty, "Autodesk", "C3D 2025"));
                // Only the roaming profile has a Content Catalog Editor folder in this list.
                DeleteDirectory(System.IO.Path.Combine(appDataPath ?? string.Empty, "Autodesk", "Content Catalog Editor 2025"));

                // Written after all six profile folders have been attempted. If either Shell
                // Folders value is missing, the paths start from an empty string.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                // Stage 80 starts the machine-wide file cleanup, which uses fixed paths on drive
                // C.
                updateProgress?.Invoke(80);


                // 删除程序数据残留信息
                DeleteDirectory(@"C:\ProgramData\Autodesk\AcNGEN\25.0.58.0");
                // Only this exact version folder under AcNGEN is removed. Other version folders in
                // it stay.
                DeleteDirectory(@"C:\ProgramData\Autodesk\C3D 2025");
                // A single XML file is removed so that the CADManagerCtrlUtility folder and its
                // other files stay.
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\Autodesk Civil 3D 2025.xml");
                // GenuineService.exe was stopped at the start of the profile stage, so its data
                // folder is not held open here. This folder is removed whatever
                // cleanSharedComponents says.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                // This coordinate-systems folder is removed without checking
                // cleanSharedComponents, while the 2017 routine only removes its own Geospatial
                // folder when the flag is set.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 15.00");
                // Vehicle Tracking data for this release only; its install folder was already
                // deleted through AVT_INSTALLDIR.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Vehicle Tracking 2025");

                // Only this release's entry under Uninstallers is removed. The Uninstallers folder
                // itself stays.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Civil 3D 2025 - 简体中文(Simplified Chinese)");
                // The Genuine Service uninstaller entry is removed here without a
                // cleanSharedComponents check.
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service");

                // Only this bundle inside ApplicationPlugins is removed, so other plug-ins there
                // are kept.
                DeleteDirectory(@"C:\Program Files\Autodesk\ApplicationPlugins\ADSK-ProjectExplorer-2025.bundle");
                // This fixed path is deleted as well as the OEINSTALLDIR value read earlier, so
                // the folder is covered even when that value is missing.
                DeleteDirectory(@"C:\Program Files\Autodesk\Civil 3D 2025 Object Enabler");
                // Same pattern as the Object Enabler: a fixed path as well as the registry-read
                // location.
                DeleteDirectory(@"C:\Program Files\Autodesk\Subassembly Composer 2025");
                // In this routine cleanSharedComponents only decides these three folders. Every
                // other step runs either way.
                if (cleanSharedComponents)
                {
                    // The Genuine Service program folder depends on the flag, while its
                    // ProgramData and Uninstallers folders above do not.
                    DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                    // Civil Engineering 137 is deleted under its exact name, alongside the RealDWG
                    // folder.
                    DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Civil Engineering 137");
                    // The RealDWGShared\R25.0 registry key was deleted in stage 60 whatever the
                    // flag, but this folder goes only when the flag is set.
                    DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\RealDWG Shared 2025");
                }

                // These folders are under Program Files (x86), unlike the Program Files entries
                // above.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\AutoCAD 2025");
                // This folder name has no year and the 2017 routine deletes the same path, so any
                // release's cleanup removes it.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\LandXML Reporting 8");
                // Only two bundles are removed from the x86 ApplicationPlugins folder, and the
                // folder itself stays.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                // The second of the two x86 bundles, deleted on its own like the one above.
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");

                // A single log line covers every ProgramData and Program Files deletion in this
                // stage.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                updateProgress?.Invoke(90);


                // No work runs between the 90 and 100 reports. The last stage ends straight after
                // the ProgramData cleanup.
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The failing step is not named, and later
                // steps are not retried.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 Civil3D 2025 异常：{ex.Message}");
                // The 100 here matches the one at the end of the try block, so the caller gets a
                // final report whichever way the routine ends.
                updateProgress?.Invoke(100);
            }
        }

        /// <summary>
        /// Removes the 2026 release through the shared CleanRelease steps. Its names follow 2024 (R24.3,
        /// ACAD-7100) and 2025 (R25.0, ACAD-8100): R25.1 and ACAD-9100. Component codes that cannot be
        /// derived that way are not listed.
        /// </summary>
        private void CleanCivil3D2026(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // CleanRelease gets the residue lists, the flag and both callbacks, and so carries out
            // the staging, logging and progress that the 2025 routine does inline. RealDWG Shared
            // 2026 sits in DataDirs, while the 2025 routine only removes its RealDWG folder when
            // cleanSharedComponents is set.
            CleanRelease(new ReleaseResidues
            {
                Name = "AutoCAD Civil3D 2026",
                Processes = { "GenuineService.exe" },
                InstallDirs =
                {
                    (@"SOFTWARE\Autodesk\AutoCAD\R25.1\ACAD-9100:804", "AcadLocation"),
                    (@"SOFTWARE\Autodesk\Vehicle Tracking\2026", "AVT_INSTALLDIR"),
                    (@"SOFTWARE\Autodesk\Autodesk Civil 3D 2026 Object Enabler", "OEINSTALLDIR"),
                    (@"SOFTWARE\Autodesk\Autodesk Subassembly Composer 2026", "location")
                },
                StartMenu = { @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Civil 3D 2026 - 简体中文(Simplified Chinese)" },
                Shortcuts =
                {
                    @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Subassembly Composer 2026.lnk",
                    @"C:\Users\Public\Desktop\Civil 3D 2026 - 简体中文英制 (Simplified Chinese Imperial).lnk",
                    @"C:\Users\Public\Desktop\Civil 3D 2026 - 简体中文公制 (Simplified Chinese Metric).lnk"
                },
                ProgIds = { "acad.9100.804", "AutoCAD.Drawing.25" },
                Products = { "FEE98B82001900001320FCF3A3907BD7", "FEE98B82001940801220FCF3A3907BD7" },
                MachineKeys =
                {
                    @"SOFTWARE\Autodesk\AutoCAD\R25.1",
                    @"SOFTWARE\Autodesk\Autodesk Civil 3D 2026 Object Enabler",
                    @"SOFTWARE\Autodesk\Autodesk Subassembly Composer 2026",
                    @"SOFTWARE\Autodesk\Civil View\Exporter for Civil 3D 2026",
                    @"SOFTWARE\Autodesk\RealDWGShared\R25.1",
                    @"SOFTWARE\Autodesk\Vehicle Tracking\2026",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9100-0000-3102-CF3F3A09B77D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-9100-0804-2102-CF3F3A09B77D}"
                },
                UserKeys = { @"SOFTWARE\Autodesk\AutoCAD\R25.1", @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R25.1" },
                UserDirs =
                {
                    ("Local AppData", @"Autodesk\C3D 2026"),
                    ("Local AppData", @"Autodesk\ODIS\AutoCAD_2026"),
                    ("Local AppData", @"Autodesk\ODIS\Autodesk_Civil_3D_2026_-_简体中文Simplified_Chinese"),
                    ("AppData", @"Autodesk\C3D 2026"),
                    ("AppData", @"Autodesk\Content Catalog Editor 2026")
                },
                DataDirs =
                {
                    @"C:\ProgramData\Autodesk\C3D 2026",
                    @"C:\ProgramData\Autodesk\Vehicle Tracking 2026",
                    @"C:\ProgramData\Autodesk\Uninstallers\Autodesk Civil 3D 2026 - 简体中文(Simplified Chinese)",
                    @"C:\Program Files\Autodesk\ApplicationPlugins\ADSK-ProjectExplorer-2026.bundle",
                    @"C:\Program Files\Autodesk\Civil 3D 2026 Object Enabler",
                    @"C:\Program Files\Autodesk\Subassembly Composer 2026",
                    @"C:\Program Files\Common Files\Autodesk Shared\RealDWG Shared 2026",
                    @"C:\Program Files (x86)\Autodesk\AutoCAD 2026"
                },
                DataFiles = { @"C:\ProgramData\Autodesk\CADManagerCtrlUtility\Autodesk Civil 3D 2026.xml" }
            }, cleanSharedComponents, updateProgress, logMessage);
        }

    }
}
