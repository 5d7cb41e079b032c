/*
 * Builds a borderless dialog that shows the given announcement text in a read-only, vertically
 * scrolling box above a single confirm button. The DialogFrame helpers create the title bar, the
 * content panel and the bottom panel. The button sets DialogResult to OK and closes the form.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Norreren
{
    /// <summary>
    /// 系统公告窗口：以模态方式显示服务器下发的公告内容
    /// </summary>
    [DesignerCategory("Form")]
    public class AnnouncementForm : AntdUI.BorderlessForm
    {
        /// <summary>
        /// A null content shows an empty box. Line breaks are normalised so a lone \n and a \r\n
        /// both become \r\n, because a multiline TextBox only breaks lines on \r\n. For example,
        /// "a\nb\r\nc" becomes "a\r\nb\r\nc".
        /// </summary>
        public AnnouncementForm(string content)
        {
            Panel panelTitleBar = DialogFrame.InitializeDialog(this, "系统公告", new Size(460, 360), true);
            DialogFrame.AddCloseButton(this, panelTitleBar);

            // 公告内容（只读，可滚动）
            var txtContent = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                TabStop = false, // 焦点落在按钮上，公告文字不被全选
                ScrollBars = ScrollBars.Vertical,
                BorderStyle = BorderStyle.None,
                BackColor = Color.White,
                Font = new Font("微软雅黑", 10F, FontStyle.Regular),
                Dock = DockStyle.Fill,
                Text = (content ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n")
            };
            var panelContent = DialogFrame.CreateContentPanel();
            panelContent.Controls.Add(txtContent);

            var panelBottom = DialogFrame.CreateBottomPanel();
            Button btnOk = DialogFrame.CreateButton("我知道了", new Rectangle(175, 15, 110, 38), Color.FromArgb(0, 123, 255), Color.FromArgb(0, 105, 217));
            btnOk.Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            panelBottom.Controls.Add(btnOk);
            // Pressing Enter runs the same Click handler as clicking the button.
            AcceptButton = btnOk;

            Controls.Add(panelContent);
            Controls.Add(panelBottom);
            Controls.Add(panelTitleBar);
        }
    }
}
