/*
 * Shows a borderless dialog that lists the AutoCAD versions reported by ErrorRepairService as
 * checkboxes, all checked by default, and returns the checked ones through SelectedVersions. The
 * constructor applies the window settings, then builds the controls, then fills the version panel.
 * LoadInstalledVersions must run after InitializeUI because it adds its checkboxes to
 * _panelVersions, which InitializeUI creates. Each checkbox carries its CadVersionInfo in Tag, and
 * BtnOk_Click reads those tags back. A custom title bar replaces the system one, so moving the
 * window is done by three mouse handlers that share _dragStartPoint.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;

namespace Norreren
{
    /// <summary>
    /// CAD 字体安装服务窗口
    /// 提供选择 CAD 版本的可视化界面
    /// </summary>
    [DesignerCategory("Form")]
    public class CadFontInstallForm : AntdUI.BorderlessForm
    {
        /// <summary>
        /// 用户选择的 CAD 版本列表
        /// </summary>
        public List<ErrorRepairService.CadVersionInfo> SelectedVersions { get; private set; }

        /// <summary>
        /// Scrollable host for the version checkboxes; it is created in InitializeUI and filled in
        /// LoadInstalledVersions, so it is null until InitializeUI has run.
        /// </summary>
        private Panel _panelVersions;
        /// <summary>
        /// Holds the same checkboxes that are placed in _panelVersions, in display order, so the
        /// select-all button and BtnOk_Click can loop over them without walking the panel's
        /// Controls.
        /// </summary>
        private readonly List<CheckBox> _versionCheckBoxes = new List<CheckBox>();
        
        /// <summary>
        /// Mouse position inside the title bar or title label where a left-button drag began;
        /// Point.Empty means no drag is in progress, so a press at exactly (0,0) is treated as no
        /// drag.
        /// </summary>
        private Point _dragStartPoint = Point.Empty;

        public CadFontInstallForm()
        {
            // Order matters: InitializeUI creates _panelVersions, and LoadInstalledVersions then
            // fills it or schedules the dialog to close.
            InitializeForm();
            InitializeUI();
            LoadInstalledVersions();
        }

        private void InitializeForm()
        {
            // 窗口基本设置
            Text = "安装 CAD 常用字体";
            // CenterParent only takes effect when the form is shown with an owner, for example
            // through ShowDialog.
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(460, 420);
            // The minimum equals the initial size, and with Resizable set to false below, the
            // window keeps 460x420.
            MinimumSize = new Size(460, 420);
            BackColor = Color.FromArgb(245, 247, 250);
            
            // 设置窗口属性
            TopMost = false;
            ShowInTaskbar = false;
            
            // 设置无边框窗口属性（注意：12版本使用Radius而不是CornerRadius）
            DisableTheme = false;
            Mode = AntdUI.TAMode.Auto;
            Resizable = false;
            UseDwm = false; // 禁用DWM阴影，使用自绘阴影（避免方框异常），自绘绘制阴影与圆角
            
            // 窗口效果设置（关键：这些属性控制圆角和阴影）
            Shadow = 18;   // 阴影宽度，0 不显示阴影
            Radius = 0;    // 12版本：圆角半径，0表示无圆角
            BorderWidth = 0; // 边框宽度，0 表示无边框
            
            // 阴影颜色
            ShadowColor = Color.FromArgb(80, 0, 0, 0);
            // 透明区域完全放行事件，避免像素级遮挡
            ShadowPierce = true;
        }

        private void InitializeUI()
        {
            // 自定义标题栏
            var panelTitleBar = new Panel
            {
                BackColor = SystemColors.MenuHighlight,
                Dock = DockStyle.Top,
                Height = 40
            };
            
            // 标题栏拖拽功能
            panelTitleBar.MouseDown += PanelTitleBar_MouseDown;
            panelTitleBar.MouseMove += PanelTitleBar_MouseMove;
            panelTitleBar.MouseUp += PanelTitleBar_MouseUp;

            // 标题文字
            var lblTitle = new Label
            {
                Text = "安装 CAD 常用字体",
                Font = new Font("微软雅黑", 12F, FontStyle.Bold),
                ForeColor = Color.White,
                AutoSize = true,
                Location = new Point(15, 10)
            };
            // The label sits on top of the title bar and would otherwise receive the mouse events
            // itself, so it shares the same drag handlers; e.X and e.Y are then relative to the
            // label, which still works because only the difference from the press point is used.
            lblTitle.MouseDown += PanelTitleBar_MouseDown;
            lblTitle.MouseMove += PanelTitleBar_MouseMove;
            lblTitle.MouseUp += PanelTitleBar_MouseUp;
            panelTitleBar.Controls.Add(lblTitle);

            // 关闭按钮
            var btnClose = new Button
            {
                Text = "×",
                Font = new Font("微软雅黑", 16F, FontStyle.Bold),
                ForeColor = Color.White,
                BackColor = Color.Transparent,
                FlatStyle = FlatStyle.Flat,
                Size = new Size(35, 35),
                Location = new Point(480, 2),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Cursor = Cursors.Hand
            };
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(255, 100, 100);
            // Cancel is set before Close so a caller using ShowDialog gets Cancel and
            // SelectedVersions stays null.
            btnClose.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            panelTitleBar.Controls.Add(btnClose);

            // 内容面板
            var panelContent = new Panel
            {
                BackColor = Color.White,
                Dock = DockStyle.Fill,
                Padding = new Padding(20)
            };

            var lblDesc = new Label
            {
                Text = "请选择要安装字体的 CAD 版本：",
                Font = new Font("微软雅黑", 10F, FontStyle.Regular),
                ForeColor = Color.FromArgb(51, 51, 51),
                AutoSize = true,
                Location = new Point(0, 0)
            };
            panelContent.Controls.Add(lblDesc);

            // CAD 版本选择面板
            _panelVersions = new Panel
            {
                BackColor = Color.FromArgb(250, 250, 250),
                Location = new Point(0, 28),
                Size = new Size(420, 270),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AutoScroll = true,
                BorderStyle = BorderStyle.None
            };
            panelContent.Controls.Add(_panelVersions);

            // 底部按钮面板
            var panelBottom = new Panel
            {
                BackColor = Color.FromArgb(248, 249, 250),
                Dock = DockStyle.Bottom,
                Height = 70,
                Padding = new Padding(20, 15, 20, 15)
            };

            // Buttons are laid out left to right in the 70-pixel bottom panel: select-all at x =
            // 20 + 25 = 45, OK at 45 + 100 + 25 = 170, cancel at 170 + 120 + 25 = 315, all at y =
            // 15.
            int buttonSpacing = 25;
            int x = 20 + buttonSpacing;
            int btnY = 15;

            // 全选按钮
            var btnSelectAll = new Button
            {
                Text = "全选",
                Size = new Size(100, 38),
                Location = new Point(x, btnY),
                BackColor = Color.FromArgb(0, 123, 255),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("微软雅黑", 9.5F, FontStyle.Regular),
                Cursor = Cursors.Hand
            };
            btnSelectAll.FlatAppearance.BorderSize = 0;
            btnSelectAll.FlatAppearance.MouseOverBackColor = Color.FromArgb(0, 105, 217);
            btnSelectAll.Click += (s, e) =>
            {
                // Only sets Checked to true; nothing in this form unchecks boxes in bulk.
                foreach (var cb in _versionCheckBoxes)
                {
                    cb.Checked = true;
                }
            };
            panelBottom.Controls.Add(btnSelectAll);

            // 开始安装按钮
            x += 100 + buttonSpacing;
            var btnOk = new Button
            {
                Text = "开始安装",
                Size = new Size(120, 38),
                Location = new Point(x, btnY),
                BackColor = Color.FromArgb(40, 167, 69),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("微软雅黑", 10F, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            btnOk.FlatAppearance.BorderSize = 0;
            btnOk.FlatAppearance.MouseOverBackColor = Color.FromArgb(33, 136, 56);
            btnOk.Click += BtnOk_Click;
            panelBottom.Controls.Add(btnOk);

            // 取消按钮
            x += 120 + buttonSpacing;
            var btnCancel = new Button
            {
                Text = "取消",
                Size = new Size(100, 38),
                Location = new Point(x, btnY),
                BackColor = Color.FromArgb(108, 117, 125),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("微软雅黑", 9.5F, FontStyle.Regular),
                Cursor = Cursors.Hand
            };
            btnCancel.FlatAppearance.BorderSize = 0;
            btnCancel.FlatAppearance.MouseOverBackColor = Color.FromArgb(90, 98, 104);
            btnCancel.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            panelBottom.Controls.Add(btnCancel);

            Controls.Add(panelBottom);
            Controls.Add(panelContent);
            Controls.Add(panelTitleBar);
        }

        /// <summary>
        /// Records the press point in the coordinates of whichever control raised the event;
        /// presses with other buttons leave the stored point unchanged.
        /// </summary>
        private void PanelTitleBar_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _dragStartPoint = new Point(e.X, e.Y);
            }
        }

        private void PanelTitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // Both checks are needed: the button test ignores plain hover moves, and the Empty
            // test ignores moves after release or before any left press.
            if (e.Button == MouseButtons.Left && _dragStartPoint != Point.Empty)
            {
                int dx = e.X - _dragStartPoint.X;
                int dy = e.Y - _dragStartPoint.Y;
                // Because the title bar moves with the form, adding the offset from the press
                // point on each move keeps that point under the cursor. Example: a press at
                // (100,20) followed by a move to (110,25) shifts the form by (10,5), after which
                // the cursor is again at (100,20) in the bar.
                Location = new Point(Location.X + dx, Location.Y + dy);
            }
        }

        private void PanelTitleBar_MouseUp(object sender, MouseEventArgs e)
        {
            // Clearing the point makes later moves do nothing until the next left press.
            _dragStartPoint = Point.Empty;
        }

        /// <summary>
        /// 加载已安装的 CAD 版本
        /// </summary>
        private void LoadInstalledVersions()
        {
            var service = new ErrorRepairService();
            var versions = service.GetInstalledCadVersions();

            // A null list and an empty list are handled the same way: the user is warned, Cancel
            // is set and no checkboxes are created.
            if (versions == null || versions.Count == 0)
            {
                MessageBox.Show("未检测到已安装的 AutoCAD 版本！", "提示",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.Cancel;
                // Close is deferred to the Load event because this runs inside the constructor,
                // before the form is shown; the dialog then closes as soon as it loads, with
                // DialogResult already Cancel.
                Load += (s, e) => Close();
                return;
            }

            // Checkboxes stack 35 pixels apart starting at y = 12, newest year first; three
            // versions land at y = 12, 47 and 82, and AutoScroll on the panel adds a scrollbar
            // once they run past its height.
            int y = 12;
            int height = 35;

            foreach (var v in versions.OrderByDescending(v => v.Year))
            {
                // Tag holds the version object itself so BtnOk_Click can return it as is instead
                // of parsing the label text.
                var cb = new CheckBox
                {
                    AutoSize = true,
                    Font = new Font("微软雅黑", 10F, FontStyle.Regular),
                    Text = "AutoCAD " + v.Year,
                    Location = new Point(15, y),
                    Checked = true,
                    Tag = v,
                    ForeColor = Color.FromArgb(51, 51, 51)
                };
                _panelVersions.Controls.Add(cb);
                _versionCheckBoxes.Add(cb);
                y += height;
            }
        }

        /// <summary>
        /// 确定按钮点击事件
        /// </summary>
        private void BtnOk_Click(object sender, EventArgs e)
        {
            // The result keeps checkbox order, newest year first; the null filter drops any
            // checked box whose Tag is not a CadVersionInfo.
            SelectedVersions = _versionCheckBoxes
                .Where(cb => cb.Checked)
                .Select(cb => cb.Tag as ErrorRepairService.CadVersionInfo)
                .Where(v => v != null)
                .ToList();

            if (SelectedVersions == null || SelectedVersions.Count == 0)
            {
                // SelectedVersions stays as the empty list and the dialog remains open, so the
                // user can tick a box and press the button again.
                MessageBox.Show("请至少选择一个 CAD 版本！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // OK is set only on this path, after at least one version has been collected.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
