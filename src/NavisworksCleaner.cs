using System;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using System.Management;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Web.Script.Serialization;

namespace Norreren
{
    /// <summary>
    /// Navisworks 清理器实现
    /// </summary>
    public partial class NavisworksCleaner : ICleaner
    {
        /// <summary>
        /// {0} is filled with the year when the single-year notice is shown.
        /// </summary>
        private const string CleanCompleteTip = "Navisworks_{0} - 软件清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";
        private const string CleanAllCompleteTip = "Navisworks 全版本清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>
        /// The releases CleanAll walks, 2014 to 2027 as in the switch of Clean. The list's length also
        /// sets CleanAll's per-version progress step.
        /// </summary>
        private readonly int[] _supportedVersions = new int[]
        {
            2014, 2015, 2016, 2017, 2018, 2019, 2020, 2021,
            2022, 2023, 2024, 2025, 2026, 2027
        };

        public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // Defaults to keeping shared components and showing no completion notice.
            Clean(year, false, updateProgress, logMessage, null);
        }
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            Clean(year, cleanSharedComponents, updateProgress, logMessage, null);
        }
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            string software = $"Navisworks {year}";
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理 {software} 版本");
            updateProgress?.Invoke(0);

            try
            {
                // 记录用户的清理共享组件选择
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户确认清理共享组件");
                    // Both choices report 10 so progress moves the same way whether or not shared
                    // components are cleaned.
                    updateProgress?.Invoke(10);
                }
                else
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件，跳过共享组件清理步骤");
                    updateProgress?.Invoke(10);
                }

                // 执行特定版本的清理操作
                switch (year)
                {
                    case 2014:
                        CleanNavisworks2014(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2015:
                        CleanNavisworks2015(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2016:
                        CleanNavisworks2016(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2017:
                        CleanNavisworks2017(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2018:
                        CleanNavisworks2018(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2019:
                        CleanNavisworks2019(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2020:
                        CleanNavisworks2020(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2021:
                        CleanNavisworks2021(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2022:
                        CleanNavisworks2022(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2023:
                        CleanNavisworks2023(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2024:
                        CleanNavisworks2024(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2025:
                        CleanNavisworks2025(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2026:
                        CleanNavisworks2026(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2027:
                        CleanNavisworks2027(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    // An unsupported year ends early with progress at 100. It skips the completion
                    // notice and the closing log line.
                    default:
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 不支持的版本：{year}");
                        updateProgress?.Invoke(100);
                        return;
                }

                // 完成清理
                updateProgress?.Invoke(100);

                // 显示清理完成提示
                string editBox2Content = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\NavisworksCleaner", "EditBox2Content", logMessage) ?? "";
                // The notice is suppressed only when the value is exactly "1". A missing value
                // becomes "" and the notice is still shown.
                bool noticeSuppressed = editBox2Content == "1";
                // The shorter overloads pass no message box, and CleanAll passes none for each
                // year, so no per-year notice is shown in those cases.
                if (!noticeSuppressed && showMessageBox != null)
                {
                    showMessageBox(string.Format(CleanCompleteTip, year), 
                        $"Navisworks {year} 清理完成", 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Information, 
                        true);
                }

                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理已结束，感谢使用！");
            }
            catch (Exception ex)
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理失败：{ex.Message}");
                // Progress is forced to 100 so the caller's bar doesn't stall at a partial value.
                // No completion notice is shown after a failure.
                updateProgress?.Invoke(100);
            }
        }

        /// <summary>
        /// 清理所有支持的Navisworks版本
        /// </summary>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">进度更新回调</param>
        /// <param name="logMessage">日志消息回调</param>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            CleanAll(cleanSharedComponents, updateProgress, logMessage, null);
        }
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 开始执行 Navisworks 全版本清理 =====");
            updateProgress?.Invoke(0);

            try
            {
                // 预先记录用户的清理共享组件选择
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户确认清理所有共享组件");
                }
                else
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件");
                }
                
                int totalVersions = _supportedVersions.Length;
                // Integer division, so leftover percent is dropped: 14 entries give 7 each, which
                // adds up to 98. An empty _supportedVersions throws DivideByZeroException here,
                // which the catch below reports as a failed run.
                int progressPerVersion = 100 / totalVersions;
                int currentProgress = 0;
                
                foreach (int year in _supportedVersions)
                {
                    // Each year runs without a progress callback, so its own 0/10/100 reports
                    // don't make the overall bar jump. It also runs without a message box, so only
                    // one summary notice appears. Clean catches its own exceptions, so a failing
                    // year is logged and the loop moves on.
                    logMessage?.Invoke($"\n[{DateTime.Now:HH:mm:ss}] ----- 开始清理 Navisworks {year} -----");
                    
                    // 执行版本清理，不传递进度更新
                    Clean(year, cleanSharedComponents, null, logMessage, null);
                    
                    // 更新进度
                    currentProgress += progressPerVersion;
                    // Capped at 90 so the bar reaches 100 only after the summary notice and final
                    // log line.
                    updateProgress?.Invoke(Math.Min(currentProgress, 90));
                }
                
                // 显示清理完成提示
                string editBox2Content = GetRegistryValue(RegistryHive.CurrentUser, "SOFTWARE\\NavisworksCleaner", "EditBox2Content", logMessage) ?? "";
                // Same opt-out rule as the single-year notice: only "1" suppresses it.
                bool noticeSuppressed = editBox2Content == "1";
                if (!noticeSuppressed && showMessageBox != null)
                {
                    showMessageBox(CleanAllCompleteTip, 
                        "Navisworks 全版本清理完成", 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Information, 
                        true);
                }
                
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== Navisworks 全版本清理完成 =====");
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 全版本清理失败：{ex.Message}");
                // Progress is forced to 100 so the overall bar finishes even when the run stops
                // early.
                updateProgress?.Invoke(100);
            }
        }
    }
}
