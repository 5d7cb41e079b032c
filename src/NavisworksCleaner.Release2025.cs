/*
 * Removes what a 2025 installation leaves behind on a Windows machine, as one more cleaning
 * routine of the partial cleaner class. CleanNavisworks2025 works in fixed stages, in this order:
 * the install folder, Start menu and public desktop shortcuts, Windows Installer and uninstall
 * registry entries, per-user settings folders, ProgramData leftovers and, only when asked, shared
 * components with their services and processes. Each stage calls the class's helpers to read and
 * delete registry keys, delete files and folders, stop services and kill processes. When the
 * delegates are given, each stage then writes a timestamped log line and pushes a progress value
 * between 10 and 80. The user folder paths read in the settings stage are reused by the shared
 * stage, and progress is set to 100 on both the normal and the exception path.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows.Forms;
using System.ServiceProcess;
using Norreren;

namespace Norreren
{
    public partial class NavisworksCleaner : ICleaner
    {
        #region 2025版本清理逻辑
        /// <summary>
        /// Either callback may be null; every call to them is guarded, so the cleaning also runs
        /// with no log and no progress display. cleanSharedComponents only decides whether the
        /// stage between progress 80 and 100 runs; with false, progress jumps straight from 80 to
        /// 100.
        /// </summary>
        private void CleanNavisworks2025(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer try turns any exception from the main stages into a single log line. The
            // steps after the failing one are skipped, but the catch still sets progress to 100,
            // so the caller's progress display finishes.
            try
            {
                // 本次清理版本号
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoDesk Navisworks 2025", DateTime.Now));
                // The progress values are fixed per stage (10, 20 … 80, then 100) and are not
                // computed from the work done, so adding a stage means renumbering the calls that
                // follow it.
                if (updateProgress != null)
                    updateProgress(10);
                
                // 获取软件安装路径（2025）
                string installPath = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Manage\22.0\Location", "Path", logMessage);
                // 删除安装目录（2025）
                DeleteDirectory(installPath);
                // The install path comes from the machine-wide registry value read just above.
                // This line is only logged when a path was found, so a missing value produces no
                // deletion message.
                if (!string.IsNullOrEmpty(installPath) && logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已删除软件安装目录：{1}", DateTime.Now, installPath));
                if (updateProgress != null)
                    updateProgress(20);

                // 删除开始菜单相关（2025）
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Navisworks Manage 2025");
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理开始菜单相关信息", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(30);

                // 删除桌面快捷方式（2025）
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2025.lnk");
                // Both shortcut names are removed from the Public desktop only; shortcuts on the
                // desktops of individual user profiles are not touched by this stage.
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2025 (BIM 360).lnk");
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理桌面软件关联图标", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(40);

                // 删除注册表关联信息（2025）
                string[] installerProductKeys = {
                    @"SOFTWARE\Classes\Installer\Products\13F6CCDC52020094E8B95D267B60796B",
                    @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Classes\Installer\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Classes\Installer\Products\5CFA1FEA52020094E9871986B177139F",
                    @"SOFTWARE\Classes\Installer\Products\F65661B8F946000099DB7324533D18D3",
                    @"SOFTWARE\Classes\Installer\Products\F65661B8F946014099DB7324533D18D3",
                    @"SOFTWARE\Classes\Installer\Products\F65661B8F946114099DB7324533D18D3",
                    @"SOFTWARE\Classes\Installer\Products\F65661B8F946214099DB7324533D18D3",
                    @"SOFTWARE\Classes\Installer\Products\F65661B8F946404099DB7324533D18D3",
                    @"SOFTWARE\Classes\Installer\Products\F65661B8F946408099DB7324533D18D3",
                    @"SOFTWARE\Classes\Installer\Products\F65661B8F946614099DB7324533D18D3",
                    @"SOFTWARE\Classes\Installer\Products\F65661B8F946704099DB7324533D18D3",
                    @"SOFTWARE\Classes\Installer\Products\F65661B8F946904099DB7324533D18D3",
                    @"SOFTWARE\Classes\Installer\Products\F65661B8F946914099DB7324533D18D3",
                    @"SOFTWARE\Classes\Installer\Products\F65661B8F946A04099DB7324533D18D3",
                    @"SOFTWARE\Classes\Installer\Products\F65661B8F946C04099DB7324533D18D3"
                };
                // These Classes\Installer\Products entries are the per-machine Windows Installer
                // product registrations. The same sixteen key names are removed again further down
                // from the LocalSystem UserData branch, so both places that record the products
                // are cleared.
                foreach (string key in installerProductKeys)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // The message is written after the whole list has been processed, so it only
                // reports that the step ran, not which keys existed.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理主程序注册表关联信息", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(50);

                // 删除软件安装位置注册表信息（2025）
                string[] regKeys2025 = {
                    @"SOFTWARE\Autodesk\Navisworks API Runtime\22",
                    @"SOFTWARE\Autodesk\Navisworks Manage\22.0",
                    @"SOFTWARE\Autodesk\Rx_Revit Interoperability\2025",
                    @"SOFTWARE\Autodesk\VaultQualified 2025"
                };
                // Removes the product's own configuration trees under HKLM, including the Location
                // key that installPath was read from at the start. That read has to come first,
                // because after this loop the value is gone.
                foreach (string key in regKeys2025)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // Bare, braced GUID names; the loop below adds the UPI2 path in front of each one,
                // so new entries must be added without the path.
                string[] regKeys2025_2 = {
                    "{0BF3A784-ECD4-492F-8F6B-70B87F14BFB1}",
                    "{30681E71-0E6A-3E8A-A045-6982266691ED}",
                    "{42560C60-A264-4014-95FE-7B65F6CE4350}",
                    "{7C73D8D7-D3E2-4E7C-B506-7B3596130867}",
                    "{EEDE00C1-06B1-3F89-9D8B-F39CE2CFF87B}",
                    "{094BF950-D43E-4FB9-8BE2-7F8229242802}",
                    "{0E12BAF8-5F61-456F-889B-3E60F47E058B}",
                    "{1087D6A1-E4C8-4863-A38A-B4F344CED9C5}",
                    "{28EB07EB-7ECC-4243-A9CC-BC66B1F4619F}",
                    "{30AB4F03-8C3D-4859-B8AA-E135DDCF5EE2}",
                    "{51BC20D4-AABE-3DC9-BA09-693BC04CA7F1}",
                    "{5752D348-EB45-4BF3-9682-1D13270DB864}",
                    "{5A03AD85-34AE-455C-A725-B97FB5417585}",
                    "{6A91B1CA-6D48-4B87-9220-62B90FBE5FA9}",
                    "{74824CF7-BEA8-4F7C-A345-933201D80920}",
                    "{79FB15E0-7C6F-4467-9AD4-744697CB099B}",
                    "{81A05EBA-3074-3E4C-ABE9-85C8A093EBBB}",
                    "{9CE7849F-69D7-3F25-8B83-BFCC4F8D4B4B}",
                    "{F137F8FB-C156-48E9-8211-300E1D9FEBDD}",
                    "{F7B159B1-2956-4F81-994F-E5E3865DFE59}"
                };
                foreach (string id in regKeys2025_2)
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + id);
                // The per-user copy of the version key is removed from HKEY_CURRENT_USER, so only
                // the account running the cleaner loses it.
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Navisworks Manage\22.0");
                // These are the HKLM uninstall entries that Programs and Features lists. Removing
                // them drops the entries from that list; no uninstaller is run.
                string[] uninstallKeys2025 = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2025-4900-8E9B-D562B70697B6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D207E870-6397-417E-B7DD-720BFBE589A3}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B16656F-649F-0000-99BD-374235D3813D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B16656F-649F-0404-99BD-374235D3813D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B16656F-649F-0407-99BD-374235D3813D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B16656F-649F-0409-99BD-374235D3813D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B16656F-649F-040A-99BD-374235D3813D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B16656F-649F-040C-99BD-374235D3813D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B16656F-649F-0410-99BD-374235D3813D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B16656F-649F-0411-99BD-374235D3813D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B16656F-649F-0412-99BD-374235D3813D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B16656F-649F-0416-99BD-374235D3813D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B16656F-649F-0419-99BD-374235D3813D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8B16656F-649F-0804-99BD-374235D3813D}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AEF1AFC5-2025-4900-9E78-91681B7731F9}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D87B131B-2A64-3A01-822F-3FB63EBEDD3B}"
                };
                foreach (string key in uninstallKeys2025)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // S-1-5-18 is the LocalSystem account, under which Windows Installer records
                // per-machine installs. The list holds the same sixteen product key names as the
                // Classes\Installer\Products list above, in a slightly different order.
                string[] regKeys2025_3 = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\078E702D7936E7147BDD27B0BF5E983A",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\13F6CCDC52020094E8B95D267B60796B",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5CFA1FEA52020094E9871986B177139F",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F65661B8F946000099DB7324533D18D3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F65661B8F946014099DB7324533D18D3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F65661B8F946114099DB7324533D18D3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F65661B8F946214099DB7324533D18D3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F65661B8F946404099DB7324533D18D3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F65661B8F946408099DB7324533D18D3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F65661B8F946614099DB7324533D18D3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F65661B8F946704099DB7324533D18D3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F65661B8F946904099DB7324533D18D3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F65661B8F946914099DB7324533D18D3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F65661B8F946A04099DB7324533D18D3",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F65661B8F946C04099DB7324533D18D3"
                };
                foreach (string key in regKeys2025_3)
                    DeleteRegistryKey(RegistryHive.LocalMachine, key);
                // This one message covers every registry deletion made since progress 50,
                // including the HKEY_CURRENT_USER key.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件安装位置注册表信息", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(60);

                // 删除软件用户配置信息文件（2025）
                string userLocalPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Both folder paths are read from the current user's Shell Folders key, so only
                // the profile of the account running the cleaner is cleaned.
                string userAppDataPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                // The ?? "" guard matters because Path.Combine throws ArgumentNullException when
                // given a null argument. With an empty base, the result is just the relative
                // subpath.
                DeleteDirectory(Path.Combine(userLocalPath ?? "", @"Autodesk\Navisworks 2025"));
                DeleteDirectory(Path.Combine(userLocalPath ?? "", @"Autodesk\Genuine Autodesk Service"));
                // From here on, the base is the roaming AppData folder instead of Local AppData.
                DeleteDirectory(Path.Combine(userAppDataPath ?? "", @"Autodesk Navisworks Manage 2025"));
                DeleteDirectory(Path.Combine(userAppDataPath ?? "", @"Autodesk\Inventor Interoperability 2025"));
                DeleteDirectory(Path.Combine(userAppDataPath ?? "", @"Autodesk\Navisworks 2025"));
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null)
                    updateProgress(70);

                // 删除ProgramData残留（2025）
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Navisworks Manage 2025");
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 已清理程序数据残留文件", DateTime.Now));
                // Reaching 80 means the release-specific cleanup is done. What follows only runs
                // when the caller passes cleanSharedComponents as true.
                if (updateProgress != null)
                    updateProgress(80);

                // 详细的共享组件 (2025)
                if (cleanSharedComponents)
                {
                    if (logMessage != null)
                        logMessage(string.Format("[{0:HH:mm:ss}] 开始清理2025版本共享组件", DateTime.Now));
                    // The inner try stops a failure in this stage from reaching the outer catch.
                    // It logs a shared-component error, abandons the rest of the stage, and still
                    // lets progress reach 100 below.
                    try
                    {
                        // 停止相关服务和杀死进程（2025）
                        StopService("Autodesk CER Service");
                        // Services are stopped and processes killed before their registry entries
                        // and folders are removed. This makes it less likely that files held open
                        // by running programs block the directory deletes.
                        StopService("Autodesk Access Service Host");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("ADPClientService.exe");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskIdentityManager.exe");
                        KillProcess("cer_service.exe");
                        // 删除共享组件相关注册表（2025）
                        string[] sharedKeys2025 = {
                            @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}",
                            @"SOFTWARE\Autodesk\UPI2\{264DD275-2746-43B9-B9E1-4FF28FFA608A}",
                            @"SOFTWARE\Autodesk\UPI2\{1B36B1FA-8429-44C4-81CE-9CF1C21C53F8}",
                            @"SOFTWARE\Autodesk\UPI2\{6215A5C8-CDD9-478C-B699-67FCF4E898BF}",
                            @"SOFTWARE\Autodesk\UPI2\{87B0244C-C5F0-462E-A4C0-293B092070BE}",
                            @"SOFTWARE\Autodesk\UPI2\{48869C51-D6DA-4242-8DFC-951D1E067189}",
                            @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}",
                            @"SOFTWARE\Autodesk\UPI2\{E4BA2A52-14BB-495D-B3E3-66150865AB5D}"
                        };
                        // These keys use the same UPI2 root as the release keys above, but each
                        // entry holds the full path, so no prefix is added in this loop.
                        foreach (string key in sharedKeys2025)
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        // One uninstall entry is a plain name rather than a GUID. It is handled
                        // the same way because the list holds whole key paths.
                        string[] sharedUninstallKeys = {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1DE5A545-756A-4CEE-9BFC-B3A50404D7BA}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DF18C881-9080-4AE6-8EDF-F70388241880}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5F83D78D-0564-3E07-AFD3-DD095096B3C0}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}"
                        };
                        foreach (string key in sharedUninstallKeys)
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        // As with the release keys, shared components are cleared from both the
                        // LocalSystem UserData branch and Classes\Installer\Products. The two
                        // lists hold the same seven key names in a different order.
                        string[] sharedUserDataKeys = {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\188C81FD9080EEA4DA8EEF7D30884281",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7AA7171142FF5684D9695F343EC65048",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\777AE5AAE3254574B99101B953D6EA32",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D87D38F5465070E3FA3DDD9005693B0C",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4317D712144F49B3A8BA3671C529829A",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4C72DDE18B3A1DF3D92E244E075BB220"
                        };
                        foreach (string key in sharedUserDataKeys)
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        string[] sharedInstallerProductKeys = {
                            @"SOFTWARE\Classes\Installer\Products\4C72DDE18B3A1DF3D92E244E075BB220",
                            @"SOFTWARE\Classes\Installer\Products\545A5ED1A657EEC4B9CF3B5A40407DAB",
                            @"SOFTWARE\Classes\Installer\Products\188C81FD9080EEA4DA8EEF7D30884281",
                            @"SOFTWARE\Classes\Installer\Products\7AA7171142FF5684D9695F343EC65048",
                            @"SOFTWARE\Classes\Installer\Products\777AE5AAE3254574B99101B953D6EA32",
                            @"SOFTWARE\Classes\Installer\Products\D87D38F5465070E3FA3DDD9005693B0C",
                            @"SOFTWARE\Classes\Installer\Products\4317D712144F49B3A8BA3671C529829A"
                        };
                        foreach (string key in sharedInstallerProductKeys)
                            DeleteRegistryKey(RegistryHive.LocalMachine, key);
                        // 删除共享组件相关目录（2025）
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk CER");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\CER");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");
                        // The ODIS registry key is removed between the machine-wide folders above
                        // and the per-user folders below.
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        // Reuses userLocalPath from the settings stage. It was read before the
                        // flag check, so it is already available in this optional stage.
                        DeleteDirectory(Path.Combine(userLocalPath ?? "", @"Autodesk\ODIS"));
                        DeleteDirectory(Path.Combine(userLocalPath ?? "", @"Autodesk\CER"));
                        // The licensing service is stopped and its agent killed only here, just
                        // before its two folders are deleted, not together with the other services
                        // at the start of the stage.
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                        // This line is written only when every step above has completed; an
                        // exception jumps to the catch, and this success line is not logged.
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 已清理 2025 共享组件", DateTime.Now));
                    }
                    catch (Exception ex)
                    {
                        // Only the exception message is logged. The stack trace and the step that
                        // failed are not recorded, and the remaining shared steps are skipped.
                        if (logMessage != null)
                            logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, ex.Message));
                    }
                }

                // Reached after a full run, after a caught shared-component failure, or straight
                // from 80 when the flag is off.
                if (updateProgress != null)
                    updateProgress(100);
            }
            catch (Exception ex)
            {
                // Uses the same timestamped format as the inner catch but names the whole release,
                // so the log shows whether the failure came from a main stage or from the
                // shared-component stage.
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 清理 Navisworks 2025 异常：{1}", DateTime.Now, ex.Message));
                // Progress is forced to 100 so that a failed run ends the caller's progress
                // display the same way as a successful one.
                if (updateProgress != null)
                    updateProgress(100);
            }
        }
        #endregion
    }
}
