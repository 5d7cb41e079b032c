/*
 * Removes what a Maya 2020 installation leaves behind, and some related Autodesk components, in
 * one fixed sequence of steps. It reads paths from the registry, deletes the install folder, stops
 * a service and processes, then deletes directories, shortcuts and registry keys. Each group of
 * steps ends with an optional log line stamped HH:mm:ss and a progress report that climbs from 20
 * to 90. Paths looked up early feed later deletions, so each lookup must stay ahead of the
 * deletion of the key it reads. Licensing and sign-in components are removed only when the caller
 * asks for shared components.
 */
using System;
using System.IO;
using System.ServiceProcess;
using Microsoft.Win32;

namespace Norreren
{
    public partial class MayaCleaner : ICleaner
    {
        /// <summary>
        /// Runs the whole cleanup for one release, part of the partial MayaCleaner class. Either
        /// callback may be null, and every use checks for that first. cleanSharedComponents decides
        /// whether the final block runs. The method returns nothing and reports no result; the
        /// progress it reports never goes above 90.
        /// </summary>
        private void CleanMaya2020(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The install location comes from a value under the LocalMachine hive and may be null.
            // The logger is passed in, so the lookup helper can report its own problems.
            string installPath = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2020\Setup\InstallPath", "MAYA_INSTALL_LOCATION", logMessage);
            // With a null lookup the log shows the "not found" text instead of an empty path.
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installPath ?? "未找到"}");
            
            // Deletion is skipped when the value is empty or when IsRootDirectory says it names a
            // root. A value such as "C:\" therefore never reaches DeleteDirectory.
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                // This runs before any service or process is stopped, so files held open by
                // running Autodesk programs may still be in use at this point.
                DeleteDirectory(installPath);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 已删除安装目录：{installPath}");
            }
            else
            {
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除");
            }

            // Progress values are fixed checkpoints (20, 30, 40, 45, 50, 55, 60, 70, 80, 85, 90),
            // not a measure of work done. Reordering steps means renumbering these.
            if (updateProgress != null)
                updateProgress(20);

            // The service is stopped by name before any process is killed. KillProcess on
            // AdAppMgrSvc.exe then targets the same executable again in case it is still running.
            StopService("AdAppMgrSvc");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 3. 已停止相关服务");

            if (updateProgress != null)
                updateProgress(30);

            // The three processes are killed before their directories are deleted further down, so
            // their files are no longer held open by those processes.
            KillProcess("AutodeskDesktopApp.exe");
            KillProcess("AdAppMgrSvc.exe");
            KillProcess("GenuineService.exe");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 4. 已终止相关进程");

            if (updateProgress != null)
                updateProgress(40);

            // Both per-user folders come from the Explorer "Shell Folders" key in CurrentUser.
            // They reflect the account the cleaner runs under, not any other user profile. Either
            // may be null.
            string appData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            string localAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 5. 已获取系统路径变量");

            // Machine-wide paths here and below are fixed to drive C:, whatever drive Windows is
            // actually on.
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 6. 已删除Autodesk Desktop App目录");
            
            // With a null Local AppData value, Path.Combine("", ...) returns just the relative
            // part. The file system would then resolve that against the process's current
            // directory. The same ?? "" pattern recurs for every appData and localAppData path
            // below.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Programs\Autodesk\Genuine Service"));
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 7. 已删除Genuine Service目录");

            if (updateProgress != null)
                updateProgress(45);

            // Start menu folders under ProgramData are the all-users entries. The Arnold folder on
            // the next lines comes from the current user's roaming AppData.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Maya 2020");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Backburner");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Allegorithmic");
            // This is the only start-menu entry taken from the per-user profile.
            DeleteDirectory(Path.Combine(appData ?? "", @"Microsoft\Windows\Start Menu\Programs\Arnold for Maya 2020"));
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 8. 已清理开始菜单相关信息");

            if (updateProgress != null)
                updateProgress(50);

            // Both English and localized shortcut names are deleted, because the shortcut may
            // exist under either name. Each path is removed on its own, whichever of them exist.
            DeleteFile(@"C:\Users\Public\Desktop\Maya 2020.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2020.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
            DeleteFile(Path.Combine(appData ?? "", @"Microsoft\Internet Explorer\Quick Launch\Maya 2020.lnk"));
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 9. 已清理桌面软件关联图标");

            if (updateProgress != null)
                updateProgress(55);

            // These 14 Installer\Products key names reappear, in the same order, under the
            // S-1-5-18 UserData\Products path further down. Adding or removing one here means
            // doing the same there.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\761D121925A7BF34CA4123C3CBC73B05");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\9788DAB0C6A2CD348BCBF98EDA087CB5");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2519AE55D717A064AA41607CB672BF48");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\66BB4A29544529E4BAAFD99CEEF75B95");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\77F28FF7A33D1DF439F360CE0B029297");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\018E103C07D4FD0429CF401F317E87FA");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\320B3EB37CE264E48ADD69DE7453248C");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\3BACAA821FD42A74494C6500F6E66831");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7C21A7E0C7F087B439927D593B2A5927");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\839750FD114BA144D81868DDD7FB8BF3");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F8AFC87FEB8FFE9439221A26E23C6898");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2E641EC53C94D564F80A5EC99B082A15");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5074100E2C800064394B5981B4569CC4");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\6FCFFBE0279F04D468F36E375B3C2863");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 已清理主程序注册表关联信息");

            if (updateProgress != null)
                updateProgress(60);

            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2020");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            // These five UPI2 GUIDs each also appear as an Uninstall key below. A change to one
            // list usually needs the matching change in the other.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{9121D167-7A52-43FB-AC14-323CBC7CB350}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7FF82F77-D33A-4FD1-933F-06ECB0202979}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{28AACAB3-4DF1-47A2-94C4-56006F6E8613}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{DF057938-B411-441A-8D81-86DD7DBFB83F}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0EBFFCF6-F972-4D40-863F-E673B5C38236}");
            // The per-user Maya settings key in CurrentUser, removed for the running account only.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya2020");
            // An empty value name reads the key's default value. The result is the folder deleted
            // at step 12.
            string mtoaPath = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\MtoA2020", "", logMessage);
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\MtoA2020");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MtoA2020");
            // Entries under the Uninstall key are what the system's installed-programs list shows.
            // Removing them hides the products there even where files remain.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0BAD8879-2A6C-43DC-B8BC-9FE8AD80C75B}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{47209805-a05c-4af2-b34b-459745022023}_is1");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5320B971-D86B-442A-80A9-779EBF3516B8}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9121D167-7A52-43FB-AC14-323CBC7CB350}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{55EA9152-717D-460A-AA14-06C76B27FB84}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7FF82F77-D33A-4FD1-933F-06ECB0202979}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{92A4BB66-5445-4E92-ABFA-9DC9EE7FB559}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E63648E7-BD88-4137-AED6-156E77E79DD3}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28AACAB3-4DF1-47A2-94C4-56006F6E8613}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{3BE3B023-2EC7-4E46-A8DD-96ED473542C8}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{853EB643-B759-4014-94D0-D47DC275C384}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C301E810-4D70-40DF-92FC-04F113E778AF}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0E7A12C7-0F7C-4B78-9329-D795B3A29572}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{8FE55D39-5671-4FBA-A988-3961EB44D9D7}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DF057938-B411-441A-8D81-86DD7DBFB83F}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F78CFA8F-F8BE-49EF-9322-A1622EC38689}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0EBFFCF6-F972-4D40-863F-E673B5C38236}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5CE146E2-49C3-465D-8FA0-E59CB980A251}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C2F98634-0139-4EB2-B26C-821D090559CC}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E0014705-08C2-4600-93B4-95184B65C94C}");
            // The four Rokoko Motion Library entries differ only in their version suffix. Any
            // version not in this list is left alone.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Rokoko Motion Library 1.1.3");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Rokoko Motion Library 1.1.2");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Rokoko Motion Library 1.1.0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Rokoko Motion Library 1.0.0");
            // WOW6432Node is the 32-bit registry view on 64-bit Windows. Keys written by 32-bit
            // installers live there, not under the plain SOFTWARE path.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{BF7A2FE6-C943-4C1E-A2CA-729AD1474E9B}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{54A00624-3EF9-49A2-92A9-7244EADD0212}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Autodesk Application Manager");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\UPI2\{082F51CE-D023-4939-AAF9-8869A6F64686}");
            // S-1-5-18 is the LocalSystem account. Installer data for per-machine installs is kept
            // under this SID, which is why these keys match the Products keys above.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\761D121925A7BF34CA4123C3CBC73B05");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9788DAB0C6A2CD348BCBF98EDA087CB5");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2519AE55D717A064AA41607CB672BF48");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\66BB4A29544529E4BAAFD99CEEF75B95");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\77F28FF7A33D1DF439F360CE0B029297");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\018E103C07D4FD0429CF401F317E87FA");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\320B3EB37CE264E48ADD69DE7453248C");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\3BACAA821FD42A74494C6500F6E66831");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7C21A7E0C7F087B439927D593B2A5927");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\839750FD114BA144D81868DDD7FB8BF3");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F8AFC87FEB8FFE9439221A26E23C6898");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2E641EC53C94D564F80A5EC99B082A15");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5074100E2C800064394B5981B4569CC4");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\6FCFFBE0279F04D468F36E375B3C2863");
            // HKEY_USERS\.DEFAULT is the default profile hive, a different location from the
            // Installer\Products keys cleared under LocalMachine.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.Users, @".DEFAULT\SOFTWARE\Microsoft\Installer\Products\6EF2A7FB349CE1C42AAC27A91D74E4B9");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.Users, @".DEFAULT\SOFTWARE\Microsoft\Installer\Products\42600A459FE32A94299A2744AEDD2021");
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 10. 已清理软件安装位置注册表信息");

            if (updateProgress != null)
                updateProgress(70);

            // Per-user configuration folders are built from the roaming and local AppData paths
            // read at step 5. These are cleaned for the current account only.
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\MAYA\2020"));
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Desktop App"));
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Genuine Autodesk Service"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Autodesk Desktop App"));
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 11. 已清理软件用户配置信息文件");

            if (updateProgress != null)
                updateProgress(80);

            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\MAYA-2020");
            DeleteDirectory(@"C:\Program Files\Autodesk\Bifrost\Maya2020");
            DeleteDirectory(@"C:\Program Files\Allegorithmic\Substance in Maya\2020");
            DeleteDirectory(@"C:\Program Files\Rokoko Motion Library\Maya\2020");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            // The metadata folder and Install.db share the ODIS directory, but only these two
            // entries are removed, not ODIS itself.
            DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS\metadata");
            DeleteFile(@"C:\ProgramData\Autodesk\ODIS\Install.db");
            DeleteDirectory(mtoaPath);
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 12. 已清理程序数据残留文件");

            if (updateProgress != null)
                updateProgress(85);

            // This repeats the Genuine Service deletion from step 7 with the same path, after all
            // the other cleanup has run.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Programs\Autodesk\Genuine Service"));
            if (logMessage != null)
                logMessage($"[{DateTime.Now:HH:mm:ss}] 13. 再次清理AGS相关目录");

            // Everything in this block affects components other Autodesk products may also use. It
            // runs only when the caller passes true.
            if (cleanSharedComponents)
            {
                // The same pairing holds here as in the main lists: the Installer\Products name
                // matches the S-1-5-18 UserData key two lines later, and the UPI2 GUID matches the
                // Uninstall key.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F90A6D349C6CA6246815E98F99B0A056");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{43D6A09F-C6C9-426A-8651-9EF8990B0A65}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk AdSSO");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{43D6A09F-C6C9-426A-8651-9EF8990B0A65}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\F90A6D349C6CA6246815E98F99B0A056");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdSSO");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk AdSSO");
                // The licensing service is stopped and its agent process killed before the
                // AdskLicensing directories are deleted. Files locked by a running process
                // generally cannot be deleted on Windows.
                StopService("AdskLicensingService");
                KillProcess("AdskLicensingAgent.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                // The remaining shared-component work is handed to CleanSharedComponents, which
                // receives only the logger and not the progress callback.
                CleanSharedComponents(logMessage);
                if (logMessage != null)
                    logMessage($"[{DateTime.Now:HH:mm:ss}] 14. 已清理共享组件");
            }

            // The last report is 90, whether or not the shared-component block ran.
            if (updateProgress != null)
                updateProgress(90);
        }
    }
}
