/*
 * Removes what a PowerMill 2022 installation leaves behind on this machine: running processes,
 * program folders, Start menu and desktop shortcuts, per-user data folders, and registry keys
 * under HKLM and HKCU. CleanPowerMill2022 runs nine numbered steps in a fixed order and writes a
 * timestamped log line after each step through the optional log delegate. It also reports a 0–100
 * value through the optional progress delegate. The install folders are found from registry values
 * before the keys that hold those values are deleted. An optional last stage also removes the
 * sign-in and licensing components.
 */
using System;
using System.IO;

namespace Norreren
{
    public partial class PowerMillCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole cleanup in one pass on the calling thread. Both delegates may be null;
        /// each call to them is guarded. When cleanSharedComponents is false, the AdSSO and
        /// AdskLicensing stage at the end is skipped.
        /// </summary>
        private void CleanPowerMill2022(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Progress starts at 10, but that value is never reported on its own. The first report
            // comes from the first advanceProgress(10) call, which reports 20.
            int progress = 10;
            // Clamps any requested value to 0..100, stores it, and then reports it. For example,
            // setProgress(130) stores and reports 100, and setProgress(-5) stores and reports 0.
            Action<int> setProgress = (int v) =>
            {
                progress = Math.Max(0, Math.Min(100, v));
                updateProgress?.Invoke(progress);
            };
            // Moves progress relative to the value stored last. The steps below use relative moves
            // up to step 5 and absolute setProgress values after that. Traced through the code,
            // the reported values are 20, 30, 40, 50, 60, 80, then 85, 90, 95 and 100.
            Action<int> advanceProgress = (int delta) =>
            {
                setProgress(progress + delta);
            };

            // Any exception that escapes a helper ends the whole sequence at that point. The
            // remaining steps are skipped and control goes to the catch block at the end.
            try
            {
                // Both PowerMill process names are stopped before any folder is deleted, so the
                // folder deletions do not run while PowerMill is still running.
                KillProcess("pmill.exe");
                KillProcess(".pmill.exe");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：PowerMill 2022");

                // The value read here is used only for the log lines in steps 1 and 2. A missing
                // value becomes an empty string, so the log shows fixed text in place of a path.
                string configDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2022", "ConfigDir", logMessage) ?? "";

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {(string.IsNullOrEmpty(configDir) ? "已清理" : configDir)}");
                
                // This one variable is passed by reference to all ten DeleteDirFromHKLMConfigDir
                // calls below. Whatever one call leaves in it is seen by the next call. It starts
                // as null.
                string deletedDir = null;
                // Each call names an HKLM key and the value inside it that holds an install path.
                // These reads must happen here, before the registry steps later in the method
                // delete the same keys, such as PowerMill\2022 and the two UPI2 keys. If that
                // order is reversed, the paths can no longer be found.
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2022", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2022", "InstallLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2022", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\PowerMill\2022", "ProductLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\PowerShape\2022", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\TrodeExtension\2022", "ConfigDir");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\UPI2\{52CD4F9F-3B8A-4875-BB44-7FBA4494E8B7}", "INSTALLDIR");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Autodesk\UPI2\{A5A227F5-D753-454E-ABAE-206CA4A21DE9}", "INSTALLDIR");
                
                // These two Uninstall entries are also deleted later in the uninstallKeys list, so
                // they too must be read here first.
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7671A92F-FB35-4F01-B343-1EE35B97470F}", "InstallLocation");
                DeleteDirFromHKLMConfigDir(logMessage, ref deletedDir, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EF9096FE-FDFA-4C05-8ACF-E6C4866A2593}", "InstallLocation");

                // This call and the one after the step 2 log line each add 10. Progress goes from
                // 10 to 20 and then to 30.
                advanceProgress(10);

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{(string.IsNullOrEmpty(configDir) ? "已清理" : configDir)}");
                advanceProgress(10);

                // Removes the Start menu folders for all users under ProgramData. There is one
                // folder for each 2022 product and one for the desktop app.
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerMill 2022");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Post Processor Utility 2022");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk PowerShape 2022");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Manufacturing Data Exchange Utility 2022");
                DeleteDirectorySafe(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                // The desktop app and its helper processes are stopped before the desktop app's
                // program folder is deleted on the next lines.
                KillProcess("GenuineService.exe");
                KillProcess("AutodeskDesktopApp.exe");
                KillProcess("AdAppMgrSvc.exe");
                DeleteDirectorySafe(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                // Progress moves to 40 here, and to 50 after the step 3 log line.
                advanceProgress(10);

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");

                advanceProgress(10);

                // Deletes shortcuts from the Public desktop, which all users share. Shortcuts on a
                // user's own desktop are not touched.
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Modeling 2022.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk PowerMill Ultimate 2022.lnk");
                DeleteFileSafe(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                // Progress moves to 60 here. The step 4 log line follows, then a jump of 20 to 80
                // before the step 5 log line.
                advanceProgress(10);

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");

                advanceProgress(20);

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");

                // Five UPI2 keys under HKLM. Two of them are the keys that the INSTALLDIR reads
                // above depended on.
                string[] fileRegKeys = {
                    @"SOFTWARE\Autodesk\UPI2\{1E91C236-3D57-4E28-AEB7-FA495EE0253A}",
                    @"SOFTWARE\Autodesk\UPI2\{52CD4F9F-3B8A-4875-BB44-7FBA4494E8B7}",
                    @"SOFTWARE\Autodesk\UPI2\{7671A92F-FB35-4F01-B343-1EE35B97470F}",
                    @"SOFTWARE\Autodesk\UPI2\{7881FDE3-C0A4-4981-A045-76E261AAAB72}",
                    @"SOFTWARE\Autodesk\UPI2\{A5A227F5-D753-454E-ABAE-206CA4A21DE9}"
                };
                // Each key goes through the same helper, which is also given the log delegate. One
                // key that is absent or fails inside the helper does not stop the loop, unless an
                // exception comes back out of it.
                foreach (string regPath in fileRegKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, regPath, logMessage);
                }

                // 17 product entries under Classes\Installer\Products. The uninstallInstallerKeys
                // list below holds the same 17 identifiers in the same order under
                // UserData\S-1-5-18\Products. When one list changes, the other needs the same
                // change.
                string[] pmInstallKeys = {
                    @"SOFTWARE\Classes\Installer\Products\1C9F6A024B7DCA24FAD4E35F6523606B",
                    @"SOFTWARE\Classes\Installer\Products\27C9F75E5766F164B8656B78C368CE1F",
                    @"SOFTWARE\Classes\Installer\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Classes\Installer\Products\3EDF18874A0C18940A54672E16AABA27",
                    @"SOFTWARE\Classes\Installer\Products\4EBFE7BA743BC4D4DBCD6A3AFA4422B5",
                    @"SOFTWARE\Classes\Installer\Products\5F722A5A357DE454BAEA02C64A2AD19E",
                    @"SOFTWARE\Classes\Installer\Products\63000A5DDA58FAA4FA32F3119FDC70C1",
                    @"SOFTWARE\Classes\Installer\Products\632C19E175D382E4EA7BAF94E50E52A3",
                    @"SOFTWARE\Classes\Installer\Products\78AAE09CA7856DD4E8E40EDE6D354F25",
                    @"SOFTWARE\Classes\Installer\Products\89060BECAFB4E854B951053D58336F51",
                    @"SOFTWARE\Classes\Installer\Products\8E4686D2029C0B7428A6F72E5BD9C60E",
                    @"SOFTWARE\Classes\Installer\Products\DA647E3A8C56A924E81A0A12ACCF3B23",
                    @"SOFTWARE\Classes\Installer\Products\E6A09024AB081AE498E5D351A75FE8F1",
                    @"SOFTWARE\Classes\Installer\Products\E8B9E474FBB1F21468B6B99253A577E9",
                    @"SOFTWARE\Classes\Installer\Products\EF6909FEAFDF50C4A8FC6E4C68A65239",
                    @"SOFTWARE\Classes\Installer\Products\F29A176753BF10F43B34E13EB57974F0",
                    @"SOFTWARE\Classes\Installer\Products\F9F4DC25A8B35784BB44F7AB44498E7B"
                };
                foreach (string regPath in pmInstallKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, regPath, logMessage);
                }
                
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");

                // 14 HKLM keys, each one a product name with a version number, plus the desktop
                // app key. These include the keys read at the start of the method, which is why
                // this step comes after the folder deletions.
                string[] hklmPathKeys = {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Manufacturing Automation Utility\2022",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2022",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\Licensing\2022",
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2022",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility 2022",
                    @"SOFTWARE\Autodesk\PowerMill\2022",
                    @"SOFTWARE\Autodesk\PowerMill\Licensing\2022",
                    @"SOFTWARE\Autodesk\PowerMILL Robot\11.0.27",
                    @"SOFTWARE\Autodesk\PowerMILL Simulation Analysis\2.2.7",
                    @"SOFTWARE\Autodesk\PowerShape\2022",
                    @"SOFTWARE\Autodesk\PowerShape\Licensing\2022",
                    @"SOFTWARE\Autodesk\shareddb\1.0.26",
                    @"SOFTWARE\Autodesk\TrodeExtension\2022"
                };
                foreach (string regPath in hklmPathKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, regPath, logMessage);
                }

                // The same kind of keys, but in HKCU. That hive belongs only to the account this
                // process runs as, so other users' settings are not changed.
                string[] hkcuPathKeys = {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility\2022",
                    @"SOFTWARE\Autodesk\Manufacturing Data Exchange Utility 2022",
                    @"SOFTWARE\Autodesk\Manufacturing Post Processor Utility\2022",
                    @"SOFTWARE\Autodesk\PowerMill\2022",
                    @"SOFTWARE\Autodesk\PowerShape\2022"
                };
                foreach (string regPath in hkcuPathKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, regPath, logMessage);
                }

                // 25 HKLM Uninstall entries. Most are named by identifier and some by product
                // name. The last entry is under WOW6432Node, so it targets the 32-bit registry
                // view.
                string[] uninstallKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1E91C236-3D57-4E28-AEB7-FA495EE0253A}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{20A6F9C1-D7B4-42AC-AF4D-3EF5563206B6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2D6864E8-C920-47B0-826A-7FE2B59D6CE0}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{42090A6E-80BA-4EA1-895E-3D157AF58E1F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4374DF72-E74C-4D05-9F2A-73A497BFE0BA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{474E9B8E-1BBF-412F-866B-9B29355A779E}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52CD4F9F-3B8A-4875-BB44-7FBA4494E8B7}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7671A92F-FB35-4F01-B343-1EE35B97470F}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7881FDE3-C0A4-4981-A045-76E261AAAB72}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3E746AD-65C8-429A-8EA1-A021CAFCB332}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A5A227F5-D753-454E-ABAE-206CA4A21DE9}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AB7EFBE4-B347-4D4C-BDDC-A6A3AF44225B}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C90EAA87-587A-4DD6-8E4E-E0EDD653F452}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CEB06098-4BFA-458E-9B15-50D38533F615}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D5A00036-85AD-4AAF-AF23-3F11F9CD071C}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DC19C799-EAF7-42A9-84A7-6F2ACCEA20F7}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E57F9C72-6675-461F-8B56-B6873C86ECF1}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EF9096FE-FDFA-4C05-8ACF-E6C4866A2593}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Manufacturing Automation Utility 2022",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Manufacturing Post Processor Utility 2022",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerMill Ultimate 2022",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerMillModeling 2022",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk PowerShape 2022",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk TrodeExtension 2022",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App"
                };
                foreach (string regPath in uninstallKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, regPath, logMessage);
                }

                // Per-product Installer data for the S-1-5-18 account. The identifiers match
                // pmInstallKeys above.
                string[] uninstallInstallerKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\1C9F6A024B7DCA24FAD4E35F6523606B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27C9F75E5766F164B8656B78C368CE1F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\27FD4734C47E50D4F9A2374A79FB0EAB",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3EDF18874A0C18940A54672E16AABA27",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4EBFE7BA743BC4D4DBCD6A3AFA4422B5",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5F722A5A357DE454BAEA02C64A2AD19E",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\63000A5DDA58FAA4FA32F3119FDC70C1",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\632C19E175D382E4EA7BAF94E50E52A3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\78AAE09CA7856DD4E8E40EDE6D354F25",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\89060BECAFB4E854B951053D58336F51",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8E4686D2029C0B7428A6F72E5BD9C60E",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DA647E3A8C56A924E81A0A12ACCF3B23",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E6A09024AB081AE498E5D351A75FE8F1",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\E8B9E474FBB1F21468B6B99253A577E9",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\EF6909FEAFDF50C4A8FC6E4C68A65239",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F29A176753BF10F43B34E13EB57974F0",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F9F4DC25A8B35784BB44F7AB44498E7B"
                };
                foreach (string regPath in uninstallInstallerKeys)
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, regPath, logMessage);
                }

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");

                // From here on, progress uses fixed values: 85, 90, 95 and 100. These do not
                // depend on the earlier relative moves.
                setProgress(85);

                // The folder path comes from the current user's Shell Folders key, not from a
                // hard-coded profile path. If that value is missing or empty, the deletions under
                // it are skipped.
                string localAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                if (!string.IsNullOrEmpty(localAppData))
                {
                    DeleteDirectorySafe(Path.Combine(localAppData, @"Autodesk\Autodesk Desktop App"));
                    DeleteDirectorySafe(Path.Combine(localAppData, "Genuine Autodesk Service"));
                }

                // The roaming AppData path is read the same way and skipped the same way if it is
                // empty.
                string appData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser,
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                if (!string.IsNullOrEmpty(appData))
                {
                    string desktopAppPath = Path.Combine(appData, @"Autodesk\Autodesk Desktop App");
                    // The directory helper and the file helper are both called on the same path.
                    // So the entry is targeted whether it exists as a folder or as a file.
                    DeleteDirectorySafe(desktopAppPath);
                    DeleteFileSafe(desktopAppPath);

                    // The folder name is written exactly as it must appear on disk. The same
                    // directory-then-file pair is applied to it.
                    string mdePath = Path.Combine(appData, @"Autodesk\Manufacturing Data Exchange Utility 2022 2022");
                    DeleteDirectorySafe(mdePath);
                    DeleteFileSafe(mdePath);
                }

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
                setProgress(90);

                // Removes plugin and interface folders under Program Files and the Genuine Service
                // data folders under ProgramData. None of these paths come from registry values;
                // all are fixed.
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill NCSIMUL Interface 2022");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill Robot Plugin 2022");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill Simulation Analysis Plugin 2022");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk PowerMill ViMill Interface 2022");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\Electrode Machining Wizard 2022");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill Additive Plugin 2022");
                DeleteDirectorySafe(@"C:\Program Files\Autodesk\PowerMill Project Server 2022");
                DeleteDirectorySafe(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectorySafe(@"C:\ProgramData\Autodesk\Genuine Service");

                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");

                setProgress(95);

                // This stage runs only when the caller passes true. It removes the AdSSO and
                // AdskLicensing components, which sit outside the PowerMill 2022 paths above.
                if (cleanSharedComponents)
                {
                    // AdSSO.exe is stopped before its registry keys and its two folders are
                    // removed. Its identifier is cleared from UPI2, Uninstall, Installer Products
                    // and UserData, in the same way as the per-product lists.
                    KillProcess("AdSSO.exe");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk AdSSO", logMessage);
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk AdSSO", logMessage);
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\060BB159053139C4DB389D665CD10450", logMessage);
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{951BB060-1350-4C93-BD83-D966C51D4005}", logMessage);
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{951BB060-1350-4C93-BD83-D966C51D4005}", logMessage);
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\060BB159053139C4DB389D665CD10450", logMessage);
                    DeleteDirectorySafe(@"C:\ProgramData\Autodesk\AdSSO");
                    DeleteDirectorySafe(@"C:\Program Files\Autodesk\Autodesk AdSSO");

                    // The licensing service is stopped and its agent process is ended before the
                    // two licensing folders are deleted.
                    StopService("AdskLicensingService");
                    KillProcess("AdskLicensingAgent.exe");
                    DeleteDirectorySafe(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                    DeleteDirectorySafe(@"C:\ProgramData\Autodesk\AdskLicensingService");
                }

                // This is reached only if no exception escaped any of the steps above.
                setProgress(100);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. There is no stack trace and no record of
                // which step failed.
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] PowerMill 2022 清理过程中发生错误：{ex.Message}");
                // The delegate is called directly with 100, so the progress display still finishes
                // after a failure. The stored progress value is not updated.
                updateProgress?.Invoke(100);
            }
        }
    }
}
