using System;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// AutoCAD Mechanical 清理器
    /// 支持：AutoCAD Mechanical 2014 - 2027 完全清理
    /// </summary>
    public partial class AutoCADMechanicalCleaner : ICleaner
    {
        // 提示信息常量
        private const string CleanCompleteTip = "AutoCAD Mechanical_{0} - 软件清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";
        /// <summary>
        /// Unlike CleanCompleteTip, this text has no {0} placeholder and is shown without
        /// string.Format.
        /// </summary>
        private const string CleanAllCompleteTip = "AutoCAD Mechanical 全版本清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>
        /// The releases CleanAll walks, 2014 to 2027 as in the switch of Clean. The list's length also
        /// sets CleanAll's per-version progress step.
        /// </summary>
        private readonly int[] _supportedVersions = new int[]
        {
            2014, 2015, 2016, 2017, 2018, 2019, 2020, 2021,
            2022, 2023, 2024, 2025, 2026, 2027
        };

        /// <summary>
        /// 清理指定年份的 AutoCAD Mechanical（不清理共享组件）
        /// </summary>
        /// <param name="year">年份</param>
        /// <param name="updateProgress">进度回调</param>
        /// <param name="logMessage">日志回调</param>
        public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // A null message box callback means no completion dialog is shown on this path.
            Clean(year, false, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理指定年份的 AutoCAD Mechanical（支持共享组件选项）
        /// </summary>
        /// <param name="year">年份</param>
        /// <param name="cleanSharedComponents">是否同时清理共享组件</param>
        /// <param name="updateProgress">进度回调</param>
        /// <param name="logMessage">日志回调</param>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // Same as the full overload, but with no message box callback, so completion is
            // reported only through the log.
            Clean(year, cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理指定年份的 AutoCAD Mechanical（支持共享组件选项和消息框回调）
        /// </summary>
        /// <param name="year">年份</param>
        /// <param name="cleanSharedComponents">是否同时清理共享组件</param>
        /// <param name="updateProgress">进度回调</param>
        /// <param name="logMessage">日志回调</param>
        /// <param name="showMessageBox">消息框回调</param>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            // Used only in the opening log line.
            string productName = $"AutoCAD Mechanical {year}";
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理 {productName} 版本");
            updateProgress?.Invoke(0);

            try
            {
                // 根据用户选择决定是否清理共享组件
                if (cleanSharedComponents)
                {
                    // Both branches only log and report 10. The flag itself is passed on unchanged
                    // to the per-year method.
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户确认清理共享组件");
                    updateProgress?.Invoke(10);
                }
                else
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件，跳过共享组件清理步骤");
                    updateProgress?.Invoke(10);
                }

                // Each per-year method reports progress only from 20 to 90. Progress 100 is set by
                // this method afterwards.
                switch (year)
                {
                    case 2014:
                        CleanAutoCADMechanical2014(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2015:
                        CleanAutoCADMechanical2015(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2016:
                        CleanAutoCADMechanical2016(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2017:
                        CleanAutoCADMechanical2017(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2018:
                        CleanAutoCADMechanical2018(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2019:
                        CleanAutoCADMechanical2019(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2020:
                        CleanAutoCADMechanical2020(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2021:
                        CleanAutoCADMechanical2021(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2022:
                        CleanAutoCADMechanical2022(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2023:
                        CleanAutoCADMechanical2023(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2024:
                        CleanAutoCADMechanical2024(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2025:
                        CleanAutoCADMechanical2025(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2026:
                        CleanAutoCADMechanical2026(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2027:
                        CleanAutoCADMechanical2027(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    default:
                        // An unsupported year returns before the completion dialog and the closing
                        // log line, so the caller sees only this message and 100.
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 不支持的版本：{year}");
                        updateProgress?.Invoke(100);
                        return;
                }

                // Set only after a supported year has been cleaned without throwing.
                updateProgress?.Invoke(100);

                // 检查编辑框值是否为"1"
                string editBox2Content = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\AutoCADMechanicalCleaner", "EditBox2Content", logMessage) ?? "";
                // The dialog is suppressed only when EditBox2Content is exactly "1". A missing
                // value becomes "" and the dialog is shown.
                if (editBox2Content != "1")
                {
                    showMessageBox?.Invoke(string.Format(CleanCompleteTip, year), $"AutoCAD Mechanical {year} 清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理已结束，感谢使用！");
            }
            catch (Exception ex)
            {
                // Any exception thrown by a per-year method ends the run here. No dialog is shown,
                // and progress is still forced to 100 so the bar does not stall.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理失败：{ex.Message}");
                updateProgress?.Invoke(100);
            }
        }

        /// <summary>
        /// 清理所有支持的版本
        /// </summary>
        /// <param name="cleanSharedComponents">是否同时清理共享组件</param>
        /// <param name="updateProgress">进度回调</param>
        /// <param name="logMessage">日志回调</param>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            CleanAll(cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理所有支持的版本（支持共享组件选项和消息框回调）
        /// </summary>
        /// <param name="cleanSharedComponents">是否同时清理共享组件</param>
        /// <param name="updateProgress">进度回调</param>
        /// <param name="logMessage">日志回调</param>
        /// <param name="showMessageBox">消息框回调</param>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 开始执行 AutoCAD Mechanical 全版本清理 =====");
            updateProgress?.Invoke(0);

            try
            {
                // Both branches only log. The flag is passed unchanged to every per-version Clean
                // call.
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户确认清理所有共享组件");
                }
                else
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件");
                }

                int totalVersions = _supportedVersions.Length;
                // Integer division, so the per-version share rounds down. For example, with 14
                // versions this gives 100 / 14 = 7, and after the 13th version 91 is clamped to
                // 90. An empty array throws DivideByZeroException, which the catch below turns
                // into a failure log.
                int progressPerVersion = 100 / totalVersions;
                int currentProgress = 0;

                foreach (int version in _supportedVersions)
                {
                    logMessage?.Invoke($"\n[{DateTime.Now:HH:mm:ss}] ----- 开始清理 AutoCAD Mechanical {version} -----");
                    // Passing null for progress keeps each inner run's own 0 to 100 steps from
                    // resetting the overall bar, and null for the message box means no per-version
                    // dialog, leaving the single summary dialog below. The inner Clean catches its
                    // own exceptions, so one failing version does not stop the loop.
                    Clean(version, cleanSharedComponents, null, logMessage, null);
                    currentProgress += progressPerVersion;
                    // The cap holds 90 back so that 100 is only reported after the summary step.
                    updateProgress?.Invoke(Math.Min(currentProgress, 90));
                }

                // 检查编辑框值是否为"1"
                string editBox2Content = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\AutoCADMechanicalCleaner", "EditBox2Content", logMessage) ?? "";
                if (editBox2Content != "1")
                {
                    showMessageBox?.Invoke(CleanAllCompleteTip, "AutoCAD Mechanical 全版本清理完成", MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                }
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== AutoCAD Mechanical 全版本清理完成 =====");
                // The summary dialog is raised before 100 is reported.
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 全版本清理失败：{ex.Message}");
                updateProgress?.Invoke(100);
            }
        }

        /// <summary>
        /// 清理 AutoCAD Mechanical 2014
        /// </summary>
        private void CleanAutoCADMechanical2014(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // 1. 读取安装目录（ACAD-D003:804 AcadLocation）
            string installLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R19.1\ACAD-D003:804", "AcadLocation", logMessage);
            // A missing value is logged as 未找到, and step 2 then skips the folder delete.
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 读取安装目录: {installLocation ?? "未找到"}");
            updateProgress?.Invoke(20);

            // 2. 删除软件安装目录（安全检查：防止删除系统根目录）
            if (!string.IsNullOrEmpty(installLocation) && !IsRootDirectory(installLocation))
            {
                // Reached only when the registry gave a non-empty path that IsRootDirectory
                // rejects as a root.
                DeleteDirectory(installLocation);
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 已删除软件安装目录：{installLocation}");
            }
            else
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 安装目录已清理或为根目录，跳过删除");
            }

            // Both location reads in this method must stay ahead of step 7, which deletes the
            // ACAD-D003:804 and ReCap R1.0 keys they are read from.
            string recapInstallLocation = GetRegistryValue(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0\ProductSpecific", "InstallLocation", logMessage);
            if (cleanSharedComponents && !string.IsNullOrEmpty(recapInstallLocation) && !IsRootDirectory(recapInstallLocation))
            {
                DeleteDirectory(recapInstallLocation);
            }
            updateProgress?.Invoke(30);

            // 3. 清理开始菜单信息
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\AutoCAD Mechanical 2014 - 简体中文 (Simplified Chinese)");
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk ReCap");
            DeleteFile(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Autodesk 360.lnk");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已清理开始菜单相关信息");
            updateProgress?.Invoke(40);

            // 4. 清理桌面软件关联图标
            DeleteFile(@"C:\Users\Public\Desktop\AutoCAD Mechanical 2014 - 简体中文 (Simplified Chinese).lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk ReCap.lnk");
            DeleteFile(@"C:\Users\Public\Desktop\Autodesk 360.lnk");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已清理桌面软件关联图标");
            updateProgress?.Invoke(50);

            // 5. 清理文件打开方式关联残留
            DeleteRegistryKey(RegistryHive.ClassesRoot, "acad.D003.804");
            // These are file-type class keys under HKEY_CLASSES_ROOT, named by ProgID rather than
            // by file extension.
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.17");
            DeleteRegistryKey(RegistryHive.ClassesRoot, "AutoCAD.Drawing.19");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理文件打开方式关联残留");
            updateProgress?.Invoke(55);

            // 6. 清理主程序注册表关联信息
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\2F3ABA1301003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875300D0000102000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875300D4080112000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\7D2F3875300D4080122000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Classes\Installer\Products\DAC82B25D94FAB74F9EF922C8EF5D0B0");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\MyComputer\NameSpace\{A7B36FF9-3BB0-426B-A737-A997B80466D5}");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            updateProgress?.Invoke(60);

            // 7. 清理软件安装位置注册表信息
            // 清理 2014 年 ACAD-D003:804 区段注册表及其父级目录
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R19.1\ACAD-D003:804");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\AutoCAD\R19.1");
            if (cleanSharedComponents)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk ReCap\R1.0");
                DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Autodesk\Autodesk Sync");
            }
            DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\AutoCAD\R19.1");
            if (cleanSharedComponents)
            {
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk ReCap");
                DeleteRegistryKey(RegistryHive.CurrentUser, @"SOFTWARE\Autodesk\Autodesk Sync");
            }

            // Uninstall entries are keyed both by installer GUID and by display name, so both
            // forms are listed.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0000-1033-0102-111D43815377}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{31ABA3F2-0010-1033-0102-111D43815377}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{52B28CAD-F49D-47BA-9FFE-29C2E85F0D0B}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D003-0000-0102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D003-0804-1102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{5783F2D7-D003-0804-2102-0060B0CE6BBA}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\AutoCAD Mechanical 2014 - 简体中文 (Simplified Chinese)");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk 360");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk ReCap");

            // WOW6432Node holds the 32-bit registry view, so these uninstall entries are separate
            // from the 64-bit ones above.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{644E9589-F73A-49A4-AC61-A953B9DE5669}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{C070121A-C8C5-4D52-9A7D-D240631BD433}");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{F732FEDA-7713-4428-934B-EF83B8DD65D0}");

            // These six product codes are the same ones removed under Installer\Products in step
            // 6, so the two lists have to be kept in step. S-1-5-18 is the LocalSystem account,
            // under which per-machine installs are recorded.
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1300003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2F3ABA1301003301102011D134183577");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875300D0000102000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875300D4080112000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\7D2F3875300D4080122000060BECB6AB");
            DeleteRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\DAC82B25D94FAB74F9EF922C8EF5D0B0");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            updateProgress?.Invoke(70);

            // 8. 清理软件用户配置信息文件
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders", "AppData", logMessage);

            // The ?? "" guard keeps Path.Combine from throwing ArgumentNullException when a Shell
            // Folders value cannot be read.
            DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\AutoCAD Mechanical 2014"));
            if (cleanSharedComponents)
            {
                DeleteDirectory(Path.Combine(localAppData ?? "", @"Autodesk\Autodesk Sync"));
            }
            DeleteDirectory(Path.Combine(appData ?? "", @"Autodesk\AutoCAD Mechanical 2014"));
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            updateProgress?.Invoke(80);

            // 9. 清理程序数据残留文件
            if (cleanSharedComponents)
            {
                KillProcess("AdSync.exe");
            }
            DeleteDirectory(@"C:\ProgramData\Autodesk\AutoCAD Mechanical 2014");
            if (cleanSharedComponents)
            {
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk ReCap");
                DeleteDirectory(@"C:\ProgramData\Autodesk\Autodesk Sync");
                DeleteDirectory(@"C:\ProgramData\Autodesk\ApplicationPlugins");
                DeleteDirectory(@"C:\Program Files\Autodesk\Autodesk Sync");
            }
            DeleteDirectory(@"C:\Users\Public\Documents\Autodesk\AutoCAD Mechanical 2014");
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            updateProgress?.Invoke(90);
        }
    }
}
