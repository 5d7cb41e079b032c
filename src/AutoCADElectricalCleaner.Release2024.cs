/*
 * Removes the folders, files, registry keys and processes that AutoCAD Electrical 2024 leaves
 * behind, in one fixed sequence. It first reads the install folder from the registry. It then
 * works through shortcuts, file associations, installer and uninstall entries, per-user profile
 * folders and shared program data. Progress is reported in rising steps from 10 to 90, and a
 * timestamped log line is written after each stage. All deletions, process kills and service stops
 * go through helper methods of the class. When cleanSharedComponents is true, a final separately
 * guarded block also stops and removes the identity and licensing components.
 */
using System;

namespace Norreren
{
    public partial class AutoCADElectricalCleaner : ICleaner
    {
        /// <summary>
        /// Either delegate may be null, so every progress or log call is guarded by its own null
        /// check. cleanSharedComponents only decides whether the last block runs; all earlier steps
        /// run regardless.
        /// </summary>
        private void CleanAutoCADElectrical2024(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // AutoCAD Electrical 2024 完整清理脚本

            try
            {
                // Each log line is prefixed with the current time as [HH:mm:ss]. The same pattern
                // repeats for every stage, so the log reads as a numbered timeline.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 本次清理版本号：AutoCAD Electrical 2024", DateTime.Now));
                if (updateProgress != null) updateProgress(10);

                // 清理注册表信息
                // 获取安装目录
                string installDir = GetRegistryValue(Microsoft.Win32.RegistryHive.LocalMachine,
                    @"SOFTWARE\Autodesk\AutoCAD\R24.3\ACAD-7107:804", "AcadLocation", logMessage);
                // A null lookup result is logged with a placeholder text instead of an empty
                // value. The null itself still reaches the check below unchanged.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installDir ?? "未找到"));

                // 清理安装目录
                if (!string.IsNullOrEmpty(installDir) && !IsRootDirectory(installDir))
                {
                    DeleteDirectory(installDir);
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, installDir));
                }
                else
                {
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除", DateTime.Now));
                }
                // The progress value skips from 10 to 30 here. It covers both the lookup and the
                // install-folder deletion.
                if (updateProgress != null) updateProgress(30);

                // 清理开始菜单
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Electrical 2024 - 简体中文 (Simplified Chinese)");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 3. 已清理开始菜单相关信息", DateTime.Now));
                if (updateProgress != null) updateProgress(40);

                // 清理桌面快捷方式
                DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Electrical 2024 - 简体中文 (Simplified Chinese).lnk");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理桌面软件关联图标", DateTime.Now));
                if (updateProgress != null) updateProgress(50);

                // 清理注册表关联块
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, @"acad.7107.804");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.ClassesRoot, @"AutoCAD.Drawing.24");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理文件打开方式关联残留", DateTime.Now));
                if (updateProgress != null) updateProgress(60);

                // 清理注册表主程序信息
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\5046ED12ED1996A48ABF8483747F206C");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\92C8B214CB1F19730AAB94A0050277AF");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701700001220FCF3A3907BD7");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701700001320FCF3A3907BD7");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701700001520FCF3A3907BD7");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701740801220FCF3A3907BD7");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701740801420FCF3A3907BD7");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\FEE98B82701740801620FCF3A3907BD7");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
                if (updateProgress != null) updateProgress(70);

                // 清理软件安装位置注册表
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R24.3");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD Activity Insights");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ObjectDBX\R24.3");

                // Twenty subkey names are each appended to the UPI2 path and deleted in turn.
                // Adding another entry to this array is enough to include it.
                foreach (string clsid in new[] {"{0777CCDE-2135-452A-ABC7-FF4A20C8CFF0}","{07A6574B-54D0-38E4-BAFD-7A524D2575AC}",
                    "{1430D072-F7CE-427C-8A6C-70CEBDABB435}","{1A01B04D-079B-3767-8689-D3299ACA21C0}","{26351FFB-6EAC-375F-9AC3-1EBBDBEE9336}",
                    "{267B9A14-5553-4BB2-A9FB-6D013CCE1DEF}","{3BC516DD-291B-3205-9BC3-1CAEB5388B05}","{5752D348-EB45-4BF3-9682-1D13270DB864}",
                    "{7CA13950-8110-44AF-A3B8-DED66D60CC5F}","{8BCDB6F1-E521-336E-8390-A2E2623FE8AA}","{9B9FD18B-898E-39FB-B5EF-4644740FC314}",
                    "{AC72729F-7D6E-4127-9DC6-103AC56F5ED0}","{B3CA6FA7-3041-3390-AEB3-18F9FB78DBFE}","{B6D064AA-0D4B-4F27-BCE2-ABDA4EDDC41F}",
                    "{D3760687-233A-3F71-B822-1689E819AEDB}","{D77D0173-5570-3DD7-A916-65349CD00945}","{DBA3CDDA-69E7-3874-A725-567354E78B94}",
                    "{E7D54E4A-B94E-4291-AC94-90A4FB001F92}","{E9DA81DE-F1CC-3690-81BA-F3712B2DAE2D}","{ECAABD9F-3FE7-38D7-A744-8A6E2ADDD1D3}"})
                {
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\" + clsid);
                }

                // The same R24.3 branch is removed under the current user hive and under its
                // AppDataLow counterpart. Both are separate from the machine-wide key removed
                // above.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R24.3");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\AppDataLow\Software\Autodesk\AutoCAD\R24.3");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{21DE6405-91DE-4A69-A8FB-483847F702C6}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7107-0000-2102-CF3F3A09B77D}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7107-0000-3102-CF3F3A09B77D}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7107-0000-5102-CF3F3A09B77D}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7107-0804-2102-CF3F3A09B77D}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7107-0804-4102-CF3F3A09B77D}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{28B89EEF-7107-0804-6102-CF3F3A09B77D}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{412B8C29-F1BC-3791-A0BA-490A502077FA}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{9626C560-657E-31CE-AC41-24F361333148}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{AC9D2EAD-0DA0-4E0B-8672-546F5B1E6E73}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{E03EC70C-079C-4B5D-86D1-75759A46ED71}");
                // WOW6432Node holds the 32-bit registry view on 64-bit Windows. These two
                // uninstall entries are looked up there rather than in the native view used by the
                // lines above.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{00A2237F-C1A4-4498-8B21-24CA66D8C756}");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8ECA94E8-BB0D-4E0C-AD18-817EA930E700}");

                // S-1-5-18 is the well-known LocalSystem SID. The eight product codes match the
                // Installer\Products list above.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5046ED12ED1996A48ABF8483747F206C");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\92C8B214CB1F19730AAB94A0050277AF");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701700001220FCF3A3907BD7");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701700001320FCF3A3907BD7");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701700001520FCF3A3907BD7");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701740801220FCF3A3907BD7");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701740801420FCF3A3907BD7");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\FEE98B82701740801620FCF3A3907BD7");

                // User can be null, so the null-conditional access falls back to an empty string.
                // In that case the per-user UserData block below is skipped entirely.
                string sid = System.Security.Principal.WindowsIdentity.GetCurrent().User?.Value ?? string.Empty;
                if (!string.IsNullOrEmpty(sid))
                {
                    // These four product codes go under the current user's own SID branch. The
                    // same four codes are removed again from the current-user hive's Products and
                    // Features keys right after this block.
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\8E49ACE8D0BBC0E4DA8118E79A037E00");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\C07CE30EC970D5B4681D5757A964DE17");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\DAE2D9CA0AD0B0E4682745F6B5E1E637");
                    DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\" + sid + @"\Products\F7322A004A1C8944B81242AC668D7C65");
                }

                // These eight current-user deletions sit outside the SID check, so they still run
                // when the SID could not be read.
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\8E49ACE8D0BBC0E4DA8118E79A037E00");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\C07CE30EC970D5B4681D5757A964DE17");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\DAE2D9CA0AD0B0E4682745F6B5E1E637");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Products\F7322A004A1C8944B81242AC668D7C65");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\8E49ACE8D0BBC0E4DA8118E79A037E00");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\C07CE30EC970D5B4681D5757A964DE17");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\DAE2D9CA0AD0B0E4682745F6B5E1E637");
                DeleteRegistryKey(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Installer\Features\F7322A004A1C8944B81242AC668D7C65");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));
                // From here the progress steps narrow (75, 85, 90). The remaining stages are
                // reported more finely than the registry work.
                if (updateProgress != null) updateProgress(75);

                // 清理进程
                KillProcess("GenuineService.exe");
                KillProcess("AcEventSync.exe");
                KillProcess("AcQMod.exe");

                // 清理用户配置文件
                string localAppDataPath = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appDataPath = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, 
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // Path.Combine throws on a null argument, so a failed lookup is replaced with an
                // empty string. Combining an empty first part simply returns the second part
                // unchanged.
                DeleteDirectory(System.IO.Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\AutoCAD Electrical 2024"));
                DeleteDirectory(System.IO.Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\AutoCAD-OpenInDesktop"));
                DeleteDirectory(System.IO.Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\ODIS\AutoCAD_2024"));
                DeleteDirectory(System.IO.Path.Combine(localAppDataPath ?? string.Empty, @"Autodesk\ODIS\AutoCAD_Electrical_2024_-_简体中文_Simplified_Chinese"));
                // This is the only folder taken from the roaming AppData value. The four deletions
                // above all use the local one.
                DeleteDirectory(System.IO.Path.Combine(appDataPath ?? string.Empty, @"Autodesk\AutoCAD Electrical 2024"));
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));
                if (updateProgress != null) updateProgress(85);

                // 清理程序数据
                DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Electrical 2024");
                // Only one settings file is removed from this folder. The other contents of
                // CADManagerCtrlUtility are left in place.
                DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\AutoCAD Electrical 2024.xml");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Genuine Autodesk Service");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Geospatial Coordinate Systems 14.10");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk AutoCAD Electrical 2024 - 简体中文 (Simplified Chinese)");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Uninstallers\Autodesk Genuine Service");
                DeleteDirectory(@"C:\Program Files\Autodesk\AutoCAD Activity Insights");
                DeleteDirectory(@"C:\Program Files\Autodesk\Content Migration Utility for AutoCAD Electrical");
                DeleteDirectory(@"C:\Program Files\Autodesk\Genuine Service");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Interoperability Engine Manager");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk AppManager.bundle");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\ApplicationPlugins\Autodesk FeaturedApps.bundle");
                DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\Acade 2024");
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));
                if (updateProgress != null) updateProgress(90);

                // 清理2024版本的组件
                if (cleanSharedComponents)
                {
                    // 清理身份管理器AAS Access Service Host
                    if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 开始清理 2024 版本共享组件", DateTime.Now));
                    // This inner try catches any exception from the shared-component steps and
                    // logs it under its own message. Such an exception never reaches the outer
                    // catch, and progress stays at 90.
                    try
                    {
                        // The service is stopped before its processes are killed and its registry
                        // keys and folders deleted. This keeps the host from restarting the
                        // processes partway through.
                        StopService("Autodesk Access Service Host");
                        KillProcess("AdskAccessServiceHost.exe");
                        KillProcess("AdskAccessService.exe");
                        KillProcess("AdskAccessCore.exe");
                        KillProcess("AdskAccessUIHost.exe");
                        KillProcess("AdskIdentityManager.exe");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\ODIS");
                        // This UPI2 entry is deleted only here. It is not part of the twenty-name
                        // array used by the main cleanup.
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{6E623072-F62E-408C-B4B6-E4A5EA3D3208}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{A3158B3E-5F28-358A-BF1A-9532D8EBC811}");
                        DeleteRegistryKey(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Identity Manager");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdODIS");
                        DeleteDirectory(@"C:\Program Files\Autodesk\AdskIdentityManager");

                        // 清理授权管理器AdskLicenseManager
                        StopService("AdskLicensingService");
                        KillProcess("AdskLicensingAgent.exe");
                        DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\AdskLicensing");
                        DeleteDirectory(@"C:\ProgramData\Autodesk\AdskLicensingService");

                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 已清理 2024 版本共享组件", DateTime.Now));
                    }
                    catch (Exception sharedEx)
                    {
                        // Only the exception message is logged, without a stack trace. Execution
                        // then leaves the method normally.
                        if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 共享组件清理异常：{1}", DateTime.Now, sharedEx.Message));
                    }
                }                        
            }
            catch (Exception ex)
            {
                // Any exception thrown by a step in the outer block ends the cleanup at that
                // point, and all later steps are skipped. The message is logged with the
                // timestamp.
                if (logMessage != null) logMessage(string.Format("[{0:HH:mm:ss}] 清理 AutoCAD Electrical 2024 异常：{1}", DateTime.Now, ex.Message));
                // After a failure progress is set to 100. This value is written only on this error
                // path; the normal path ends at 90.
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
