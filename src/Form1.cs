/*
 * Main window of the toolbox: a borderless AntdUI form whose tab pages are switched without
 * visible tab headers. The constructor builds the designer controls and stops there when running
 * in the designer. Otherwise it sets up the tray icon and window style, then checks the saved
 * login on a background thread and passes every UI update back to the UI thread. OnShown starts
 * two more background threads: one for the hosts-file check, and one for the announcement followed
 * by a single silent update check. It also fixes the error-repair row heights. The startup helpers
 * read and write a per-user value under the Windows Run key, and the tray icon stays hidden until
 * OnShown shows it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Web.UI;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Management;
using System.Net.NetworkInformation;
using System.Web.Script.Serialization;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;

namespace Norreren
{
    [DesignerCategory("Form")]
    public partial class Form1 : AntdUI.BorderlessForm
    {
        private Point _dragStartPoint;
        // UI 交互状态（对象集合）
        private System.Collections.Generic.List<Runtime.ResidueItem> _currentResidues = new System.Collections.Generic.List<Runtime.ResidueItem>();

        /// <summary>
        /// Set to true before the silent update check in OnShown starts, so that check runs at most
        /// once per form instance, even if the check later fails.
        /// </summary>
        private bool _hasAutoCheckedUpdate;

        // 开机启动注册表路径
        private const string STARTUP_REG_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// Name of the value under the Run key. IsStartupEnabled treats any non-empty string stored
        /// under this name as "startup on".
        /// </summary>
        private const string STARTUP_VALUE_NAME = "NorrerenToolbox";

        private ListView listViewResidues;
        private Button btnDeleteSelected;
        private Label labelResidues;

        private readonly CleanupService _cleanupService = new CleanupService();
        private System.Collections.Generic.List<ChatMessage> _chatHistory = new System.Collections.Generic.List<ChatMessage>();
        /// <summary>
        /// Eleven default row heights of 40 each for the error-repair table. OnShown itself applies
        /// a fixed 47 to every row.
        /// </summary>
        private readonly float[] _errorRepairDefaultRowHeights = new float[]
        {
            40f, 40f, 40f, 40f, 40f, 40f, 40f, 40f, 40f, 40f, 40f
        };

        /// <summary>
        /// Maps a software display name to a year number. It uses the default comparer, so keys are
        /// case-sensitive and must match exactly as written, unlike _rechargePromptCounters.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, int> _softwareVersionRules =
            new System.Collections.Generic.Dictionary<string, int>()
            {
                { "Autodesk CAD", 2006 },
                { "Autodesk Maya", 2011 },
                { "Autodesk 3Dmax", 2012 },
                { "Autodesk REVIT", 2012 },
                { "Autodesk Inventor", 2014 },
                { "Autodesk Navisworks", 2014 },
                { "Autodesk PowerMill", 2017 },
                { "Autodesk Civil3D", 2014 },
                { "Autodesk Plant3D", 2014 },
                { "Autodesk CAD 建筑版", 2014 },
                { "Autodesk CAD 机械版", 2014 },
                { "Autodesk CAD 电气版", 2014 },
                { "Autodesk MotionBuilder", 2018 },
                { "Autodesk Mudbox", 2018 }
            };

        /// <summary>
        /// Keyed case-insensitively, so "cad" and "CAD" share one counter.
        /// </summary>
        private readonly Dictionary<string, int> _rechargePromptCounters =
            new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Hint text for the error search box and the customer-service input. Code comparing a
        /// box's text with these strings has to use the exact same text.
        /// </summary>
        private const string ErrorSearchPlaceholder = "查找错误代码，如错误1603等...";
        private const string CustomerInputPlaceholder = "请输入您的问题（例如：CAD卡顿怎么办？等问题）";

        private List<CleanupItem> _cleanupItems = new List<CleanupItem>();
        /// <summary>
        /// Lookup from each generated checkbox back to the cleanup item it toggles. The three
        /// dictionaries below are keyed by item, so the same item instance links its checkbox, path
        /// label, panel and expanded state.
        /// </summary>
        private Dictionary<CheckBox, CleanupItem> _checkBoxItems = new Dictionary<CheckBox, CleanupItem>();
        private Dictionary<CleanupItem, Label> _itemPathLabels = new Dictionary<CleanupItem, Label>();
        private Dictionary<CleanupItem, Panel> _itemPanels = new Dictionary<CleanupItem, Panel>();
        private Dictionary<CleanupItem, bool> _itemExpandedStates = new Dictionary<CleanupItem, bool>();
        /// <summary>
        /// Keyed by category name, one UI group per category.
        /// </summary>
        private Dictionary<string, CleanupCategoryGroupUi> _categoryGroupUis =
            new Dictionary<string, CleanupCategoryGroupUi>();
        private bool _isDragging = false;
        private int _cleanupListNextYPos = 0;
        private bool _updatingCategoryGroupCheckBox = false;
        private int _diskCleanupDisplayProgress = 0;
        private const int CleanupHeaderHeight = 34;
        private const int CleanupRowHeight = 44;

        // 系统托盘图标
        private int _scrollX = 0;
        /// <summary>
        /// Created hidden in InitializeTrayIcon and made visible only in OnShown. The exit menu
        /// hides it again before closing.
        /// </summary>
        private NotifyIcon _trayIcon;
        private ContextMenuStrip _trayMenu;
        private ToolStripMenuItem _menuItemCheckUpdate;
        private ToolStripMenuItem _menuItemHelp;
        private ToolStripMenuItem _menuItemLogout;
        private ToolStripMenuItem _menuItemExitApp;
        private TongYiQianWenService _tongYiQianWenService;

        private System.ComponentModel.IContainer components;
        private Panel panel2;
        private Label label1;
        private PictureBox pictureBox1;
        private ContextMenuStrip menuMainButton;
        private System.Windows.Forms.Timer timer1;
        private Panel panel3;
        private Panel panel4;
        private ImageButton imageButton7;
        private ImageButton imageButton6;
        private ImageButton imageButton8;
        private ImageButton imageButton9;
        private ImageButton imageButtonLogout;
        private Label labelUsername;
        private ImageButton imageButton10;
        private ImageButton imageButton14;
        private ImageButton imageButton13;
        private ImageButton imageButton12;
        private ImageButton imageButton11;
        private ImageButton imageButton2;
        private PictureBox pictureBox2;
        private PictureBox pictureBox3;
        private Label label5;
        private Panel panel5;
        private BorderlessTabControl tabControlPages;
        private TabPage tabPageDiskCleanup;
        private Panel panelDiskCleanup;
        private Label labelDiskCleanupTitle;
        private Button btnStartScan;
        private CheckBox chkSelectAll;
        private Panel panelCleanupItems;
        private Label labelDiskCleanupStats;
        private Button btnStartCleanup;
        private Label labelDiskCleanupProgress;
        private BlueProgressBar progressBarDiskCleanup;
        private TabPage tabPageSystemFunction;
        private Panel panelSystemFunction;
        private Label labelSystemFunctionTitle;
        private TabPage tabPageCustomerService;
        private RichTextBox richTextBoxChatMessages;
        private Panel panelChatInput;
        private TextBox textBoxCustomerInput;
        private Panel panelWelcomeMessage;
        private Label labelWelcomeText;
        private ImageButton imageButton3;
        private ImageButton imageButton4;
        private ImageButton imageButton5;
        private ImageButton imageButton15;
        private ImageButton imageButton17;
        private PictureBox pictureBox6;
        private TabPage tabPageHome;
        private Label label7;
        private PictureBox pictureBox4;
        private Label label6;
        private ImageButton imageButton16;
        private Panel panel7;
        protected ComboBox cboVersion;
        private Panel panel6;
        protected ComboBox cboSoftware;
        private ImageButton imageButton1;
        private Label label3;
        private Label label4;
        private Label label2;
        private BlueProgressBar progressBar1;
        private TabPage tabPageErrorRepair;
        private Panel panel1;
        private TextBox textBox2;
        private Panel panel8;
        private ImageButton imageButton19;
        private ImageButton imageButton18;
        private ImageButton buttonSendMessage;
        private Label label8;
        private LinkLabel linkLabel1;
        private TableLayoutPanel tableExtensionFeatures;
        private ExtensionFeatureButton btnCadClassic;
        private ExtensionFeatureButton btnCadInit;
        private ExtensionFeatureButton btnCadAssoc;
        private ExtensionFeatureButton btnMayaEn;
        private ExtensionFeatureButton btnMayaZh;
        private ExtensionFeatureButton btnMayaInit;
        private ExtensionFeatureButton btnMaxEn;
        private ExtensionFeatureButton btnMaxZh;
        private ExtensionFeatureButton btnMaxInit;
        private ExtensionFeatureButton btnMayaVersion;
        private TableLayoutPanel tableErrorButtons;
        private ErrorRepairButton btnFix1603;
        private ErrorRepairButton btnFix1625;
        private ErrorRepairButton btnFix1606;
        private ErrorRepairButton btnFixRestartLoop;
        private ErrorRepairButton btnFix103;
        private ErrorRepairButton btnFixCrash2020_2026;
        private ErrorRepairButton btnFix1622;
        private ErrorRepairButton btnFix4005;
        private ErrorRepairButton btnFix4000;
        private ErrorRepairButton btnFix270;
        private ErrorRepairButton btnFix1632;
        private ErrorRepairButton btnFix1;
        private ErrorRepairButton btnFix3;
        private ErrorRepairButton btnRemoveGenuineService;
        private ErrorRepairButton btnFix15;
        private ErrorRepairButton btnRemoveLicense2009_2021;
        private ErrorRepairButton btnFix1909;
        private ErrorRepairButton btnFixVlCrx;
        private ErrorRepairButton btnRemoveLicense2004_2008;
        private ErrorRepairButton btnFixWebView2;
        private ErrorRepairButton btnRemoveA360Drive;
        private ErrorRepairButton btnFix1402_1406;
        private ErrorRepairButton btnFix1327;
        private ErrorRepairButton btnFix1935;
        private ErrorRepairButton btnFix2503;
        private ErrorRepairButton btnFix2755;
        private ErrorRepairButton btnFix1714;
        private ErrorRepairButton btnFix1722;
        private ErrorRepairButton btnFix1308;
        private ErrorRepairButton btnFix1618;
        private ErrorRepairButton btnFix2;
        private ErrorRepairButton btnFix5;
        private ErrorRepairButton btnFix1644;
        private ErrorRepairButton btnAdskInstall;
        private ErrorRepairButton btnAdskUninstall;
        private Label label9;
        private TextBox textBox1;
        private ExtensionFeatureButton btnCadDowngrade;
        private ExtensionFeatureButton btnRevitVersion;
        private ExtensionFeatureButton btnRevitZh;
        private ExtensionFeatureButton btnRevitEn;
        private ExtensionFeatureButton btnRevitInit;
        private ExtensionFeatureButton btnCadVersion;
        private ExtensionFeatureButton btnCadShrink;
        private ExtensionFeatureButton btnCadVirusScan;
        private ExtensionFeatureButton btnCadFonts;
        private ErrorRepairButton btnFix16;

        public Form1()
        {
            // Must run first: every control field used below is created here, and the checks after
            // it depend on these fields.
            InitializeComponent();
            StartPosition = FormStartPosition.CenterScreen;

            // DesignMode is not yet reliable inside a constructor, so LicenseManager.UsageMode is
            // checked too. Returning here keeps the tray icon, threads and network calls out of
            // the designer.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime || DesignMode)
            {
                return;
            }

            // The tray icon is built now but left invisible until the form is shown.
            InitializeTrayIcon();
            InitializeMainMenuButton();

            if (tabControlPages != null)
            {
                if (!DesignMode)
                {
                    // Owner drawing with an item height of 1 hides the tab strip, so pages change
                    // only from code. The inner DesignMode test is always true at this point
                    // because the designer case has already returned.
                    tabControlPages.DrawMode = TabDrawMode.OwnerDrawFixed;
                    tabControlPages.DrawItem += TabControlPages_DrawItem;
                    tabControlPages.ItemSize = new Size(0, 1);
                }
                tabControlPages.BackColor = Color.White;
            }

            InitializeUI();
            // Called on every start, before the login check begins.
            UpdaterResourceHelper.CleanupDownloadedPackages();

            DisableTheme = false;

            // Window look: automatic theme mode, resizable, no DWM frame, an 18-unit shadow at
            // alpha 80 out of 255, square corners and no border.
            Mode = AntdUI.TAMode.Auto;
            Resizable = true;
            UseDwm = false;
            Shadow = 18;
            Radius = 0;
            BorderWidth = 0;

            ShadowColor = Color.FromArgb(80, 0, 0, 0);
            ShadowPierce = true;

            // Only a saved login triggers the online check. Without one, the UI is refreshed right
            // away on the calling thread.
            if (LoginService.IsLoggedIn())
            {
                new Thread(() =>
                {
                    try
                    {
                        // The network counts as available only when a network Beijing time can be
                        // fetched. A null result or any exception counts as offline.
                        bool isNetworkAvailable = false;
                        try
                        {
                            LoginService loginService = new LoginService();
                            DateTime? beijingTime = loginService.GetNetworkBeijingTime();
                            isNetworkAvailable = beijingTime.HasValue;
                        }
                        catch (Exception)
                        {
                            isNetworkAvailable = false;
                        }

                        // When offline, the saved login is kept, the user is warned, and the
                        // expiry check is skipped entirely.
                        if (!isNetworkAvailable)
                        {
                            // If the window handle does not exist yet, InvokeRequired is false and
                            // the else branch runs on this worker thread. Invoke blocks the worker
                            // until the message box is closed.
                            if (this.InvokeRequired)
                            {
                                this.Invoke(new Action(() =>
                                {
                                    MessageBox.Show("网络连接失败，暂时无法在线验证账号状态。\n\n已保留当前登录状态，联网后会自动恢复完整校验。",
                                        "网络连接失败",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                                    UpdateLoginUI();
                                }));
                            }
                            else
                            {
                                MessageBox.Show("网络连接失败，暂时无法在线验证账号状态。\n\n已保留当前登录状态，联网后会自动恢复完整校验。",
                                    "网络连接失败",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                                UpdateLoginUI();
                            }
                            return;
                        }

                        // Only a state with an expiry time is checked. A login without one passes
                        // straight through to the UI refresh.
                        LoginStateData state = SecureStorage.ReadLoginState();
                        if (state.ExpireTime.HasValue)
                        {
                            LoginService loginService = new LoginService();
                            DateTime? beijingTime = loginService.GetNetworkBeijingTime();
                            // Uses network time when available and falls back to the local clock.
                            // Because the test below is "less than or equal", an expiry at
                            // 10:00:00 checked at exactly 10:00:00 counts as expired.
                            DateTime nowTime = beijingTime ?? DateTime.Now;

                            if (state.ExpireTime.Value <= nowTime)
                            {
                                // The stored login is cleared before the message appears, so
                                // UpdateLoginUI afterwards shows the logged-out state.
                                LoginService.ClearLoginState();
                                if (this.InvokeRequired)
                                {
                                    this.Invoke(new Action(() =>
                                    {
                                        MessageBox.Show(
                                            "您的会员已到期（到期时间：" + state.ExpireTime.Value.ToString("yyyy-MM-dd HH:mm:ss") + "）。\n\n请充值后重新登录。",
                                            "会员已到期",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Warning);
                                        UpdateLoginUI();
                                    }));
                                }
                                else
                                {
                                    MessageBox.Show(
                                        "您的会员已到期（到期时间：" + state.ExpireTime.Value.ToString("yyyy-MM-dd HH:mm:ss") + "）。\n\n请充值后重新登录。",
                                        "会员已到期",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                                    UpdateLoginUI();
                                }
                                return;
                            }
                        }

                        // This flag is always true, so the block below always runs. It re-reads
                        // the stored state and repeats the expiry check with a second network time
                        // request.
                        bool isBeijingTimeValid = true;
                        
                        if (isBeijingTimeValid)
                        {
                            state = SecureStorage.ReadLoginState();
                            if (state.ExpireTime.HasValue)
                            {
                                LoginService loginService = new LoginService();
                                DateTime? beijingTime = loginService.GetNetworkBeijingTime();
                                DateTime nowTime = beijingTime ?? DateTime.Now;

                                if (state.ExpireTime.Value <= nowTime)
                                {
                                    LoginService.ClearLoginState();
                                    if (this.InvokeRequired)
                                    {
                                        this.Invoke(new Action(() =>
                                        {
                                            MessageBox.Show(
                                                "您的会员已到期（到期时间：" + state.ExpireTime.Value.ToString("yyyy-MM-dd HH:mm:ss") + "）。\n\n请充值后重新登录。",
                                                "会员已到期",
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Warning);
                                            UpdateLoginUI();
                                        }));
                                    }
                                    else
                                    {
                                        MessageBox.Show(
                                            "您的会员已到期（到期时间：" + state.ExpireTime.Value.ToString("yyyy-MM-dd HH:mm:ss") + "）。\n\n请充值后重新登录。",
                                            "会员已到期",
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Warning);
                                        UpdateLoginUI();
                                    }
                                    return;
                                }
                            }
                        }

                        // All checks passed: refresh the login display on the UI thread.
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new Action(() => UpdateLoginUI()));
                        }
                        else
                        {
                            UpdateLoginUI();
                        }
                    }
                    catch (Exception)
                    {
                        // Any unexpected failure keeps the saved login and only warns the user,
                        // the same as the offline case.
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new Action(() =>
                            {
                                MessageBox.Show(
                                    "启动时验证登录状态失败，已保留当前登录状态。\n\n请稍后重试或检查网络。",
                                    "验证失败",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                                UpdateLoginUI();
                            }));
                        }
                        else
                        {
                            MessageBox.Show(
                                "启动时验证登录状态失败，已保留当前登录状态。\n\n请稍后重试或检查网络。",
                                "验证失败",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                            UpdateLoginUI();
                        }
                    }
                })
                { IsBackground = true }.Start();
            }
            else
            {
                UpdateLoginUI();
            }

            // Runs right after the thread starts, without waiting for it. The logout button and
            // username are hidden at once if no login is saved, and the worker may later change
            // the UI through UpdateLoginUI.
            if (!LoginService.IsLoggedIn())
            {
                if (imageButtonLogout != null)
                {
                    imageButtonLogout.Visible = false;
                }
                if (labelUsername != null)
                {
                    labelUsername.Visible = false;
                }
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Hosts check off the UI thread. If tampering is found, the repair prompt is posted
            // with BeginInvoke. IsDisposed is checked both before posting and inside the action,
            // because the form can close in between. Any exception is ignored.
            new Thread(() =>
            {
                try
                {
                    if (!LoginService.IsHostsFileTampered()) return;
                    if (IsDisposed) return;

                    Action action = () =>
                    {
                        if (IsDisposed) return;
                        HostsRepairProgressForm.PromptAndRepair(this);
                    };

                    if (InvokeRequired)
                        BeginInvoke(action);
                    else
                        action();
                }
                catch { }
            })
            { IsBackground = true }.Start();

            RefreshDWM();

            // First point at which the tray icon appears.
            if (_trayIcon != null)
            {
                _trayIcon.Visible = true;
            }

            // 窗体显示后再同步一次按钮高度，避免被设计器初始化覆盖
            if (tableErrorButtons != null && tableErrorButtons.RowStyles.Count >= 11)
            {
                // Applies only when the table has at least 11 rows. Every row then gets an
                // absolute height of 47. With fewer rows the designer's row styles stay as they
                // are.
                for (int i = 0; i < tableErrorButtons.RowStyles.Count; i++)
                {
                    tableErrorButtons.RowStyles[i].SizeType = SizeType.Absolute;
                    tableErrorButtons.RowStyles[i].Height = 47f;
                }
            }
            // 设置按钮之间的间距
            SetErrorRepairButtonMargins();

            EnsureButtonMarginsStable();

            // Runs in order on one thread: announcement, a short pause, then the one-time silent
            // update check. The announcement is shown through Invoke, which blocks until the modal
            // dialog closes, so the update check starts only after the user dismisses the
            // announcement.
            new Thread(() =>
            {
                try
                {
                    // Shown only when an announcement exists and its ShouldShow flag is set. Fetch
                    // or display errors are ignored.
                    var announcement = LoginService.GetAnnouncement();
                    if (announcement != null && announcement.ShouldShow)
                    {
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new Action(() =>
                            {
                                try
                                {
                                    // Owner and ShowDialog(this) keep the dialog above the main
                                    // window, and using disposes it once it closes.
                                    using (AnnouncementForm announcementForm = new AnnouncementForm(announcement.Content))
                                    {
                                        announcementForm.Owner = this;
                                        announcementForm.ShowDialog(this);
                                    }
                                }
                                catch { }
                            }));
                        }
                        else
                        {
                            try
                            {
                                using (AnnouncementForm announcementForm = new AnnouncementForm(announcement.Content))
                                {
                                    announcementForm.Owner = this;
                                    announcementForm.ShowDialog(this);
                                }
                            }
                            catch { }
                        }
                    }
                }
                catch { }

                // Pause of 300 ms between the announcement and the update check.
                Thread.Sleep(300);

                // 启动时自动静默检测一次更新（仅在窗体首次显示时执行）
                if (!_hasAutoCheckedUpdate)
                {
                    _hasAutoCheckedUpdate = true;
                    try
                    {
                        // The empty callback drops progress and error messages, so this startup
                        // check never shows errors.
                        VersionInfo info = UpdateService.CheckUpdate(msg =>
                        {
                            // 启动静默检测时，错误信息不再频繁提示
                        });
                        // Failing to get version info ends the check silently. The tray menu's
                        // manual check shows a warning in the same case.
                        if (info == null)
                        {
                            return;
                        }

                        // The result is compared with the running version. When ForceUpdate is
                        // set, it is ignored and the update page opens anyway.
                        string current = UpdateService.GetCurrentVersion();
                        bool hasNew = UpdateService.IsNewerVersion(info.Version, current);

                        // 如果后台强制更新开关打开，无论版本号是否检测到新版本，都直接强制覆盖
                        if (info.ForceUpdate)
                        {
                            // 强制更新：自动展示更新页
                            BeginInvoke((MethodInvoker)(() =>
                            {
                                try
                                {
                                    // Shown on the UI thread through BeginInvoke, so the worker
                                    // thread can finish without waiting. Any exception while
                                    // showing the dialog is ignored.
                                    using (var updateModal = new UpdateCheckForm())
                                    {
                                        updateModal.StartPosition = FormStartPosition.CenterParent;
                                        // Norreren 是无边框窗体，强制弹覆盖框时必须显示在 Norreren 上
                                        updateModal.ShowDialog(this);
                                    }
                                }
                                catch (Exception)
                                {
                                    // 后台静默强更失败时，不弹窗，保持静默
                                }
                            }));
                            return;
                        }

                        // No force flag and no newer version: nothing is shown.
                        if (!hasNew)
                        {
                            return;
                        }

                        // 检测到新版本：自动展示更新页
                        BeginInvoke((MethodInvoker)(() =>
                        {
                            try
                            {
                                // Same dialog as in the forced case, also posted with BeginInvoke,
                                // with failures ignored.
                                using (var updateModal = new UpdateCheckForm())
                                {
                                    updateModal.StartPosition = FormStartPosition.CenterParent;
                                    // Norreren 是无边框窗体，强制弹覆盖框时必须显示在 Norreren 上
                                    updateModal.ShowDialog(this);
                                }
                            }
                            catch
                            {
                                // 启动静默检测时弹窗失败，不影响主界面
                            }
                        }));
                    }
                    catch
                    {
                        // 启动静默检测失败时，不影响主界面
                    }
                }
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Opens the per-user Run key read-only. A missing key, a value that is missing, empty or
        /// not a string, and any exception all return false. The stored command is not compared
        /// with the current executable path.
        /// </summary>
        private bool IsStartupEnabled()
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(STARTUP_REG_PATH, false))
                {
                    if (key == null)
                    {
                        return false;
                    }

                    string existingValue = key.GetValue(STARTUP_VALUE_NAME) as string;
                    return !string.IsNullOrEmpty(existingValue);
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// CreateSubKey opens the Run key for writing, creating it if needed. Any failure,
        /// including the null-key case, is rethrown as a new exception with a permission hint and
        /// the original as the inner exception, so callers must catch it.
        /// </summary>
        private void SetStartup(bool enable)
        {
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(STARTUP_REG_PATH))
                {
                    if (key == null)
                    {
                        throw new Exception("无法打开注册表路径：" + STARTUP_REG_PATH);
                    }

                    if (enable)
                    {
                        string exePath = Application.ExecutablePath;
                        // Quoting keeps paths with spaces intact for Windows. For example,
                        // C:\Program Files\App\app.exe is stored as "C:\Program Files\App\app.exe"
                        // with the quotes.
                        string quotedExePath = "\"" + exePath + "\"";
                        key.SetValue(STARTUP_VALUE_NAME, quotedExePath);
                    }
                    else
                    {
                        // The value is deleted only if it exists, so turning startup off twice
                        // does not fail.
                        if (key.GetValue(STARTUP_VALUE_NAME) != null)
                        {
                            key.DeleteValue(STARTUP_VALUE_NAME, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("无法写入注册表，请确认是否有足够权限。\r\n\r\n详细信息：" + ex.Message, ex);
            }
        }

        private void InitializeTrayIcon()
        {
            _trayMenu = new ContextMenuStrip();

            ToolStripMenuItem itemCheckUpdate = new ToolStripMenuItem("检测更新");
            // Manual update check on a worker thread, with every result shown through BeginInvoke.
            // Null info shows a warning. ForceUpdate or a newer version opens the update page. An
            // equal or older version shows the current version. Any exception also opens the
            // update page.
            itemCheckUpdate.Click += (s, e) =>
            {
                new Thread(() =>
                {
                    try
                    {
                        // Read before the check so the "already up to date" message can show the
                        // running version.
                        string currentVersion = UpdateService.GetCurrentVersion();
                        VersionInfo info = UpdateService.CheckUpdate(msg =>
                        {
                            // 检测过程忽略错误信息，交给统一处理
                        });

                        if (info == null)
                        {
                            // 检测失败时提示
                            BeginInvoke((MethodInvoker)(() =>
                            {
                                MessageBox.Show(this, "检查更新失败，请稍后重试。", "检查更新", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }));
                            return;
                        }

                        bool hasNew = UpdateService.IsNewerVersion(info.Version, currentVersion);

                        // 如果后台强制更新开关打开，无论版本号是否有变化，都直接强制覆盖
                        if (info.ForceUpdate)
                        {
                            // 强制更新：直接展示更新页
                            BeginInvoke((MethodInvoker)(() =>
                            {
                                // Unlike the startup check, these dialogs are not wrapped in try.
                                // An exception while showing one is not caught here.
                                using (var updateModal = new UpdateCheckForm())
                                {
                                    updateModal.Owner = this;
                                    updateModal.ShowDialog(this);
                                }
                            }));
                            return;
                        }

                        if (!hasNew)
                        {
                            BeginInvoke((MethodInvoker)(() =>
                            {
                                MessageBox.Show(this, "当前已是最新版本。\n\n当前版本：" + currentVersion,
                                    "检查更新", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }));
                            return;
                        }

                        // 非强制且有新版本：展示更新页
                        BeginInvoke((MethodInvoker)(() =>
                        {
                            using (var updateModal = new UpdateCheckForm())
                            {
                                updateModal.Owner = this;
                                updateModal.ShowDialog(this);
                            }
                        }));
                    }
                    catch
                    {
                        // 出错时直接展示更新页
                        BeginInvoke((MethodInvoker)(() =>
                        {
                            using (var updateModal = new UpdateCheckForm())
                            {
                                updateModal.Owner = this;
                                updateModal.ShowDialog(this);
                            }
                        }));
                    }
                })
                { IsBackground = true }.Start();
            };

            ToolStripMenuItem itemHelp = new ToolStripMenuItem("使用说明");
            itemHelp.Click += (s, e) =>
            {
                // The help page is tried over HTTPS first, then over HTTP. Process.Start with a
                // URL relies on the shell to open it in the default browser. If both attempts
                // fail, both error messages are shown together.
                string url = "https://www.helpdesk.example/help/index.html";
                string urlHttp = "http://www.helpdesk.example/help/index.html";
                try
                {
                    Process.Start(url);
                }
                catch (Exception ex1)
                {
                    try
                    {
                        Process.Start(urlHttp);
                    }
                    catch (Exception ex2)
                    {
                        MessageBox.Show(this, "无法打开使用说明页面：" + ex1.Message + "\n备用链接也失败：" + ex2.Message,
                            "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            };

            ToolStripMenuItem itemLogout = new ToolStripMenuItem("退出账号");
            itemLogout.Click += (s, e) =>
            {
                // Reuses the logout button's click handler, passing that button as the sender, so
                // the tray and the button log out the same way.
                ImageButtonLogout_Click(imageButtonLogout, EventArgs.Empty);
            };

            ToolStripMenuItem itemExit = new ToolStripMenuItem("退出软件");
            itemExit.Click += (s, e) =>
            {
                // Hides the icon before closing so no stale icon stays in the notification area.
                if (_trayIcon != null)
                {
                    _trayIcon.Visible = false;
                }
                Close();
            };

            // Menu order: check update, help, a separator, then logout and exit.
            _trayMenu.Items.Add(itemCheckUpdate);
            _trayMenu.Items.Add(itemHelp);
            _trayMenu.Items.Add(new ToolStripSeparator());
            _trayMenu.Items.Add(itemLogout);
            _trayMenu.Items.Add(itemExit);

            _trayIcon = new NotifyIcon();
            try
            {
                // Uses the form's icon, or else the icon associated with the executable. If either
                // step throws, the tray icon is left without an image.
                if (this.Icon != null)
                {
                    _trayIcon.Icon = this.Icon;
                }
                else
                {
                    _trayIcon.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
                }
            }
            catch
            {
            }
            _trayIcon.Text = "Norreren";
            // Kept hidden until OnShown. A double-click on the icon restores the window from the
            // tray.
            _trayIcon.Visible = false;
            _trayIcon.ContextMenuStrip = _trayMenu;
            _trayIcon.DoubleClick += (s, e) => RestoreFromTray();
        }
    }
}
