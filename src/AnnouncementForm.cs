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
        public AnnouncementForm(string content)
        {
            Text = "系统公告";
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(460, 360);
            BackColor = Color.FromArgb(245, 247, 250);
            ShowInTaskbar = false;
            Resizable = false;
            Shadow = 18;
            ShadowColor = Color.FromArgb(80, 0, 0, 0);
            ShadowPierce = true;

            Button btnClose;
            Panel panelTitleBar = UpdateCheckForm.CreateTitleBar(this, "系统公告", out btnClose);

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
            var panelContent = new Panel
            {
                BackColor = Color.White,
                Dock = DockStyle.Fill,
                Padding = new Padding(20)
            };
            panelContent.Controls.Add(txtContent);

            var panelBottom = new Panel
            {
                BackColor = Color.FromArgb(248, 249, 250),
                Dock = DockStyle.Bottom,
                Height = 70
            };
            Button btnOk = UpdateCheckForm.CreateButton("我知道了", new Point(175, 15), Color.FromArgb(0, 123, 255), Color.FromArgb(0, 105, 217));
            btnOk.Click += (s, e) => { DialogResult = DialogResult.OK; Close(); };
            panelBottom.Controls.Add(btnOk);
            AcceptButton = btnOk;

            Controls.Add(panelContent);
            Controls.Add(panelBottom);
            Controls.Add(panelTitleBar);
        }
    }
}
