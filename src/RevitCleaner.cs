using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Norreren
{
    /// <summary>
    /// Revit 版本清理器实现
    /// </summary>
    public partial class RevitCleaner : ICleaner
    {
        #region 内部支持版本配置及常量

        /// <summary>
        /// 软件清理完成提示（Revit 单版本清理时使用）
        /// </summary>
        private const string CleanCompleteTip =
            "Revit_{0} - 软件清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>
        /// 全版本清理完成提示（CleanAll 时使用）
        /// </summary>
        private const string CleanAllCompleteTip =
            "Revit 全版本清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>
        /// The releases CleanAll walks, 2012 to 2027 as in the switch of Clean. The list's length also
        /// sets CleanAll's per-version progress step.
        /// </summary>
        private readonly int[] _supportedVersions = new int[]
        {
            2012, 2013, 2014, 2015, 2016, 2017, 2018, 2019,
            2020, 2021, 2022, 2023, 2024, 2025, 2026, 2027
        };

        #endregion

        #region 公共方法

        /// <summary>
        /// 清理指定 Revit 版本（不包含共享组件）
        /// </summary>
        /// <param name="year">版本年份</param>
        /// <param name="updateProgress">进度回调</param>
        /// <param name="logMessage">日志回调</param>
        public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // This overload passes no message box callback, so a completion notice is never shown
            // through it.
            Clean(year, false, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理指定 Revit 版本（包含共享组件）
        /// </summary>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // This overload also passes null for the message box, so no notice is shown.
            Clean(year, cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 清理指定 Revit 版本（带提示窗口回调）
        /// </summary>
        /// <param name="year">版本年份</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度回调</param>
        /// <param name="logMessage">日志回调</param>
        /// <param name="showMessageBox">弹窗回调</param>
        public void Clean(
            int year,
            bool cleanSharedComponents,
            UpdateProgressDelegate updateProgress,
            LogMessageDelegate logMessage,
            ShowMessageBoxDelegate showMessageBox)
        {
            string revitVersion = $"Revit {year}";

            // 在日志中通知进入哪个 Revit 年份的清理流程（开始）
            if (logMessage != null)
            {
                // Every log line starts with a 24-hour time stamp, for example [14:05:09].
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理 {revitVersion} 版本");
            }

            if (updateProgress != null)
            {
                updateProgress.Invoke(0);
            }

            try
            {
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户确认清理共享组件");
                    // Both branches report 10. The per-version methods then move from 20 to 90,
                    // and Clean itself reports 100 when they return.
                    updateProgress?.Invoke(10);
                }
                else
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件，跳过共享组件清理步骤");
                    updateProgress?.Invoke(10);
                }

                // Each supported year maps to its own method. Any year without a case falls to
                // default, which only logs.
                switch (year)
                {
                    case 2012:
                        CleanRevit2012(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2013:
                        CleanRevit2013(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2014:
                        CleanRevit2014(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2015:
                        CleanRevit2015(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2016:
                        CleanRevit2016(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2017:
                        CleanRevit2017(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2018:
                        CleanRevit2018(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2019:
                        CleanRevit2019(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2020:
                        CleanRevit2020(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2021:
                        CleanRevit2021(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2022:
                        CleanRevit2022(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2023:
                        CleanRevit2023(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2024:
                        CleanRevit2024(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2025:
                        CleanRevit2025(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2026:
                        CleanRevit2026(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2027:
                        CleanRevit2027(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    default:
                        // 未支持的版本只记录一条日志
                        if (logMessage != null)
                        {
                            logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 不支持的版本：{year}");
                        }
                        if (updateProgress != null)
                        {
                            updateProgress.Invoke(100);
                        }
                        // Returns before the notice and the closing log line, so an unsupported
                        // year shows no completion message. Progress is still set to 100 first.
                        return;
                }

                if (updateProgress != null)
                {
                    updateProgress.Invoke(100);
                }

                // 完成提示框
                var silentValue = GetRegistryValue(
                    Microsoft.Win32.RegistryHive.CurrentUser,
                    @"SOFTWARE\RevitCleaner",
                    "EditBox2Content",
                    logMessage);

                // The notice is suppressed when the current user's SOFTWARE\RevitCleaner value
                // EditBox2Content is exactly "1", or when no showMessageBox callback was passed. A
                // missing value (null) is treated as "" and so does not suppress it.
                if ((silentValue ?? "") != "1" && showMessageBox != null)
                {
                    string tip = string.Format(CleanCompleteTip, year);
                    string caption = $"Revit {year} 清理完成";
                    showMessageBox.Invoke(tip, caption,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information,
                        true);
                }

                // 日志
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理已结束，感谢使用！");
                }
            }
            catch (Exception ex)
            {
                // 将失败的错误返回到日志
                if (logMessage != null)
                {
                    // Any exception from a step ends this version's run. The remaining steps are
                    // skipped, no notice is shown, and only the exception message reaches the log.
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理失败：{ex.Message}");
                }
                if (updateProgress != null)
                {
                    // Forced to 100 on failure so the bar does not stay at whatever value the
                    // failed step last reported.
                    updateProgress.Invoke(100);
                }
            }
        }

        /// <summary>
        /// 一键清理所有支持的 Revit 版本（按支持年列表循环调用单版本清理）
        /// </summary>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // This overload passes null for the message box, so the summary notice is never shown
            // through it.
            CleanAll(cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 一键清理所有 Revit 版本（带提示窗口回调）
        /// </summary>
        public void CleanAll(
            bool cleanSharedComponents,
            UpdateProgressDelegate updateProgress,
            LogMessageDelegate logMessage,
            ShowMessageBoxDelegate showMessageBox)
        {
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 开始执行 Revit 全版本清理 =====");
            }

            // 重置进度条
            if (updateProgress != null)
            {
                updateProgress.Invoke(0);
            }

            try
            {
                // 确认清理共享组件
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户确认清理所有共享组件");
                }
                else
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件");
                }

                // 计算每个版本的进度步长
                int totalSteps = _supportedVersions.Length;
                // Integer division drops the remainder. For example, 16 versions give a step of 6,
                // and the running total reaches 96 after the last version.
                int progressStep = 100 / totalSteps;
                int currentProgress = 0;

                // 逐个清理每个版本
                foreach (int version in _supportedVersions)
                {
                    if (logMessage != null)
                    {
                        // The leading newline separates one version's block of log lines from the
                        // next.
                        logMessage.Invoke($"\n[{DateTime.Now:HH:mm:ss}] ----- 开始清理 Revit {version} -----");
                    }

                    // Passing null for progress keeps each version's own 0 to 100 sequence from
                    // dragging the overall bar back down. Passing null for the message box means
                    // no per-version notices appear, only the single summary one below. Clean
                    // catches its own exceptions, so a failing version is logged and the loop
                    // moves on to the next one.
                    Clean(version, cleanSharedComponents, null, logMessage, null);

                    currentProgress += progressStep;
                    if (updateProgress != null)
                    {
                        // Capped at 90 so the final 10 percent is reserved for the completion
                        // stage. With a step of 6 the bar reaches 90 after 15 versions and stays
                        // there.
                        updateProgress.Invoke(Math.Min(currentProgress, 90));
                    }
                }

                // 完成
                // 是否显示“全部完成”提示
                var silentValue = GetRegistryValue(
                    Microsoft.Win32.RegistryHive.CurrentUser,
                    @"SOFTWARE\RevitCleaner",
                    "EditBox2Content",
                    logMessage);

                if ((silentValue ?? "") != "1" && showMessageBox != null)
                {
                    showMessageBox.Invoke(CleanAllCompleteTip, "Revit 全版本清理完成",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information,
                        true);
                }

                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== Revit 全版本清理完成 =====");
                }

                // 设置进度条为100%
                if (updateProgress != null)
                {
                    // 100 is reported only after the notice callback returns and the final log
                    // line is written.
                    updateProgress.Invoke(100);
                }
            }
            catch (Exception ex)
            {
                // 记录清理过程中发生的任何异常
                if (logMessage != null)
                {
                    // Per-version failures are already caught inside Clean, so this only sees
                    // exceptions raised by this method's own steps or escaping from the callbacks.
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 全版本清理失败：{ex.Message}");
                }
                if (updateProgress != null)
                {
                    updateProgress.Invoke(100);
                }
            }
        }

        #endregion

        #region 单版本清理方法

        /// <summary>
        /// Revit 2012 清理
        /// </summary>
        private void CleanRevit2012(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            // Steps report progress 20 through 90 in order. There is no try block here, so an
            // exception stops the remaining steps and is handled by Clean.
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 Revit 2012 =====");
            }

            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2012");
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(20);
            }

            // 2. 获取安装路径并记录
            string installPath = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit Architecture 2012",
                "InstallationLocation", logMessage);
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 读取安装目录: {installPath ?? "未找到"}");
            }

            // 安全检查：确保安装路径不为空且不是系统根目录
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                // This is the only deletion target taken from the registry rather than a fixed
                // path, which is why it is guarded against empty and root values.
                DeleteDirectory(installPath);
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已删除软件安装目录：{installPath}");
                }
            }
            else
            {
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除");
                }
            }

            if (updateProgress != null)
            {
                updateProgress.Invoke(30);
            }

            // 4. 开始菜单相关
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit Architecture 2012");
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(40);
            }

            // 5. 桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\Revit Architecture 2012.lnk");
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(50);
            }

            // 6. 主程序注册表相关
            string[] regPaths1 =
            {
                @"SOFTWARE\Classes\Installer\Products\0A4B643700210110804007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\0A4B643700211110804007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\D880FF42FCDCC084A8B4891FA445AC8A"
            };

            // The names under Installer\Products are the same 32-character names that step 7
            // removes again under UserData\S-1-5-18. Both places are cleared for each name.
            foreach (string path in regPaths1)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, path);
            }
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            }

            // 7. 软件安装位置注册表相关
            string[] regPaths2 =
            {
                @"SOFTWARE\Autodesk\Extensions\2012",
                @"SOFTWARE\Autodesk\RAC 2012",
                @"SOFTWARE\Autodesk\Revit\2012",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-1200-0110-0804-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-1200-0111-0804-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit Architecture 2012",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{24FF088D-CDCF-480C-8A4B-98F14A54CAA8}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700210110804007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700211110804007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\D880FF42FCDCC084A8B4891FA445AC8A"
            };

            // Uninstall entries are listed under both the plain path and the WOW6432Node path.
            // Each path is deleted as written.
            foreach (string path in regPaths2)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, path);
            }

            // 清理当前用户下的注册表信息
            string[] regPathsUser =
            {
                @"SOFTWARE\Autodesk\Revit\2012",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit Architecture 2012",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit Architecture 2012"
            };
            foreach (string path in regPathsUser)
            {
                // CurrentUser entries are removed only for the account running the cleaner. Other
                // users' profiles keep theirs.
                DeleteRegistryKey(RegistryHive.CurrentUser, path);
            }

            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(60);
            }

            // 8. 用户配置文件夹
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "AppData", logMessage);

            if (!string.IsNullOrEmpty(localAppData))
            {
                // The second argument is relative, so Path.Combine appends it under the user's
                // folder.
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Revit\Autodesk Revit Architecture 2012"));
            }
            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Revit\Autodesk Revit Architecture 2012"));
            }
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(70);
            }

            // 9. 程序数据及附加模块残留
            DeleteFile(@"C:\ProgramData\Autodesk\CADManagerCtrlUtility\RAC_2012.xml");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RAC 2012");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Structural\Common Data\2012");

            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2012");

            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(80);
            }

            // 共享组件清理（2012 仅清理 2012 材质库相关注册表与目录）
            if (cleanSharedComponents)
            {
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 10. 开始清理共享组件（2012 材质库）");
                }
                // 2012 材质库 Products
                string[] sharedRegPaths2012Products =
                {
                    @"SOFTWARE\Classes\Installer\Products\2C7380F890EE3094883F9167EFF7FFE4",
                    @"SOFTWARE\Classes\Installer\Products\5171575B01CE9D34C859261E634833FE",
                    @"SOFTWARE\Classes\Installer\Products\9CD02456E603173409F54FCDB314E825"
                };
                foreach (string path in sharedRegPaths2012Products)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                // S-1-5-18 Products 中同名子键可能已被上一步删除，幂等处理
                string[] sharedRegPaths2012UserData =
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2C7380F890EE3094883F9167EFF7FFE4",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\5171575B01CE9D34C859261E634833FE",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9CD02456E603173409F54FCDB314E825"
                };
                foreach (string path in sharedRegPaths2012UserData)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                // 2012 材质库卸载信息
                string[] sharedRegPaths2012 =
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{65420DC9-306E-4371-905F-F4DC3B418E52}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{8F0837C2-EE09-4903-88F3-1976FE7FFF4E}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{B5751715-EC10-43D9-8C95-62E1368433EF}"
                };
                foreach (string path in sharedRegPaths2012)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                // 2012 材质库常规目录
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2012");

                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2012 材质库相关已移除）");
                }
            }
            else
            {
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 10. 已跳过共享组件清理（未勾选共享组件选项）");
                }
            }
            // 90 is reported whether or not the shared components block ran, so progress looks the
            // same either way.
            if (updateProgress != null)
            {
                updateProgress.Invoke(90);
            }

            // 11. 清理完成
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== Revit 2012 清理完成 =====");
            }
        }

        /// <summary>
        /// Revit 2013 清理
        /// </summary>
        private void CleanRevit2013(UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, bool cleanSharedComponents)
        {
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 开始清理 Revit 2013 =====");
            }

            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 1. 本次清理版本号：AutoDesk Revit 2013");
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(20);
            }

            // 2. 获取安装路径并记录
            string installPath = GetRegistryValue(RegistryHive.LocalMachine,
                @"SOFTWARE\Autodesk\Revit\2013\REVIT-05:0804",
                "InstallationLocation", logMessage);
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 2. 读取安装目录: {installPath ?? "未找到"}");
            }

            // 安全检查：确保安装路径不为空且不是系统根目录
            if (!string.IsNullOrEmpty(installPath) && !IsRootDirectory(installPath))
            {
                // As for 2012, this is the one registry-derived deletion target, guarded against
                // empty and root values.
                DeleteDirectory(installPath);
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 已删除软件安装目录：{installPath}");
                }
            }
            else
            {
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 3. 安装目录未找到或为根目录，跳过删除");
                }
            }

            if (updateProgress != null)
            {
                updateProgress.Invoke(30);
            }

            // 4. 开始菜单相关
            DeleteDirectory(@"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\Autodesk\Revit 2013");
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 4. 已清理开始菜单相关信息");
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(40);
            }

            // 5. 桌面快捷方式
            DeleteFile(@"C:\Users\Public\Desktop\Revit 2013.lnk");
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 5. 已清理桌面软件关联图标");
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(50);
            }

            // 6. 主程序注册表相关
            string[] regPaths1 =
            {
                @"SOFTWARE\Classes\Installer\Products\0A4B643700310150804007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\0A4B643700311150804007C5D0680240",
                @"SOFTWARE\Classes\Installer\Products\2A0C6C729CE2AEF4EBB256E9AA2C6CC8"
            };

            // The 2013 product names are removed here and again under UserData\S-1-5-18 in step 7.
            foreach (string path in regPaths1)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, path);
            }
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 6. 已清理主程序注册表关联信息");
            }

            // 7. 软件安装位置注册表相关
            string[] regPaths2 =
            {
                @"SOFTWARE\Autodesk\Extensions\2013",
                @"SOFTWARE\Autodesk\Revit\2013",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2013",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-1300-0510-0804-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{7346B4A0-1300-0511-0804-705C0D862004}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Autodesk Revit 2013",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{27C6C0A2-2EC9-4FEA-BE2B-659EAAC2C68C}",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700310150804007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\0A4B643700311150804007C5D0680240",
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\2A0C6C729CE2AEF4EBB256E9AA2C6CC8"
            };

            foreach (string path in regPaths2)
            {
                DeleteRegistryKey(RegistryHive.LocalMachine, path);
            }

            // 清理当前用户下的注册表信息
            string[] regPathsUser =
            {
                @"SOFTWARE\Autodesk\Revit\2013",
                @"SOFTWARE\Autodesk\Revit\Autodesk Revit 2013",
                @"SOFTWARE\Autodesk\Revit\Shortcuts\Revit 2013"
            };
            foreach (string path in regPathsUser)
            {
                // Only the running user's CurrentUser keys are removed.
                DeleteRegistryKey(RegistryHive.CurrentUser, path);
            }

            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 7. 已清理软件安装位置注册表信息");
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(60);
            }

            // 8. 用户配置文件夹
            string localAppData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "Local AppData", logMessage);
            string appData = GetRegistryValue(RegistryHive.CurrentUser,
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders",
                "AppData", logMessage);

            if (!string.IsNullOrEmpty(localAppData))
            {
                // The profile folder name must match the product name used by this version,
                // "Autodesk Revit 2013".
                DeleteDirectory(Path.Combine(localAppData, @"Autodesk\Revit\Autodesk Revit 2013"));
            }
            if (!string.IsNullOrEmpty(appData))
            {
                DeleteDirectory(Path.Combine(appData, @"Autodesk\Revit\Autodesk Revit 2013"));
            }
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 8. 已清理软件用户配置信息文件");
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(70);
            }

            // 9. 程序数据及附加模块残留
            DeleteDirectory(@"C:\ProgramData\Autodesk\Revit Server 2013");
            DeleteDirectory(@"C:\ProgramData\Autodesk\RVT 2013");
            DeleteDirectory(@"C:\ProgramData\Autodesk\Structural\Common Data\2013");

            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Extensions 2013");
            DeleteDirectory(@"C:\Program Files\Common Files\Autodesk Shared\Structural\COM\2013");
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 9. 已清理程序数据残留文件");
            }
            if (updateProgress != null)
            {
                updateProgress.Invoke(80);
            }

            // 共享组件清理（2013 仅清理 2013 材质库相关注册表与目录）
            if (cleanSharedComponents)
            {
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 10. 开始清理共享组件（2013 材质库）");
                }
                // Revit 2013 材质库 Products
                string[] sharedRegPaths2013Products =
                {
                    @"SOFTWARE\Classes\Installer\Products\9B21E606F14644642AA2FF83EA89A0DF",
                    @"SOFTWARE\Classes\Installer\Products\BEEBE7110BD58C34F96DDD85D31B25DD",
                    @"SOFTWARE\Classes\Installer\Products\CEE06785A6B84F3418AA96E683D1AFDD"
                };
                foreach (string path in sharedRegPaths2013Products)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                // S-1-5-18 Products 中同名子键可能已被上一步删除，幂等处理
                string[] sharedRegPaths2013UserData =
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\9B21E606F14644642AA2FF83EA89A0DF",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\BEEBE7110BD58C34F96DDD85D31B25DD",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\CEE06785A6B84F3418AA96E683D1AFDD"
                };
                foreach (string path in sharedRegPaths2013UserData)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                // 2013 材质库卸载信息
                string[] sharedRegPaths2013 =
                {
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{117EBEEB-5DB0-43C8-9FD6-DD583DB152DD}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{58760EEC-8B6A-43F4-81AA-696E381DFADD}",
                    @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{606E12B9-641F-4644-A22A-FF38AE980AFD}"
                };
                foreach (string path in sharedRegPaths2013)
                {
                    DeleteRegistryKey(RegistryHive.LocalMachine, path);
                }
                // 2013 材质库常规目录
                DeleteDirectory(@"C:\Program Files (x86)\Common Files\Autodesk Shared\Materials\2013");

                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 10. 共享组件清理完成（2013 材质库相关已移除）");
                }
            }
            else
            {
                if (logMessage != null)
                {
                    logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] 10. 已跳过共享组件清理（未勾选共享组件选项）");
                }
            }
            // Reported on both branches, so the next value the caller sees is 100 from Clean.
            if (updateProgress != null)
            {
                updateProgress.Invoke(90);
            }

            // 11. 清理完成
            if (logMessage != null)
            {
                logMessage.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== Revit 2013 清理完成 =====");
            }
        }

        #endregion
    }
}
