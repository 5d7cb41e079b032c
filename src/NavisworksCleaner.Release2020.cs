/*
 * Removes a Navisworks 2020 installation in a fixed series of stages: install folders located
 * through machine-level registry Location values, Start Menu folders, public desktop shortcuts,
 * Installer\Products keys, Autodesk registry keys, the current user's AppData folders, and
 * leftover ProgramData and Program Files folders. After each stage it writes a timestamped log
 * line and reports progress, rising by ten from 10 to 80 and then jumping to 100. Both callbacks
 * are optional and are checked for null before every use. The install paths must be read before
 * the registry stage deletes the keys that hold them.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class NavisworksCleaner : ICleaner
    {
        /// <summary>
        /// Progress values are absolute percentages, not increments. The cleanSharedComponents flag
        /// only adds one log line near the end.
        /// </summary>
        private void CleanNavisworks2020(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // An exception from any helper skips every remaining stage. The catch below still
            // reports 100, so the caller's progress always reaches the end.
            try
            {
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 本次清理版本号：AutoDesk Navisworks 2020");
                if (updateProgress != null) updateProgress(10);

                // 软件安装目录
                string installDir = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Manage x64\17.0\Location", "Path", logMessage);
                DeleteDirectory(installDir);
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Exporters x64\17.0\Location", "Path", logMessage));
                DeleteDirectory(GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Navisworks Freedom x64\17.0\Location", "Path", logMessage));

                // The message names only the Manage folder. It is written only when that registry
                // value was non-empty.
                if (!string.IsNullOrEmpty(installDir) && logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已删除软件安装目录：{installDir}");
                if (updateProgress != null) updateProgress(20);

                // 开始菜单
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
                // Start Menu entries are literal paths under C:\ProgramData, not values resolved
                // from the registry like the install folders.
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Licensing");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Navisworks 2020 Exporters - 64 bit");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Navisworks Freedom 2020");
                DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Navisworks Manage 2020");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理开始菜单相关信息");
                if (updateProgress != null) updateProgress(30);

                // 桌面图标
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2020.lnk");
                // All shortcuts are removed from the Public desktop, which every user on the
                // machine sees.
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Manage 2020 (BIM 360).lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Navisworks Freedom 2020.lnk");
                DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理桌面软件关联图标");
                if (updateProgress != null) updateProgress(40);

                // 注册表：Installer\Products
                var instProducts = new[]
                {
                    @"SOFTWARE\Classes\Installer\Products\0E617BB000020170000090D72C3F45FD",
                    @"SOFTWARE\Classes\Installer\Products\3760CE0BFD150000E88635EBAFD9FE8B",
                    @"SOFTWARE\Classes\Installer\Products\3760CE0BFD154080E88635EBAFD9FE8B",
                    @"SOFTWARE\Classes\Installer\Products\4DC8800AB02A000058927452890B4B42",
                    @"SOFTWARE\Classes\Installer\Products\4DC8800AB02A408058927452890B4B42",
                    @"SOFTWARE\Classes\Installer\Products\73EE45D6C8E3DF044AFABFFCDFDF37F2",
                    @"SOFTWARE\Classes\Installer\Products\DE5B1D901326408048ABF7FD31EF56E9",
                    @"SOFTWARE\Classes\Installer\Products\DE5B1D901326D25548ABF7FD31EF56E9"
                };
                // Each listed product key is deleted under HKLM in array order, with one helper
                // call per key.
                foreach (var key in instProducts) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理主程序注册表关联信息");
                if (updateProgress != null) updateProgress(50);

                // 软件安装位置记录
                var instKeys = new[]
                {
                    @"SOFTWARE\Autodesk\Autodesk Desktop App",
                    @"SOFTWARE\Autodesk\InvSvr_x64_NAVMAN_17",
                    @"SOFTWARE\Autodesk\Navisworks API Runtime\17",
                    @"SOFTWARE\Autodesk\Navisworks Exporters x64\17.0",
                    @"SOFTWARE\Autodesk\Navisworks Freedom x64\17.0",
                    @"SOFTWARE\Autodesk\Navisworks Manage x64\17.0",
                    @"SOFTWARE\Autodesk\Rx_Navisworks Manage 2020"
                };
                foreach (var key in instKeys) DeleteRegistryKey(RegistryHive.LocalMachine, key);
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件安装位置注册表信息");
                if (updateProgress != null) updateProgress(60);

                // 用户配置信息
                string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
                string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

                // The service is stopped and its processes are ended before the folder deletes
                // below, so none of them is still running when its folders are removed.
                StopService("AdAppMgrSvc");
                KillProcess("AdAppMgrSvc.exe");
                KillProcess("AutodeskDesktopApp.exe");

                // Path.Combine throws on a null argument, so a missing value is replaced with an
                // empty string. The call then receives only the relative part; for example, this
                // line passes Autodesk\Autodesk Desktop App.
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk Navisworks Manage 2020"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\Autodesk Desktop App"));
                DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\InvSvr_x64_NAVMAN_17 2020"));
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理软件用户配置信息文件");
                if (updateProgress != null) updateProgress(70);

                // 程序数据残留
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Navisworks Manage 2020 2020");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Navisworks Manage 2020 2020");
                DeleteDirectory(@"C:\Program Files\Autodesk\Navisworks 2020 64 bit Exporter Plug-ins");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Navisworks\2020");
                DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Revit Interoperability for Inventor 2020");
                DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 已清理程序数据残留文件");
                if (updateProgress != null) updateProgress(80);

                // 共享组件
                if (cleanSharedComponents)
                {
                    // In this branch the step only logs a message. Its own catch keeps an error
                    // here from reaching the outer handler and being reported as a failure of the
                    // whole run.
                    try
                    {
                        if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 2020 共享组件无需额外清理或已在其他版本中统一处理");
                    }
                    catch (Exception ex)
                    {
                        if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 共享组件清理异常：{ex.Message}");
                    }
                }

                // This call is reached only when every stage completed without throwing.
                if (updateProgress != null) updateProgress(100);
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, so the stack trace and the failing stage are not
                // recorded.
                if (logMessage != null) logMessage($"[{DateTime.Now:HH:mm:ss}] 清理 Navisworks 2020 异常：{ex.Message}");
                if (updateProgress != null) updateProgress(100);
            }
        }
    }
}
