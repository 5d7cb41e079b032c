using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Norreren
{
    /// <summary>
    /// 账户充值窗口：输入充值卡密提交给计费服务，服务确认到账后才返回 OK
    /// </summary>
    [DesignerCategory("Form")]
    public class RechargeForm : AntdUI.BorderlessForm
    {
        private TextBox _txtCardKey;
        private Button _btnRecharge;

        public RechargeForm()
        {
            Panel panelTitleBar = InitializeDialog(this, "账户充值", new Size(420, 260));

            var btnClose = new Button
            {
                Text = "×",
                Font = new Font("微软雅黑", 14F, FontStyle.Bold),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Size = new Size(35, 35),
                Location = new Point(380, 2),
                Cursor = Cursors.Hand
            };
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            panelTitleBar.Controls.Add(btnClose);

            var lblUser = new Label
            {
                Text = "当前账号：" + (LoginService.GetLoggedInUsername() ?? "未登录"),
                Font = new Font("微软雅黑", 10F, FontStyle.Regular),
                AutoSize = true,
                Location = new Point(20, 60)
            };

            var lblCardKey = new Label
            {
                Text = "请输入充值卡密：",
                Font = new Font("微软雅黑", 10F, FontStyle.Regular),
                AutoSize = true,
                Location = new Point(20, 95)
            };

            _txtCardKey = new TextBox
            {
                Font = new Font("微软雅黑", 10F, FontStyle.Regular),
                Location = new Point(20, 122),
                Size = new Size(380, 28)
            };

            _btnRecharge = new Button
            {
                Text = "立即充值",
                Size = new Size(120, 38),
                Location = new Point(150, 190),
                BackColor = Color.FromArgb(40, 167, 69),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("微软雅黑", 10F, FontStyle.Bold),
                Cursor = Cursors.Hand
            };
            _btnRecharge.FlatAppearance.BorderSize = 0;
            _btnRecharge.Click += BtnRecharge_Click;

            Controls.Add(_btnRecharge);
            Controls.Add(_txtCardKey);
            Controls.Add(lblCardKey);
            Controls.Add(lblUser);
        }

        /// <summary>
        /// Window settings and blue title bar shared by the small dialogs (RechargeForm,
        /// HostsRepairProgressForm). Returns the title bar so a caller can add buttons to it.
        /// </summary>
        internal static Panel InitializeDialog(AntdUI.BorderlessForm form, string title, Size size)
        {
            form.Text = title;
            form.StartPosition = FormStartPosition.CenterParent;
            form.Size = size;
            form.BackColor = Color.White;
            form.ShowInTaskbar = false;
            form.Resizable = false;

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
            form.Controls.Add(panelTitleBar);
            return panelTitleBar;
        }

        /// <summary>
        /// 提交卡密；只有计费服务确认到账才以 OK 关闭窗口
        /// </summary>
        private void BtnRecharge_Click(object sender, EventArgs e)
        {
            string cardKey = _txtCardKey.Text.Trim();
            if (cardKey.Length == 0)
            {
                MessageBox.Show(this, "请输入充值卡密！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            LoginStateData state = SecureStorage.ReadLoginState();
            _btnRecharge.Enabled = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                var data = LoginService.PostJson("recharge", new { username = state.Username, token = state.Token, cardkey = cardKey }, 15);
                object confirmed;
                if (data.TryGetValue("confirmed", out confirmed) && true.Equals(confirmed))
                {
                    MessageBox.Show(this, "充值成功！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    DialogResult = DialogResult.OK;
                    Close();
                    return;
                }
                MessageBox.Show(this, LoginService.GetJsonString(data, "message") ?? "充值未到账，请稍后重试或联系客服。",
                    "充值未确认", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "充值请求失败：" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                _btnRecharge.Enabled = true;
                Cursor = Cursors.Default;
            }
        }
    }
}
