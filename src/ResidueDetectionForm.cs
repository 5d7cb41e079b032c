/*
 * Runs residue detection on a background thread once the dialog is shown, and posts each progress
 * value and log line back to the UI thread through BeginInvoke. The finished list fills the grid,
 * sets the status label and decides whether the delete button is enabled. Deleting hands that same
 * list to the owning Form1, and the grid is then rebuilt from whatever entries remain in it.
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
    /// Autodesk 残留检测窗口
    /// 检测卸载后留下的注册表、文件、服务、进程与卸载信息，删除交给主窗口的残留删除流程
    /// </summary>
    [DesignerCategory("Form")]
    public class ResidueDetectionForm : AntdUI.BorderlessForm
    {
        private Label _lblStatus;
        private ProgressBar _progressBar;
        private ListView _listViewResidues;
        private TextBox _textBoxLog;
        private Button _btnDelete;

        /// <summary>
        /// 检测到的残留项；删除后由主窗口移除已删除的项
        /// </summary>
        private List<Runtime.ResidueItem> _residues = new List<Runtime.ResidueItem>();

        /// <summary>
        /// Point.Empty means no drag is under way, so a press exactly at the panel's (0,0) pixel is
        /// also treated as no drag.
        /// </summary>
        private Point _dragStartPoint = Point.Empty;

        public ResidueDetectionForm()
        {
            InitializeUI();
            // Detection waits for Shown so the window handle exists before RunOnUI starts calling
            // BeginInvoke.
            Shown += (s, e) => StartDetection();
        }

        private void InitializeUI()
        {
            // 窗口设置与自定义标题栏，与 CadFontInstallForm 一致
            Panel panelTitleBar = DialogFrame.InitializeDialog(this, "Autodesk 残留检测", new Size(760, 560), true);

            // 标题栏拖拽
            MouseEventHandler dragStart = (s, e) => _dragStartPoint = e.Button == MouseButtons.Left ? e.Location : Point.Empty;
            MouseEventHandler dragMove = (s, e) =>
            {
                // E.g. a press at (50,10) followed by a move to (60,12) shifts the window 10 right
                // and 2 down; the title bar moves with the window, so the offset stays relative to
                // the press point.
                if (e.Button == MouseButtons.Left && _dragStartPoint != Point.Empty)
                    Location = new Point(Location.X + e.X - _dragStartPoint.X, Location.Y + e.Y - _dragStartPoint.Y);
            };
            // The title text child is hooked too, so a press that lands on the text still starts a
            // drag.
            foreach (Control c in new Control[] { panelTitleBar, panelTitleBar.Controls[0] }) // 标题栏及标题文字
            {
                c.MouseDown += dragStart;
                c.MouseMove += dragMove;
            }

            DialogFrame.AddCloseButton(this, panelTitleBar);

            // 内容面板
            var panelContent = DialogFrame.CreateContentPanel();

            _lblStatus = DialogFrame.CreateLabel("正在检测残留，请稍候...", 15);
            panelContent.Controls.Add(_lblStatus);

            _progressBar = new ProgressBar
            {
                Location = new Point(20, 42),
                Size = new Size(720, 12)
            };
            panelContent.Controls.Add(_progressBar);

            // 残留项列表：类型、路径/名称
            _listViewResidues = new ListView
            {
                Location = new Point(20, 64),
                Size = new Size(720, 250),
                View = View.Details,
                FullRowSelect = true,
                GridLines = true,
                Font = new Font("微软雅黑", 9F)
            };
            _listViewResidues.Columns.Add("类型", 100);
            _listViewResidues.Columns.Add("路径/名称", 600);
            panelContent.Controls.Add(_listViewResidues);

            // 检测日志
            _textBoxLog = new TextBox
            {
                Location = new Point(20, 322),
                Size = new Size(720, 108),
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                BackColor = Color.FromArgb(250, 250, 250),
                Font = new Font("微软雅黑", 8.5F)
            };
            panelContent.Controls.Add(_textBoxLog);

            // 底部按钮面板
            var panelBottom = DialogFrame.CreateBottomPanel();

            _btnDelete = DialogFrame.CreateButton("删除残留项", new Rectangle(475, 15, 120, 38), Color.FromArgb(220, 53, 69), fontStyle: FontStyle.Bold);
            // Stays disabled until ShowResidues finds at least one item, so a delete cannot start
            // before detection ends or when detection finds nothing.
            _btnDelete.Enabled = false;
            _btnDelete.Click += BtnDelete_Click;
            Button btnClose = DialogFrame.CreateButton("关闭", new Rectangle(620, 15, 100, 38), Color.FromArgb(108, 117, 125), fontStyle: FontStyle.Bold);
            btnClose.Click += (s, e) => Close();
            panelBottom.Controls.Add(_btnDelete);
            panelBottom.Controls.Add(btnClose);

            Controls.Add(panelBottom);
            Controls.Add(panelContent);
            Controls.Add(panelTitleBar);
        }

        /// <summary>
        /// 在后台线程运行检测。DetectResidues 用 Task.WaitAll 阻塞，并从线程池线程回调进度和日志，
        /// 所以不能在界面线程运行，回调用 BeginInvoke 转回界面线程。
        /// </summary>
        private void StartDetection()
        {
            // A background thread does not keep the process alive if the application exits
            // mid-detection.
            new Thread(() =>
            {
                // Progress values are written straight to the bar, so DetectResidues must report
                // them within the bar's default 0 to 100 range.
                var residues = new Runtime().DetectResidues(
                    progress => RunOnUI(() => _progressBar.Value = progress),
                    message => RunOnUI(() => _textBoxLog.AppendText(message + Environment.NewLine)));
                RunOnUI(() => ShowResidues(residues));
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// 窗口关闭后到达的回调直接丢弃
        /// </summary>
        private void RunOnUI(Action action)
        {
            try
            {
                // IsDisposed covers a closed window; the catch covers a handle destroyed between
                // the check and BeginInvoke.
                if (!IsDisposed)
                    BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // 窗口句柄已释放，静默忽略
            }
        }

        private void ShowResidues(List<Runtime.ResidueItem> residues)
        {
            // The field takes the caller's list instance itself, which is what lets the owner's
            // later removals show up here.
            _residues = residues;
            _listViewResidues.BeginUpdate();
            _listViewResidues.Items.Clear();
            foreach (var residue in _residues)
            {
                var item = new ListViewItem(residue.Type);
                item.SubItems.Add(residue.Path);
                _listViewResidues.Items.Add(item);
            }
            _listViewResidues.EndUpdate();

            // E.g. three items give a count of 3 and enable delete; zero items give the no-residue
            // text and leave delete disabled.
            _lblStatus.Text = _residues.Count > 0 ? $"检测完成，当前共有 {_residues.Count} 项残留" : "检测完成，当前没有残留";
            _btnDelete.Enabled = _residues.Count > 0;
        }

        /// <summary>
        /// 交给主窗口的残留删除流程（勾选、确认、删除并记录日志），返回后只列出仍留下的项
        /// </summary>
        private void BtnDelete_Click(object sender, EventArgs e)
        {
            // If the dialog was shown without a Form1 owner, the click does nothing.
            var owner = Owner as Form1;
            if (owner == null)
                return;

            // Relies on DeleteResidues removing deleted entries from this same list; redrawing
            // then shows only what remains and disables delete once the list is empty.
            owner.DeleteResidues(_residues);
            ShowResidues(_residues);
        }
    }
}
