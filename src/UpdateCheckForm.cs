/*
 * Runs the update dialog. When the form is first shown, a background thread asks UpdateService for
 * the server's version, and the result is passed back to the UI thread to fill the labels and
 * decide whether the update button is enabled. Clicking update downloads the package, with
 * progress and status reported through callbacks, then hands it to InstallUpdate. A failure at
 * either step re-enables the buttons so the user can try again. A forced update hides both the
 * Later and the close buttons.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Norreren
{
    /// <summary>
    /// 检测更新窗口
    /// 打开后检查服务器版本，显示当前版本、最新版本和更新内容，下载校验更新包并启动更新助手安装
    /// </summary>
    [DesignerCategory("Form")]
    public class UpdateCheckForm : AntdUI.BorderlessForm
    {
        private Label _lblCurrent;
        private Label _lblLatest;
        private TextBox _txtLog;
        private ProgressBar _progress;
        private Label _lblStatus;
        private Button _btnUpdate;
        private Button _btnLater;
        private Button _btnClose;

        /// <summary>
        /// Set only by ShowCheckResult. The update button is enabled only after a non-null result,
        /// so the click handler always finds a value here.
        /// </summary>
        private VersionInfo _info;

        public UpdateCheckForm()
        {
            InitializeUI();
            // The check starts on Shown rather than in the constructor, so the window handle
            // already exists when the worker calls BeginInvoke.
            Shown += (s, e) => StartCheck();
        }

        private void InitializeUI()
        {
            Panel panelTitleBar = DialogFrame.InitializeDialog(this, "检测更新", new Size(460, 420), true);
            _btnClose = DialogFrame.AddCloseButton(this, panelTitleBar);

            // 内容面板：版本、更新内容、进度
            var panelContent = DialogFrame.CreateContentPanel();

            _lblCurrent = DialogFrame.CreateLabel("当前版本：" + UpdateService.GetCurrentVersion(), 20);
            _lblLatest = DialogFrame.CreateLabel("最新版本：正在检查...", 46);
            var lblLogTitle = DialogFrame.CreateLabel("更新内容：", 78);

            _txtLog = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                BackColor = Color.FromArgb(250, 250, 250),
                Font = new Font("微软雅黑", 9F, FontStyle.Regular),
                Location = new Point(20, 102),
                Size = new Size(420, 130)
            };

            _progress = new ProgressBar { Location = new Point(20, 244), Size = new Size(420, 18) };

            _lblStatus = DialogFrame.CreateLabel("", 270);
            _lblStatus.ForeColor = Color.FromArgb(108, 117, 125);

            panelContent.Controls.AddRange(new Control[] { _lblCurrent, _lblLatest, lblLogTitle, _txtLog, _progress, _lblStatus });

            // 底部按钮
            var panelBottom = DialogFrame.CreateBottomPanel();

            _btnUpdate = DialogFrame.CreateButton("立即更新", new Rectangle(110, 15, 110, 38), Color.FromArgb(40, 167, 69), Color.FromArgb(33, 136, 56));
            // Stays disabled until ShowCheckResult finds a forced or newer version.
            _btnUpdate.Enabled = false;
            _btnUpdate.Click += BtnUpdate_Click;
            _btnLater = DialogFrame.CreateButton("稍后再说", new Rectangle(240, 15, 110, 38), Color.FromArgb(108, 117, 125), Color.FromArgb(90, 98, 104));
            _btnLater.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            panelBottom.Controls.Add(_btnUpdate);
            panelBottom.Controls.Add(_btnLater);

            Controls.Add(panelContent);
            Controls.Add(panelBottom);
            Controls.Add(panelTitleBar);
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-queues itself with BeginInvoke,
        /// and if the form is disposed or its handle is gone, the call quietly does nothing instead
        /// of throwing.
        /// </summary>
        private void SetStatus(string message)
        {
            if (IsDisposed) return;
            if (InvokeRequired)
            {
                try { BeginInvoke(new Action(() => SetStatus(message))); }
                catch (InvalidOperationException) { }
                return;
            }
            _lblStatus.Text = message;
        }

        /// <summary>
        /// 后台线程检查更新，完成后回到界面线程显示结果
        /// </summary>
        private void StartCheck()
        {
            // A background thread, so an unfinished check does not keep the process alive.
            // CheckUpdate receives SetStatus so its progress messages reach the status label.
            new Thread(() =>
            {
                VersionInfo info = UpdateService.CheckUpdate(SetStatus);
                try
                {
                    BeginInvoke(new Action(() => ShowCheckResult(info)));
                }
                catch (InvalidOperationException)
                {
                    // 检查期间窗口已关闭
                }
            })
            { IsBackground = true }.Start();
        }

        private void ShowCheckResult(VersionInfo info)
        {
            _info = info;
            // A null result means the check failed, so the update button stays disabled and only
            // Later or close remain.
            if (info == null)
            {
                _lblLatest.Text = "最新版本：未知";
                _lblStatus.Text = "检查更新失败，请稍后重试。";
                return;
            }

            _lblLatest.Text = "最新版本：" + info.Version;
            // Normalises line endings. CRLF first becomes LF so the second Replace cannot double
            // it, then every LF becomes Environment.NewLine for the multiline TextBox; for example
            // "a\r\nb\nc" ends as "a\r\nb\r\nc".
            _txtLog.Text = (info.UpdateLog ?? "").Replace("\r\n", "\n").Replace("\n", Environment.NewLine).Trim();

            // ForceUpdate is tested before the version comparison, so a forced update is offered
            // even when IsNewerVersion reports nothing newer.
            if (info.ForceUpdate)
            {
                // 强制更新：只能更新，不能关闭
                _lblStatus.Text = "此版本为强制更新，请立即更新。";
                _btnLater.Visible = false;
                _btnClose.Visible = false;
                _btnUpdate.Enabled = true;
            }
            else if (UpdateService.IsNewerVersion(info.Version, UpdateService.GetCurrentVersion()))
            {
                _lblStatus.Text = "发现新版本，点击“立即更新”下载安装。";
                _btnUpdate.Enabled = true;
            }
            else
            {
                _lblStatus.Text = "当前已是最新版本。";
            }
        }

        /// <summary>
        /// 下载并校验更新包（DownloadUpdate 在界面线程内循环处理消息），成功后启动更新助手
        /// </summary>
        private void BtnUpdate_Click(object sender, EventArgs e)
        {
            // Both buttons are turned off so a second download cannot start and Later cannot close
            // the dialog mid-download.
            _btnUpdate.Enabled = false;
            _btnLater.Enabled = false;
            _progress.Value = 0;

            // The percentage is clamped because ProgressBar.Value throws outside its default 0–100
            // range; for example a reported 105 is shown as 100 and -3 as 0.
            bool downloaded = UpdateService.DownloadUpdate(_info, percent => _progress.Value = Math.Max(0, Math.Min(100, percent)), SetStatus);
            if (!downloaded)
            {
                _lblStatus.Text = "下载更新失败，请稍后重试。";
                _btnUpdate.Enabled = true;
                _btnLater.Enabled = true;
                return;
            }

            // Forced to 100 in case the last progress callback reported less.
            _progress.Value = 100;
            _lblStatus.Text = "下载完成，正在安装更新...";
            // On success the buttons stay disabled, and this handler does not close the form.
            if (!UpdateService.InstallUpdate(_info, SetStatus))
            {
                _lblStatus.Text = "安装更新失败，请稍后重试。";
                _btnUpdate.Enabled = true;
                _btnLater.Enabled = true;
            }
        }
    }
}
