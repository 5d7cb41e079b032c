/*
 * Asks the user before changing the hosts file, then runs the repair on a background thread while
 * a modal dialog shows progress. PromptAndRepair shows a Yes/No prompt, and on Yes opens the form.
 * OnShown starts a worker that calls RepairHostsFile, and every progress update and the final
 * result are posted back to the UI thread. The result is stored in _result and the form closes,
 * after which PromptAndRepair reports the message and returns the result.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Norreren
{
    /// <summary>
    /// hosts 文件修复窗口：征得用户同意后移除把程序服务域名指向别处的条目，并显示进度
    /// </summary>
    [DesignerCategory("Form")]
    public class HostsRepairProgressForm : AntdUI.BorderlessForm
    {
        private Label _lblStatus;
        private ProgressBar _progressBar;
        /// <summary>
        /// Starts as a new HostsFixResult and is replaced only on the UI thread, by the worker's
        /// posted callback just before Close.
        /// </summary>
        private HostsFixResult _result = new HostsFixResult();

        /// <summary>
        /// Private, so the form is only created inside PromptAndRepair, which owns and disposes it.
        /// </summary>
        private HostsRepairProgressForm()
        {
            Controls.Add(DialogFrame.InitializeDialog(this, "修复 hosts 文件", new Size(420, 150), false));

            _lblStatus = DialogFrame.CreateLabel("正在准备...", 58);
            _progressBar = new ProgressBar { Location = new Point(20, 92), Size = new Size(380, 22) };

            Controls.Add(_progressBar);
            Controls.Add(_lblStatus);
        }

        /// <summary>
        /// 询问用户后修复 hosts 文件，并提示结果
        /// </summary>
        public static HostsFixResult PromptAndRepair(IWin32Window owner)
        {
            var answer = MessageBox.Show(owner,
                "检测到 hosts 文件中有条目把本软件的服务域名指向了其他地址，会导致公告、更新和在线客服等功能无法正常使用。\n\n是否立即修复（移除这些条目）？",
                "hosts 文件异常", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (answer != DialogResult.Yes)
            {
                // Declining returns a failed result without reading or writing the hosts file.
                return new HostsFixResult { Success = false, Message = "已取消修复 hosts 文件" };
            }

            using (var form = new HostsRepairProgressForm())
            {
                // Blocks until the worker's posted callback closes the form, so _result is already
                // filled when the next line reads it.
                form.ShowDialog(owner);
                MessageBox.Show(owner, form._result.Message, form._result.Success ? "修复完成" : "修复失败",
                    MessageBoxButtons.OK, form._result.Success ? MessageBoxIcon.Information : MessageBoxIcon.Error);
                return form._result;
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // The repair runs off the UI thread; progress and the final close are posted back.
            new Thread(() =>
            {
                // Worker-thread code must not touch controls, so each progress report is queued
                // with BeginInvoke. The values 10, 50 and 100 fit the ProgressBar's default range
                // of 0 to 100.
                HostsFixResult result = RepairHostsFile((percent, status) => BeginInvoke(new Action(() =>
                {
                    _progressBar.Value = percent;
                    _lblStatus.Text = status;
                })));
                BeginInvoke(new Action(() =>
                {
                    _result = result;
                    Close();
                }));
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Removes every line that maps one of the program's service hosts from the hosts file
        /// and keeps all other lines as they are.
        /// </summary>
        public static HostsFixResult RepairHostsFile(Action<int, string> reportProgress)
        {
            var result = new HostsFixResult();
            try
            {
                string path = LoginService.HostsFilePath;
                reportProgress(10, "正在读取 hosts 文件...");
                string[] lines = File.ReadAllLines(path);
                string[] keptLines = lines.Where(line => !LoginService.IsServiceHostEntry(line)).ToArray();
                // Example: 12 lines where 2 match IsServiceHostEntry leaves 10 kept lines, so
                // removed is 2.
                int removed = lines.Length - keptLines.Length;

                reportProgress(50, $"正在移除 {removed} 条篡改条目...");
                // hosts 文件常被设为只读，写入前先去掉只读属性
                File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
                File.WriteAllLines(path, keptLines);

                reportProgress(100, "修复完成");
                result.Success = true;
                result.Message = $"hosts 文件已修复，共移除 {removed} 条篡改条目。";
            }
            catch (Exception ex)
            {
                // Success is not set here, and the step that threw is not named; only the
                // exception text plus an advice line reach the user.
                result.Message = "修复 hosts 文件失败：" + ex.Message + "\n\n请以管理员身份运行本软件后重试。";
            }
            return result;
        }
    }
}
