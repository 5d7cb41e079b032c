/*
 * Builds and wires the main window's interface. It fills the main dropdown menu with update-check,
 * help, logout and exit entries, and sets margins and click handlers on the error-repair buttons.
 * It also configures the progress bar, log box, scrolling announcement, cleanup comboboxes,
 * draggable panels and the customer-service chat panel. CheckFunctionPermission gates features: it
 * asks PermissionService, rewrites unusable messages, and, for logged-in users without time left,
 * shows a recharge prompt that escalates per function through _rechargePromptCounters. Window
 * dragging shares _isDragging and _dragStartPoint, and the announcement marquee shares _scrollX
 * with timer1. InitializeUI runs most of the setup steps in sequence.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using Microsoft.Win32;
using System.Resources;
using AntdUI;

namespace Norreren
{
    public partial class Form1 : BorderlessForm
    {
        #region ========== 方法3：MainMenuButton 菜单样式 ==========

        /// <summary>
        /// 初始化主菜单按钮的菜单项
        /// </summary>
        private void InitializeMainMenuButton()
        {
            // Without the menu control nothing is added, and the four menu item fields stay
            // unassigned.
            if (menuMainButton == null) return;

            // 清空设计器中空壳菜单项，改为代码动态添加，避免 ImageList 长度不一致导致控件不可用
            menuMainButton.Items.Clear();

            // 动态创建四个菜单项（不使用 Images，避免图片与菜单项数量不一致时长度校验崩溃）
            _menuItemCheckUpdate = new ToolStripMenuItem("检测更新");
            // The check runs on a background thread so the network calls do not block the UI, and
            // each UI action is marshalled back with BeginInvoke. A null result gives a warning,
            // ForceUpdate opens the form, a version that is not newer gives an info box, a newer
            // one opens the form, and any exception opens the form as well.
            _menuItemCheckUpdate.Click += (s, e) =>
            {
                // Shared by three outcomes; the form is shown modally and owned by this window,
                // and the using block disposes it after it closes.
                MethodInvoker showUpdateForm = () =>
                {
                    using (var updateForm = new UpdateCheckForm())
                    {
                        updateForm.Owner = this;
                        updateForm.ShowDialog(this);
                    }
                };

                var updateThread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        string currentVersion = UpdateService.GetCurrentVersion();
                        // The progress callback is empty, so status messages from the check are
                        // discarded.
                        VersionInfo latestInfo = UpdateService.CheckUpdate(msg => { });
                        if (latestInfo == null)
                        {
                            BeginInvoke(new MethodInvoker(() =>
                                MessageBox.Show(this, "检查更新失败，请稍后重试。", "检查更新", MessageBoxButtons.OK, MessageBoxIcon.Warning)));
                            return;
                        }

                        bool hasNewVersion = UpdateService.IsNewerVersion(latestInfo.Version, currentVersion);

                        // 强制更新直接弹出更新窗口
                        if (latestInfo.ForceUpdate)
                        {
                            // ForceUpdate is checked before the version comparison, so the update
                            // form opens even when hasNewVersion is false.
                            BeginInvoke(showUpdateForm);
                            return;
                        }

                        if (!hasNewVersion)
                        {
                            BeginInvoke(new MethodInvoker(() =>
                                MessageBox.Show(this, "当前已是最新版本。\n\n当前版本：" + currentVersion, "检查更新", MessageBoxButtons.OK, MessageBoxIcon.Information)));
                            return;
                        }

                        BeginInvoke(showUpdateForm);
                    }
                    catch
                    {
                        // An exception anywhere in the check still opens the update form instead
                        // of an error box.
                        BeginInvoke(showUpdateForm);
                    }
                });
                // As a background thread it does not keep the process alive if the app exits
                // mid-check.
                updateThread.IsBackground = true;
                updateThread.Start();
            };

            _menuItemHelp = new ToolStripMenuItem("使用说明");
            _menuItemHelp.Click += (s, e) =>
            {
                // The HTTPS address is opened first through the shell; the HTTP one is tried only
                // if that throws, and the error box appears only when both launches throw, listing
                // both messages.
                const string primaryUrl = "https://www.help-portal.example/help/index.html";
                const string fallbackUrl = "http://www.help-portal.example/help/index.html";

                try
                {
                    System.Diagnostics.Process.Start(primaryUrl);
                }
                catch (Exception ex)
                {
                    try
                    {
                        System.Diagnostics.Process.Start(fallbackUrl);
                    }
                    catch (Exception fallbackEx)
                    {
                        MessageBox.Show(
                            this,
                            $"无法打开使用说明页面：{ex.Message}\n备用链接也失败：{fallbackEx.Message}",
                            "错误",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error
                        );
                    }
                }
            };

            _menuItemLogout = new ToolStripMenuItem("退出账号");
            // Reuses the logout image button's handler, passing that button as sender, so both
            // entry points run the same logout path.
            _menuItemLogout.Click += (s, e) => ImageButtonLogout_Click(imageButtonLogout, EventArgs.Empty);

            _menuItemExitApp = new ToolStripMenuItem("退出软件");
            // Close goes through the form's normal closing events rather than ending the process
            // directly.
            _menuItemExitApp.Click += (s, e) => Close();

            // 将菜单项添加到菜单（登录默认文字按钮已移除，改为动态显示登录状态）
            menuMainButton.Items.AddRange(new ToolStripItem[] {
                _menuItemCheckUpdate,
                _menuItemHelp,
                new ToolStripSeparator(),
                _menuItemLogout,
                _menuItemExitApp
            });
        }

        /// <summary>
        /// 从托盘还原主窗口
        /// </summary>
        private void RestoreFromTray()
        {
            // Show makes the window visible again, a minimized window is set back to Normal, and
            // Activate then brings it forward; any exception is swallowed so a failed restore is
            // silent.
            try
            {
                Show();
                if (WindowState == FormWindowState.Minimized)
                {
                    WindowState = FormWindowState.Normal;
                }

                Activate();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gives every repair button a 4-pixel margin on all sides; each null check lets the method
        /// run even when a button was not created.
        /// </summary>
        private void SetErrorRepairButtonMargins()
        {
            var uniformMargin = new Padding(4, 4, 4, 4);
            if (btnFix1603 != null) btnFix1603.Margin = uniformMargin;
            if (btnFix1625 != null) btnFix1625.Margin = uniformMargin;
            if (btnFix1606 != null) btnFix1606.Margin = uniformMargin;
            if (btnFixRestartLoop != null) btnFixRestartLoop.Margin = uniformMargin;
            if (btnFix103 != null) btnFix103.Margin = uniformMargin;
            if (btnFixCrash2020_2026 != null) btnFixCrash2020_2026.Margin = uniformMargin;
            if (btnFix1622 != null) btnFix1622.Margin = uniformMargin;
            if (btnFix4005 != null) btnFix4005.Margin = uniformMargin;
            if (btnFix4000 != null) btnFix4000.Margin = uniformMargin;
            if (btnFix270 != null) btnFix270.Margin = uniformMargin;
            if (btnFix1632 != null) btnFix1632.Margin = uniformMargin;
            if (btnFix1 != null) btnFix1.Margin = uniformMargin;
            if (btnFix3 != null) btnFix3.Margin = uniformMargin;
            if (btnRemoveGenuineService != null) btnRemoveGenuineService.Margin = uniformMargin;
            if (btnFix15 != null) btnFix15.Margin = uniformMargin;
            if (btnRemoveLicense2009_2021 != null) btnRemoveLicense2009_2021.Margin = uniformMargin;
            if (btnFix1909 != null) btnFix1909.Margin = uniformMargin;
            if (btnFixVlCrx != null) btnFixVlCrx.Margin = uniformMargin;
            if (btnRemoveLicense2004_2008 != null) btnRemoveLicense2004_2008.Margin = uniformMargin;
            if (btnFixWebView2 != null) btnFixWebView2.Margin = uniformMargin;
            if (btnRemoveA360Drive != null) btnRemoveA360Drive.Margin = uniformMargin;
            if (btnFix1402_1406 != null) btnFix1402_1406.Margin = uniformMargin;
            if (btnFix1327 != null) btnFix1327.Margin = uniformMargin;
            if (btnFix1935 != null) btnFix1935.Margin = uniformMargin;
            if (btnFix2503 != null) btnFix2503.Margin = uniformMargin;
            if (btnFix2755 != null) btnFix2755.Margin = uniformMargin;
            if (btnFix1714 != null) btnFix1714.Margin = uniformMargin;
            if (btnFix1722 != null) btnFix1722.Margin = uniformMargin;
            if (btnFix1308 != null) btnFix1308.Margin = uniformMargin;
            if (btnFix1618 != null) btnFix1618.Margin = uniformMargin;
            if (btnFix2 != null) btnFix2.Margin = uniformMargin;
            if (btnFix5 != null) btnFix5.Margin = uniformMargin;
            if (btnFix1644 != null) btnFix1644.Margin = uniformMargin;
            if (btnFix16 != null) btnFix16.Margin = uniformMargin;
            if (btnAdskInstall != null) btnAdskInstall.Margin = uniformMargin;
            if (btnAdskUninstall != null) btnAdskUninstall.Margin = uniformMargin;
        }

        /// <summary>
        /// Stores the uniform margin in each button's Tag and reapplies it on every MouseUp. This
        /// replaces any earlier Tag value. btnFix4000 and btnFix1644 are not in this array, so they
        /// get no MouseUp restore. Each call adds one more handler per button.
        /// </summary>
        private void EnsureButtonMarginsStable()
        {
            var buttons = new[]
            {
                btnFix1603, btnFix1625, btnFix1606, btnFixRestartLoop, btnFix103,
                btnFixCrash2020_2026, btnFix1622, btnFix4005, btnFix270, btnFix1632,
                btnFix1, btnFix3, btnRemoveGenuineService, btnFix15, btnRemoveLicense2009_2021,
                btnFix1909, btnFixVlCrx, btnRemoveLicense2004_2008, btnFixWebView2, btnRemoveA360Drive,
                btnFix1402_1406, btnFix1327, btnFix1935, btnFix2503, btnFix2755,
                btnFix1714, btnFix1722, btnFix1308, btnFix1618, btnFix2,
                btnFix5, btnFix16, btnAdskInstall, btnAdskUninstall
            };

            var uniformMargin = new Padding(4, 4, 4, 4);
            foreach (var btn in buttons)
            {
                if (btn == null) continue;
                btn.Tag = uniformMargin;
                btn.MouseUp += (s, e) =>
                {
                    // The restore happens only while Tag still holds a Padding; if other code
                    // replaces Tag, the margin is left as it is.
                    if (btn.Tag is Padding m)
                    {
                        btn.Margin = m; // 点击后 WinForms 可能会缩进，立刻还原
                    }
                };
            }
        }

        // 拖动事件处理
        private void Form1_MouseDown(object sender, MouseEventArgs e)
        {
            // Records the press in client coordinates and does not set _isDragging, unlike
            // Panel2_MouseDown, which stores screen coordinates.
            if (e.Button == MouseButtons.Left)
            {
                _dragStartPoint = new Point(e.X, e.Y);
            }
        }
        #endregion

        #region ========== 方法4：UI初始化和事件绑定 ==========

        /// <summary>
        /// 初始化界面控件
        /// </summary>
        private void InitializeUI()
        {
            // 初始化进度条
            progressBar1.Minimum = 0;
            // With the range 0 to 100, Value reads directly as a percentage.
            progressBar1.Maximum = 100;
            progressBar1.Value = 0;
            // The home progress bar starts in its inactive state until an operation turns it on.
            SetHomeProgressBarActive(false);

            // 初始化日志文本框
            textBox1.Multiline = true;
            textBox1.ScrollBars = ScrollBars.Vertical;
            // Read-only, so only code writes to the log and the user can still scroll and copy.
            textBox1.ReadOnly = true;

            // 初始化ListView（软件残留项）
            InitializeResidueListView();

            // 初始化软件和版本下拉框
            InitSoftwareAndVersionComboBoxes();

            // 初始化滚动公告
            timer1.Enabled = true;
            // At one pixel per tick (see timer1_Tick), a 30 ms interval moves the text about 33
            // pixels per second.
            timer1.Interval = 30; // 30ms滚动一次，速度平稳
            // Places the label so its right edge meets panel2's right edge. For example, a panel
            // 800 wide and a label 300 wide start the label at x = 500, fully visible.
            _scrollX = panel2.Width - label1.Width;
            label1.Location = new Point(_scrollX, label1.Location.Y);

            // 鼠标悬停暂停
            label1.MouseEnter += label1_MouseEnter;
            label1.MouseLeave += label1_MouseLeave;

            // 加载滚动公告和操作日志
            LoadScrollAnnouncement();
            // The operation log text is loaded after the log box is configured, so it goes into a
            // read-only, scrollable box.
            LoadOperationLogText();

            // 绑定Panel拖动事件
            panel2.MouseDown += Panel2_MouseDown;
            // panel2, panel3 and panel4 all use the same three handlers, so dragging any of them
            // moves the window, and they share one _isDragging flag and start point.
            panel2.MouseMove += Panel2_MouseMove;
            panel2.MouseUp += Panel2_MouseUp;
            panel3.MouseDown += Panel2_MouseDown;
            panel3.MouseMove += Panel2_MouseMove;
            panel3.MouseUp += Panel2_MouseUp;
            panel4.MouseDown += Panel2_MouseDown;
            panel4.MouseMove += Panel2_MouseMove;
            panel4.MouseUp += Panel2_MouseUp;

            // 设置界面配色
            panel3.BackColor = Color.FromArgb(39, 116, 229);
            // panel3 gets the blue accent and the form gets a light grey background; controls that
            // inherit BackColor follow the form.
            BackColor = Color.FromArgb(249, 249, 249);

            // 初始化通义千问服务
            _tongYiQianWenService = new TongYiQianWenService();

            // 初始化在线客服界面
            InitializeCustomerServiceUI();

            // 设置初始选中的菜单项（一键拯救）
            SetMenuButtonSelected(imageButton10);

            // 核心：强制TabControl显示正确的首页内容
            if (tabControlPages != null)
            {
                // Selecting the first tab before ShowPage makes the tab control and the page state
                // agree at startup.
                tabControlPages.SelectedIndex = 0;  // 确保显示tabPage1
            }

            // 初始化时显示首页
            ShowPage(PageType.HomePage);

            // 修复右侧错误修复表格：固定每行高度，避免拉伸导致按钮被“压瘦/撑开”
            if (tableErrorButtons != null && tableErrorButtons.RowStyles.Count >= 11)
            {
                // Runs only when the table has at least 11 row styles. Every row becomes a fixed
                // 47 pixels, so 12 rows take 564 pixels whatever size the table has.
                for (int i = 0; i < tableErrorButtons.RowStyles.Count; i++)
                {
                    tableErrorButtons.RowStyles[i].SizeType = SizeType.Absolute;
                    tableErrorButtons.RowStyles[i].Height = 47f;
                }
            }

            // 显式绑定错误修复按钮点击事件（防止设计器/序列化绑定丢失）
            BindErrorRepairButtonEvents();
        }

        /// <summary>
        /// Handlers are added with +=, so each call adds one more subscription per button, and a
        /// button bound elsewhere as well would run its handler more than once per click.
        /// </summary>
        private void BindErrorRepairButtonEvents()
        {
            if (btnFix1603 != null) btnFix1603.Click += btnFix1603_Click;
            if (btnFix1625 != null) btnFix1625.Click += btnFix1625_Click;
            if (btnFix1606 != null) btnFix1606.Click += btnFix1606_Click;
            if (btnFixRestartLoop != null) btnFixRestartLoop.Click += btnFixRestartLoop_Click;
            if (btnFix103 != null) btnFix103.Click += btnFix103_Click;
            if (btnFixCrash2020_2026 != null) btnFixCrash2020_2026.Click += btnFixCrash2020_2026_Click;
            if (btnFix1622 != null) btnFix1622.Click += btnFix1622_Click;
            if (btnFix4005 != null) btnFix4005.Click += btnFix4005_Click;
            if (btnFix4000 != null) btnFix4000.Click += btnFix4000_Click;
            if (btnFix270 != null) btnFix270.Click += btnFix270_Click;
            if (btnFix1632 != null) btnFix1632.Click += btnFix1632_Click;
            if (btnFix1 != null) btnFix1.Click += btnFix1_Click;
            if (btnFix3 != null) btnFix3.Click += btnFix3_Click;
            if (btnRemoveGenuineService != null) btnRemoveGenuineService.Click += btnRemoveGenuineService_Click;
            if (btnFix15 != null) btnFix15.Click += btnFix15_Click;
            if (btnRemoveLicense2009_2021 != null) btnRemoveLicense2009_2021.Click += btnRemoveLicense2009_2021_Click;
            if (btnFix1909 != null) btnFix1909.Click += btnFix1909_Click;
            if (btnFixVlCrx != null) btnFixVlCrx.Click += btnFixVlCrx_Click;
            if (btnRemoveLicense2004_2008 != null) btnRemoveLicense2004_2008.Click += btnRemoveLicense2004_2008_Click;
            if (btnFixWebView2 != null) btnFixWebView2.Click += btnFixWebView2_Click;
            if (btnRemoveA360Drive != null) btnRemoveA360Drive.Click += btnRemoveA360Drive_Click;
            if (btnFix1402_1406 != null) btnFix1402_1406.Click += btnFix1402_1406_Click;
            if (btnFix1327 != null) btnFix1327.Click += btnFix1327_Click;
            if (btnFix1935 != null) btnFix1935.Click += btnFix1935_Click;
            if (btnFix2503 != null) btnFix2503.Click += btnFix2503_Click;
            if (btnFix2755 != null) btnFix2755.Click += btnFix2755_Click;
            if (btnFix1714 != null) btnFix1714.Click += btnFix1714_Click;
            if (btnFix1722 != null) btnFix1722.Click += btnFix1722_Click;
            if (btnFix1308 != null) btnFix1308.Click += btnFix1308_Click;
            if (btnFix1618 != null) btnFix1618.Click += btnFix1618_Click;
            if (btnFix2 != null) btnFix2.Click += btnFix2_Click;
            if (btnFix5 != null) btnFix5.Click += btnFix5_Click;
            if (btnFix1644 != null) btnFix1644.Click += btnFix1644_Click;
            if (btnFix16 != null) btnFix16.Click += btnFix16_Click;
            if (btnAdskInstall != null) btnAdskInstall.Click += btnAdskInstall_Click;
            if (btnAdskUninstall != null) btnAdskUninstall.Click += btnAdskUninstall_Click;
        }

        /// <summary>
        /// 会员功能提成入口开关。
        /// </summary>
        private bool CheckCommissionEnabled()
        {
            // Always returns true, so the commission entry is always enabled.
            return true;
        }

        /// <summary>
        /// 检查功能权限并全局拦截未登录/未开通请求
        /// </summary>
        /// <param name="funcName">功能名称（可选）</param>
        /// <returns>true=有权限，false=无权限</returns>
        private bool CheckFunctionPermission(string funcName = null)
        {
            // 在线客服功能无需权限检查
            if (!string.IsNullOrWhiteSpace(funcName) && funcName.Contains("联系客服"))
            {
                // A function name containing the customer-service label bypasses the permission
                // service entirely; a null or blank name never matches and goes through the normal
                // check.
                return true;
            }

            string requireMsg;
            // requireMsg is the service's own explanation, used below only when permission is
            // denied.
            bool hasPermission = PermissionService.CheckPermission(out requireMsg);

            if (!hasPermission)
            {
                // 处理提示作：空提示 or 无效提示 → 格式化默认
                var content = requireMsg;

                // 已登录但无使用时间时，优先提示充值引导
                if (LoginService.IsLoggedIn() && content != null && content.Contains("请先登录"))
                {
                    // A logged-in user told to log in first is shown the out-of-time text instead,
                    // since login is not the real cause.
                    content = $"已无使用时间，请充值后使用";
                }
                else if (string.IsNullOrWhiteSpace(content) || !IsValidPermissionMessage(content))
                {
                    // Empty messages, or ones IsValidPermissionMessage rejects, are replaced
                    // according to login state: out-of-time text for logged-in users, a
                    // VIP-required text naming the function for everyone else.
                    if (LoginService.IsLoggedIn())
                    {
                        content = "已无使用时间，请充值后使用";
                    }
                    else
                    {
                        content = $"{funcName ?? "此功能"}需要开通VIP后再使用！";
                    }
                }

                // 已登录但到期/未充值时弹出充值引导
                if (LoginService.IsLoggedIn() && !string.IsNullOrWhiteSpace(content))
                {
                    // The recharge flow runs only for logged-in users whose message mentions time,
                    // recharge or VIP; other denials fall through to the plain warning below.
                    if (content.Contains("已无使用时间") ||
                        content.Contains("充值后使用") ||
                        content.Contains("需要开通VIP"))
                    {
                        // The counter is per function name, so wording escalates separately per
                        // feature. The first hit gives the trial text, the second the benefits
                        // text, and the third and later hits a warning.
                        int rechargePromptHit = IncrementRechargePromptCounter(funcName ?? "unknown");
                        string rechargeTitle;
                        string rechargeMessage;
                        MessageBoxIcon rechargeIcon;

                        // The counter starts at 1, so this branch is the first prompt for that
                        // function.
                        if (rechargePromptHit <= 1)
                        {
                            rechargeTitle = "试用提示";
                            rechargeIcon = MessageBoxIcon.Information;
                            rechargeMessage = $"当前功能“{funcName ?? "此功能"}”需要会员权限。\n\n您可先继续体验其他基础功能，或立即前往充值开通。";
                        }
                        else if (rechargePromptHit == 2)
                        {
                            rechargeTitle = "会员权益说明";
                            rechargeIcon = MessageBoxIcon.Information;
                            rechargeMessage = $"开通会员后可持续使用完整功能，并获得优先支持。\n\n是否立即前往充值页面？";
                        }
                        else
                        {
                            rechargeTitle = "权限提示";
                            rechargeIcon = MessageBoxIcon.Warning;
                            rechargeMessage = $"账号未充值或已无使用时间，是否立即前往充值页面？";
                        }

                        var dr = MessageBox.Show(
                            this,
                            rechargeMessage,
                            rechargeTitle,
                            MessageBoxButtons.OKCancel,
                            rechargeIcon
                        );

                        // Records the prompt count and whether the user chose to go to recharge.
                        TrackGrowthEvent("permission_blocked", funcName, $"hit={rechargePromptHit};toRecharge={(dr == DialogResult.OK)}");

                        if (dr == DialogResult.OK)
                        {
                            using (var rechargeForm = new RechargeForm())
                            {
                                var rechargeResult = rechargeForm.ShowDialog(this);
                                if (rechargeResult == DialogResult.OK)
                                {
                                    // After a successful recharge the permission cache is cleared
                                    // and the login UI refreshed. The method still returns false,
                                    // so the user has to start the feature again.
                                    PermissionService.ClearCache();
                                    UpdateLoginUI();
                                    TrackGrowthEvent("recharge_success", funcName, "source=permission_gate");
                                }
                                else
                                {
                                    TrackGrowthEvent("recharge_closed", funcName, "source=permission_gate");
                                }
                            }
                        }

                        // 到期/未充值强拦截：不执行后续功能
                        return false;
                    }
                }

                // Logged-out users, and logged-in users whose message has none of the recharge
                // phrases, get this single warning, and the method returns false.
                MessageBox.Show(this, content, "权限不足", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // Only the granted case reaches here with true; every denied path has already shown a
            // dialog.
            return hasPermission;
        }

        /// <summary>
        /// Blank or null names share the "unknown" key. For example, the first call for one name
        /// returns 1 and the next returns 2, and nothing here resets the count while the form
        /// lives.
        /// </summary>
        private int IncrementRechargePromptCounter(string funcName)
        {
            if (string.IsNullOrWhiteSpace(funcName))
            {
                funcName = "unknown";
            }

            int current;
            if (!_rechargePromptCounters.TryGetValue(funcName, out current))
            {
                current = 0;
            }

            current++;
            _rechargePromptCounters[funcName] = current;
            return current;
        }

        /// <summary>
        /// Formats a tab-separated record of timestamp, event, user ("anonymous" when none),
        /// function and detail, with nulls written as empty strings; any exception is swallowed so
        /// tracking cannot interrupt the permission flow.
        /// </summary>
        private void TrackGrowthEvent(string eventName, string funcName, string detail)
        {
            try
            {
                string user = LoginService.GetLoggedInUsername() ?? "anonymous";
                string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}\tevent={eventName ?? ""}\tuser={user}\tfunc={funcName ?? ""}\tdetail={detail ?? ""}";
            }
            catch
            {
            }
        }

        /// <summary>
        /// 判断服务器返回消息是否是有效的可展示消息（过滤无意义字符）
        /// </summary>
        /// <param name="text">待校验的文本</param>
        /// <returns>有效返回true</returns>
        private bool IsValidPermissionMessage(string text)
        {
            // 空字符串/纯空格 → 无效
            if (string.IsNullOrWhiteSpace(text)) return false;

            // hasChinese decides the result; hasValidCommonChar is set as characters are scanned
            // but does not affect the return value.
            bool hasChinese = false;
            bool hasValidCommonChar = false;

            // 遍历每个字符判断合法性
            foreach (char c in text)
            {
                // 1. 识别中文（Unicode范围：4E00-9FFF，合法）
                if (c >= 0x4E00 && c <= 0x9FFF)
                {
                    hasChinese = true;
                    hasValidCommonChar = true;
                    continue;
                }

                // 2. 识别扩展中文（日文汉字/繁体等）
                if ((c >= 0x3400 && c <= 0x4DBF) || (c >= 0x20000 && c <= 0x2A6DF))
                {
                    hasChinese = true;
                    hasValidCommonChar = true;
                    continue;
                }

                // 3. 识别英文/数字/常见标点（32-126：空格到~，合法）
                if (c >= 32 && c <= 126)
                {
                    hasValidCommonChar = true;
                    continue;
                }

                // 4. 识别全角标点/符号（32768 + 其他：全角字符，合法）
                if (c > 127)
                {
                    // 全角常见标点（！@#￥%…&*（）——+【】；‘，。、：”{}《》？）
                    if ((c >= 0xFF00 && c <= 0xFFEF) || (c >= 0x3000 && c <= 0x303F))
                    {
                        hasValidCommonChar = true;
                        continue;
                    }

                    // 过滤异常字符（韩文、阿拉伯文、日文假名等 → 判定为无效）
                    if ((c >= 0xAC00 && c <= 0xD7AF) || // 韩文
                        (c >= 0x0600 && c <= 0x06FF) || // 阿拉伯文
                        (c >= 0x3040 && c <= 0x309F) || // 日文平假名
                        (c >= 0x30A0 && c <= 0x30FF))   // 日文片假名
                    {
                        // Rejection is immediate even if Chinese characters came earlier; for
                        // example, a Chinese message ending in a kana character returns false.
                        return false;
                    }
                }
            }

            // 包含中文即视为有效
            if (hasChinese) return true;

            // 不含中文时，需包含关键字才视为有效提示
            string lower = text.ToLower();
            // Matching is by lowercase substring, so "Please login" passes on "please". "use" also
            // matches inside words such as "user", while a text like "404" matches nothing and
            // ends up false.
            string[] validKeywords = {
                "vip", "member", "login", "recharge", "permission", "access", "function",
                "use", "need", "required", "please", "first",
                "充值", "会员", "登录", "功能", "使用", "需要", "权限"
            };
            foreach (var keyword in validKeywords)
            {
                if (lower.Contains(keyword)) return true;
            }

            // 无意义的纯符号/字符 → 无效
            if (text.Length <= 3 && !hasChinese) return false;

            // Without Chinese or a keyword the message is rejected at any length, so the length
            // test above changes nothing.
            return false;
        }

        /// <summary>
        /// 初始化在线客服界面
        /// </summary>
        private void InitializeCustomerServiceUI()
        {
            // 给输入框绑定回车发送
            if (textBoxCustomerInput != null)
            {
                // Enter and Leave toggle the placeholder; KeyDown handles sending from the
                // keyboard.
                textBoxCustomerInput.KeyDown += TextBoxCustomerInput_KeyDown;
                textBoxCustomerInput.Enter += TextBoxCustomerInput_Enter;
                textBoxCustomerInput.Leave += TextBoxCustomerInput_Leave;
                // The placeholder is shown in the grey WindowFrame colour;
                // TextBoxCustomerInput_Enter compares text against it to tell placeholder from
                // real input.
                textBoxCustomerInput.Text = CustomerInputPlaceholder;
                textBoxCustomerInput.ForeColor = SystemColors.WindowFrame;
            }

            // 绑定发送按钮点击事件
            if (buttonSendMessage != null)
            {
                buttonSendMessage.Click += ButtonSendMessage_Click;
            }

            // 绑定链接点击事件
            if (linkLabel1 != null)
            {
                // The link posts a contact QR image into the chat through LinkLabel1_LinkClicked.
                linkLabel1.LinkClicked += LinkLabel1_LinkClicked;
            }

            // 初始化欢迎界面
            InitializeWelcomeMessage();
        }

        /// <summary>
        /// 链接点击事件处理（显示二维码）
        /// </summary>
        private void LinkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // 隐藏欢迎消息面板
            if (panelWelcomeMessage != null && panelWelcomeMessage.Visible)
            {
                // The welcome panel is hidden so the image message shows in the chat area.
                panelWelcomeMessage.Visible = false;
            }

            const string primaryUrl = "https://www.help-portal.example/kefu/wx.png";
            const string fallbackUrl = "http://www.help-portal.example/kefu/wx.png";

            try
            {
                // A HEAD request with a 3-second timeout checks that the HTTPS image is reachable.
                // It runs synchronously in the click handler, so the UI waits until it answers or
                // times out.
                var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(primaryUrl);
                request.Method = "HEAD";
                request.Timeout = 3000;

                // Reaching this line means the server answered; GetResponse throws on error
                // statuses, so those fall into the catch and use the HTTP address.
                using (var response = (System.Net.HttpWebResponse)request.GetResponse())
                {
                    AppendChatMessageWithImage("系统", "请使用微信扫一扫联系在线技术", primaryUrl, Color.FromArgb(29, 102, 210));
                    return;
                }
            }
            catch
            {
                // 主链接不可用时回退到 HTTP
                AppendChatMessageWithImage("系统", "请使用微信扫一扫联系在线技术", fallbackUrl, Color.FromArgb(29, 102, 210));
            }
        }

        /// <summary>
        /// 输入框获得焦点时清空占位文本
        /// </summary>
        private void TextBoxCustomerInput_Enter(object sender, EventArgs e)
        {
            // The box is cleared only when it holds exactly the placeholder, so text the user
            // typed is kept.
            if (textBoxCustomerInput.Text == CustomerInputPlaceholder)
            {
                textBoxCustomerInput.Text = string.Empty;
                textBoxCustomerInput.ForeColor = SystemColors.WindowText;
            }
        }

        /// <summary>
        /// 输入框失去焦点时恢复占位文本（如果为空）
        /// </summary>
        private void TextBoxCustomerInput_Leave(object sender, EventArgs e)
        {
            // Whitespace-only input counts as empty and is replaced by the grey placeholder.
            if (string.IsNullOrWhiteSpace(textBoxCustomerInput.Text))
            {
                textBoxCustomerInput.Text = CustomerInputPlaceholder;
                textBoxCustomerInput.ForeColor = SystemColors.WindowFrame;
            }
        }

        /// <summary>
        /// 初始化欢迎消息
        /// </summary>
        private void InitializeWelcomeMessage()
        {
            // Both controls are needed; without either one, no welcome content is set up.
            if (panelWelcomeMessage == null || labelWelcomeText == null)
            {
                return;
            }

            try
            {
                // 优先使用资源图片，避免依赖输出目录中的单独文件。
                Bitmap loadedImage = null;
                try
                {
                    // The embedded resource is tried first. If reading it throws, the pic folder
                    // next to the executable is tried; if the resource returns null without
                    // throwing, no file is tried.
                    loadedImage = Norreren.Properties.Resources.kefubg02;
                }
                catch
                {
                    string imgPath = Path.Combine(Application.StartupPath, "pic", "kefubg02.png");
                    if (File.Exists(imgPath))
                    {
                        // A Bitmap built from a path keeps that file open for as long as the
                        // bitmap lives.
                        loadedImage = new Bitmap(imgPath);
                    }
                }

                if (loadedImage != null)
                {
                    panelWelcomeMessage.BackgroundImage = loadedImage;
                    panelWelcomeMessage.BackgroundImageLayout = ImageLayout.Stretch; // 拉伸图片适配
                }

                // 只显示文字，移除图片（图片已经作为背景显示）
                labelWelcomeText.Text = "欢迎使用智能在线客服，可以随时向我提问！\r\n如：CAD如何设置经典模式，或软件使用问题等...";
                labelWelcomeText.TextAlign = ContentAlignment.MiddleLeft; // 文字左对齐
                panelWelcomeMessage.Visible = true;
                // Brought to the front so it covers the chat area until something hides it.
                panelWelcomeMessage.BringToFront(); // 置顶
            }
            catch
            {
                // 忽略欢迎消息加载错误
                if (panelWelcomeMessage != null)
                {
                    // On any failure the panel is hidden and the same welcome text is written into
                    // the chat box, followed by a blank line.
                    panelWelcomeMessage.Visible = false;
                }
                if (richTextBoxChatMessages != null)
                {
                    richTextBoxChatMessages.Text = "欢迎使用智能在线客服，可以随时向我提问！\r\n如：CAD如何设置经典模式，或软件使用问题等...\r\n\r\n";
                }
            }
        }

        /// <summary>
        /// 初始化软件和版本下拉框
        /// </summary>
        private void InitSoftwareAndVersionComboBoxes()
        {
            // 初始化软件下拉框
            cboSoftware.Items.Clear();
            // The placeholder sits at index 0, so software names start at index 1, which
            // cboSoftware_SelectedIndexChanged relies on by treating an index of 0 or less as no
            // selection.
            cboSoftware.Items.Add("请选择要清理的软件");
            cboSoftware.Items.AddRange(_softwareVersionRules.Keys.ToArray()); // 加载所有软件
            // The handler is attached before SelectedIndex is set, so the next assignment already
            // runs it and resets the version list.
            cboSoftware.SelectedIndexChanged += cboSoftware_SelectedIndexChanged; // 绑定事件
            cboSoftware.DropDownStyle = ComboBoxStyle.DropDownList; // 只读模式
            cboSoftware.SelectedIndex = 0; // 默认选中第一个
            // Clicking opens the list at once instead of waiting for a click on the arrow.
            cboSoftware.Click += (s, e) => cboSoftware.DroppedDown = true; // 点击自动展开下拉列表

            // 初始化版本下拉框
            cboVersion.DropDownStyle = ComboBoxStyle.DropDownList;
            cboVersion.Items.Clear();
            cboVersion.Items.Add("请选择要清理的版本");
            cboVersion.SelectedIndex = 0;
            cboVersion.Click += (s, e) => cboVersion.DroppedDown = true;
        }

        // Panel 拖动事件处理（由 Panel2_* 统一代理，防止设计器丢失绑定）
        private void Panel2_MouseDown(object sender, MouseEventArgs e)
        {
            // Screen coordinates are used so the deltas are not disturbed by the window moving
            // under the cursor.
            if (e.Button == MouseButtons.Left)
            {
                _isDragging = true;
                _dragStartPoint = new Point(Cursor.Position.X, Cursor.Position.Y);
            }
        }

        private void Panel2_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging)
            {
                // The move is incremental: each event moves the window by the cursor's change
                // since the last event, then resets the reference. For example, a cursor moving
                // from (100,100) to (105,98) shifts the window by +5, -2.
                var deltaX = Cursor.Position.X - _dragStartPoint.X;
                var deltaY = Cursor.Position.Y - _dragStartPoint.Y;
                Location = new Point(Left + deltaX, Top + deltaY);
                _dragStartPoint = new Point(Cursor.Position.X, Cursor.Position.Y);
            }
        }

        private void Panel2_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Only a left-button release ends the drag, matching the left-button check that
                // started it.
                _isDragging = false;
            }
        }

        /// <summary>
        /// 软件下拉框选中事件（联动生成版本）
        /// </summary>
        private void cboSoftware_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox s = sender as ComboBox;
            // Placeholder or no selection leaves the version box with only its placeholder, so no
            // version can be chosen.
            if (s == null || s.SelectedIndex <= 0)
            {
                cboVersion.Items.Clear();
                cboVersion.Items.Add("请选择要清理的版本");
                cboVersion.SelectedIndex = 0;
                return;
            }

            cboVersion.Items.Clear();
            cboVersion.Items.Add("请选择要清理的版本");
            // Index 1 is "all versions", so specific years start at index 2.
            cboVersion.Items.Add("清理全部版本");  // 增加全部版本选项

            // 生成选中软件的版本列表
            string selectedSoftware = s?.SelectedItem?.ToString();
            // The dictionary value is the first supported year for that software.
            if (_softwareVersionRules.TryGetValue(selectedSoftware, out int min))
            {
                // Autodesk CAD、Autodesk CAD 建筑版、Autodesk CAD 电气版、Autodesk CAD 机械版、Autodesk Maya、Autodesk 3Dmax、Autodesk MotionBuilder、Autodesk Mudbox、Autodesk Inventor、Autodesk Plant3D、Autodesk REVIT、Autodesk Navisworks 最大版本2027，其他软件最大版本2026
                int max = (selectedSoftware == "Autodesk CAD" || selectedSoftware == "Autodesk CAD 建筑版" || selectedSoftware == "Autodesk CAD 电气版" || selectedSoftware == "Autodesk CAD 机械版" || selectedSoftware == "Autodesk Maya" || selectedSoftware == "Autodesk 3Dmax" || selectedSoftware == "Autodesk MotionBuilder" || selectedSoftware == "Autodesk Mudbox" || selectedSoftware == "Autodesk Inventor" || selectedSoftware == "Autodesk Plant3D" || selectedSoftware == "Autodesk REVIT" || selectedSoftware == "Autodesk Navisworks") ? 2027 : 2026;
                // The named software goes up to 2027 and the rest up to 2026. For example, a first
                // year of 2020 with a maximum of 2027 adds eight year items after the two fixed
                // entries, and one of those names skips 2021. A first year above the maximum adds
                // no years.
                for (int v = min; v <= max; v++)
                {
                    // 特殊过滤 Maya 2021 版本
                    if (selectedSoftware == "Autodesk Maya" && v == 2021)
                    {
                        continue; // 直接跳过 Maya 2021 版本
                    }
                    // Each item is the year followed by the fixed version suffix, such as
                    // "2024版本".
                    cboVersion.Items.Add($"{v}版本");
                }
            }
            // The placeholder is reselected after each rebuild, so changing software always clears
            // the previous version choice.
            cboVersion.SelectedIndex = 0; // 默认选中提示项
        }

        /// <summary>
        /// 滚动公告定时器
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Moves left one pixel per tick. It wraps only once the label has fully left the panel
            // (x below minus its width) and restarts at the panel's right edge, out of view. For
            // example, a 300-pixel label resets when x reaches -301.
            _scrollX -= 1; // 每次左移1像素，速度平稳
            if (_scrollX < -label1.Width) // 左滚动到头，重置到右侧
            {
                _scrollX = panel2.Width;
            }
            label1.Location = new Point(_scrollX, label1.Location.Y);
        }

        // 鼠标悬停暂停滚动
        private void label1_MouseEnter(object sender, EventArgs e)
        {
            // Hover pauses scrolling by stopping the timer; label1_MouseLeave starts it again, so
            // the text resumes from where it stopped.
            if (timer1 != null && timer1.Enabled) timer1.Stop();
        }

        // 鼠标离开恢复滚动
        private void label1_MouseLeave(object sender, EventArgs e)
        {
            if (timer1 != null && !timer1.Enabled) timer1.Start();
        }

        #endregion
    }
}
