/*
 * Removes a 2021 desktop installation and its leftovers in a fixed sequence. It reads install
 * folders from the registry and deletes them, removes Start menu and Public desktop shortcuts, and
 * stops a background service and its processes before deleting that service's folder. It then
 * deletes Windows Installer and vendor registry keys and clears per-user and machine-wide data
 * folders. Optional callbacks receive timestamped log lines and a progress value that rises from
 * 20 to 90, and the shared-components flag only selects which log line is written.
 */
using System;
using System.IO;
using System.Management;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    public partial class RevitCleaner : ICleaner
    {
        /// <summary>
        /// Either delegate may be null, and every call site checks it before invoking, so the
        /// cleanup also runs with no UI attached. The results of the deletion helpers are not
        /// checked here, so each logged "deleted" line means the step ran, not that something was
        /// found and removed.
        /// </summary>
        private void CleanRevit2021(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] ===== 开始清理 Revit 2021 =====", DateTime.Now));
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2021", DateTime.Now));
            // Progress values are absolute percentages set at fixed milestones rather than
            // increments, so each call replaces the previous value.
            if (updateProgress != null) updateProgress(20);

            // Revit 2021 主程序安装目录相关注册表项
            string revitPath = GetRegistryValue(
                RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Revit\2021\REVIT-05:0804",
                "InstallationLocation",
                logMessage);
            // When the key or value is missing, revitPath is null and the log shows the "not
            // found" text in its place.
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 2. 读取安装目录: {1}", DateTime.Now, revitPath ?? "未找到"));

            // Both checks guard the recursive delete. An empty value gives no target, and a value
            // such as C:\ read from a damaged key would otherwise point the delete at a whole
            // drive.
            if (!string.IsNullOrEmpty(revitPath) && !IsRootDirectory(revitPath))
            {
                DeleteDirectory(revitPath);
                if (logMessage != null)
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 3. 已删除软件安装目录：{1}", DateTime.Now, revitPath));
            }
            else
            {
                if (logMessage != null)
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除", DateTime.Now));
            }

            // 按注册表中记录的附加模块安装目录删除
            string[] relativeRegPaths = new string[]
            {
                // Add-Ons 相关（2021 版本常见）
                @"SOFTWARE\Autodesk\Revit\2021\Add-Ons\Autodesk Cloud Models for Revit 2021",
                @"SOFTWARE\Autodesk\Revit\2021\Add-Ons\Batch Print for Autodesk Revit 2021",
                @"SOFTWARE\Autodesk\Revit\2021\Add-Ons\eTransmit for Autodesk Revit 2021",
                @"SOFTWARE\Autodesk\Revit\2021\Add-Ons\FormIt Converter For Revit 2021",
                @"SOFTWARE\Autodesk\Revit\2021\Add-Ons\Worksharing Monitor for Autodesk Revit 2021",
            };

            // Each add-on key is read from the machine hive before the parent key
            // SOFTWARE\Autodesk\Revit\2021 is deleted further down. An absent key yields no
            // directory and is skipped, and no per-add-on log line is written here.
            foreach (string regPath in relativeRegPaths)
            {
                // One add-on stores its folder under a different value name. The key whose path
                // contains "FormIt Converter" is read with InstallPath, while the others, for
                // example the eTransmit key, are read with InstallDir.
                string valueName = regPath.Contains("FormIt Converter") ? "InstallPath" : "InstallDir";
                string targetDir = GetRegistryValue(RegistryHive.LocalMachine, regPath, valueName, logMessage);
                // This is the same empty and drive-root guard as for the main install folder,
                // applied to each add-on path.
                if (!string.IsNullOrEmpty(targetDir) && !IsRootDirectory(targetDir))
                {
                    DeleteDirectory(targetDir);
                }
            }

            if (updateProgress != null)
                updateProgress(30);

            // 清理开始菜单快捷方式
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit 2021");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 桌面应用程序");
            // The shared parent Start menu folder is kept. Only the 2021 subfolder, the
            // desktop-app subfolder and this single shortcut are removed, so entries for other
            // releases stay.
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Worksharing Monitor for Autodesk Revit 2021.lnk");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 4. 已清理开始菜单相关信息", DateTime.Now));

            if (updateProgress != null)
                updateProgress(40);

            // 清理桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\Revit 2021.lnk");
            // Only shortcuts on the Public desktop, which every user sees, are removed; shortcuts
            // on individual users' own desktops are not touched.
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 桌面应用程序.lnk");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 5. 已清理桌面软件关联图标", DateTime.Now));

            // 停止桌面服务与进程
            StopService("AdAppMgrSvc");
            // The service is stopped and its processes are ended before the folder below is
            // deleted. Windows keeps the files of running executables locked, so removing the
            // directory while they run could fail.
            KillProcess("AutodeskDesktopApp.exe");
            KillProcess("AdAppMgrSvc.exe");
            KillProcess("GenuineService.exe");

            // 删除桌面服务程序目录
            DeleteDirectory(@"C:\Program Files (x86)\Autodesk\Autodesk Desktop App");

            // 删除正版验证与云服务数据目录（用户本地配置）
            string localAppData2021 = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Local AppData",
                logMessage);
            // Shell Folders holds the current user's resolved Local AppData path. If the value is
            // missing, the folder under it is left alone rather than built from a guessed
            // location.
            if (!string.IsNullOrEmpty(localAppData2021))
            {
                // With Local AppData at C:\Users\A\AppData\Local, the target becomes
                // C:\Users\A\AppData\Local\Programs\Autodesk\Genuine Service.
                DeleteDirectory(Path.Combine(localAppData2021, @"Programs\Autodesk\Genuine Service"));
            }

            if (updateProgress != null)
                updateProgress(50);

            // 删除安装器产品注册表项
            string[] installerProductKeys = new string[]
            {
                @"SOFTWARE\Classes\Installer\Products\1FDBC95912021301AB29A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\3CC19DB3A0ACD3B498052CB1BAAF6FF1",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA101202000000797E7D0D120A",
                @"SOFTWARE\Classes\Installer\Products\536A0F4E120275029A69A5EA1F745B37",
                @"SOFTWARE\Classes\Installer\Products\83619F7799C14CB4A9CCB4964393E6D9",
                @"SOFTWARE\Classes\Installer\Products\D6FC410E18F864A4A934C38E272C32B1",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC12021094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\0A4B643700120150000007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\0D5983851202014000002914DA00D25A",
                @"SOFTWARE\Classes\Installer\Products\0DE1D7CC120201400000C19C52691920",
                @"SOFTWARE\Classes\Installer\Products\13F6CCDC12020094E8B95D267B60796B",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120204019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120213019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120214019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120224019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120225029A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120233019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120243019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120254019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120263019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120264019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120275029A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120282019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120292019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\1ECAB848120294019A18A1F680895ECB",
                @"SOFTWARE\Classes\Installer\Products\29CFAF81A7F64984CA1D91CEC6E436B9",
                @"SOFTWARE\Classes\Installer\Products\4E00FA28101201000000CF0E8F07120A",
                @"SOFTWARE\Classes\Installer\Products\4EB483AA101201000000797E7D0D120A",
                @"SOFTWARE\Classes\Installer\Products\536A0F4E120233019A69A5EA1F745B37",
                @"SOFTWARE\Classes\Installer\Products\76DB76DC34A594D4E8D6216C9BA739B0",
                @"SOFTWARE\Classes\Installer\Products\7EAA2B0840B4EDB45B54AD20895C84DF",
                @"SOFTWARE\Classes\Installer\Products\837E3605101201000000B7B7A90B120A",
                @"SOFTWARE\Classes\Installer\Products\B6D0C25CA227D7B4FBA084825F90D569",
                @"SOFTWARE\Classes\Installer\Products\B80F7744101201000000A9908D43120A",
            };

            // Each entry is a packed product code under the per-machine Windows Installer product
            // registrations. Deleting these entries removes the installer's record of those
            // products, and each key is deleted independently of the others.
            foreach (string key in installerProductKeys)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, key);
            }
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 6. 已清理主程序注册表关联信息", DateTime.Now));

            // 删除软件安装位置相关注册表项
            string[] installLocationPaths = new string[]
            {
                @"SOFTWARE\Autodesk\Autodesk Desktop App",
                @"SOFTWARE\Autodesk\Extensions\2021",
                @"SOFTWARE\Autodesk\Fabrication 2021",
                @"SOFTWARE\Autodesk\Revit\2021",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2021",
                @"SOFTWARE\Autodesk\Revit\Worksharing Monitor for Autodesk Revit 2021",
                @"SOFTWARE\Autodesk\UPI2\{583895D0-2021-0410-0000-9241AD002DA5}",
                @"SOFTWARE\Autodesk\UPI2\{848BACE1-2021-1028-A981-1A6F0898E5BC}",
                @"SOFTWARE\Autodesk\UPI2\{848BACE1-2021-1029-A981-1A6F0898E5BC}",
            };
            // These deletions must come after every registry read above, because the
            // install-folder value and all add-on keys live under SOFTWARE\Autodesk\Revit\2021.
            // Deleting that key first would leave the earlier lookups with nothing to find.
            foreach (string regPath in installLocationPaths)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, regPath);
            }
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 6. 已清理软件安装位置注册表信息（部分，后续还会继续补充更多键）", DateTime.Now));

            // Progress jumps from 50 to 70 here, so no intermediate value is reported between the
            // two registry batches.
            if (updateProgress != null)
                updateProgress(70);

            // 清理程序数据（软件配置数据）
            string roamingAppData2021 = GetRegistryValue(
                RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "AppData",
                logMessage);
            // This is the roaming AppData path of the current user only, so profiles of other
            // users on the machine keep their per-user settings.
            if (!string.IsNullOrEmpty(roamingAppData2021))
            {
                // With AppData at C:\Users\A\AppData\Roaming, this targets
                // C:\Users\A\AppData\Roaming\Autodesk\Revit\Addins\2021.
                DeleteDirectory(Path.Combine(roamingAppData2021, @"Autodesk\Revit\Addins\2021"));
                DeleteDirectory(Path.Combine(roamingAppData2021, @"Autodesk\Revit\Autodesk Revit 2021"));
                DeleteDirectory(Path.Combine(roamingAppData2021, @"Autodesk\RVT\2021"));
            }
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 7. 已清理软件用户配置信息文件（部分）", DateTime.Now));

            if (updateProgress != null)
                updateProgress(80);

            // 清理程序数据残留文件（ProgramData 通用配置）
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit\Addins\2021");
            // These ProgramData folders are machine-wide, so removing them affects every user
            // account, unlike the roaming folders above.
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Server 2021");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT 2021");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Structural\Common Data\2021");
            // Only the 2021 file is removed from this utility folder, so files for other releases
            // in it stay in place.
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\RVT_2021.xml");
            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 8. 已清理程序数据残留文件（部分）", DateTime.Now));

            if (updateProgress != null)
                updateProgress(85);

            // 共享组件清理这里只作占位
            if (cleanSharedComponents)
            {
                if (logMessage != null)
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 9. 共享组件清理占位：后续可按需增加 2021 材质库/授权服务清理", DateTime.Now));
            }
            else
            {
                if (logMessage != null)
                    logMessage.Invoke(string.Format("[{0:HH:mm:ss}] 10. 已跳过共享组件清理（未勾选共享组件选项）", DateTime.Now));
            }

            // No step in this method sets progress above 90.
            if (updateProgress != null)
                updateProgress(90);

            if (logMessage != null)
                logMessage.Invoke(string.Format("[{0:HH:mm:ss}] ===== Revit 2021 清理完成 =====", DateTime.Now));
        }
    }
}
