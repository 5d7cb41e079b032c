using System.Drawing;
using System.Windows.Forms;

namespace Norreren
{
    /// <summary>
    /// 代码构建的弹窗（CadFontInstallForm 风格）共用的窗口设置、标题栏、面板、按钮和文字
    /// </summary>
    internal static class DialogFrame
    {
        /// <summary>
        /// 窗口基本设置（固定大小、居中、不在任务栏显示），返回蓝色标题栏。
        /// 标题栏由调用方在内容面板之后加入窗口，才能先于填充的内容面板停靠。
        /// shadow 为 true 时浅灰底色并自绘阴影（无圆角、无边框，与 CadFontInstallForm 一致），否则白底无阴影
        /// </summary>
        internal static Panel InitializeDialog(AntdUI.BorderlessForm form, string title, Size size, bool shadow)
        {
            form.Text = title;
            form.StartPosition = FormStartPosition.CenterParent;
            form.Size = size;
            form.BackColor = shadow ? Color.FromArgb(245, 247, 250) : Color.White;
            form.ShowInTaskbar = false;
            form.Resizable = false;
            if (shadow)
            {
                form.Mode = AntdUI.TAMode.Auto;
                form.UseDwm = false;
                form.Shadow = 18;
                form.ShadowColor = Color.FromArgb(80, 0, 0, 0);
                form.ShadowPierce = true;
            }

            var panelTitleBar = new Panel
            {
                BackColor = SystemColors.MenuHighlight,
                Dock = DockStyle.Top,
                Height = 40
            };
            panelTitleBar.Controls.Add(new Label
            {
                Text = title,
                Font = new Font("微软雅黑", 12F, FontStyle.Bold),
                ForeColor = Color.White,
                AutoSize = true,
                Location = new Point(15, 10)
            });
            return panelTitleBar;
        }

        /// <summary>
        /// 标题栏右侧的关闭按钮，点击以 Cancel 关闭窗口
        /// </summary>
        internal static Button AddCloseButton(Form form, Panel panelTitleBar)
        {
            Button btnClose = CreateButton("×", new Rectangle(panelTitleBar.Width - 40, 2, 35, 35), Color.Transparent, Color.FromArgb(255, 100, 100), FontStyle.Bold, 16F);
            btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnClose.Click += (s, e) => { form.DialogResult = DialogResult.Cancel; form.Close(); };
            panelTitleBar.Controls.Add(btnClose);
            return btnClose;
        }

        /// <summary>
        /// 白色内容面板，填充标题栏与底部面板之间
        /// </summary>
        internal static Panel CreateContentPanel()
        {
            return new Panel
            {
                BackColor = Color.White,
                Dock = DockStyle.Fill,
                Padding = new Padding(20)
            };
        }

        /// <summary>
        /// 浅灰色底部按钮面板
        /// </summary>
        internal static Panel CreateBottomPanel()
        {
            return new Panel
            {
                BackColor = Color.FromArgb(248, 249, 250),
                Dock = DockStyle.Bottom,
                Height = 70
            };
        }

        /// <summary>
        /// 白字扁平按钮；hoverColor 为空时用默认的悬停颜色
        /// </summary>
        internal static Button CreateButton(string text, Rectangle bounds, Color backColor, Color hoverColor = default,
            FontStyle fontStyle = FontStyle.Regular, float fontSize = 10F)
        {
            var button = new Button
            {
                Text = text,
                Bounds = bounds,
                BackColor = backColor,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("微软雅黑", fontSize, fontStyle),
                Cursor = Cursors.Hand
            };
            button.FlatAppearance.BorderSize = 0;
            button.FlatAppearance.MouseOverBackColor = hoverColor;
            return button;
        }

        /// <summary>
        /// 左边距 20 的深灰色说明文字
        /// </summary>
        internal static Label CreateLabel(string text, int y)
        {
            return new Label
            {
                Text = text,
                Font = new Font("微软雅黑", 10F, FontStyle.Regular),
                ForeColor = Color.FromArgb(51, 51, 51),
                AutoSize = true,
                Location = new Point(20, y)
            };
        }
    }
}
