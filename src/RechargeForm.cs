/*
 * Collects a recharge card key and posts it, with the stored username and token, to the recharge
 * endpoint. The dialog closes with DialogResult.OK only when the reply's confirmed value is
 * boolean true. Any other reply shows the server's message or a fallback warning. An exception
 * shows an error, and in both cases the dialog stays open for another try.
 */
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
            Panel panelTitleBar = DialogFrame.InitializeDialog(this, "账户充值", new Size(420, 260), false);
            DialogFrame.AddCloseButton(this, panelTitleBar);
            Controls.Add(panelTitleBar);

            // The username is read once, at construction; a null result shows the not-logged-in
            // text, and the label does not refresh later.
            var lblUser = DialogFrame.CreateLabel("当前账号：" + (LoginService.GetLoggedInUsername() ?? "未登录"), 60);
            var lblCardKey = DialogFrame.CreateLabel("请输入充值卡密：", 95);

            _txtCardKey = new TextBox
            {
                Font = new Font("微软雅黑", 10F, FontStyle.Regular),
                Location = new Point(20, 122),
                Size = new Size(380, 28)
            };

            _btnRecharge = DialogFrame.CreateButton("立即充值", new Rectangle(150, 190, 120, 38), Color.FromArgb(40, 167, 69), fontStyle: FontStyle.Bold);
            _btnRecharge.Click += BtnRecharge_Click;

            Controls.Add(_btnRecharge);
            Controls.Add(_txtCardKey);
            Controls.Add(lblCardKey);
            Controls.Add(lblUser);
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

            // Login state is read at click time, so the request carries whatever username and
            // token are stored at that moment.
            LoginStateData state = SecureStorage.ReadLoginState();
            _btnRecharge.Enabled = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                // The call runs on the UI thread and blocks it, which is why the button is
                // disabled and the wait cursor set before it.
                var data = LoginService.PostJson("recharge", new { username = state.Username, token = state.Token, cardkey = cardKey }, 15);
                object confirmed;
                // Only a boxed bool true counts: a string "true", the number 1 or a missing key
                // all fall through to the warning.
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
