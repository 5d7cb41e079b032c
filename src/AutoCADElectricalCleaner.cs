using Microsoft.Win32;
using System;
using System.IO;
using System.Security.Principal;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Electrical清理类
    /// </summary>
    public partial class AutoCADElectricalCleaner : ICleaner
    {
        // 清理完成提示信息
        private const string CleanCompleteTip = "AutoCAD Electrical_{0} - 软件清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>
        /// Has no placeholder, so it is shown without formatting, unlike CleanCompleteTip, which
        /// takes the year.
        /// </summary>
        private const string CleanAllCompleteTip = "AutoCAD Electrical 全版本清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>
        /// The releases CleanAll walks, 2014 to 2027 as in the switch of Clean. The list's length also
        /// sets CleanAll's per-version progress step.
        /// </summary>
        private readonly int[] _supportedVersions = new int[]
        {
            2014, 2015, 2016, 2017, 2018, 2019, 2020, 2021,
            2022, 2023, 2024, 2025, 2026, 2027
        };

        #region ICleaner接口实现

        /// <summary>
        /// 清理指定版本的AutoCAD Electrical（默认不清理共享组件）
        /// </summary>
        public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // Shared components are kept and no completion box is shown.
            Clean(year, false, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理指定版本的AutoCAD Electrical
        /// </summary>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // Same as the full overload, but without a completion box.
            Clean(year, cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理指定版本的AutoCAD Electrical
        /// </summary>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            string version = $"AutoCAD Electrical {year}";
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理 {version} 版本");
            updateProgress?.Invoke(0);

            try
            {
                // 记录用户对共享组件清理的选择
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户确认清理共享组件");
                    // Both choices report the same 10 before the per-release steps begin at 20.
                    updateProgress?.Invoke(10);
                }
                else
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件，跳过共享组件清理步骤");
                    updateProgress?.Invoke(10);
                }

                switch (year)
                {
                    case 2014:
                        CleanAutoCADElectrical2014(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2015:
                        CleanAutoCADElectrical2015(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2016:
                        CleanAutoCADElectrical2016(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2017:
                        CleanAutoCADElectrical2017(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2018:
                        CleanAutoCADElectrical2018(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2019:
                        CleanAutoCADElectrical2019(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2020:
                        CleanAutoCADElectrical2020(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2021:
                        CleanAutoCADElectrical2021(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2022:
                        CleanAutoCADElectrical2022(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2023:
                        CleanAutoCADElectrical2023(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2024:
                        CleanAutoCADElectrical2024(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2025:
                        CleanAutoCADElectrical2025(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2026:
                        CleanAutoCADElectrical2026(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2027:
                        CleanAutoCADElectrical2027(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    default:
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 不支持的版本：{year}");
                        updateProgress?.Invoke(100);
                        // Returning here skips both the completion box and the closing log line,
                        // so an unsupported year ends only with the warning.
                        return;
                }

                updateProgress?.Invoke(100);
                // A stored value of exactly "1" suppresses the completion box. A missing value
                // becomes "" and the box is shown.
                string editBox2Content = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\AutoCADElectricalCleaner", "EditBox2Content", logMessage) ?? "";
                if (editBox2Content != "1" && showMessageBox != null)
                {
                    showMessageBox(string.Format(CleanCompleteTip, year), $"AutoCAD Electrical {year} 清理完成", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, true);
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理已结束，感谢使用！");
            }
            catch (Exception ex)
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理失败：{ex.Message}");
                // Progress is forced to 100 on failure too, so the bar always finishes even though
                // the step counters stopped partway.
                updateProgress?.Invoke(100);
            }
        }

        /// <summary>
        /// 清理所有支持版本的AutoCAD Electrical
        /// </summary>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // Without a message-box callback, no completion box is shown.
            CleanAll(cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理所有支持版本的AutoCAD Electrical
        /// </summary>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 开始执行 AutoCAD Electrical 全版本清理 =====");
            updateProgress?.Invoke(0);

            try
            {
                // 记录用户对共享组件清理的选择
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户确认清理所有共享组件");
                }
                else
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件");
                }

                // 计算每个版本的进度步长
                int totalVersions = _supportedVersions.Length;
                // An empty _supportedVersions makes this divide by zero, which the catch below
                // logs as a full-clean failure. Integer division drops the remainder: with 14
                // entries each step is 100 / 14 = 7, so the loop alone would end at 98.
                int progressPerVersion = 100 / totalVersions;
                int currentProgress = 0;

                // 按版本顺序清理
                foreach (int year in _supportedVersions)
                {
                    logMessage?.Invoke($"\n[{DateTime.Now:HH:mm:ss}] ----- 开始清理 AutoCAD Electrical {year} -----");
                    // 调用单个版本清理时不显示单版本完成弹窗
                    Clean(year, cleanSharedComponents, null, logMessage, null);
                    
                    currentProgress += progressPerVersion;
                    // Capped at 90 so that 100 is reported only after the completion box and the
                    // final log line.
                    updateProgress?.Invoke(Math.Min(currentProgress, 90));
                }

                // 检查编辑框2是否为"1"，如果不是则显示弹窗
                string editBox2Content = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\AutoCADElectricalCleaner", "EditBox2Content", logMessage) ?? "";
                if (editBox2Content != "1" && showMessageBox != null)
                {
                    showMessageBox(CleanAllCompleteTip, "AutoCAD Electrical 全版本清理完成", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information, true);
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== AutoCAD Electrical 全版本清理完成 =====");
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 全版本清理失败：{ex.Message}");
                updateProgress?.Invoke(100);
            }
        }

        #endregion

        #region AutoCAD Electrical 2014清理方法

        /// <summary>
        /// Reports progress from 20 to 90 across nine steps. The caller sends the final 100 after
        /// this method returns.
        /// </summary>
        private void CleanAutoCADElectrical2014(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // The location must be read here, before step 7 deletes this same key. After that the
            // install directory can no longer be found.
            var acadLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R19.1\ACAD-D004:804", "AcadLocation", logMessage);
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {acadLocation ?? "未找到"}");
            updateProgress?.Invoke(20);

            // 2. 删除软件安装目录
            if (!string.IsNullOrEmpty(acadLocation) && !IsRootDirectory(acadLocation))
            {
                DeleteDirectory(acadLocation);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{acadLocation}");
            }
            else
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除");
            }

            // 2.5 清理Autodesk ReCap安装目录
            var recapLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0\ProductSpecific", "InstallLocation", logMessage);
            if (cleanSharedComponents && !string.IsNullOrEmpty(recapLocation) && !IsRootDirectory(recapLocation))
            {
                DeleteDirectory(recapLocation);
            }
            updateProgress?.Invoke(30);

            // 3. 清理开始菜单程序文件夹
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Electrical 2014 - 简体中文 (Simplified Chinese)");
            if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
            updateProgress?.Invoke(40);

            // 4. 清理桌面图标
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Electrical 2014 - 简体中文 (Simplified Chinese).lnk");
            if (cleanSharedComponents) DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
            updateProgress?.Invoke(50);

            // 5. 清理文件关联
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"acad.D004.804");
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.17");
            DeleteRegistryKey(RegistryHive.ClassesRoot, @"AutoCAD.Drawing.19");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
            updateProgress?.Invoke(55);

            // 6. 清理注册表安装项
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1301003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875400D0000102000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875400D4080112000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875400D4080122000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\DAC82B25D94FAB74F9EF922C8EF5D0B0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            updateProgress?.Invoke(60);

            // 7. 清理卸载项
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R19.1\ACAD-D004:804");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R19.1");
            if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0");
            if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Sync");
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R19.1");
            if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap");
            if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Sync");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0010-1033-0102-111D43815377}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52B28CAD-F49D-47BA-9FFE-29C2E85F0D0B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D004-0000-0102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D004-0804-1102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D004-0804-2102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Electrical 2014 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 360");
            if (cleanSharedComponents) DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap");
            // WOW6432Node holds the 32-bit registry view on 64-bit Windows, so these uninstall
            // entries live apart from the native ones above.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{644E9589-F73A-49A4-AC61-A953B9DE5669}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C070121A-C8C5-4D52-9A7D-D240631BD433}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F732FEDA-7713-4428-934B-EF83B8DD65D0}");
            // S-1-5-18 is the LocalSystem SID, under which Windows Installer records per-machine
            // installs. These are the same packed codes as in step 6.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1301003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400D0000102000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400D4080112000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875400D4080122000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DAC82B25D94FAB74F9EF922C8EF5D0B0");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            updateProgress?.Invoke(70);

            // 8. 清理用户配置文件
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\AutoCAD Electrical 2014"));
            if (cleanSharedComponents) DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Sync"));
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\AutoCAD Electrical 2014"));
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            updateProgress?.Invoke(80);

            // 9. 清理程序数据

            // 查找并终止进程
            if (cleanSharedComponents) KillProcess("AdSync.exe");

            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Electrical 2014");
            if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
            if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
            if (cleanSharedComponents) DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
            if (cleanSharedComponents) DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Electrical 2014");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            updateProgress?.Invoke(90);
        }
        #endregion
    }
}
