/*
 * Runs a cleanup job for a chosen software name and version on a background thread, while all UI
 * work stays on the UI thread. PerformCleanup checks the selection, disables the button and asks
 * whether shared components should be included. It then starts ExecuteCleanupTask with a packed
 * object array, and that worker logs a start line, parses the year and hands off to one
 * product-specific cleaner class picked by exact string match. Progress, log, dialog and button
 * calls go through the Safely helpers and ShowMessageBoxDirectly, which marshal through the
 * SynchronizationContext captured in the constructor, so the thread that builds the service
 * decides where those calls run. The _isCleaning flag, set at start and cleared in the worker's
 * finally block, turns away a second run until the first is done; that block also re-enables the
 * button and briefly makes the "Form1" window top-most to bring it forward.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace Norreren
{
    /// <summary>
    /// 清理服务类，提供软件清理相关的功能
    /// </summary>
    public class CleanupService
    {
        // 消息框置顶选项（MB_TOPMOST）
        private const MessageBoxOptions MessageBoxTopMost = (MessageBoxOptions)0x40000;

        /// <summary>
        /// Guards against overlapping runs. PerformCleanup sets it true before the worker starts,
        /// and it is set false only by the worker's finally block or by the early validation
        /// return, so a second call during a run just logs a notice.
        /// </summary>
        private bool _isCleaning = false;
        /// <summary>
        /// Target for every marshaled UI call. Every helper checks it for null and then falls back
        /// to calling directly on a message-loop thread, or to console output.
        /// </summary>
        private SynchronizationContext _syncContext;
        /// <summary>
        /// Holds the first open form at construction time, or stays null if no form is open yet.
        /// The activation code in this class looks the window up again by type name instead of
        /// reading this field.
        /// </summary>
        private Form _mainForm;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CleanupService()
        {
            // 获取当前的同步上下文，这应该是UI线程的上下文
            _syncContext = SynchronizationContext.Current;
            // 安全检查，确保获取到了有效的同步上下文
            if (_syncContext == null)
            {
                // Only reached when the constructing thread had no current context. If creating
                // one throws, _syncContext stays null and each helper takes its no-context branch.
                try
                {
                    // 尝试创建默认的WindowsFormsSynchronizationContext
                    _syncContext = new WindowsFormsSynchronizationContext();
                }
                catch
                {
                    // 失败时打印调试信息
                    Console.WriteLine("警告：无法创建同步上下文，将在UI操作时使用备用方案");
                }
            }
            
            // 直接获取应用程序中的主窗体（Form1）实例
            if (Application.OpenForms.Count > 0)
            {
                // 保存第一个打开的窗体（即主窗体）的引用
                _mainForm = Application.OpenForms[0];
            }
        }

        /// <summary>
        /// 执行清理操作
        /// </summary>
        /// <param name="softwareName">软件名称</param>
        /// <param name="version">版本</param>
        /// <param name="updateProgress">更新进度委托</param>
        /// <param name="logMessage">日志记录委托</param>
        /// <param name="cleanupButton">清理按钮控件</param>
        public void PerformCleanup(string softwareName, string version, UpdateProgressDelegate updateProgress, 
            LogMessageDelegate logMessage, Control cleanupButton)
        {
            // Re-entry check: while an earlier run has not yet reached the worker's finally block,
            // the request is dropped with a timestamped log line and nothing else changes.
            if (_isCleaning)
            {
                // The HH:mm:ss format gives a prefix such as "[14:05:09] ", the same pattern used
                // for every log line in this class.
                LogMessageSafely(logMessage, $"[{DateTime.Now:HH:mm:ss}] 提示：清理操作正在进行中，请稍后再试...");
                // Returns before touching the flag or the button, so the running job keeps
                // ownership of both.
                return;
            }

            // Set before any dialog or thread start, so a second call that arrives while the
            // confirmation dialog below is open is turned away by the check above.
            _isCleaning = true;

            // Only exceptions raised in this method while preparing and starting the worker land
            // in the catch at the end; the worker handles its own errors.
            try
            {
                // 确保软件和版本已选择
                if (string.IsNullOrEmpty(softwareName) || version == "请选择要清理的版本")
                {
                    // Rejects a null or empty software name and a version equal to the placeholder
                    // prompt text. Other version strings are not checked until the worker parses
                    // them.
                    LogMessageSafely(logMessage, $"[{DateTime.Now:HH:mm:ss}] 错误：请选择有效的软件和版本");
                    // 使用安全的方式显示消息框
                    ShowMessageBoxDirectly("请先选择有效的软件和版本！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning, true);
                    // The flag must be cleared here because this path returns before any worker
                    // exists, and otherwise only the worker's finally block would reset it.
                    _isCleaning = false;
                    // The button has not been disabled yet on this path, so nothing needs
                    // restoring.
                    return;
                }

                // 禁用清理按钮
                DisableButtonSafely(cleanupButton);

                // 安全地询问用户是否清理共享组件 - 使用直接调用确保UI正常响应
                bool cleanCommon = false;
                // Used only for the dialog caption: the all-versions option becomes a short
                // all-versions label, and any other value such as "2022版本" is shown unchanged.
                string cleanupVersionText = version == "清理全部版本" ? "全版本" : version;
                
                // If the dialog cannot be shown, that counts as a "No" answer: shared components
                // are left out and the run still goes ahead.
                try
                {
                    // 直接显示确认对话框，确保用户能够看到并响应
                    var result = ShowMessageBoxDirectly(
                        "是否清理共享组件？\n注意：清理共享组件可能会影响其他Autodesk产品的正常使用！",
                        $"确认清理{softwareName} {cleanupVersionText}",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning,
                        true); // 使用topMost参数
                    
                    // 检查用户的选择
                    cleanCommon = (result == DialogResult.Yes);
                }
                catch (Exception ex)
                {
                    // 记录错误但不中断流程
                    Console.WriteLine($"显示确认对话框失败: {ex.Message}");
                    // 默认不清理公共组件
                    cleanCommon = false;
                }

                // 在单独的线程中执行清理，避免UI阻塞
                object[] parameters = new object[]
                {
                    softwareName,
                    version,
                    cleanCommon,
                    updateProgress,
                    logMessage,
                    cleanupButton
                };

                // The ParameterizedThreadStart form takes a single object, so the arguments travel
                // as one array. ExecuteCleanupTask unpacks it by index, so the order (name,
                // version, cleanCommon, progress, log, button) must match its casts.
                Thread cleanupThread = new Thread(ExecuteCleanupTask);
                // A background thread does not keep the process alive. Closing the application
                // ends a running cleanup, and its finally block is then not guaranteed to run.
                cleanupThread.IsBackground = true; // 保持后台线程以避免程序无法退出
                // Normal is already the default priority for a new thread; this line only states
                // it.
                cleanupThread.Priority = ThreadPriority.Normal;
                // Start returns at once and PerformCleanup finishes while the worker runs.
                // Re-enabling the button and resetting the flag are therefore left entirely to the
                // worker.
                cleanupThread.Start(parameters);

                // 确保清理过程中窗体不会失去响应
                if (_syncContext != null)
                {
                    // Post queues the callback on the UI thread without waiting. It runs after the
                    // current handler returns and pumps pending messages once.
                    _syncContext.Post(_ =>
                    {
                        // 确保主窗体保持响应
                        try
                        {
                            // 检查并确保窗体能够接收消息
                            Application.DoEvents();
                        }
                        catch (Exception) { /* 忽略预期的异常 */ }
                    }, null);
                }
            }
            catch (Exception ex)
            {
                // Written through the log delegate with a timestamp; the exception is not rethrown
                // to the caller.
                LogMessageSafely(logMessage, $"[{DateTime.Now:HH:mm:ss}] 错误：启动清理线程失败 - {ex.Message}");
            }
        }

        /// <summary>
        /// 执行清理任务
        /// </summary>
        /// <param name="state">包含清理参数的对象</param>
        private void ExecuteCleanupTask(object state)
        {
            // The casts mirror the packing order in PerformCleanup, and index 2 is unboxed to
            // bool. A mismatch throws InvalidCastException here, before the try block below.
            object[] parameters = (object[])state;
            string softwareName = (string)parameters[0];
            string version = (string)parameters[1];
            bool cleanCommon = (bool)parameters[2];
            UpdateProgressDelegate updateProgress = (UpdateProgressDelegate)parameters[3];
            LogMessageDelegate logMessage = (LogMessageDelegate)parameters[4];
            Control cleanupButton = (Control)parameters[5];

            // Everything from here on is covered by the finally block, which resets the progress
            // bar, re-enables the button and clears _isCleaning whatever the outcome.
            try
            {
                // 重置进度
                UpdateProgressSafely(updateProgress, 0);

                // 记录开始
                LogMessageSafely(logMessage, $"[{DateTime.Now:HH:mm:ss}] 开始清理...");
                
                // This first chain only writes a log line naming the product. The cleaner itself
                // is chosen by the second chain further down, which repeats the same string
                // comparisons.
                if (version == "清理全部版本")
                {
                    // 执行批量清理操作
                    string cleanMessage = $"[{DateTime.Now:HH:mm:ss}] 开始执行";
                    
                    // Comparisons use exact, case-sensitive string equality, so the software name
                    // must match one of these literals character for character. The logged label
                    // can differ from the selection string.
                    if (softwareName == "Autodesk Maya")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Maya全版本清理");
                    }
                    else if (softwareName == "Autodesk CAD")
                    {
                        // The branches differ only in their label text. When adding a product,
                        // keep this list, the single-version list and the dispatch chain in step;
                        // otherwise a product is logged but never cleaned, or cleaned with no log
                        // line.
                        LogMessageSafely(logMessage, $"{cleanMessage}AutoCAD全版本清理");
                    }
                    else if (softwareName == "Autodesk 3Dmax")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}3ds Max全版本清理");
                    }
                    else if (softwareName == "Autodesk REVIT")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Revit全版本清理");
                    }
                    else if (softwareName == "Autodesk Inventor")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Inventor全版本清理");
                    }
                    else if (softwareName == "Autodesk Navisworks")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Navisworks全版本清理");
                    }
                    else if (softwareName == "Autodesk PowerMill")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}PowerMill全版本清理");
                    }
                    else if (softwareName == "Autodesk Civil3D")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Civil3D全版本清理");
                    }
                    else if (softwareName == "Autodesk Plant3D")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Plant3D全版本清理");
                    }
                    else if (softwareName == "Autodesk CAD 建筑版")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}AutoCAD Architecture全版本清理");
                    }
                    else if (softwareName == "Autodesk CAD 机械版")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}AutoCAD Mechanical全版本清理");
                    }
                    else if (softwareName == "Autodesk CAD 电气版")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}AutoCAD Electrical全版本清理");
                    }
                    else if (softwareName == "Autodesk MotionBuilder")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}MotionBuilder全版本清理");
                    }
                    else if (softwareName == "Autodesk Mudbox")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Mudbox全版本清理");
                    }
                    else
                    {
                        // 记录错误到控制台而不是日志框
                        Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] 错误：暂不支持批量清理");
                        // 使用MessageBox替换日志框中的提示
                        ShowMessageBoxDirectly("暂不支持清理全部版本", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information, true);
                    }
                }
                else
                {
                    // 处理单个版本清理请求
                    if (!int.TryParse(version.Replace("版本", "").Trim(), out int selectedVersion))
                    {
                        // Example: "2022版本" loses its suffix, becomes "2022" and parses to 2022. A
                        // value like "20a22版本" fails, and this exception goes to the
                        // FormatException handler below, which shows an error box; no cleaner is
                        // called.
                        throw new FormatException("无效的版本号格式");
                    }

                    // Single-version branch. Unlike the all-versions branch, an unmatched software
                    // name here logs nothing and shows no message.
                    string cleanMessage = $"[{DateTime.Now:HH:mm:ss}] 开始执行";
                    
                    // Same product list as above, with the parsed year inserted after the label,
                    // e.g. a selection of "2022版本" logs the label followed by " 2022版本清理".
                    if (softwareName == "Autodesk Maya")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Maya {selectedVersion}版本清理");
                    }
                    else if (softwareName == "Autodesk CAD")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}AutoCAD {selectedVersion}版本清理");
                    }
                    else if (softwareName == "Autodesk 3Dmax")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}3ds Max {selectedVersion}版本清理");
                    }
                    else if (softwareName == "Autodesk REVIT")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Revit {selectedVersion}版本清理");
                    }
                    else if (softwareName == "Autodesk Inventor")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Inventor {selectedVersion}版本清理");
                    }
                    else if (softwareName == "Autodesk Navisworks")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Navisworks {selectedVersion}版本清理");
                    }
                    else if (softwareName == "Autodesk PowerMill")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}PowerMill {selectedVersion}版本清理");
                    }
                    else if (softwareName == "Autodesk Civil3D")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Civil3D {selectedVersion}版本清理");
                    }
                    else if (softwareName == "Autodesk Plant3D")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Plant3D {selectedVersion}版本清理");
                    }
                    else if (softwareName == "Autodesk CAD 建筑版")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}AutoCAD Architecture {selectedVersion}版本清理");
                    }
                    else if (softwareName == "Autodesk CAD 机械版")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}AutoCAD Mechanical {selectedVersion}版本清理");
                    }
                    else if (softwareName == "Autodesk CAD 电气版")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}AutoCAD Electrical {selectedVersion}版本清理");
                    }
                    else if (softwareName == "Autodesk MotionBuilder")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}MotionBuilder {selectedVersion}版本清理");
                    }
                    else if (softwareName == "Autodesk Mudbox")
                    {
                        LogMessageSafely(logMessage, $"{cleanMessage}Mudbox {selectedVersion}版本清理");
                    }
                }

                // 实现AutoCAD软件的清理逻辑
                if (softwareName == "Autodesk CAD")
                {
                    // 调用AutoCAD清理实现类
                    AutoCADCleaner autocadCleaner = new AutoCADCleaner();
                    
                    // Each product block has the same shape: create a new cleaner, then call
                    // CleanAll for the all-versions option or Clean with the parsed year. Both
                    // receive the shared-component choice, the caller's delegates and
                    // ShowMessageBoxDirectly for their own dialogs.
                    if (version == "清理全部版本")
                    {
                        // The cleaner gets the caller's original progress and log delegates, not
                        // this class's Safely wrappers.
                        autocadCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        // This parse repeats the earlier one on the same string, so it succeeds
                        // whenever execution gets here. The named arguments map the year and the
                        // shared-component flag.
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int autocadVersion))
                        {
                            // Runs synchronously on this worker thread, so the finally block runs
                            // only after Clean returns or throws.
                            autocadCleaner.Clean(
                                year: autocadVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }
                // 实现Maya软件的清理逻辑
                else if (softwareName == "Autodesk Maya")
                {
                    // 调用Maya清理实现类
                    MayaCleaner mayaCleaner = new MayaCleaner();
                    
                    if (version == "清理全部版本")
                    {
                        mayaCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int mayaVersion))
                        {
                            mayaCleaner.Clean(
                                year: mayaVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }
                // 实现3ds Max软件的清理逻辑
                else if (softwareName == "Autodesk 3Dmax")
                {
                    // 调用3ds Max清理实现类
                    MaxCleaner maxCleaner = new MaxCleaner();
                    
                    // A new cleaner instance is created on every run, so this class carries no
                    // cleaner state from one cleanup to the next.
                    if (version == "清理全部版本")
                    {
                        maxCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int maxVersion))
                        {
                            maxCleaner.Clean(
                                year: maxVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }
                // 实现Revit软件的清理逻辑
                else if (softwareName == "Autodesk REVIT")
                {
                    // 调用Revit清理实现类
                    RevitCleaner revitCleaner = new RevitCleaner();
                    
                    // Exceptions thrown by any cleaner propagate to the generic handler below,
                    // which shows their message in an error box.
                    if (version == "清理全部版本")
                    {
                        revitCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int revitVersion))
                        {
                            revitCleaner.Clean(
                                year: revitVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }
                // 实现Inventor软件的清理逻辑
                else if (softwareName == "Autodesk Inventor")
                {
                    // 调用Inventor清理实现类
                    InventorCleaner inventorCleaner = new InventorCleaner();
                    
                    // CleanAll takes its arguments by position (flag, progress, log, message box).
                    // Clean takes the same ones plus the year, passed by name.
                    if (version == "清理全部版本")
                    {
                        inventorCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int inventorVersion))
                        {
                            inventorCleaner.Clean(
                                year: inventorVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }
                // 实现Navisworks软件的清理逻辑
                else if (softwareName == "Autodesk Navisworks")
                {
                    // 调用Navisworks清理实现类
                    NavisworksCleaner navisworksCleaner = new NavisworksCleaner();
                    
                    if (version == "清理全部版本")
                    {
                        navisworksCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int navisworksVersion))
                        {
                            navisworksCleaner.Clean(
                                year: navisworksVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }
                // 实现PowerMill软件的清理逻辑
                else if (softwareName == "Autodesk PowerMill")
                {
                    // 调用PowerMill清理实现类
                    PowerMillCleaner powerMillCleaner = new PowerMillCleaner();
                    
                    if (version == "清理全部版本")
                    {
                        powerMillCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int pmVersion))
                        {
                            powerMillCleaner.Clean(
                                year: pmVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }
                // 实现Civil 3D软件的清理逻辑
                else if (softwareName == "Autodesk Civil3D")
                {
                    // 调用Civil3D清理实现类
                    Civil3DCleaner civil3DCleaner = new Civil3DCleaner();
                    
                    if (version == "清理全部版本")
                    {
                        civil3DCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int civilVersion))
                        {
                            civil3DCleaner.Clean(
                                year: civilVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }
                // 实现Plant 3D软件的清理逻辑
                else if (softwareName == "Autodesk Plant3D")
                {
                    // 调用Plant3D清理实现类
                    Plant3DCleaner plant3DCleaner = new Plant3DCleaner();
                    
                    if (version == "清理全部版本")
                    {
                        plant3DCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int plantVersion))
                        {
                            plant3DCleaner.Clean(
                                year: plantVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }
                // 实现AutoCAD Architecture软件的清理逻辑
                else if (softwareName == "Autodesk CAD 建筑版")
                {
                    // 调用AutoCAD Architecture清理实现类
                    AutoCADArchitectureCleaner architectureCleaner = new AutoCADArchitectureCleaner();
                    
                    // The three variant names with a Chinese suffix after a space must match the
                    // selection strings exactly, as in the logging chains above.
                    if (version == "清理全部版本")
                    {
                        architectureCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int architectureVersion))
                        {
                            architectureCleaner.Clean(
                                year: architectureVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }
                // 实现AutoCAD Mechanical软件的清理逻辑
                else if (softwareName == "Autodesk CAD 机械版")
                {
                    // 调用AutoCAD Mechanical清理实现类
                    AutoCADMechanicalCleaner mechanicalCleaner = new AutoCADMechanicalCleaner();
                    
                    if (version == "清理全部版本")
                    {
                        mechanicalCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int mechanicalVersion))
                        {
                            mechanicalCleaner.Clean(
                                year: mechanicalVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }
                // 实现AutoCAD Electrical软件的清理逻辑
                else if (softwareName == "Autodesk CAD 电气版")
                {
                    // 调用AutoCAD Electrical清理实现类
                    AutoCADElectricalCleaner electricalCleaner = new AutoCADElectricalCleaner();
                    
                    if (version == "清理全部版本")
                    {
                        electricalCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int electricalVersion))
                        {
                            electricalCleaner.Clean(
                                year: electricalVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }
                // 实现MotionBuilder软件的清理逻辑
                else if (softwareName == "Autodesk MotionBuilder")
                {
                    // 调用MotionBuilder清理实现类
                    MotionBuilderCleaner motionBuilderCleaner = new MotionBuilderCleaner();
                    
                    if (version == "清理全部版本")
                    {
                        motionBuilderCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int motionVersion))
                        {
                            motionBuilderCleaner.Clean(
                                year: motionVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }
                // 实现Mudbox软件的清理逻辑
                else if (softwareName == "Autodesk Mudbox")
                {
                    // 调用Mudbox清理实现类
                    MudboxCleaner mudboxCleaner = new MudboxCleaner();
                    
                    // Last block of the chain. A name that matches none of them skips every block
                    // without error and goes straight on to the completion line.
                    if (version == "清理全部版本")
                    {
                        mudboxCleaner.CleanAll(
                            cleanCommon,
                            updateProgress,
                            logMessage,
                            ShowMessageBoxDirectly
                        );
                    }
                    else
                    {
                        if (int.TryParse(version.Replace("版本", "").Trim(), out int mudboxVersion))
                        {
                            mudboxCleaner.Clean(
                                year: mudboxVersion,
                                cleanSharedComponents: cleanCommon,
                                updateProgress: updateProgress,
                                logMessage: logMessage,
                                showMessageBox: ShowMessageBoxDirectly
                            );
                        }
                    }
                }

                // Written to the console only, not through the log delegate. It is also reached
                // when no product matched or when the all-versions request was not supported.
                Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] 清理完成。");
            }
            catch (FormatException)
            {
                // Reached from the version parse above. The exception detail is dropped and a
                // fixed text is shown instead.
                Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] 错误：无效的版本号");
                ShowMessageBoxDirectly("无效的版本号格式！", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error, true);
            }
            catch (Exception ex)
            {
                // Any other failure, including one from inside a cleaner, is reported on the
                // console and in a top-most error box, and the worker then goes on into the
                // finally block.
                Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] 严重错误：{ex.Message}");
                // ShowMessageBoxDirectly blocks this worker until the user closes the box, so the
                // button stays disabled until then.
                ShowMessageBoxDirectly($"清理过程中发生未知错误：{ex.Message}", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error, true);
            }
            finally
            {
                // 无论成功或失败，都确保恢复UI状态和按钮
                if (_syncContext != null)
                {
                    // Send runs the restore steps on the UI thread and makes the worker wait until
                    // they finish; the worker thread ends right after.
                    _syncContext.Send(_ =>
                    {
                        // This callback already runs on the UI thread. The nested Send calls made
                        // by UpdateProgressSafely and EnableButtonSafely target that same thread.
                        try
                        {
                            // 重置进度条
                            UpdateProgressSafely(updateProgress, 0);
                            
                            // 恢复清理按钮状态
                            EnableButtonSafely(cleanupButton);
                            
                            // 标记清理完成
                            _isCleaning = false;
                            
                            // 获取主窗体
                            Form mainForm = null;
                            // Finds the main window by its runtime type name. If no open form has
                            // that name, the activation steps below are skipped and only the
                            // progress, button and flag resets take effect.
                            foreach (Form form in Application.OpenForms)
                            {
                                if (form.GetType().Name == "Form1")
                                {
                                    mainForm = form;
                                    break;
                                }
                            }
                            
                            // 如果找到主窗口，使用特殊的激活技巧
                            if (mainForm != null && !mainForm.IsDisposed)
                            {
                                // 强制确保窗口可见
                                if (!mainForm.Visible)
                                {
                                    // A hidden main window is shown and a minimized one restored
                                    // before it is raised.
                                    mainForm.Visible = true;
                                }
                                
                                // 确保窗口处于正常状态
                                if (mainForm.WindowState == FormWindowState.Minimized)
                                {
                                    mainForm.WindowState = FormWindowState.Normal;
                                }
                                
                                // 特殊技巧：使用TopMost属性实现Z轴层级最前
                                // 先设置为最顶层，确保窗口出现在最前面
                                mainForm.TopMost = true;
                                
                                // 强制激活窗口
                                mainForm.Activate();
                                // TopMost is set first so that Activate and BringToFront can put
                                // the window above other applications' windows. It has to be
                                // cleared again later, or the window would stay above everything.
                                mainForm.BringToFront();
                                mainForm.Focus();
                                
                                // 稍后取消TopMost属性，允许用户正常操作窗口
                                System.Threading.Timer timer = null;
                                // One-shot timer: the due time is 300 ms and the period is
                                // Timeout.Infinite, so the callback fires once on a thread-pool
                                // thread and posts the TopMost reset back to the UI thread.
                                timer = new System.Threading.Timer(s =>
                                {
                                    // Post rather than Send, so the timer thread does not wait for
                                    // the UI thread.
                                    _syncContext.Post(stateObj =>
                                    {
                                        try
                                        {
                                            // 取消定时器
                                            if (timer != null)
                                            {
                                                // The timer disposes itself from its own callback.
                                                // The null check covers the callback reading the
                                                // variable before the constructor's result has been
                                                // assigned to it.
                                                timer.Dispose();
                                            }
                                            
                                            if (mainForm != null && !mainForm.IsDisposed)
                                            {
                                                // 再次确保窗口激活和置顶状态正确
                                                mainForm.Activate();
                                                mainForm.BringToFront();
                                                // Clearing TopMost after activation leaves the
                                                // window in front but lets other windows cover it
                                                // again.
                                                mainForm.TopMost = false; // 取消强制最顶层状态
                                                mainForm.Activate(); // 再次激活以确保正常交互
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Errors at this late stage only reach the console;
                                            // the flag and button were restored before the timer
                                            // started.
                                            Console.WriteLine("最终激活窗口时出错: " + ex.Message);
                                        }
                                    }, null);
                                }, null, 300, Timeout.Infinite);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions from the restore steps are written to the console and not
                            // rethrown to the worker.
                            Console.WriteLine("清理任务finally块中的UI操作出错: " + ex.Message);
                        }
                    }, null);
                }
                else
                {
                    // 如果没有同步上下文，也尝试简单的窗口激活
                    try
                    {
                        // Without a context, the flag is cleared directly from the worker thread,
                        // and EnableButtonSafely is not called on this path.
                        _isCleaning = false;
                        // _syncContext is null here, so SimpleActivateMainForm takes its own
                        // no-context branch.
                        SimpleActivateMainForm();
                    }
                    catch (Exception) { /* 忽略预期的异常 */ }
                }
            }
        }

        /// <summary>
        /// 安全地更新进度条
        /// </summary>
        private void UpdateProgressSafely(UpdateProgressDelegate updateProgress, int progress)
        {
            // 检查委托为空的情况
            if (updateProgress == null)
            {
                // A null delegate is reported on the console with the requested value and nothing
                // else happens; the value has not been clamped at this point.
                Console.WriteLine("警告: UpdateProgress委托为空，无法更新进度: " + progress);
                return;
            }
            
            // 确保进度值在有效范围内
            progress = Math.Max(0, Math.Min(100, progress));
            
            // Before this point the value is clamped to 0..100, so 150 becomes 100 and -5 becomes
            // 0.
            try
            {
                // 使用同步上下文发送回调到UI线程
                if (_syncContext != null)
                {
                    // Send blocks the calling thread until the delegate has run on the UI thread.
                    // The state argument is not read, because the lambda captures progress
                    // directly.
                    _syncContext.Send(_ => {
                        try
                        {
                            // 在UI线程中进行委托调用
                            if (updateProgress != null)
                            {
                                // Repeats the null check from the method's start; the captured
                                // parameter cannot have changed since then.
                                updateProgress(progress);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions thrown by the delegate stay on the console, so a UI error
                            // never aborts the cleanup.
                            Console.WriteLine("更新进度时出错: " + ex.Message);
                        }
                    }, progress);
                }
                else
                {
                    // 如果没有上下文，尝试直接更新（可能会引发异常）
                    if (Application.MessageLoop)
                    {
                        // Application.MessageLoop tells whether the current thread runs a message
                        // loop, so the direct call happens only on such a thread.
                        try
                        {
                            updateProgress(progress);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("直接更新进度时出错: " + ex.Message);
                        }
                    }
                    else
                    {
                        // On a thread with no context and no message loop, the update is dropped
                        // and only reported on the console.
                        Console.WriteLine("无法更新进度: 没有同步上下文且不在消息循环中");
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers failures of the marshaling call itself.
                Console.WriteLine("更新进度过程中发生异常: " + ex.Message);
            }
        }

        /// <summary>
        /// 安全地记录日志
        /// </summary>
        private void LogMessageSafely(LogMessageDelegate logMessage, string message)
        {
            // 确保委托和消息都有效
            if (logMessage == null || message == null)
            {
                // A null delegate or null message is dropped silently, unlike
                // UpdateProgressSafely, which writes a console warning. An empty message still
                // goes through.
                return;
            }
            
            try
            {
                // 使用同步上下文发送回调到UI线程
                if (_syncContext != null)
                {
                    // Same marshaling as UpdateProgressSafely: the caller waits until the delegate
                    // has received the line on the UI thread, so log lines keep the order of their
                    // calls.
                    _syncContext.Send(_ => {
                        try
                        {
                            // 在UI线程中调用日志委托
                            if (logMessage != null)
                            {
                                // Runs on the UI thread; exceptions from the delegate are written
                                // to the console below.
                                logMessage(message);
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("记录日志时出错: " + ex.Message);
                        }
                    }, message);
                }
                else
                {
                    // 如果没有上下文，尝试直接记录（可能会引发异常）
                    if (Application.MessageLoop)
                    {
                        // Without a context, the delegate is called directly on a message-loop
                        // thread; on any other thread the message is printed to the console
                        // instead, so it is not lost.
                        try
                        {
                            logMessage(message);
                        }
                        catch (Exception ex)
                        {
                            // Failure inside the delegate is reported without the original message
                            // text.
                            Console.WriteLine("直接记录日志时出错: " + ex.Message);
                        }
                    }
                    else
                    {
                        // 没有UI线程时，直接输出到控制台
                        Console.WriteLine(message);
                    }
                }
            }
            catch (Exception)
            {
                // 防止日志记录本身引发异常导致连锁反应
                try
                {
                    // Last resort if marshaling itself fails: the message goes to the console, and
                    // even a console failure is swallowed.
                    Console.WriteLine("无法安全记录日志: " + message);
                }
                catch (Exception) { /* 忽略预期的异常 */ }
            }
        }

        /// <summary>
        /// 直接显示消息框的方法，不需要通过Invoke方式调用
        /// 消息框在UI线程中显示，并尽量模态显示在主程序窗体上
        /// </summary>
        private DialogResult? ShowMessageBoxDirectly(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool topMost = true)
        {
            // None is returned when no dialog could be shown at all, so a caller comparing the
            // result with Yes treats that case as No. The declared type is nullable, but a
            // non-null value is returned on every path.
            DialogResult result = DialogResult.None; // 默认值
            
            // 确保当前使用的SynchronizationContext有效
            if (_syncContext != null)
            {
                // 在UI线程中显示消息框，确保模态对话框正确显示
                _syncContext.Send(state => 
                {
                    // Dialog inputs arrive through the state array in the order text, caption,
                    // buttons, icon, topMost. The fallbacks further down use the captured
                    // parameters instead, which hold the same values.
                    try
                    {
                        object[] parameters = (object[])state;
                        string msgText = (string)parameters[0];
                        string msgCaption = (string)parameters[1];
                        MessageBoxButtons msgButtons = (MessageBoxButtons)parameters[2];
                        MessageBoxIcon msgIcon = (MessageBoxIcon)parameters[3];
                        bool msgTopMost = (bool)parameters[4];
                        
                        // 查找主窗体实例
                        Form mainForm = null;
                        try
                        {
                            // Same type-name lookup as elsewhere. A failure while enumerating just
                            // leaves mainForm null, and the box is then shown without an owner.
                            foreach (Form form in Application.OpenForms)
                            {
                                if (form.GetType().Name == "Form1")
                                {
                                    mainForm = form;
                                    break;
                                }
                            }
                        }
                        catch (Exception) { /* 忽略预期的异常 */ }
                        
                        // Top-most path: it adds the top-most flag, tries a box owned by the main
                        // form first, then an ownerless box with the same flag, then a plain box
                        // with no options.
                        if (msgTopMost)
                        {
                            // 置顶显示的提示框
                            MessageBoxOptions options = 0;
                            // On systems with a major version below 6, options stays 0 and the box
                            // is shown without the top-most flag.
                            if (Environment.OSVersion.Version.Major >= 6) // Windows Vista及以上版本支持
                            {
                                options |= MessageBoxTopMost;
                            }
                            
                            try
                            {
                                // 确保消息框显示在主窗口上
                                if (mainForm != null && !mainForm.IsDisposed)
                                {
                                    // 先确保主窗口是激活状态，这样弹窗会显示在主窗口之上
                                    mainForm.Activate();
                                    // 临时强制主窗体激活和可见
                                    mainForm.BringToFront();
                                    // The owner is raised, focused and restored before the box is
                                    // shown, so the modal box appears over a visible window.
                                    // Passing it as owner disables that window until the box
                                    // closes.
                                    mainForm.Focus();
                                    // 确保窗口正常状态
                                    if (mainForm.WindowState == FormWindowState.Minimized)
                                    {
                                        mainForm.WindowState = FormWindowState.Normal;
                                    }
                                    // 直接传递mainForm作为IWin32Window参数，确保模态对话框显示在主窗口上
                                    result = MessageBox.Show(mainForm, msgText, msgCaption, msgButtons, msgIcon, MessageBoxDefaultButton.Button1, options);
                                }
                                else
                                {
                                    // 如果没有找到主窗体，不指定父窗体
                                    result = MessageBox.Show(msgText, msgCaption, msgButtons, msgIcon, MessageBoxDefaultButton.Button1, options);
                                }
                            }
                            catch
                            {
                                // If the owned attempt throws, the box is retried without an
                                // owner, with the top-most flag worked out again in the same way.
                                try 
                                {
                                    // 最后尝试使用不依赖任何父窗体的方式显示
                                    MessageBoxOptions fallbackOptions = 0;
                                    if (Environment.OSVersion.Version.Major >= 6)
                                    {
                                        fallbackOptions |= MessageBoxTopMost;
                                    }
                                    result = MessageBox.Show(msgText, msgCaption, msgButtons, msgIcon, MessageBoxDefaultButton.Button1, fallbackOptions);
                                }
                                catch
                                {
                                    // 这种情况下通常不会发生，但作为最后的保障
                                    result = MessageBox.Show(msgText, msgCaption, buttons, icon);
                                }
                            }
                        }
                        else
                        {
                            // 非置顶时按普通方式显示
                            if (mainForm != null && !mainForm.IsDisposed)
                            {
                                // Without the top-most flag, the box is owned by the main form
                                // when one is found and ownerless otherwise; the owner is not
                                // activated first on this path.
                                result = MessageBox.Show(mainForm, msgText, msgCaption, buttons, icon);
                            }
                            else
                            {
                                result = MessageBox.Show(msgText, msgCaption, buttons, icon);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // 增强的错误处理
                        try
                        {
                            // If anything in the callback throws, a plain box without options is
                            // tried. A further error leaves result as it was, which is None unless
                            // a box had already returned.
                            Console.WriteLine($"显示消息框时出错: {ex.Message}");
                            // 最后的强力尝试
                            result = MessageBox.Show(text, caption, buttons, icon);
                        }
                        catch { /* 防止任何异常导致程序崩溃 */ }
                    }
                }, new object[] { text, caption, buttons, icon, topMost });
            }
            else
            {
                // 如果没有同步上下文，尝试最简单直接的方法
                try
                {
                    // No context: the box is shown on whatever thread called this method, with no
                    // owner and with the top-most flag only when requested.
                    if (topMost)
                    {
                        result = MessageBox.Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1, MessageBoxTopMost);
                    }
                    else
                    {
                        result = MessageBox.Show(text, caption, buttons, icon);
                    }
                }
                catch { /* 防止任何异常导致程序崩溃 */ }
            }
            
            // With a context, Send returns only after the box has closed, so result already holds
            // the user's choice here.
            return result;
        }

        /// <summary>
        /// 安全地禁用按钮
        /// </summary>
        private void DisableButtonSafely(Control button)
        {
            // 检查按钮是否为空
            if (button != null && _syncContext != null)
            {
                // Send makes the caller wait until the button is disabled. With a null button or
                // no context, the call does nothing.
                _syncContext.Send(state => 
                {
                    try
                    {
                        Control btn = (Control)state;
                        // 确保按钮未被释放
                        if (!btn.IsDisposed)
                        {
                            // Disposed controls are skipped, and any other error is swallowed.
                            btn.Enabled = false;
                        }
                    }
                    catch (Exception) { /* 忽略预期的异常 */ }
                }, button);
            }
        }
        
        /// <summary>
        /// 简单的主窗体激活方法，用于没有同步上下文时的备用方案
        /// </summary>
        private void SimpleActivateMainForm()
        {
            // Two branches: with a context, the window is raised through the UI thread and TopMost
            // is released after a delay; without one, it is raised directly, but only if the
            // current thread has a message loop.
            try
            {
                // 优先使用同步上下文确保线程安全
                if (_syncContext != null)
                {
                    _syncContext.Send(_ => 
                    {
                        try
                        {
                            // 确保在UI线程中获取主窗体实例
                            Form mainForm = null;
                            // Same lookup by runtime type name; no match means nothing is
                            // activated.
                            foreach (Form form in Application.OpenForms)
                            {
                                if (form.GetType().Name == "Form1")
                                {
                                    mainForm = form;
                                    break;
                                }
                            }
                            
                            // 如果找到主窗口，使用特殊的激活技巧
                            if (mainForm != null && !mainForm.IsDisposed)
                            {
                                // 强制确保窗口可见
                                if (!mainForm.Visible)
                                {
                                    mainForm.Visible = true;
                                }
                                
                                // 确保窗口处于正常状态
                                if (mainForm.WindowState == FormWindowState.Minimized)
                                {
                                    mainForm.WindowState = FormWindowState.Normal;
                                }
                                
                                // 特殊技巧：使用TopMost属性实现Z轴层级最前
                                // 先设置为最顶层，确保窗口出现在最前面
                                mainForm.TopMost = true;
                                
                                // 强制多次激活窗口，确保可见性
                                mainForm.Activate();
                                // TopMost is set again between two rounds of Activate and
                                // BringToFront before focus is requested.
                                mainForm.BringToFront();
                                mainForm.TopMost = true;
                                mainForm.Activate();
                                mainForm.BringToFront();
                                mainForm.Focus();
                                
                                // 创建一个短暂的定时器来延迟取消TopMost属性
                                // 这样用户可以看到窗口，但之后可以正常操作
                                System.Threading.Timer timer = null;
                                // Timing: after 800 ms this one-shot timer activates the window
                                // again and starts a second one-shot timer of 200 ms that clears
                                // TopMost, so the window stays top-most for about one second.
                                timer = new System.Threading.Timer(s =>
                                {
                                    // Post returns control to the timer thread without waiting for
                                    // the UI thread.
                                    _syncContext.Post(stateObj => 
                                    {
                                        try
                                        {
                                            // 取消定时器
                                            if (timer != null)
                                            {
                                                // Self-disposal as in ExecuteCleanupTask; the null
                                                // check covers a callback that runs before the
                                                // assignment.
                                                timer.Dispose();
                                            }
                                            
                                            if (mainForm != null && !mainForm.IsDisposed)
                                            {
                                                // 先确保窗口激活
                                                mainForm.Activate();
                                                mainForm.BringToFront();
                                                mainForm.Focus();
                                                
                                                // 再额外添加一个更短的定时器，确保TopMost属性真正取消
                                                // 这样避免了同时设置激活和取消TopMost可能引发的冲突
                                                System.Threading.Timer resetTimer = null;
                                                // The second timer is created on the UI thread, but
                                                // its callback again runs on the thread pool and
                                                // posts back like the first.
                                                resetTimer = new System.Threading.Timer(resetState =>
                                                {
                                                    _syncContext.Post(resetObj => 
                                                    {
                                                        try
                                                        {
                                                            if (resetTimer != null)
                                                            {
                                                                resetTimer.Dispose();
                                                            }
                                                            
                                                            // Checked again because the form may have been
                                                            // closed during the two delays.
                                                            if (mainForm != null && !mainForm.IsDisposed)
                                                            {
                                                                // 先取消TopMost，确保窗口可以正常接收用户交互
                                                                mainForm.TopMost = false;
                                                                
                                                                // 再次激活以确保正常交互
                                                                mainForm.Activate();
                                                                // TopMost was cleared just before this final
                                                                // activation, so the window ends up in front without
                                                                // staying above other applications.
                                                                mainForm.BringToFront();
                                                                mainForm.Focus();
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            Console.WriteLine("最终激活窗口时出错: " + ex.Message);
                                                        }
                                                    }, null);
                                                }, null, 200, Timeout.Infinite);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Reports errors from the first delayed stage; a
                                            // failure here means the second timer may never be
                                            // created.
                                            Console.WriteLine("重置TopMost属性时出错: " + ex.Message);
                                        }
                                    }, null);
                                }, null, 800, Timeout.Infinite);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors in the immediate activation are reported and no timer is
                            // started.
                            Console.WriteLine("激活主窗口时出错: " + ex.Message);
                        }
                    }, null);
                }
                else
                {
                    // 备用方案，确保窗口能被激活
                    try
                    {
                        // 获取主窗体
                        Form mainForm = null;
                        // No-context branch: the form is looked up on the calling thread.
                        foreach (Form form in Application.OpenForms)
                        {
                            if (form.GetType().Name == "Form1")
                            {
                                mainForm = form;
                                break;
                            }
                        }
                        
                        // 如果找到主窗口，直接激活（仅在UI线程上调用UI方法）
                        if (mainForm != null && !mainForm.IsDisposed)
                        {
                            // 检查是否在UI线程上
                            if (Application.MessageLoop)
                            {
                                // Runs only when the current thread has a message loop. Unlike the
                                // context branch, it sets Normal state unconditionally and leaves
                                // TopMost untouched.
                                mainForm.Visible = true;
                                mainForm.WindowState = FormWindowState.Normal;
                                mainForm.Activate();
                                mainForm.BringToFront();
                            }
                        }
                    }
                    catch (Exception) { /* 忽略预期的异常 */ }
                }
            }
            catch (Exception) { /* 忽略预期的异常 */ }
        }
        
        /// <summary>
        /// 安全地启用按钮
        /// </summary>
        private void EnableButtonSafely(Control button)
        {
            // 检查按钮是否为空
            if (button != null && _syncContext != null)
            {
                // Send blocks until the button is updated. A null button or a missing context
                // skips the whole update silently.
                _syncContext.Send(state => 
                {
                    try
                    {
                        // The control arrives as the Send state object rather than as a captured
                        // variable.
                        Control btn = (Control)state;
                        // 确保按钮未被释放
                        if (!btn.IsDisposed)
                        {
                            // 先确保按钮可用
                            btn.Enabled = true;
                            // Besides being enabled, the button is also made visible and focused,
                            // and its containing form is raised.
                            btn.Visible = true; // 确保按钮可见
                            
                            // 首先确保按钮可以获得焦点
                            btn.Focus();
                            
                            // 确保按钮的父窗体也被激活
                            Form parentForm = btn.FindForm();
                            // FindForm returns null for a control not placed on a form; in that
                            // case only the button itself is updated.
                            if (parentForm != null && !parentForm.IsDisposed)
                            {
                                // 激活父窗体并将其置于最前面
                                parentForm.Activate();
                                parentForm.BringToFront();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // 记录异常但不抛出
                        Console.WriteLine("启用按钮时出错: " + ex.Message);
                    }
                }, button);
            }
        }
    }
}
