/*
 * Shows the runtimes that RuntimeRepairService reports and lets the user repair the selected one
 * or every listed one. Detection starts when the window is first shown. Detection and repair each
 * run on a new background thread through RunInBackground. That method disables the action buttons
 * first and re-enables them from a finally block. The service sends log lines and progress through
 * callbacks, and PostToUI marshals each update back to the UI thread. A repair shows its result
 * and then starts detection again, so the list refreshes after every repair.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Norreren.Services
{
    /// <summary>
    /// 运行库修复窗口
    /// 检测 Autodesk 软件依赖的运行库，并修复选中项或全部问题项
    /// </summary>
    [DesignerCategory("Form")]
    public class RuntimeRepairForm : AntdUI.BorderlessForm
    {
        /// <summary>
        /// This one service instance serves detection and every repair, and each of those calls
        /// runs on a worker thread.
        /// </summary>
        private readonly RuntimeRepairService _service = new RuntimeRepairService();
        /// <summary>
        /// This starts empty and only ShowItems replaces it, on the UI thread. If detection throws,
        /// it keeps its previous value.
        /// </summary>
        private List<RuntimeRepairService.RuntimeItem> _items = new List<RuntimeRepairService.RuntimeItem>();

        private ListView _listRuntimes;
        private TextBox _textLog;
        private ProgressBar _progressBar;
        private Label _lblStatus;
        private readonly List<Button> _actionButtons = new List<Button>();

        public RuntimeRepairForm()
        {
            InitializeUI();
            // Detection waits for Shown because PostToUI drops updates until the window handle
            // exists.
            Shown += (s, e) => StartDetection();
        }

        private void InitializeUI()
        {
            // 窗口设置与标题栏
            Panel panelTitleBar = DialogFrame.InitializeDialog(this, "运行库修复", new Size(760, 600), false);

            // 运行库列表：名称、版本、架构、状态、问题
            _listRuntimes = new ListView
            {
                View = View.Details,
                FullRowSelect = true,
                MultiSelect = false,
                HideSelection = false,
                Font = new Font("微软雅黑", 9F),
                Location = new Point(15, 50),
                Size = new Size(730, 270)
            };
            // The column order must match the order of the string array built in ShowItems.
            _listRuntimes.Columns.Add("名称", 200);
            _listRuntimes.Columns.Add("版本", 120);
            _listRuntimes.Columns.Add("架构", 70);
            _listRuntimes.Columns.Add("状态", 80);
            _listRuntimes.Columns.Add("问题", 240);

            _progressBar = new ProgressBar { Location = new Point(15, 330), Size = new Size(580, 20) };
            _lblStatus = new Label { AutoSize = true, Location = new Point(605, 332), Font = new Font("微软雅黑", 9F) };

            _textLog = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                BackColor = Color.FromArgb(250, 250, 250),
                Font = new Font("微软雅黑", 9F),
                Location = new Point(15, 360),
                Size = new Size(730, 170)
            };

            Controls.Add(panelTitleBar);
            Controls.Add(_listRuntimes);
            Controls.Add(_progressBar);
            Controls.Add(_lblStatus);
            Controls.Add(_textLog);

            // 底部按钮
            AddButton("重新检测", 15, Color.FromArgb(0, 123, 255), true, (s, e) => StartDetection());
            AddButton("修复选中", 135, Color.FromArgb(40, 167, 69), true, BtnRepairSelected_Click);
            AddButton("全部修复", 255, Color.FromArgb(255, 140, 0), true, BtnRepairAll_Click);
            AddButton("关闭", 645, Color.FromArgb(108, 117, 125), false, (s, e) => Close());
        }

        private void AddButton(string text, int x, Color backColor, bool isAction, EventHandler onClick)
        {
            var button = DialogFrame.CreateButton(text, new Rectangle(x, 545, 100, 34), backColor, fontSize: 9.5F);
            button.Click += onClick;
            Controls.Add(button);
            // Only action buttons are toggled by SetBusy. Close stays enabled during work, and
            // PostToUI ignores updates once the form is disposed.
            if (isAction)
                _actionButtons.Add(button);
        }

        /// <summary>
        /// 在后台线程检测所有运行库，完成后刷新列表
        /// </summary>
        private void StartDetection()
        {
            RunInBackground("正在检测...", () =>
            {
                // The service calls AppendLog and SetProgress from this worker thread, and each
                // one marshals itself to the UI.
                var items = _service.DetectAllRuntimes(AppendLog, SetProgress);
                PostToUI(() => ShowItems(items));
            });
        }

        private void BtnRepairSelected_Click(object sender, EventArgs e)
        {
            if (_listRuntimes.SelectedItems.Count == 0)
            {
                MessageBox.Show(this, "请先选择要修复的运行库！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // ShowItems stores the RuntimeItem in Tag. Because MultiSelect is false, at most one
            // row can be selected.
            var item = (RuntimeRepairService.RuntimeItem)_listRuntimes.SelectedItems[0].Tag;
            StartRepair(() => _service.RepairRuntime(item, AppendLog, SetProgress));
        }

        private void BtnRepairAll_Click(object sender, EventArgs e)
        {
            // Copying the reference fixes the list this repair works on, even if a later ShowItems
            // replaces _items.
            var items = _items;
            StartRepair(() => _service.RepairAll(items, AppendLog, SetProgress));
        }

        /// <summary>
        /// 在后台线程修复，显示修复结果后重新检测
        /// </summary>
        private void StartRepair(Func<RepairResult> repair)
        {
            RunInBackground("正在修复...", () =>
            {
                RepairResult result = repair();
                // The message goes to the log here and is also shown in the message box below.
                AppendLog(result.Message);
                PostToUI(() =>
                {
                    MessageBox.Show(this, result.Message, "修复结果", MessageBoxButtons.OK,
                        result.Success ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                    // This worker's finally block queues SetBusy(false) after this callback, so
                    // the buttons can come back on while the message box is open. StartDetection
                    // then disables them again until detection ends.
                    StartDetection();
                });
            });
        }

        private void RunInBackground(string status, Action work)
        {
            SetBusy(true, status);
            // Each operation gets its own thread, and IsBackground keeps it from holding the
            // process open after exit.
            new Thread(() =>
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    // Errors only reach the log. After a failed detection the list keeps its
                    // previous rows.
                    AppendLog($"[{DateTime.Now:HH:mm:ss}] 发生错误：{ex.Message}");
                }
                finally
                {
                    // Running this in finally re-enables the buttons even when work throws.
                    PostToUI(() => SetBusy(false, ""));
                }
            })
            { IsBackground = true }.Start();
        }

        private void ShowItems(List<RuntimeRepairService.RuntimeItem> items)
        {
            _items = items;
            // BeginUpdate and EndUpdate stop redrawing while the rows are rebuilt.
            _listRuntimes.BeginUpdate();
            _listRuntimes.Items.Clear();
            foreach (var item in items)
            {
                var row = new ListViewItem(new[] { item.Name, item.Version, item.Architecture, item.Status, item.Issue }) { Tag = item };
                // 未安装或已损坏的项标红
                if (!item.IsInstalled || item.IsCorrupted)
                    row.ForeColor = Color.Red;
                _listRuntimes.Items.Add(row);
            }
            _listRuntimes.EndUpdate();
        }

        private void SetBusy(bool busy, string status)
        {
            foreach (var button in _actionButtons)
                button.Enabled = !busy;
            // An empty status clears the label when work ends.
            _lblStatus.Text = status;
        }

        private void AppendLog(string message)
        {
            // 服务的日志行以 "\n" 分段，文本框需要 "\r\n" 才换行
            PostToUI(() => _textLog.AppendText(message.Replace("\r\n", "\n").Replace("\n", Environment.NewLine) + Environment.NewLine));
        }

        private void SetProgress(int progress)
        {
            // The bar uses the default 0–100 range, so values are clamped first. For example, 120
            // shows as 100 and -5 as 0, where an unclamped value would throw
            // ArgumentOutOfRangeException.
            PostToUI(() => _progressBar.Value = Math.Max(0, Math.Min(100, progress)));
        }

        /// <summary>
        /// 把后台线程的界面更新交给界面线程；窗口关闭后忽略
        /// </summary>
        private void PostToUI(Action action)
        {
            // Without a handle, BeginInvoke cannot reach the UI thread, so the update is dropped.
            if (IsDisposed || !IsHandleCreated)
                return;
            try
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    // The form can close between queuing and running, so the check is repeated
                    // here.
                    if (!IsDisposed)
                        action();
                }));
            }
            catch (ObjectDisposedException)
            {
                // 窗口已释放，忽略
            }
            catch (InvalidOperationException)
            {
                // 窗口句柄已释放，忽略
            }
        }
    }
}
