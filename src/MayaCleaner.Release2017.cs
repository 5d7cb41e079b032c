/*
 * Removes a Maya 2017 installation from a Windows machine, as one method of the MayaCleaner
 * partial class. It reads the install folder and the user's shell folders from the registry, then
 * deletes the install folder. It stops the desktop-app service and processes, then deletes fixed
 * folders, shortcuts and registry keys in stages. After each stage it logs a timestamped line and
 * reports progress in steps of ten, from 10 up to 90. Shared components are removed only when the
 * caller asks for them.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Norreren
{
    public partial class MayaCleaner : ICleaner
    {
        /// <summary>
        /// Both delegates may be null, and every call on them is guarded, so the method can run
        /// with no logging or progress at all. cleanSharedComponents decides only whether the final
        /// stage runs; progress 90 is reported either way.
        /// </summary>
        private void CleanMaya2017(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 1. 读取注册表安装目录
            string installLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2017\Setup\InstallPath", "MAYA_INSTALL_LOCATION", logMessage);
            
            // 记录安装目录信息
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 1. 读取安装目录: {1}", DateTime.Now, installLocation ?? "未找到"));
            if (updateProgress != null)
                updateProgress(10);

            // 2. 删除安装目录
            if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation))
            {
                DeleteDirectory(installLocation);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 已删除软件安装目录：{1}", DateTime.Now, installLocation));
            }
            else
            {
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 2. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            }
            
            if (updateProgress != null)
                updateProgress(20);

            // 3. 停止相关服务
            StopService("AdAppMgrSvc");
            // The service is stopped and its processes ended before the desktop-app folder is
            // deleted below, since Windows will not delete files that a running process has
            // loaded.
            KillProcess("AutodeskDesktopApp.exe");
            KillProcess("AdAppMgrSvc.exe");
            
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 3. 已停止相关服务和结束进程", DateTime.Now));

            // 4. 删除服务目录
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            if (updateProgress != null)
                updateProgress(30);
            
            // 5. 清理开始菜单
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk Desktop App");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk Maya 2017");
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            DeleteDirectory(Path.Combine(appData ?? "", @"Microsoft\Windows\Start Menu\Programs\MtoA 1.3.0.0 Maya 2017"));
            
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 4. 已清理开始菜单相关信息", DateTime.Now));

            if (updateProgress != null)
                updateProgress(40);

            // 6. 清理桌面图标
            DeleteFile(@"C:\Users\Public\Desktop\Maya 2017.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Maya 2017.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk Desktop App.lnk");
            DeleteFile(Path.Combine(appData ?? "", @"Microsoft\Internet Explorer\Quick Launch\Maya 2017.lnk"));
            
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 5. 已清理桌面软件关联图标", DateTime.Now));
            
            if (updateProgress != null)
                updateProgress(50);

            // 7. 清理注册表关联信息
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\F85EF6BE67582724BBC9B6749DDEAFD4");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\D14ED748A5C125A4DA4DEA077875DEDB");
            
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Maya\2017");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Desktop App");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Adlm\Autodesk\Maya\2017");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\UPI2\{847DE41D-1C5A-4A52-ADD4-AE708757EDBD}");
            
            // The empty value name asks for the key's default value. It must be read before
            // SOFTWARE\MtoA2017 is deleted a few lines below, because after that there is no value
            // left to read the folder path from.
            string mtoaPath = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\MtoA2017", "", logMessage);
            if (!string.IsNullOrEmpty(mtoaPath))
            {
                DeleteDirectory(mtoaPath);
            }
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\MtoA2017");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Maya-2017");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MtoA2017");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{847DE41D-1C5A-4A52-ADD4-AE708757EDBD}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Maya 2017");
            // Keys under WOW6432Node are the 32-bit registry view on 64-bit Windows, so the
            // desktop-app and application manager entries are cleared from that view.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Desktop App");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\Autodesk Application Manager");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Autodesk\UPI2\{062F51CE-D023-4939-AAF9-8869A6F64686}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D14ED748A5C125A4DA4DEA077875DEDB");
            
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 7. 已清理软件安装位置注册表信息", DateTime.Now));

            if (updateProgress != null)
                updateProgress(60);

            // 8. 清理残留文件
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Desktop App"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\MAYA\2017"));
            
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 8. 已清理软件用户配置信息文件", DateTime.Now));

            if (updateProgress != null)
                updateProgress(70);

            // 9. 清理程序数据残留
            DeleteDirectory(@"C:\ProgramData\Autodesk\MAYA\2017");
            DeleteDirectory(@"C:\ProgramData\Autodesk\CLM\LGS\657I1_2017.0.0.F");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Modules\Maya\2017");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");
            // Backburner is removed from both the 64-bit and the 32-bit program folders, so either
            // install location is covered.
            DeleteDirectory(@"C:\Program Files\Autodesk\Backburner");
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Backburner");
            
            if (logMessage != null)
                logMessage(string.Format("[{0:HH:mm:ss}] 9. 已清理程序数据残留文件", DateTime.Now));

            if (updateProgress != null)
                updateProgress(80);

            // 10. 清理共享组件（可选）
            if (cleanSharedComponents)
            {
                // CleanSharedComponents receives only the log delegate, so it reports no progress
                // of its own. The bar stays at 80 while it runs and moves to 90 once it returns.
                CleanSharedComponents(logMessage);
                if (logMessage != null)
                    logMessage(string.Format("[{0:HH:mm:ss}] 10. 已清理共享组件", DateTime.Now));
            }

            // 90 is the last value this method reports, whether or not the shared-component stage
            // ran.
            if (updateProgress != null)
                updateProgress(90);
        }
    }
}
