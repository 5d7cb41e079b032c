using System;
namespace Norreren
{
	/// <summary>
	/// Inventor清理器
	/// </summary>
	public partial class InventorCleaner : ICleaner
	{
        #region 常量定义
        /// <summary>
        /// Inventor 清理完成提示消息
        /// </summary>
        private const string CleanCompleteTip = "Inventor_{0} - 软件清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>
        /// Inventor 全版本清理完成提示消息
        /// </summary>
        private const string CleanAllCompleteTip = "Inventor 全版本清理工作已完成！\r\n如安装遇其他错误，根据错误代码进行修复后再安装！";

        /// <summary>
        /// The releases CleanAll walks, 2014 to 2027 as in the switch of Clean. The list's length also
        /// sets CleanAll's per-version progress step.
        /// </summary>
        private readonly int[] _supportedVersions = new int[]
        {
            2014, 2015, 2016, 2017, 2018, 2019, 2020, 2021,
            2022, 2023, 2024, 2025, 2026, 2027
        };
        #endregion

        /// <summary>
        /// 执行 Inventor 清理
        /// </summary>
        /// <param name="year">年份版本号</param>
        /// <param name="updateProgress">更新进度回调</param>
        /// <param name="logMessage">日志输出回调</param>
        public void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // This overload never cleans shared components and never shows a completion notice.
            Clean(year, false, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 执行 Inventor 清理（带共享组件清理选项）
        /// </summary>
        /// <param name="year">年份版本号</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">更新进度回调</param>
        /// <param name="logMessage">日志输出回调</param>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            Clean(year, cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 执行 Inventor 清理（完整版本，带共享组件清理选项和消息框委托）
        /// </summary>
        /// <param name="year">年份版本号</param>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">更新进度回调</param>
        /// <param name="logMessage">日志输出回调</param>
        /// <param name="showMessageBox">消息框显示回调</param>
        public void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            string version = $"Inventor {year}";
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 开始清理 {version} 版本");

            updateProgress?.Invoke(0);

            try
            {
                // 处理共享组件
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户确认清理共享组件");
                    // 清理共享组件的逻辑已经在各自的Clean方法中处理
                    updateProgress?.Invoke(10);
                }
                else
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件，跳过共享组件清理步骤");
                    // Both branches move progress to 10. The flag only matters through the
                    // per-year methods, which receive it.
                    updateProgress?.Invoke(10);
                }

                // 根据年份执行不同的清理逻辑
                switch (year)
                {
                    // Only the years listed here are cleaned. Any other year goes to default.
                    case 2014:
                        CleanInventor2014(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2015:
                        CleanInventor2015(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2016:
                        CleanInventor2016(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2017:
                        CleanInventor2017(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2018:
                        CleanInventor2018(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2019:
                        CleanInventor2019(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2020:
                        CleanInventor2020(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2021:
                        CleanInventor2021(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2022:
                        CleanInventor2022(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2023:
                        CleanInventor2023(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2024:
                        CleanInventor2024(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2025:
                        CleanInventor2025(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2026:
                        CleanInventor2026(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    case 2027:
                        CleanInventor2027(updateProgress, logMessage, cleanSharedComponents);
                        break;
                    default:
                        logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 不支持的版本：{year}");
                        updateProgress?.Invoke(100);
                        // An unsupported year still sets progress to 100 so the caller's bar
                        // completes. It returns before the completion notice and the closing log
                        // line.
                        return;
                }

                updateProgress?.Invoke(100);

                // 显示清理完成提示（检查EditBox2Content注册表项）
                string editBox2Content = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\InventorCleaner", "EditBox2Content", logMessage) ?? "";
                // The notice is skipped only when the stored value is exactly "1". A missing value
                // becomes "", so by default the notice is shown.
                if (editBox2Content != "1")
                {
                    if (showMessageBox != null)
                    {
                        // The year fills the {0} placeholder in CleanCompleteTip.
                        string completeTip = string.Format(CleanCompleteTip, year);
                        showMessageBox(completeTip, $"Inventor {year} 清理完成", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, true);
                    }
                }

                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 本次清理已结束，感谢使用！");
            }
            catch (Exception ex)
            {
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 清理失败：{ex.Message}");
                // Progress also ends at 100 on failure, so the bar never stops partway.
                updateProgress?.Invoke(100);
            }
        }

        /// <summary>
        /// 执行所有 Inventor 版本的清理
        /// </summary>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">更新进度回调</param>
        /// <param name="logMessage">日志输出回调</param>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage)
        {
            // With no message box delegate, no completion notice is shown.
            CleanAll(cleanSharedComponents, updateProgress, logMessage, null);
        }

        /// <summary>
        /// 执行所有 Inventor 版本的清理（完整版本，带消息框委托）
        /// </summary>
        /// <param name="cleanSharedComponents">是否清理共享组件</param>
        /// <param name="updateProgress">更新进度回调</param>
        /// <param name="logMessage">日志输出回调</param>
        /// <param name="showMessageBox">消息框显示回调</param>
        public void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox)
        {
            logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== 开始执行 Inventor 全版本清理 =====");

            updateProgress?.Invoke(0);

            try
            {
                // 处理共享组件（只在开始时提示一次）
                if (cleanSharedComponents)
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户确认清理所有共享组件");
                }
                else
                {
                    logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 用户取消清理共享组件");
                }

                int totalVersions = _supportedVersions.Length;
                // Integer division, so any remainder is dropped. For example, 14 entries give 7
                // per step and the loop ends at 98, capped to 90 below. An empty
                // _supportedVersions throws DivideByZeroException here, which the catch below
                // reports as a failed run.
                int progressPerVersion = 100 / totalVersions;
                int currentProgress = 0;

                // 顺序执行每个版本的清理工作
                foreach (int year in _supportedVersions)
                {
                    // The leading newline separates each year's block in the log.
                    logMessage?.Invoke($"\n[{DateTime.Now:HH:mm:ss}] ----- 开始清理 Inventor {year} -----");

                    // 执行单个版本的清理（不传递 showMessageBox，避免每次弹窗）
                    Clean(year, cleanSharedComponents, null, logMessage, null);

                    currentProgress += progressPerVersion;
                    // The overall bar is held at 90 or below until every year is done. The final
                    // 100 is set only after the notice.
                    updateProgress?.Invoke(Math.Min(currentProgress, 90)); // 留10%给最终操作
                }

                // 显示全版本清理完成提示（检查EditBox2Content注册表项）
                string editBox2Content = GetRegistryValue(Microsoft.Win32.RegistryHive.CurrentUser, @"SOFTWARE\InventorCleaner", "EditBox2Content", logMessage) ?? "";
                if (editBox2Content != "1")
                {
                    if (showMessageBox != null)
                    {
                        showMessageBox(CleanAllCompleteTip, "Inventor 全版本清理完成", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, true);
                    }
                }

                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] ===== Inventor 全版本清理完成 =====");
                updateProgress?.Invoke(100);
            }
            catch (Exception ex)
            {
                // Per-year failures are logged by the inner Clean. This catch is reached only by
                // errors in the loop setup or in the final notice step.
                logMessage?.Invoke($"[{DateTime.Now:HH:mm:ss}] 全版本清理失败：{ex.Message}");
                updateProgress?.Invoke(100);
            }
        }
    }
}
