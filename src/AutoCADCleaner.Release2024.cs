/*
 * Removes the leftovers of an AutoCAD 2024 install by running a fixed sequence of helper calls
 * from the partial AutoCADCleaner class: stopping services, ending processes, and deleting
 * registry keys, directories and files. When cleanSharedComponents is true, a first block clears
 * the Access, Identity Manager and licensing components inside its own try/catch. The numbered
 * steps 1 to 9 then run with no catch of their own. Progress goes out through updateProgress and
 * each step writes a timestamped line through logMessage; either delegate may be null. The install
 * path is read in step 1 because step 7 deletes the registry key that holds it.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD清理器 - 专门用于清理AutoCAD相关注册表和文件
    /// </summary>
    public partial class AutoCADCleaner : ICleaner
    {
        /// <summary>
        /// Runs on the caller's thread and returns nothing, so the log lines are the only record of
        /// what happened. Progress values are absolute percentages, not increments. A caller sees
        /// 15, 25, 35 and so on up to 95 when shared components are cleaned, and starts at 25
        /// otherwise. The method never reports 100, which leaves the final value to whoever calls
        /// it.
        /// </summary>
        private void CleanAutoCAD2024(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 根据设置决定是否清理共享组件
            if (cleanSharedComponents)
            {
                // Every log call in this method is guarded by a null check and prefixed with the
                // current local time formatted as HH:mm:ss, e.g. [14:05:09].
                if (logMessage != null)
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 开始清理2024版本共享组件", DateTime.Now));
                
                // The try covers only the shared-component block. If any helper here throws, the
                // remaining shared steps are skipped and the message is logged. The method then
                // reports 15 and carries on to step 1 as usual.
                try
                {
                    // 停止服务和杀进程
                    StopService("Autodesk Access Service Host");
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已停止Autodesk Access Service Host服务", DateTime.Now));
                    
                    // Processes are ended after the service stop and before the registry and
                    // directory deletions below. Windows will not delete files that a running
                    // process holds open, so killing them first keeps the AdODIS and
                    // AdskIdentityManager folders from being locked.
                    KillProcess("AdskAccessCore.exe");
                    KillProcess("AdskAccessUIHost.exe");
                    KillProcess("ADPClientService.exe");
                    KillProcess("AdskAccessServiceHost.exe");
                    KillProcess("AdskAccessService.exe");
                    KillProcess("AdskIdentityManager.exe");
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已结束相关进程", DateTime.Now));
                    
                    // 删除注册表
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                    // Both the Autodesk-side registration and the Windows Uninstall entries are
                    // removed. The Uninstall key is where Windows builds its installed-programs
                    // list from.
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理Autodesk Access/Identity Manager注册表", DateTime.Now));
                    
                    // 删除目录
                    DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                    DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已删除Access相关目录", DateTime.Now));
                    
                    // 停止服务和杀进程
                    StopService("AdskLicensingService");
                    KillProcess("AdskLicensingAgent.exe");
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已停止许可服务并结束相关进程", DateTime.Now));
                    
                    // 删除注册表
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Licensing");
                    DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7B66591E-A260-34D2-B2AD-8FDC4EA76CE8}");
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已清理Autodesk许可服务注册表", DateTime.Now));
                    
                    // 删除目录
                    DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                    // Licensing files sit both under the shared files of Program Files (x86) and
                    // under ProgramData, so both locations are removed.
                    DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 已删除许可服务目录", DateTime.Now));
                }
                catch (Exception ex)
                {
                    if (logMessage != null)
                        logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 2024共享组件清理异常：{1}", DateTime.Now, ex.Message));
                }
                
                // Reported only when shared components were cleaned; without them, the first
                // progress value the caller sees is 25.
                if (updateProgress != null)
                    updateProgress.Invoke(15);
            }
            
            // 1. 读取注册表安装目录
            string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.3\ACAD-7101:804", "AcadLocation", logMessage);
            // A missing value is logged as 已清理 instead of an empty path, since an earlier run
            // would already have removed the key.
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installDir ?? "已清理"));
            
            // 2. 删除软件安装目录
            if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
            {
                // Deletion is guarded by both an emptiness check and IsRootDirectory. A value read
                // from the registry that IsRootDirectory reports as a root, such as a bare drive,
                // is not passed to DeleteDirectory.
                DeleteDirectory(installDir);
                if (logMessage != null)
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, installDir));
            }
            else
            {
                // A missing value and a root path end up in this same log line, so the log does
                // not tell the two cases apart.
                if (logMessage != null)
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress.Invoke(25);
            
            // 3. 杀进程并删除开始菜单
            KillProcess("AcQMod.exe");
            // These background processes are ended whether or not shared components were cleaned,
            // before any further files are deleted.
            KillProcess("cer_service.exe");
            KillProcess("GenuineService.exe");
            KillProcess("AcEventSync.exe");
            // This Start menu folder is under ProgramData, the all-users location, so the entry
            // disappears for every account, not only the current one.
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD 2024 - 简体中文 (Simplified Chinese)");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
            
            // 4. 删除桌面快捷方式
            if (updateProgress != null)
                updateProgress.Invoke(35);
            
            // Both shortcut names are tried because the public desktop may carry either one. No
            // existence check is done here; a missing file is left to DeleteFile.
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2024 - 简体中文 (Simplified Chinese).lnk");
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD 2024.lnk");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
            
            // 5. 删除文件关联
            if (updateProgress != null)
                updateProgress.Invoke(45);
            
            // File-association keys are removed from HKEY_CLASSES_ROOT by exact name. A name that
            // differs from what the installer wrote is simply not found.
            DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.7101.804");
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.24");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));
            
            // 6. 删除主程序注册表
            if (updateProgress != null)
                updateProgress.Invoke(55);
            
            // These are Windows Installer's per-machine product registrations. The same six codes
            // appear again in step 7 under UserData\S-1-5-18\Products, so a code added or dropped
            // here should be changed there too.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\15546C8F628A58146999AF3C67167ABE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\37BAFE4CA89D67633A8F41F27CE8E03F");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\92C8B214CB1F19730AAB94A0050277AF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101700001320FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82101740801220FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
            
            // 7. 删除其他注册表
            if (updateProgress != null)
                updateProgress.Invoke(65);
            
            // Fourteen UPI2 subkeys are removed one by one by exact GUID. The UPI2 parent key
            // itself stays, so entries for other products under it survive.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{0525B362-BD2C-4C5A-860C-E808156E89E1}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{1A01B04D-079B-3767-8689-D3299ACA21C0}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{26351FFB-6EAC-375F-9AC3-1EBBDBEE9336}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{5752D348-EB45-4BF3-9682-1D13270DB864}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{928A7A5B-2EF5-4011-9135-4B357F2E9323}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{9B9FD18B-898E-39FB-B5EF-4644740FC314}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{B3CA6FA7-3041-3390-AEB3-18F9FB78DBFE}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{C75B72D9-C148-4F00-9FD7-3EA311EF5D24}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{D3760687-233A-3F71-B822-1689E819AEDB}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{DBA3CDDA-69E7-3874-A725-567354E78B94}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E7D54E4A-B94E-4291-AC94-90A4FB001F92}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E9DA81DE-F1CC-3690-81BA-F3712B2DAE2D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{EA11E008-B335-4878-A2DA-541EA8CC864B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{ECAABD9F-3FE7-38D7-A744-8A6E2ADDD1D3}");
            // R24.3 is deleted from HKLM, from HKCU, and from the AppDataLow copy under HKCU. The
            // HKCU deletions affect only the account that runs this method.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.3");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD Activity Insights");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R24.3");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R24.3");
            
            // Uninstall keys
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}");
            // Each Uninstall entry is deleted by exact GUID, with no check beforehand for whether
            // the key exists.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7101-0000-3102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7101-0804-2102-CF3F3A09B77D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{412B8C29-F1BC-3791-A0BA-490A502077FA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AC9D2EAD-0DA0-4E0B-8672-546F5B1E6E73}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C4EFAB73-D98A-3676-A3F8-142FC78E0EF3}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E03EC70C-079C-4B5D-86D1-75759A46ED71}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F8C64551-A826-4185-9699-FAC37661A7EB}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{C0D3A90A-5925-3283-B826-68A4EAF3698A}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{32314A55-56AA-3B2F-B9D2-229B3214F92D}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D62D9115-C2FD-3E2B-AD77-A324AA83EC4B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{D409989E-53E1-39D0-904B-5C088BB7E73C}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{50E12831-B0C9-3D05-9590-63BDA0D2C441}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{691D97E4-E4BE-35AD-9CCA-FACECF84EC88}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{FEA0DFBD-41CE-3E65-9827-C50D79F3631A}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1A186AC3-D9AD-3177-A599-CB91E1D89B6B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AB676C73-2B2B-35F4-906C-BAE81EF19D16}");
            // The last two entries use WOW6432Node, the registry view where 32-bit installers
            // write their Uninstall keys.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{00A2237F-C1A4-4498-8B21-24CA66D8C756}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8ECA94E8-BB0D-4E0C-AD18-817EA930E700}");
            
            // Installer products
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101700001320FCF3A3907BD7");
            // S-1-5-18 is the LocalSystem SID, under which Windows Installer records per-machine
            // installs. These are the same six codes as in step 6.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82101740801220FCF3A3907BD7");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\92C8B214CB1F19730AAB94A0050277AF");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\15546C8F628A58146999AF3C67167ABE");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\37BAFE4CA89D67633A8F41F27CE8E03F");
            
            // Four product codes are also registered per user. They are removed under the current
            // user's SID in UserData, and again from that user's HKCU Installer Products and
            // Features. Other accounts that installed them keep their entries.
            string currentSid = GetCurrentUserSid();
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentSid}\Products\8E49ACE8D0BBC0E4DA8118E79A037E00");
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentSid}\Products\C07CE30EC970D5B4681D5757A964DE17");
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentSid}\Products\DAE2D9CA0AD0B0E4682745F6B5E1E637");
            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\{currentSid}\Products\F7322A004A1C8944B81242AC668D7C65");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\8E49ACE8D0BBC0E4DA8118E79A037E00");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\C07CE30EC970D5B4681D5757A964DE17");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\DAE2D9CA0AD0B0E4682745F6B5E1E637");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\F7322A004A1C8944B81242AC668D7C65");
            // Features keys are deleted alongside Products for the same four codes, so a code
            // added to one of the three lists belongs in all of them.
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\8E49ACE8D0BBC0E4DA8118E79A037E00");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\C07CE30EC970D5B4681D5757A964DE17");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\DAE2D9CA0AD0B0E4682745F6B5E1E637");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\F7322A004A1C8944B81242AC668D7C65");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
            
            // 8. 删除用户配置文件
            if (updateProgress != null)
                updateProgress.Invoke(75);
            
            // The AppData roots are read from the current user's Shell Folders key rather than
            // from environment variables. They therefore point to the profile of the account this
            // method runs as.
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, 
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, 
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            
            // Each root is checked on its own; if one value is missing, only its group of
            // deletions is skipped.
            if (!string.IsNullOrEmpty(localAppData))
            {
                // Path.Combine joins the relative subpath to the root. For example,
                // C:\Users\x\AppData\Local plus Autodesk\AutoCAD 2024 gives
                // C:\Users\x\AppData\Local\Autodesk\AutoCAD 2024.
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\AutoCAD 2024"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\AutoCAD-OpenInDesktop"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Genuine Autodesk Service"));
                // Only the two AutoCAD 2024 folders under ODIS are removed; the ODIS parent and
                // any other product folders under it stay.
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\ODIS\AutoCAD_2024"));
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\ODIS\AutoCAD_2024_-_简体中文_Simplified_Chinese"));
            }
            
            if (!string.IsNullOrEmpty(appData))
            {
                // Roaming data gets its own pair of deletions: the release's profile folder and
                // its 2024 folder under ADPSDK\ACD.
                DeleteDirectory(Path.Combine(appData, @"Autodesk\AutoCAD 2024"));
                DeleteDirectory(Path.Combine(appData, @"Autodesk\ADPSDK\ACD\2024"));
            }
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
            
            // 9. 删除程序数据文件
            if (updateProgress != null)
                updateProgress.Invoke(85);
            
            // Ended here whatever cleanSharedComponents was, so that it runs no longer while the
            // ProgramData and Program Files folders below are being deleted.
            KillProcess("AdskLicensingService.exe");
            
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD 2024");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.10");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD 2024 - 简体中文 (Simplified Chinese)");
            // Only the AutoCAD 2024 XML is removed from CADManagerCtrlUtility; the folder and any
            // other files in it stay.
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD 2024.xml");
            DeleteDirectory(@"C:\Program Files\Autodesk\AutoCAD Activity Insights");
            DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
            
            // The last value reported is 95, so completion is left to the caller.
            if (updateProgress != null)
                updateProgress.Invoke(95);
        }
    }
}
