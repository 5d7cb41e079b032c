/*
 * Removes an installed 2025 release of the application and its leftovers from Windows in a fixed
 * series of numbered stages, each announced through the log callback. It reads the install folder
 * from the machine registry and deletes it, then removes shortcuts, installer and uninstall
 * registry entries, per-user settings and program-data residue. When cleanSharedComponents is set,
 * it also stops shared services, kills their processes and deletes their files and keys. The
 * method only sequences helpers of the partial class (registry reads, directory, file and key
 * deletion, service and process control). Both callbacks are optional, and every call to them is
 * guarded against null.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.ServiceProcess;

namespace Norreren
{
    public partial class MayaCleaner : ICleaner
    {
        /// <summary>
        /// Runs every stage in order with no early return, so a stage whose target is absent still
        /// lets the later stages run. Whether a failed deletion throws or is swallowed depends on
        /// the helpers, not on this method. The progress values it passes are 20, 20, 10, 20 and
        /// 20, which sum to 90; how they are applied is up to the updateProgress implementation.
        /// </summary>
        private void CleanMaya2025(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The install path comes from the machine hive, so a missing key or value leaves
            // mayaInstallDir null or empty and only the folder deletion in stage 2 is skipped.
            string mayaInstallDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2025\Setup\InstallPath", "MAYA_INSTALL_LOCATION", logMessage);
            // A null path is logged as the "not found" text rather than as an empty string, so the
            // log line always shows something after the colon.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, mayaInstallDir ?? "未找到"));
            if (updateProgress != null) updateProgress(20);

            // Both an empty path and a root path fall through to the same skip message, so the log
            // does not say which case occurred.
            if (!string.IsNullOrEmpty(mayaInstallDir))
            {
                // Guards against handing a drive root to DeleteDirectory. A corrupted or
                // hand-edited registry value that IsRootDirectory classifies as a root therefore
                // deletes nothing.
                if (!IsRootDirectory(mayaInstallDir))
                {
                    DeleteDirectory(mayaInstallDir);
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除安装目录：{1}", DateTime.Now, mayaInstallDir));
                }
                else
                {
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
                }
            }
            else
            {
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            }
            // This 20 is reported whether or not the folder was deleted, so progress advances the
            // same way on a machine with no install path.
            if (updateProgress != null) updateProgress(20);

            // These Start Menu paths are literal and rooted at C:, so they match only when
            // ProgramData lives on that drive. Unlike the install folder, nothing here is read
            // from the registry.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Maya 2025");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Allegorithmic");

            // The per-user roaming folder is read from the Explorer Shell Folders key of the
            // current user's hive rather than built from an environment variable. If the value is
            // absent, the two deletions that depend on it below are skipped.
            string appDataRoaming = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            if (!string.IsNullOrEmpty(appDataRoaming))
            {
                DeleteDirectory(Path.Combine(appDataRoaming, @"Microsoft\Windows\Start Menu\Programs\Arnold for Maya 2025"));
            }
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));

            // The public desktop shortcut is tried under two names, because either may be present;
            // deleting a name that does not exist is left to DeleteFile to handle.
            DeleteFile(@"C:\Users\Public\Desktop\Maya 2025.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2025.lnk");
            if (!string.IsNullOrEmpty(appDataRoaming))
            {
                // The Quick Launch shortcut lives under the same roaming folder read earlier, so
                // it shares the same empty-path guard.
                DeleteFile(Path.Combine(appDataRoaming, @"Microsoft\Internet Explorer\Quick Launch\Maya 2025.lnk"));
            }
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            // Stage 4 reports only 10, the smallest progress step in the method.
            if (updateProgress != null) updateProgress(10);

            // These entries sit under the Windows Installer product registration key of the
            // machine hive. Each name is a fixed identifier with no lookup, so a product
            // registered under a different identifier is not touched.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\8B8FA25C0A23C254A848EF0F11BF499B");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4DFD873260288454E8FF08522CF016CA");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\40D520BB831913B43889BBCFB0C00DB7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4A8138A9DBB68724C9EC38046CDA842D");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\4A1D0620BB53D5A4180FAB8C794D53F4");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\90F1AFFE8F0B4A749AE251E3428F325D");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5B349A810F97BA7438C611BA0E92F300");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C613BD96AF08F3041A72E318CA68AD2B");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C519FC8C8E7CE4D40BDE93CCCA3B9648");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\A5BBA11F8EC3620458979A96BAA54002");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FAE20374DD4E1424280C29105D61B5F0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\DBA19438766D49245906E87217EE70FB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D138DA5493BC68247BC5A27FB7806563");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\648BF78215ADE4B4CA9B4739870B0B35");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\B038D2D45CD062D44BBDB882A48B749D");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\C00F3DA779CB91F42B0E799820A3A0CF");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\04B11370608C4144E8CDD0C815787341");

            // Removes two differently spelled version keys. The key read in step 1 lives under the
            // first of them, so after this line the install path can no longer be recovered from
            // the registry.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2025");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya2025");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{1272D092-B7CB-46CC-8C55-E9A066946B2A}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E6D2186C-088E-4972-BBD4-C72BEB9F0126}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{27230C62-4474-47CB-BC18-724161987A2E}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B8C73CBD-A79A-45EB-B91B-2E66B076B925}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{C356FE3A-B136-4AB0-91BB-0FC24F136A13}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{7BFA914B-438D-47B1-BA43-139C5C37F94C}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5752D348-EB45-4BF3-9682-1D13270DB864}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5CD13118-3613-47FA-B0C9-47DC1B8BC5F0}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{9621118F-7708-4AAE-B211-E01555F3754F}");
            
            // Per-user settings key in the current user's hive; other user profiles on the machine
            // are not visited.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya-2025");
            
            // The MtoA folder path has to be read before the key holding it is removed two
            // statements later; swapping that order would lose the path and leave the folder
            // behind.
            string mtoaDir = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\MtoA2025", "", logMessage);
            if (!string.IsNullOrEmpty(mtoaDir))
            {
                // Unlike the main install folder, this path is not checked with IsRootDirectory
                // before deletion.
                DeleteDirectory(mtoaDir);
            }
            // Both the settings key and the per-user uninstall entry for the plug-in are removed,
            // so it also disappears from the current user's installed-programs list.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\MtoA2025");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MtoA2025");

            // Machine-wide uninstall entries, each keyed by a fixed braced identifier. Removing
            // them takes the products off the installed-programs list even if their files remain
            // elsewhere.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C52AF8B8-32A0-452C-8A84-FEF011FB94B9}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{2378DFD4-8206-4548-8EFF-8025C20F61AC}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0260D1A4-35BB-4A5D-81F0-BAC897D4354F}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{45AD831D-CB39-4286-B75C-2AF77B085636}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D8A99884-F55E-36BC-8266-622837064B06}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BF7C74CA-489E-3007-AD30-4EA0C970332E}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C8CF915C-C7E8-4D4E-B0ED-39CCACB36984}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{362B397E-25E9-3A9B-AF10-B1273B2D9517}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F11ABB5A-3CE8-4026-8579-A969AB5A0420}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{EFFA1F09-B0F8-47A4-A92E-153E24F823D5}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{18A943B5-79F0-47AB-836C-11ABE0293F00}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{69DB316C-80FA-403F-A127-3E81AC86DAB2}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{47302EAF-E4DD-4241-82C0-9201D5165B0F}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{83491ABD-D667-4294-9560-8E2771EE07BF}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{BB025D04-9138-4B31-8398-BBFC0B0CD07B}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{287FB846-DA51-4B4E-ACB9-749378B0B053}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{4D2D830B-0DC5-4D26-B4DB-8B284AB847D9}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7AD3F00C-BC97-4F19-B2E0-9789023A0AFC}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9492D878-1D29-3499-A4DA-0B73819C7DA9}");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9A8318A4-6BBD-4278-9CCE-8340C6AD48D2}");
            // These two names carry a _is1 suffix rather than a bare identifier, so they are
            // matched by the full literal key name.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{e2dfd9b3-4f98-4696-a524-97b7ab092406}_is1");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9d259671-17ac-47ba-950d-978356191776}_is1");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{07311B40-C806-4414-8EDC-0D8C51873714}");
            
            // This is the only key in the method addressed through the WOW6432Node branch. All
            // other machine keys use the plain SOFTWARE path, and how that path is mapped for a
            // 32-bit or 64-bit view is decided inside DeleteRegistryKey.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Autodesk Application Manager");
            // Installer user data filed under S-1-5-18, the LocalSystem SID. The product names
            // repeat those removed from Classes\Installer\Products above, so both registrations of
            // each product are cleared.
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FAE20374DD4E1424280C29105D61B5F0");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\A5BBA11F8EC3620458979A96BAA54002");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\8B8FA25C0A23C254A848EF0F11BF499B");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4DFD873260288454E8FF08522CF016CA");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\40D520BB831913B43889BBCFB0C00DB7");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C519FC8C8E7CE4D40BDE93CCCA3B9648");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DBA19438766D49245906E87217EE70FB");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4A8138A9DBB68724C9EC38046CDA842D");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\648BF78215ADE4B4CA9B4739870B0B35");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\B038D2D45CD062D44BBDB882A48B749D");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C00F3DA779CB91F42B0E799820A3A0CF");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\04B11370608C4144E8CDD0C815787341");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\4A1D0620BB53D5A4180FAB8C794D53F4");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\90F1AFFE8F0B4A749AE251E3428F325D");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5B349A810F97BA7438C611BA0E92F300");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C613BD96AF08F3041A72E318CA68AD2B");
            DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D138DA5493BC68247BC5A27FB7806563");
            // Stage 5 is logged once after all the registry deletions, so a failure on any single
            // key does not show up in the log here.
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理软件安装位置注册表信息", DateTime.Now));

            // Stage 5 gets a full 20 of progress, the same as the stage that deleted the install
            // folder.
            if (updateProgress != null) updateProgress(20);

            // Reads the local (non-roaming) application data folder from the same Shell Folders
            // key used for the roaming path; an empty result skips only the settings folder
            // deletion.
            string localAppData = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            if (!string.IsNullOrEmpty(localAppData))
            {
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Maya-2025"));
            }
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理软件用户配置信息文件", DateTime.Now));

            // Literal C: paths for uninstaller data and version-specific add-on folders. Each
            // names a 2025 subfolder, so the add-on folders for other versions beside it are left
            // in place.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Maya 2025");
            DeleteDirectory(@"C:\Program Files\Autodesk\Bifrost\Maya2025");
            DeleteDirectory(@"C:\Program Files\Autodesk\LookdevX\Maya\2025");
            DeleteDirectory(@"C:\Program Files\Autodesk\MayaUSD\Maya2025");
            DeleteDirectory(@"C:\Program Files\Allegorithmic\Adobe Substance 3D for Maya\2025");
            // Only the metadata folder and the Install.db file of this shared data folder are
            // removed unconditionally; the whole folder is deleted only in stage 8, when shared
            // components are requested.
            DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS\metadata");
            DeleteFile(@"C:\ProgramData\Autodesk\ODIS\Install.db");
            if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理程序数据残留文件", DateTime.Now));

            // Shared components may serve other installed versions, so this block runs only on
            // request. When the flag is false, stage 8 is neither performed nor logged.
            if (cleanSharedComponents)
            {
                // The service is stopped and its processes are killed before their files and keys
                // are deleted, because a running executable keeps its files locked and
                // DeleteDirectory would not be able to remove them.
                StopService("Autodesk Access Service Host");
                KillProcess("AdskAccessCore.exe");
                KillProcess("AdskAccessUIHost.exe");
                KillProcess("ADPClientService.exe");
                KillProcess("AdskAccessServiceHost.exe");
                KillProcess("AdskAccessService.exe");
                KillProcess("AdskIdentityManager.exe");
                // Registry entries for the shared components are cleared alongside their folders,
                // so the uninstall list does not keep entries whose files are gone.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                // Removes the program folders of the shared components and the whole shared data
                // folder. The Start Menu folder at the end of this group was already targeted in
                // stage 3, so here it is normally already gone.
                DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                // Stages 7 and 8 delete the shared data folder, and this key removes its registry
                // side as well.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                
                // Same stop-then-kill-then-delete order as above, applied to the licensing service
                // and its agent before its two folders are removed.
                StopService("AdskLicensingService");
                KillProcess("AdskLicensingAgent.exe");
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                // Logged only inside the flag branch, so a run without shared cleanup ends its log
                // at stage 7.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理共享组件", DateTime.Now));
            }

            // Reported whether or not shared components were cleaned, so the totals passed match
            // on both paths.
            if (updateProgress != null) updateProgress(20);
        }
    }
}
