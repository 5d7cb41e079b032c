/*
 * Declares callback delegates for progress, logging and message boxes, and a cleaner interface
 * whose overloads clean either one year or all, each taking those callbacks.
 */
using System.Windows.Forms;

namespace Norreren
{
    /// <summary>进度回调（0–100）</summary>
    public delegate void UpdateProgressDelegate(int progress);

    /// <summary>日志回调</summary>
    public delegate void LogMessageDelegate(string message);

    /// <summary>消息框回调：返回 null 表示未能显示</summary>
    public delegate DialogResult? ShowMessageBoxDelegate(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool topMost);

    /// <summary>
    /// 各产品清理器共有的清理入口
    /// </summary>
    public interface ICleaner
    {
        void Clean(int year, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage);
        /// <summary>
        /// Adds a flag for shared components and a message-box callback to the single-year
        /// overload.
        /// </summary>
        void Clean(int year, bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox);
        void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage);
        /// <summary>
        /// Same as the overload above, plus a message-box callback.
        /// </summary>
        void CleanAll(bool cleanSharedComponents, UpdateProgressDelegate updateProgress, LogMessageDelegate logMessage, ShowMessageBoxDelegate showMessageBox);
    }
}
