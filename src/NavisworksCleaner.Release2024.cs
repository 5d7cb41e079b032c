/*
 * Removes what a Navisworks Manage 2024 install leaves behind: the install folder, shortcuts,
 * installer and uninstall registry keys, per-user and machine-wide data folders, and, when asked,
 * the shared licensing, identity and ODIS components. One method runs these steps in a fixed order
 * through the class's registry, file, service and process helpers. It reports through two nullable
 * delegates: timestamped log lines, and progress values of 10, 20 up to 80, then 100. The install
 * path must be read before step 4 deletes the registry key that holds it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    public partial class NavisworksCleaner : ICleaner
    {
        /// <summary>
        /// 清理 2024 版本 Navisworks 的注册表、残留文件和共享组件。
        /// </summary>
        private void CleanNavisworks2024(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The outer try makes any exception end the remaining steps at once; the catch logs
            // the message and still sets progress to 100, so a caller waiting for completion
            // always sees the final value.
            try
            {
                // ========================================================
                // 1. 准备工作，显示版本信息
                // ========================================================
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk Navisworks 2024");
                // Progress values are fixed milestones, not measured work; there is no 90, and the
                // jump from 80 to 100 happens whether or not shared components are cleaned.
                updateProgress?.Invoke(10);

                // ========================================================
                // 2. 清理安装目录及开始菜单
                // ========================================================
                string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Manage\21.0\Location", "Path", logMessage);
                // The delete is called even when the lookup gave null or empty; only the log line
                // below is skipped in that case, so the log names a directory only when a path was
                // actually found.
                DeleteDirectory(installDir);
                // Log messages in this method are written after the call returns and do not check
                // whether anything existed, so "deleted" lines also appear on machines where the
                // item was already gone.
                if (!string.IsNullOrEmpty(installDir))
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installDir}");
                updateProgress?.Invoke(20);

                // Start menu and public desktop locations are hard-coded to the C: drive rather
                // than read from the registry like the install path.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Navisworks Manage 2024");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                updateProgress?.Invoke(30);

                // ========================================================
                // 3. 清理桌面快捷方式
                // ========================================================
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2024.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2024 (BIM 360).lnk");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                updateProgress?.Invoke(40);

                // ========================================================
                // 4. 清理注册表核心项
                // ========================================================
                string[] productIds = {
                    "13F6CCDC42020094E8B95D267B60796B", "15546C8F628A58146999AF3C67167ABE", "27B3E6AD880342029939549DFFA18D0D",
                    "92C8B214CB1F19730AAB94A0050277AF", "CCAB021A62EB0000D90E7255DCCE4047", "CCAB021A62EB0140D90E7255DCCE4047",
                    "CCAB021A62EB1140D90E7255DCCE4047", "CCAB021A62EB2140D90E7255DCCE4047", "CCAB021A62EB4040D90E7255DCCE4047",
                    "CCAB021A62EB4080D90E7255DCCE4047", "CCAB021A62EB6140D90E7255DCCE4047", "CCAB021A62EB7040D90E7255DCCE4047",
                    "CCAB021A62EB9040D90E7255DCCE4047", "CCAB021A62EB9140D90E7255DCCE4047", "CCAB021A62EBA040D90E7255DCCE4047",
                    "CCAB021A62EBC040D90E7255DCCE4047" };
                // Each product ID is used twice: here under Classes\Installer\Products, and again
                // later under the per-machine installer UserData path, so adding an ID to the
                // array cleans both places.
                foreach (string pid in productIds)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Classes\Installer\Products\{pid}");
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                updateProgress?.Invoke(50);

                string[] navKeys = {
                    @"SOFTWARE\Autodesk\Navisworks API Runtime\21",
                    @"SOFTWARE\Autodesk\Navisworks Manage\21.0",
                    @"SOFTWARE\Autodesk\Rx_Revit Interoperability\2024",
                    @"SOFTWARE\Autodesk\VaultQualified 2024" };
                // Deletes the machine-wide 21.0 settings key, which is why installDir had to be
                // read first; the current-user copy of the same key is removed separately under
                // HKCU below.
                foreach (string key in navKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                string[] upiClsIds = {
                    "{86965587-67F9-4856-9ABF-61C3DDB36377}", "{928A7A5B-2EF5-4011-9135-4B357F2E9323}", "{BC4A0572-2600-33CE-9339-9B8F9F052A55}", 
                    "{268D42E9-19D5-4A92-965B-0512539B6448}", "{3A52512F-E5D1-47C1-85C9-75839A758172}", "{51E79862-C534-44A6-9DCA-9E2BD24878A6}", 
                    "{532AF3B8-850E-4F95-8437-D138129DADDE}", "{561C8EB5-634D-4244-A94F-66E6D30E14E7}", "{56CA0ECD-9BF5-4866-A9E7-F634844802D6}", 
                    "{62B07825-FE7F-451C-8749-C3A427CB8F5E}", "{842FC760-DA6E-4EB7-9D71-0FFF966ABF53}", "{84E686BB-1D23-479B-B441-0017050CF793}",
                    "{9D27F318-0343-4D19-AB55-EEEBE7526797}", "{B6457ED6-5B90-3E10-B8B6-D2C3CA009C62}", "{B963BE4E-E984-4546-A3AE-8BDDCB0AF8BB}", 
                    "{D3760687-233A-3F71-B822-1689E819AEDB}", "{DB6D2BE9-D6C0-36F6-97A4-402A013FE4D0}", "{E7D54E4A-B94E-4291-AC94-90A4FB001F92}", 
                    "{F0941C13-515F-41BE-9A60-695EBBC9AA53}", "{F190589C-B260-4B1E-8D0D-834F7C52A84E}" };
                // Each braced ID becomes its own subkey path under SOFTWARE\Autodesk\UPI2; four
                // more UPI2 keys are removed only in the shared-component step.
                foreach (string clsid in upiClsIds) DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Autodesk\UPI2\{clsid}");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Navisworks Manage\21.0");

                string[] uninstallKeys = {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{F8C64551-A826-4185-9699-FAC37661A7EB}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1BB907BC-4F14-3ED2-950C-39A3D99D2EFE}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{412B8C29-F1BC-3791-A0BA-490A502077FA}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A120BACC-BE26-0000-9DE0-2755CDEC0474}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A120BACC-BE26-0404-9DE0-2755CDEC0474}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A120BACC-BE26-0407-9DE0-2755CDEC0474}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A120BACC-BE26-040A-9DE0-2755CDEC0474}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A120BACC-BE26-040C-9DE0-2755CDEC0474}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A120BACC-BE26-0409-9DE0-2755CDEC0474}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A120BACC-BE26-0410-9DE0-2755CDEC0474}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A120BACC-BE26-0411-9DE0-2755CDEC0474}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A120BACC-BE26-0412-9DE0-2755CDEC0474}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A120BACC-BE26-0416-9DE0-2755CDEC0474}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A120BACC-BE26-0419-9DE0-2755CDEC0474}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A120BACC-BE26-0804-9DE0-2755CDEC0474}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{CDCC6F31-2024-4900-8E9B-D562B70697B6}",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{DA6E3B72-3088-2024-9993-45D9FF1AD8D0}"
                };
                // All entries here are full paths under the Windows Uninstall key, so removing
                // them takes the matching entries out of the installed-programs list without
                // running any uninstaller.
                foreach (string key in uninstallKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                // The trailing backslash lets the product ID be appended directly; S-1-5-18 is the
                // LocalSystem SID, under which Windows Installer keeps per-machine product data.
                string s18Prefix = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\";
                foreach (string pid in productIds)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, $"{s18Prefix}{pid}");
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                updateProgress?.Invoke(60);

                // ========================================================
                // 5. 清理缓存与残留配置
                // ========================================================
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                // Both folder paths are read from the current user's Shell Folders key, so only
                // the profile of the user running the cleaner is cleaned.
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
                
                // The ?? "" guard keeps Path.Combine from receiving null, which would throw and,
                // through the outer catch, skip every later step.
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Navisworks 2024"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk Navisworks Manage 2024"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Inventor Interoperability 2024"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Navisworks 2024"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Navisworks Manage 2024"));
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                updateProgress?.Invoke(70);

                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.10");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Navisworks Manage 2024");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Interoperability 2024");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Steel Connections 2024");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager\1.1.0.28");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Inventor Interoperability 2024");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\RealDWG Shared 2024");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability 2024");
                // Without shared-component cleaning only ODIS metadata and Install.db are removed;
                // with it, the whole ODIS folder is deleted later, which covers both.
                DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS\metadata");
                CleanerHelpers.DeleteFileSafe(@"C:\ProgramData\Autodesk\ODIS\Install.db");
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                updateProgress?.Invoke(80);

                // ========================================================
                // 6. 清理 2024 年度共享组件 (ODIS, Licensing, Identity Manager)
                // ========================================================
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理2024版本共享组件");
                    // This inner try keeps a failure in shared-component cleanup from reaching the
                    // outer catch: it is logged, the remaining shared deletions are skipped, and
                    // execution continues to the final progress update.
                    try
                    {
                        // Services are stopped and processes killed before their folders are
                        // deleted, so their running executables and open files do not keep the
                        // directories in use.
                        StopService("Autodesk CER Service");
                        StopService("Autodesk Access Service Host");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("ADPClientService.exe");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskIdentityManager.exe");
                        KillProcess("cer_service.exe");

                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{1B36B1FA-8429-44C4-81CE-9CF1C21C53F8}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E5B04B12-92CD-446D-AE52-4044309EE3C1}");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{E4BA2A52-14BB-495D-B3E3-66150865AB5D}");

                        string[] scKeys = {
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager",
                            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{1EDD27C4-A3B8-3FD1-9DE2-42E470B52B02}"
                        };
                        foreach (var key in scKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);

                        string[] oldSharedPids = {
                            "4317D712144F49B3A8BA3671C529829A", "4C72DDE18B3A1DF3D92E244E075BB220"
                        };
                        foreach (var pid in oldSharedPids)
                            DeleteRegistryKey(RegistryHive.LocalMachine, $@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\{pid}");

                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk\AdpDesktopSDK");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\ODIS");
                        DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Access");
                        DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");
                        DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        // Reuses the localAppData value read in step 5, so the ODIS per-user
                        // folder is taken from the same profile.
                        DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\ODIS"));

                        // The licensing service and agent are handled last and separately, each
                        // stopped immediately before its own folders are deleted.
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 已清理 2024 共享组件");
                    }
                    catch (Exception ex)
                    {
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }
                // Reached both when shared cleaning succeeds, when it is skipped, and when its
                // inner catch has logged an error.
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the stack and the step that failed are not
                // recorded, and progress is forced to 100 below.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理 Navisworks 2024 异常：{ex.Message}");
                updateProgress?.Invoke(100);
            }
        }
    }
}
