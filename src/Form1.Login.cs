/*
 * Shows or hides the username label and logout button based on the user stored by the login
 * service. Logging out clears the login state and cached permissions, then refreshes that display.
 */
using System;

namespace Norreren
{
    public partial class Form1 : AntdUI.BorderlessForm
    {
        /// <summary>
        /// 按登录状态刷新界面：已登录时显示用户名和退出按钮，未登录时隐藏。
        /// </summary>
        private void UpdateLoginUI()
        {
            string username = LoginService.GetLoggedInUsername();
            // A null username means logged out; an empty string still counts as logged in.
            bool isLoggedIn = username != null;

            if (labelUsername != null)
            {
                labelUsername.Text = username ?? "";
                labelUsername.Visible = isLoggedIn;
            }
            if (imageButtonLogout != null)
            {
                imageButtonLogout.Visible = isLoggedIn;
            }
        }

        /// <summary>
        /// 退出账号：清除登录状态和权限缓存，并刷新界面。
        /// </summary>
        private void ImageButtonLogout_Click(object sender, EventArgs e)
        {
            LoginService.ClearLoginState();
            PermissionService.ClearCache();
            UpdateLoginUI();
        }
    }
}
