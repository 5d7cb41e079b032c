namespace Norreren
{
    partial class Form1
    {
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel3 = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.imageButton2 = new Norreren.ImageButton();
            this.labelUsername = new System.Windows.Forms.Label();
            this.imageButtonLogout = new Norreren.ImageButton();
            this.imageButton17 = new Norreren.ImageButton();
            this.imageButton7 = new Norreren.ImageButton();
            this.imageButton6 = new Norreren.ImageButton();
            this.menuMainButton = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panel5 = new System.Windows.Forms.Panel();
            this.imageButton10 = new Norreren.ImageButton();
            this.imageButton11 = new Norreren.ImageButton();
            this.imageButton12 = new Norreren.ImageButton();
            this.imageButton13 = new Norreren.ImageButton();
            this.imageButton14 = new Norreren.ImageButton();
            this.tabControlPages = new Norreren.BorderlessTabControl();
            this.tabPageHome = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.cboSoftware = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cboVersion = new System.Windows.Forms.ComboBox();
            this.imageButton1 = new Norreren.ImageButton();
            this.progressBar1 = new Norreren.BlueProgressBar();
            this.label4 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.imageButton4 = new Norreren.ImageButton();
            this.imageButton5 = new Norreren.ImageButton();
            this.imageButton15 = new Norreren.ImageButton();
            this.imageButton16 = new Norreren.ImageButton();
            this.tabPageDiskCleanup = new System.Windows.Forms.TabPage();
            this.labelDiskCleanupTitle = new System.Windows.Forms.Label();
            this.btnStartScan = new System.Windows.Forms.Button();
            this.chkSelectAll = new System.Windows.Forms.CheckBox();
            this.labelDiskCleanupStats = new System.Windows.Forms.Label();
            this.panelCleanupItems = new System.Windows.Forms.Panel();
            this.labelDiskCleanupProgress = new System.Windows.Forms.Label();
            this.progressBarDiskCleanup = new Norreren.BlueProgressBar();
            this.btnStartCleanup = new System.Windows.Forms.Button();
            this.tabPageErrorRepair = new System.Windows.Forms.TabPage();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.imageButton18 = new Norreren.ImageButton();
            this.panel8 = new System.Windows.Forms.Panel();
            this.tableErrorButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btnFix1603 = new Norreren.ErrorRepairButton();
            this.btnFix1625 = new Norreren.ErrorRepairButton();
            this.btnFix1606 = new Norreren.ErrorRepairButton();
            this.btnFixRestartLoop = new Norreren.ErrorRepairButton();
            this.btnFix103 = new Norreren.ErrorRepairButton();
            this.btnFixCrash2020_2026 = new Norreren.ErrorRepairButton();
            this.btnFix1622 = new Norreren.ErrorRepairButton();
            this.btnFix4005 = new Norreren.ErrorRepairButton();
            this.btnFix4000 = new Norreren.ErrorRepairButton();
            this.btnFix270 = new Norreren.ErrorRepairButton();
            this.btnFix1632 = new Norreren.ErrorRepairButton();
            this.btnFix1 = new Norreren.ErrorRepairButton();
            this.btnFix3 = new Norreren.ErrorRepairButton();
            this.btnRemoveGenuineService = new Norreren.ErrorRepairButton();
            this.btnFix15 = new Norreren.ErrorRepairButton();
            this.btnRemoveLicense2009_2021 = new Norreren.ErrorRepairButton();
            this.btnFix1909 = new Norreren.ErrorRepairButton();
            this.btnFixVlCrx = new Norreren.ErrorRepairButton();
            this.btnFixWebView2 = new Norreren.ErrorRepairButton();
            this.btnRemoveA360Drive = new Norreren.ErrorRepairButton();
            this.btnFix1402_1406 = new Norreren.ErrorRepairButton();
            this.btnFix1327 = new Norreren.ErrorRepairButton();
            this.btnFix1935 = new Norreren.ErrorRepairButton();
            this.btnFix2503 = new Norreren.ErrorRepairButton();
            this.btnFix2755 = new Norreren.ErrorRepairButton();
            this.btnFix1714 = new Norreren.ErrorRepairButton();
            this.btnFix1722 = new Norreren.ErrorRepairButton();
            this.btnFix1308 = new Norreren.ErrorRepairButton();
            this.btnFix1618 = new Norreren.ErrorRepairButton();
            this.btnFix2 = new Norreren.ErrorRepairButton();
            this.btnFix5 = new Norreren.ErrorRepairButton();
            this.btnAdskInstall = new Norreren.ErrorRepairButton();
            this.btnFix1644 = new Norreren.ErrorRepairButton();
            this.btnAdskUninstall = new Norreren.ErrorRepairButton();
            this.btnFix16 = new Norreren.ErrorRepairButton();
            this.btnRemoveLicense2004_2008 = new Norreren.ErrorRepairButton();
            this.tabPageSystemFunction = new System.Windows.Forms.TabPage();
            this.labelSystemFunctionTitle = new System.Windows.Forms.Label();
            this.tableExtensionFeatures = new System.Windows.Forms.TableLayoutPanel();
            this.btnCadClassic = new Norreren.ExtensionFeatureButton();
            this.btnCadInit = new Norreren.ExtensionFeatureButton();
            this.btnCadAssoc = new Norreren.ExtensionFeatureButton();
            this.btnCadVersion = new Norreren.ExtensionFeatureButton();
            this.btnCadDowngrade = new Norreren.ExtensionFeatureButton();
            this.btnCadShrink = new Norreren.ExtensionFeatureButton();
            this.btnCadVirusScan = new Norreren.ExtensionFeatureButton();
            this.btnCadFonts = new Norreren.ExtensionFeatureButton();
            this.btnMayaEn = new Norreren.ExtensionFeatureButton();
            this.btnMayaZh = new Norreren.ExtensionFeatureButton();
            this.btnMayaInit = new Norreren.ExtensionFeatureButton();
            this.btnMayaVersion = new Norreren.ExtensionFeatureButton();
            this.btnMaxEn = new Norreren.ExtensionFeatureButton();
            this.btnMaxZh = new Norreren.ExtensionFeatureButton();
            this.btnMaxInit = new Norreren.ExtensionFeatureButton();
            this.btnRevitVersion = new Norreren.ExtensionFeatureButton();
            this.btnRevitEn = new Norreren.ExtensionFeatureButton();
            this.btnRevitZh = new Norreren.ExtensionFeatureButton();
            this.btnRevitInit = new Norreren.ExtensionFeatureButton();
            this.tabPageCustomerService = new System.Windows.Forms.TabPage();
            this.panelWelcomeMessage = new System.Windows.Forms.Panel();
            this.labelWelcomeText = new System.Windows.Forms.Label();
            this.richTextBoxChatMessages = new System.Windows.Forms.RichTextBox();
            this.panelChatInput = new System.Windows.Forms.Panel();
            this.textBoxCustomerInput = new System.Windows.Forms.TextBox();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.imageButton19 = new Norreren.ImageButton();
            this.buttonSendMessage = new Norreren.ImageButton();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel5.SuspendLayout();
            this.tabControlPages.SuspendLayout();
            this.tabPageHome.SuspendLayout();
            this.tabPageDiskCleanup.SuspendLayout();
            this.tabPageErrorRepair.SuspendLayout();
            this.panel8.SuspendLayout();
            this.tableErrorButtons.SuspendLayout();
            this.tabPageSystemFunction.SuspendLayout();
            this.tableExtensionFeatures.SuspendLayout();
            this.tabPageCustomerService.SuspendLayout();
            this.panelWelcomeMessage.SuspendLayout();
            this.panelChatInput.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.panel2);
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Controls.Add(this.label5);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(880, 50);
            // 
            // label5
            // 
            this.label5.Dock = System.Windows.Forms.DockStyle.Left;
            this.label5.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold);
            this.label5.ForeColor = System.Drawing.Color.White;
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(170, 50);
            this.label5.Text = "Norreren 工具箱";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Name = "panel2";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(0, 15);
            this.label1.Name = "label1";
            this.label1.Text = "欢迎使用 Norreren 工具箱";
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.imageButton2);
            this.panel4.Controls.Add(this.labelUsername);
            this.panel4.Controls.Add(this.imageButtonLogout);
            this.panel4.Controls.Add(this.imageButton17);
            this.panel4.Controls.Add(this.imageButton7);
            this.panel4.Controls.Add(this.imageButton6);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(330, 50);
            // 
            // imageButton2
            // 
            this.imageButton2.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.imageButton2.ForeColor = System.Drawing.Color.White;
            this.imageButton2.Location = new System.Drawing.Point(0, 8);
            this.imageButton2.Name = "imageButton2";
            this.imageButton2.Size = new System.Drawing.Size(60, 34);
            this.imageButton2.Text = "充值";
            this.imageButton2.Click += new System.EventHandler(this.imageButton2_Click);
            // 
            // labelUsername
            // 
            this.labelUsername.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.labelUsername.ForeColor = System.Drawing.Color.White;
            this.labelUsername.Location = new System.Drawing.Point(62, 8);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.Size = new System.Drawing.Size(90, 34);
            this.labelUsername.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // imageButtonLogout
            // 
            this.imageButtonLogout.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.imageButtonLogout.ForeColor = System.Drawing.Color.White;
            this.imageButtonLogout.Location = new System.Drawing.Point(154, 8);
            this.imageButtonLogout.Name = "imageButtonLogout";
            this.imageButtonLogout.Size = new System.Drawing.Size(50, 34);
            this.imageButtonLogout.Text = "退出";
            this.imageButtonLogout.Click += new System.EventHandler(this.ImageButtonLogout_Click);
            // 
            // imageButton17
            // 
            this.imageButton17.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.imageButton17.ForeColor = System.Drawing.Color.White;
            this.imageButton17.Location = new System.Drawing.Point(206, 8);
            this.imageButton17.Name = "imageButton17";
            this.imageButton17.Size = new System.Drawing.Size(40, 34);
            this.imageButton17.Text = "≡";
            this.imageButton17.Click += new System.EventHandler(this.imageButton17_Click);
            // 
            // imageButton7
            // 
            this.imageButton7.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.imageButton7.ForeColor = System.Drawing.Color.White;
            this.imageButton7.Location = new System.Drawing.Point(248, 8);
            this.imageButton7.Name = "imageButton7";
            this.imageButton7.Size = new System.Drawing.Size(40, 34);
            this.imageButton7.Text = "—";
            this.imageButton7.Click += new System.EventHandler(this.imageButton7_Click);
            // 
            // imageButton6
            // 
            this.imageButton6.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.imageButton6.ForeColor = System.Drawing.Color.White;
            this.imageButton6.Location = new System.Drawing.Point(290, 8);
            this.imageButton6.Name = "imageButton6";
            this.imageButton6.Size = new System.Drawing.Size(40, 34);
            this.imageButton6.Text = "✕";
            this.imageButton6.Click += new System.EventHandler(this.imageButton6_Click);
            // 
            // menuMainButton
            // 
            this.menuMainButton.Name = "menuMainButton";
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.imageButton14);
            this.panel5.Controls.Add(this.imageButton13);
            this.panel5.Controls.Add(this.imageButton12);
            this.panel5.Controls.Add(this.imageButton11);
            this.panel5.Controls.Add(this.imageButton10);
            this.panel5.BackColor = System.Drawing.Color.White;
            this.panel5.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel5.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.panel5.Location = new System.Drawing.Point(0, 50);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(150, 470);
            // 
            // imageButton10
            // 
            this.imageButton10.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.imageButton10.Location = new System.Drawing.Point(0, 20);
            this.imageButton10.Name = "imageButton10";
            this.imageButton10.Size = new System.Drawing.Size(150, 48);
            this.imageButton10.Text = "一键拯救";
            this.imageButton10.Click += new System.EventHandler(this.MenuButton_Click);
            // 
            // imageButton11
            // 
            this.imageButton11.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.imageButton11.Location = new System.Drawing.Point(0, 76);
            this.imageButton11.Name = "imageButton11";
            this.imageButton11.Size = new System.Drawing.Size(150, 48);
            this.imageButton11.Text = "磁盘清理";
            this.imageButton11.Click += new System.EventHandler(this.MenuButton_Click);
            // 
            // imageButton12
            // 
            this.imageButton12.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.imageButton12.Location = new System.Drawing.Point(0, 132);
            this.imageButton12.Name = "imageButton12";
            this.imageButton12.Size = new System.Drawing.Size(150, 48);
            this.imageButton12.Text = "错误修复";
            this.imageButton12.Click += new System.EventHandler(this.MenuButton_Click);
            // 
            // imageButton13
            // 
            this.imageButton13.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.imageButton13.Location = new System.Drawing.Point(0, 188);
            this.imageButton13.Name = "imageButton13";
            this.imageButton13.Size = new System.Drawing.Size(150, 48);
            this.imageButton13.Text = "系统功能";
            this.imageButton13.Click += new System.EventHandler(this.MenuButton_Click);
            // 
            // imageButton14
            // 
            this.imageButton14.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.imageButton14.Location = new System.Drawing.Point(0, 244);
            this.imageButton14.Name = "imageButton14";
            this.imageButton14.Size = new System.Drawing.Size(150, 48);
            this.imageButton14.Text = "在线客服";
            this.imageButton14.Click += new System.EventHandler(this.MenuButton_Click);
            // 
            // tabControlPages
            // 
            this.tabControlPages.Controls.Add(this.tabPageHome);
            this.tabControlPages.Controls.Add(this.tabPageDiskCleanup);
            this.tabControlPages.Controls.Add(this.tabPageErrorRepair);
            this.tabControlPages.Controls.Add(this.tabPageSystemFunction);
            this.tabControlPages.Controls.Add(this.tabPageCustomerService);
            this.tabControlPages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlPages.Location = new System.Drawing.Point(150, 50);
            this.tabControlPages.Name = "tabControlPages";
            this.tabControlPages.SelectedIndex = 0;
            this.tabControlPages.Size = new System.Drawing.Size(730, 470);
            this.tabControlPages.SelectedIndexChanged += new System.EventHandler(this.tabControlPages_SelectedIndexChanged);
            // 
            // tabPageHome
            // 
            this.tabPageHome.Controls.Add(this.label2);
            this.tabPageHome.Controls.Add(this.cboSoftware);
            this.tabPageHome.Controls.Add(this.label3);
            this.tabPageHome.Controls.Add(this.cboVersion);
            this.tabPageHome.Controls.Add(this.imageButton1);
            this.tabPageHome.Controls.Add(this.progressBar1);
            this.tabPageHome.Controls.Add(this.label4);
            this.tabPageHome.Controls.Add(this.textBox1);
            this.tabPageHome.Controls.Add(this.label6);
            this.tabPageHome.Controls.Add(this.imageButton4);
            this.tabPageHome.Controls.Add(this.imageButton5);
            this.tabPageHome.Controls.Add(this.imageButton15);
            this.tabPageHome.Controls.Add(this.imageButton16);
            this.tabPageHome.BackColor = System.Drawing.Color.White;
            this.tabPageHome.Name = "tabPageHome";
            this.tabPageHome.Size = new System.Drawing.Size(730, 470);
            this.tabPageHome.Text = "首页";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.label2.Location = new System.Drawing.Point(28, 22);
            this.label2.Name = "label2";
            this.label2.Text = "请选择要清理的软件：";
            // 
            // cboSoftware
            // 
            this.cboSoftware.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.cboSoftware.Location = new System.Drawing.Point(28, 48);
            this.cboSoftware.Name = "cboSoftware";
            this.cboSoftware.Size = new System.Drawing.Size(367, 30);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.label3.Location = new System.Drawing.Point(28, 88);
            this.label3.Name = "label3";
            this.label3.Text = "请选择要清理的版本：";
            // 
            // cboVersion
            // 
            this.cboVersion.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.cboVersion.Location = new System.Drawing.Point(28, 114);
            this.cboVersion.Name = "cboVersion";
            this.cboVersion.Size = new System.Drawing.Size(367, 30);
            // 
            // imageButton1
            // 
            this.imageButton1.BackColor = System.Drawing.Color.FromArgb(39, 116, 229);
            this.imageButton1.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold);
            this.imageButton1.ForeColor = System.Drawing.Color.White;
            this.imageButton1.Location = new System.Drawing.Point(28, 158);
            this.imageButton1.Name = "imageButton1";
            this.imageButton1.Size = new System.Drawing.Size(367, 44);
            this.imageButton1.Text = "一键清理";
            this.imageButton1.Click += new System.EventHandler(this.imageButton1_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(28, 214);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(367, 10);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.label4.Location = new System.Drawing.Point(28, 230);
            this.label4.Name = "label4";
            this.label4.Text = "操作日志：";
            // 
            // textBox1
            // 
            this.textBox1.BackColor = System.Drawing.Color.FromArgb(249, 249, 249);
            this.textBox1.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.textBox1.Location = new System.Drawing.Point(28, 255);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.Size = new System.Drawing.Size(367, 129);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.label6.Location = new System.Drawing.Point(440, 22);
            this.label6.Name = "label6";
            this.label6.Text = "常用工具：";
            // 
            // imageButton4
            // 
            this.imageButton4.BackColor = System.Drawing.Color.FromArgb(232, 241, 253);
            this.imageButton4.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.imageButton4.ForeColor = System.Drawing.Color.FromArgb(39, 116, 229);
            this.imageButton4.Location = new System.Drawing.Point(440, 48);
            this.imageButton4.Name = "imageButton4";
            this.imageButton4.Size = new System.Drawing.Size(260, 46);
            this.imageButton4.Text = "官方卸载工具";
            this.imageButton4.Click += new System.EventHandler(this.imageButton4_Click);
            // 
            // imageButton5
            // 
            this.imageButton5.BackColor = System.Drawing.Color.FromArgb(232, 241, 253);
            this.imageButton5.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.imageButton5.ForeColor = System.Drawing.Color.FromArgb(39, 116, 229);
            this.imageButton5.Location = new System.Drawing.Point(440, 106);
            this.imageButton5.Name = "imageButton5";
            this.imageButton5.Size = new System.Drawing.Size(260, 46);
            this.imageButton5.Text = "文件夹权限修复";
            this.imageButton5.Click += new System.EventHandler(this.imageButton5_Click);
            // 
            // imageButton15
            // 
            this.imageButton15.BackColor = System.Drawing.Color.FromArgb(232, 241, 253);
            this.imageButton15.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.imageButton15.ForeColor = System.Drawing.Color.FromArgb(39, 116, 229);
            this.imageButton15.Location = new System.Drawing.Point(440, 164);
            this.imageButton15.Name = "imageButton15";
            this.imageButton15.Size = new System.Drawing.Size(260, 46);
            this.imageButton15.Text = "运行库修复";
            this.imageButton15.Click += new System.EventHandler(this.imageButton15_Click);
            // 
            // imageButton16
            // 
            this.imageButton16.BackColor = System.Drawing.Color.FromArgb(232, 241, 253);
            this.imageButton16.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.imageButton16.ForeColor = System.Drawing.Color.FromArgb(39, 116, 229);
            this.imageButton16.Location = new System.Drawing.Point(440, 222);
            this.imageButton16.Name = "imageButton16";
            this.imageButton16.Size = new System.Drawing.Size(260, 46);
            this.imageButton16.Text = "残留检测";
            this.imageButton16.Click += new System.EventHandler(this.imageButton16_Click);
            // 
            // tabPageDiskCleanup
            // 
            this.tabPageDiskCleanup.Controls.Add(this.labelDiskCleanupTitle);
            this.tabPageDiskCleanup.Controls.Add(this.btnStartScan);
            this.tabPageDiskCleanup.Controls.Add(this.chkSelectAll);
            this.tabPageDiskCleanup.Controls.Add(this.labelDiskCleanupStats);
            this.tabPageDiskCleanup.Controls.Add(this.panelCleanupItems);
            this.tabPageDiskCleanup.Controls.Add(this.labelDiskCleanupProgress);
            this.tabPageDiskCleanup.Controls.Add(this.progressBarDiskCleanup);
            this.tabPageDiskCleanup.Controls.Add(this.btnStartCleanup);
            this.tabPageDiskCleanup.BackColor = System.Drawing.Color.White;
            this.tabPageDiskCleanup.Name = "tabPageDiskCleanup";
            this.tabPageDiskCleanup.Size = new System.Drawing.Size(730, 470);
            this.tabPageDiskCleanup.Text = "磁盘清理";
            // 
            // labelDiskCleanupTitle
            // 
            this.labelDiskCleanupTitle.AutoSize = true;
            this.labelDiskCleanupTitle.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold);
            this.labelDiskCleanupTitle.Location = new System.Drawing.Point(20, 14);
            this.labelDiskCleanupTitle.Name = "labelDiskCleanupTitle";
            this.labelDiskCleanupTitle.Text = "磁盘清理";
            // 
            // btnStartScan
            // 
            this.btnStartScan.BackColor = System.Drawing.Color.FromArgb(39, 116, 229);
            this.btnStartScan.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnStartScan.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnStartScan.ForeColor = System.Drawing.Color.White;
            this.btnStartScan.Location = new System.Drawing.Point(20, 50);
            this.btnStartScan.Name = "btnStartScan";
            this.btnStartScan.Size = new System.Drawing.Size(110, 34);
            this.btnStartScan.Text = "开始扫描";
            this.btnStartScan.Click += new System.EventHandler(this.btnStartScan_Click);
            // 
            // chkSelectAll
            // 
            this.chkSelectAll.AutoSize = true;
            this.chkSelectAll.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.chkSelectAll.Location = new System.Drawing.Point(146, 56);
            this.chkSelectAll.Name = "chkSelectAll";
            this.chkSelectAll.Text = "全选";
            this.chkSelectAll.CheckedChanged += new System.EventHandler(this.chkSelectAll_CheckedChanged);
            // 
            // labelDiskCleanupStats
            // 
            this.labelDiskCleanupStats.AutoSize = true;
            this.labelDiskCleanupStats.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.labelDiskCleanupStats.Location = new System.Drawing.Point(230, 57);
            this.labelDiskCleanupStats.Name = "labelDiskCleanupStats";
            this.labelDiskCleanupStats.Text = "点击“开始扫描”查找可清理的文件";
            // 
            // panelCleanupItems
            // 
            this.panelCleanupItems.AutoScroll = true;
            this.panelCleanupItems.BackColor = System.Drawing.Color.White;
            this.panelCleanupItems.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelCleanupItems.Location = new System.Drawing.Point(20, 96);
            this.panelCleanupItems.Name = "panelCleanupItems";
            this.panelCleanupItems.Size = new System.Drawing.Size(690, 290);
            // 
            // labelDiskCleanupProgress
            // 
            this.labelDiskCleanupProgress.AutoSize = true;
            this.labelDiskCleanupProgress.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.labelDiskCleanupProgress.Location = new System.Drawing.Point(20, 398);
            this.labelDiskCleanupProgress.Name = "labelDiskCleanupProgress";
            this.labelDiskCleanupProgress.Text = "工作进度：等待扫描";
            // 
            // progressBarDiskCleanup
            // 
            this.progressBarDiskCleanup.Location = new System.Drawing.Point(20, 426);
            this.progressBarDiskCleanup.Name = "progressBarDiskCleanup";
            this.progressBarDiskCleanup.Size = new System.Drawing.Size(550, 10);
            // 
            // btnStartCleanup
            // 
            this.btnStartCleanup.BackColor = System.Drawing.Color.FromArgb(39, 116, 229);
            this.btnStartCleanup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnStartCleanup.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnStartCleanup.ForeColor = System.Drawing.Color.White;
            this.btnStartCleanup.Location = new System.Drawing.Point(590, 404);
            this.btnStartCleanup.Name = "btnStartCleanup";
            this.btnStartCleanup.Size = new System.Drawing.Size(120, 34);
            this.btnStartCleanup.Text = "开始清理";
            this.btnStartCleanup.Click += new System.EventHandler(this.btnStartCleanup_Click);
            // 
            // tabPageErrorRepair
            // 
            this.tabPageErrorRepair.Controls.Add(this.textBox2);
            this.tabPageErrorRepair.Controls.Add(this.imageButton18);
            this.tabPageErrorRepair.Controls.Add(this.panel8);
            this.tabPageErrorRepair.BackColor = System.Drawing.Color.White;
            this.tabPageErrorRepair.Name = "tabPageErrorRepair";
            this.tabPageErrorRepair.Size = new System.Drawing.Size(730, 470);
            this.tabPageErrorRepair.Text = "错误修复";
            // 
            // textBox2
            // 
            this.textBox2.Font = new System.Drawing.Font("微软雅黑", 10.5F);
            this.textBox2.ForeColor = System.Drawing.SystemColors.WindowFrame;
            this.textBox2.Location = new System.Drawing.Point(20, 18);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(590, 30);
            this.textBox2.Text = ErrorSearchPlaceholder;
            this.textBox2.Enter += new System.EventHandler(this.textBox2_Enter);
            this.textBox2.Leave += new System.EventHandler(this.textBox2_Leave);
            this.textBox2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox2_KeyDown);
            // 
            // imageButton18
            // 
            this.imageButton18.BackColor = System.Drawing.Color.FromArgb(39, 116, 229);
            this.imageButton18.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.imageButton18.ForeColor = System.Drawing.Color.White;
            this.imageButton18.Location = new System.Drawing.Point(620, 16);
            this.imageButton18.Name = "imageButton18";
            this.imageButton18.Size = new System.Drawing.Size(90, 32);
            this.imageButton18.Text = "搜索";
            this.imageButton18.Click += new System.EventHandler(this.imageButton18_Click);
            // 
            // panel8
            // 
            this.panel8.Controls.Add(this.tableErrorButtons);
            this.panel8.AutoScroll = true;
            this.panel8.Location = new System.Drawing.Point(20, 60);
            this.panel8.Name = "panel8";
            this.panel8.Size = new System.Drawing.Size(700, 400);
            // 
            // tableErrorButtons
            // 
            this.tableErrorButtons.AutoSize = true;
            this.tableErrorButtons.ColumnCount = 3;
            this.tableErrorButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableErrorButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableErrorButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableErrorButtons.Controls.Add(this.btnFix1603, 0, 0);
            this.tableErrorButtons.Controls.Add(this.btnFix1625, 1, 0);
            this.tableErrorButtons.Controls.Add(this.btnFix1606, 2, 0);
            this.tableErrorButtons.Controls.Add(this.btnFixRestartLoop, 0, 1);
            this.tableErrorButtons.Controls.Add(this.btnFix103, 1, 1);
            this.tableErrorButtons.Controls.Add(this.btnFixCrash2020_2026, 2, 1);
            this.tableErrorButtons.Controls.Add(this.btnFix1622, 0, 2);
            this.tableErrorButtons.Controls.Add(this.btnFix4005, 1, 2);
            this.tableErrorButtons.Controls.Add(this.btnFix4000, 2, 2);
            this.tableErrorButtons.Controls.Add(this.btnFix270, 0, 3);
            this.tableErrorButtons.Controls.Add(this.btnFix1632, 1, 3);
            this.tableErrorButtons.Controls.Add(this.btnFix1, 2, 3);
            this.tableErrorButtons.Controls.Add(this.btnFix3, 0, 4);
            this.tableErrorButtons.Controls.Add(this.btnRemoveGenuineService, 1, 4);
            this.tableErrorButtons.Controls.Add(this.btnFix15, 2, 4);
            this.tableErrorButtons.Controls.Add(this.btnRemoveLicense2009_2021, 0, 5);
            this.tableErrorButtons.Controls.Add(this.btnFix1909, 1, 5);
            this.tableErrorButtons.Controls.Add(this.btnFixVlCrx, 2, 5);
            this.tableErrorButtons.Controls.Add(this.btnFixWebView2, 0, 6);
            this.tableErrorButtons.Controls.Add(this.btnRemoveA360Drive, 1, 6);
            this.tableErrorButtons.Controls.Add(this.btnFix1402_1406, 2, 6);
            this.tableErrorButtons.Controls.Add(this.btnFix1327, 0, 7);
            this.tableErrorButtons.Controls.Add(this.btnFix1935, 1, 7);
            this.tableErrorButtons.Controls.Add(this.btnFix2503, 2, 7);
            this.tableErrorButtons.Controls.Add(this.btnFix2755, 0, 8);
            this.tableErrorButtons.Controls.Add(this.btnFix1714, 1, 8);
            this.tableErrorButtons.Controls.Add(this.btnFix1722, 2, 8);
            this.tableErrorButtons.Controls.Add(this.btnFix1308, 0, 9);
            this.tableErrorButtons.Controls.Add(this.btnFix1618, 1, 9);
            this.tableErrorButtons.Controls.Add(this.btnFix2, 2, 9);
            this.tableErrorButtons.Controls.Add(this.btnFix5, 0, 10);
            this.tableErrorButtons.Controls.Add(this.btnAdskInstall, 1, 10);
            this.tableErrorButtons.Controls.Add(this.btnFix1644, 2, 10);
            this.tableErrorButtons.Controls.Add(this.btnAdskUninstall, 0, 11);
            this.tableErrorButtons.Controls.Add(this.btnFix16, 1, 11);
            this.tableErrorButtons.Controls.Add(this.btnRemoveLicense2004_2008, 2, 11);
            this.tableErrorButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableErrorButtons.Location = new System.Drawing.Point(0, 0);
            this.tableErrorButtons.Name = "tableErrorButtons";
            this.tableErrorButtons.RowCount = 12;
            this.tableErrorButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47F));
            this.tableErrorButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47F));
            this.tableErrorButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47F));
            this.tableErrorButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47F));
            this.tableErrorButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47F));
            this.tableErrorButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47F));
            this.tableErrorButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47F));
            this.tableErrorButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47F));
            this.tableErrorButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47F));
            this.tableErrorButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47F));
            this.tableErrorButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47F));
            this.tableErrorButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 47F));
            this.tableErrorButtons.Size = new System.Drawing.Size(683, 564);
            // 
            // btnFix1603
            // 
            this.btnFix1603.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1603.Name = "btnFix1603";
            this.btnFix1603.Text = "错误1603修复";
            // 
            // btnFix1625
            // 
            this.btnFix1625.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1625.Name = "btnFix1625";
            this.btnFix1625.Text = "错误1625修复";
            // 
            // btnFix1606
            // 
            this.btnFix1606.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1606.Name = "btnFix1606";
            this.btnFix1606.Text = "错误1606修复";
            // 
            // btnFixRestartLoop
            // 
            this.btnFixRestartLoop.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFixRestartLoop.Name = "btnFixRestartLoop";
            this.btnFixRestartLoop.Text = "安装反复要求重启修复";
            // 
            // btnFix103
            // 
            this.btnFix103.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix103.Name = "btnFix103";
            this.btnFix103.Text = "错误103修复";
            // 
            // btnFixCrash2020_2026
            // 
            this.btnFixCrash2020_2026.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFixCrash2020_2026.Name = "btnFixCrash2020_2026";
            this.btnFixCrash2020_2026.Text = "CAD2020-2026启动闪退修复";
            // 
            // btnFix1622
            // 
            this.btnFix1622.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1622.Name = "btnFix1622";
            this.btnFix1622.Text = "错误1622修复";
            // 
            // btnFix4005
            // 
            this.btnFix4005.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix4005.Name = "btnFix4005";
            this.btnFix4005.Text = "错误4005修复";
            // 
            // btnFix4000
            // 
            this.btnFix4000.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix4000.Name = "btnFix4000";
            this.btnFix4000.Text = "错误4000修复";
            // 
            // btnFix270
            // 
            this.btnFix270.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix270.Name = "btnFix270";
            this.btnFix270.Text = "错误270修复";
            // 
            // btnFix1632
            // 
            this.btnFix1632.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1632.Name = "btnFix1632";
            this.btnFix1632.Text = "错误1632修复";
            // 
            // btnFix1
            // 
            this.btnFix1.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1.Name = "btnFix1";
            this.btnFix1.Text = "错误1修复";
            // 
            // btnFix3
            // 
            this.btnFix3.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix3.Name = "btnFix3";
            this.btnFix3.Text = "错误3修复";
            // 
            // btnRemoveGenuineService
            // 
            this.btnRemoveGenuineService.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnRemoveGenuineService.Name = "btnRemoveGenuineService";
            this.btnRemoveGenuineService.Text = "删除正版验证服务";
            // 
            // btnFix15
            // 
            this.btnFix15.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix15.Name = "btnFix15";
            this.btnFix15.Text = "错误15修复";
            // 
            // btnRemoveLicense2009_2021
            // 
            this.btnRemoveLicense2009_2021.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnRemoveLicense2009_2021.Name = "btnRemoveLicense2009_2021";
            this.btnRemoveLicense2009_2021.Text = "删除2009-2021许可";
            // 
            // btnFix1909
            // 
            this.btnFix1909.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1909.Name = "btnFix1909";
            this.btnFix1909.Text = "错误1909修复";
            // 
            // btnFixVlCrx
            // 
            this.btnFixVlCrx.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFixVlCrx.Name = "btnFixVlCrx";
            this.btnFixVlCrx.Text = "vl.crx加载错误修复";
            // 
            // btnFixWebView2
            // 
            this.btnFixWebView2.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFixWebView2.Name = "btnFixWebView2";
            this.btnFixWebView2.Text = "WebView2错误修复";
            // 
            // btnRemoveA360Drive
            // 
            this.btnRemoveA360Drive.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnRemoveA360Drive.Name = "btnRemoveA360Drive";
            this.btnRemoveA360Drive.Text = "删除A360 Drive";
            // 
            // btnFix1402_1406
            // 
            this.btnFix1402_1406.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1402_1406.Name = "btnFix1402_1406";
            this.btnFix1402_1406.Text = "错误1402/1406修复";
            // 
            // btnFix1327
            // 
            this.btnFix1327.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1327.Name = "btnFix1327";
            this.btnFix1327.Text = "错误1327修复";
            // 
            // btnFix1935
            // 
            this.btnFix1935.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1935.Name = "btnFix1935";
            this.btnFix1935.Text = "错误1935修复";
            // 
            // btnFix2503
            // 
            this.btnFix2503.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix2503.Name = "btnFix2503";
            this.btnFix2503.Text = "错误2503/2502修复";
            // 
            // btnFix2755
            // 
            this.btnFix2755.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix2755.Name = "btnFix2755";
            this.btnFix2755.Text = "错误2755修复";
            // 
            // btnFix1714
            // 
            this.btnFix1714.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1714.Name = "btnFix1714";
            this.btnFix1714.Text = "错误1714修复";
            // 
            // btnFix1722
            // 
            this.btnFix1722.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1722.Name = "btnFix1722";
            this.btnFix1722.Text = "错误1722修复";
            // 
            // btnFix1308
            // 
            this.btnFix1308.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1308.Name = "btnFix1308";
            this.btnFix1308.Text = "错误1308修复";
            // 
            // btnFix1618
            // 
            this.btnFix1618.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1618.Name = "btnFix1618";
            this.btnFix1618.Text = "错误1618修复";
            // 
            // btnFix2
            // 
            this.btnFix2.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix2.Name = "btnFix2";
            this.btnFix2.Text = "错误2修复";
            // 
            // btnFix5
            // 
            this.btnFix5.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix5.Name = "btnFix5";
            this.btnFix5.Text = "错误5修复";
            // 
            // btnAdskInstall
            // 
            this.btnAdskInstall.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnAdskInstall.Name = "btnAdskInstall";
            this.btnAdskInstall.Text = "Autodesk安装程序错误修复";
            // 
            // btnFix1644
            // 
            this.btnFix1644.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix1644.Name = "btnFix1644";
            this.btnFix1644.Text = "错误1644修复";
            // 
            // btnAdskUninstall
            // 
            this.btnAdskUninstall.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnAdskUninstall.Name = "btnAdskUninstall";
            this.btnAdskUninstall.Text = "Autodesk卸载程序错误修复";
            // 
            // btnFix16
            // 
            this.btnFix16.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnFix16.Name = "btnFix16";
            this.btnFix16.Text = "错误16修复";
            // 
            // btnRemoveLicense2004_2008
            // 
            this.btnRemoveLicense2004_2008.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.btnRemoveLicense2004_2008.Name = "btnRemoveLicense2004_2008";
            this.btnRemoveLicense2004_2008.Text = "删除2004-2008许可";
            // 
            // tabPageSystemFunction
            // 
            this.tabPageSystemFunction.Controls.Add(this.labelSystemFunctionTitle);
            this.tabPageSystemFunction.Controls.Add(this.tableExtensionFeatures);
            this.tabPageSystemFunction.BackColor = System.Drawing.Color.White;
            this.tabPageSystemFunction.Name = "tabPageSystemFunction";
            this.tabPageSystemFunction.Size = new System.Drawing.Size(730, 470);
            this.tabPageSystemFunction.Text = "系统功能";
            // 
            // labelSystemFunctionTitle
            // 
            this.labelSystemFunctionTitle.AutoSize = true;
            this.labelSystemFunctionTitle.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold);
            this.labelSystemFunctionTitle.Location = new System.Drawing.Point(20, 14);
            this.labelSystemFunctionTitle.Name = "labelSystemFunctionTitle";
            this.labelSystemFunctionTitle.Text = "系统功能";
            // 
            // tableExtensionFeatures
            // 
            this.tableExtensionFeatures.ColumnCount = 4;
            this.tableExtensionFeatures.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableExtensionFeatures.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableExtensionFeatures.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableExtensionFeatures.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableExtensionFeatures.Controls.Add(this.btnCadClassic, 0, 0);
            this.tableExtensionFeatures.Controls.Add(this.btnCadInit, 1, 0);
            this.tableExtensionFeatures.Controls.Add(this.btnCadAssoc, 2, 0);
            this.tableExtensionFeatures.Controls.Add(this.btnCadVersion, 3, 0);
            this.tableExtensionFeatures.Controls.Add(this.btnCadDowngrade, 0, 1);
            this.tableExtensionFeatures.Controls.Add(this.btnCadShrink, 1, 1);
            this.tableExtensionFeatures.Controls.Add(this.btnCadVirusScan, 2, 1);
            this.tableExtensionFeatures.Controls.Add(this.btnCadFonts, 3, 1);
            this.tableExtensionFeatures.Controls.Add(this.btnMayaEn, 0, 2);
            this.tableExtensionFeatures.Controls.Add(this.btnMayaZh, 1, 2);
            this.tableExtensionFeatures.Controls.Add(this.btnMayaInit, 2, 2);
            this.tableExtensionFeatures.Controls.Add(this.btnMayaVersion, 3, 2);
            this.tableExtensionFeatures.Controls.Add(this.btnMaxEn, 0, 3);
            this.tableExtensionFeatures.Controls.Add(this.btnMaxZh, 1, 3);
            this.tableExtensionFeatures.Controls.Add(this.btnMaxInit, 2, 3);
            this.tableExtensionFeatures.Controls.Add(this.btnRevitVersion, 3, 3);
            this.tableExtensionFeatures.Controls.Add(this.btnRevitEn, 0, 4);
            this.tableExtensionFeatures.Controls.Add(this.btnRevitZh, 1, 4);
            this.tableExtensionFeatures.Controls.Add(this.btnRevitInit, 2, 4);
            this.tableExtensionFeatures.Location = new System.Drawing.Point(20, 50);
            this.tableExtensionFeatures.Name = "tableExtensionFeatures";
            this.tableExtensionFeatures.RowCount = 5;
            this.tableExtensionFeatures.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 56F));
            this.tableExtensionFeatures.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 56F));
            this.tableExtensionFeatures.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 56F));
            this.tableExtensionFeatures.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 56F));
            this.tableExtensionFeatures.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 56F));
            this.tableExtensionFeatures.Size = new System.Drawing.Size(690, 280);
            // 
            // btnCadClassic
            // 
            this.btnCadClassic.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnCadClassic.Margin = new System.Windows.Forms.Padding(6);
            this.btnCadClassic.Name = "btnCadClassic";
            this.btnCadClassic.Text = "CAD经典模式";
            // 
            // btnCadInit
            // 
            this.btnCadInit.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnCadInit.Margin = new System.Windows.Forms.Padding(6);
            this.btnCadInit.Name = "btnCadInit";
            this.btnCadInit.Text = "CAD初始化";
            // 
            // btnCadAssoc
            // 
            this.btnCadAssoc.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnCadAssoc.Margin = new System.Windows.Forms.Padding(6);
            this.btnCadAssoc.Name = "btnCadAssoc";
            this.btnCadAssoc.Text = "CAD文件关联";
            // 
            // btnCadVersion
            // 
            this.btnCadVersion.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnCadVersion.Margin = new System.Windows.Forms.Padding(6);
            this.btnCadVersion.Name = "btnCadVersion";
            this.btnCadVersion.Text = "CAD版本查看";
            // 
            // btnCadDowngrade
            // 
            this.btnCadDowngrade.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnCadDowngrade.Margin = new System.Windows.Forms.Padding(6);
            this.btnCadDowngrade.Name = "btnCadDowngrade";
            this.btnCadDowngrade.Text = "CAD图纸降版本";
            // 
            // btnCadShrink
            // 
            this.btnCadShrink.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnCadShrink.Margin = new System.Windows.Forms.Padding(6);
            this.btnCadShrink.Name = "btnCadShrink";
            this.btnCadShrink.Text = "CAD图纸瘦身";
            // 
            // btnCadVirusScan
            // 
            this.btnCadVirusScan.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnCadVirusScan.Margin = new System.Windows.Forms.Padding(6);
            this.btnCadVirusScan.Name = "btnCadVirusScan";
            this.btnCadVirusScan.Text = "CAD病毒查杀";
            // 
            // btnCadFonts
            // 
            this.btnCadFonts.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnCadFonts.Margin = new System.Windows.Forms.Padding(6);
            this.btnCadFonts.Name = "btnCadFonts";
            this.btnCadFonts.Text = "CAD字体安装";
            this.btnCadFonts.Click += new System.EventHandler(this.btnCadFonts_Click);
            // 
            // btnMayaEn
            // 
            this.btnMayaEn.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnMayaEn.Margin = new System.Windows.Forms.Padding(6);
            this.btnMayaEn.Name = "btnMayaEn";
            this.btnMayaEn.Text = "Maya英文版";
            // 
            // btnMayaZh
            // 
            this.btnMayaZh.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnMayaZh.Margin = new System.Windows.Forms.Padding(6);
            this.btnMayaZh.Name = "btnMayaZh";
            this.btnMayaZh.Text = "Maya中文版";
            // 
            // btnMayaInit
            // 
            this.btnMayaInit.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnMayaInit.Margin = new System.Windows.Forms.Padding(6);
            this.btnMayaInit.Name = "btnMayaInit";
            this.btnMayaInit.Text = "Maya初始化";
            // 
            // btnMayaVersion
            // 
            this.btnMayaVersion.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnMayaVersion.Margin = new System.Windows.Forms.Padding(6);
            this.btnMayaVersion.Name = "btnMayaVersion";
            this.btnMayaVersion.Text = "Maya版本切换";
            // 
            // btnMaxEn
            // 
            this.btnMaxEn.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnMaxEn.Margin = new System.Windows.Forms.Padding(6);
            this.btnMaxEn.Name = "btnMaxEn";
            this.btnMaxEn.Text = "3Dmax英文版";
            // 
            // btnMaxZh
            // 
            this.btnMaxZh.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnMaxZh.Margin = new System.Windows.Forms.Padding(6);
            this.btnMaxZh.Name = "btnMaxZh";
            this.btnMaxZh.Text = "3Dmax中文版";
            // 
            // btnMaxInit
            // 
            this.btnMaxInit.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnMaxInit.Margin = new System.Windows.Forms.Padding(6);
            this.btnMaxInit.Name = "btnMaxInit";
            this.btnMaxInit.Text = "3Dmax初始化";
            // 
            // btnRevitVersion
            // 
            this.btnRevitVersion.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnRevitVersion.Margin = new System.Windows.Forms.Padding(6);
            this.btnRevitVersion.Name = "btnRevitVersion";
            this.btnRevitVersion.Text = "Revit版本切换";
            // 
            // btnRevitEn
            // 
            this.btnRevitEn.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnRevitEn.Margin = new System.Windows.Forms.Padding(6);
            this.btnRevitEn.Name = "btnRevitEn";
            this.btnRevitEn.Text = "Revit英文版";
            // 
            // btnRevitZh
            // 
            this.btnRevitZh.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnRevitZh.Margin = new System.Windows.Forms.Padding(6);
            this.btnRevitZh.Name = "btnRevitZh";
            this.btnRevitZh.Text = "Revit中文版";
            // 
            // btnRevitInit
            // 
            this.btnRevitInit.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnRevitInit.Margin = new System.Windows.Forms.Padding(6);
            this.btnRevitInit.Name = "btnRevitInit";
            this.btnRevitInit.Text = "Revit初始化";
            // 
            // tabPageCustomerService
            // 
            this.tabPageCustomerService.Controls.Add(this.panelWelcomeMessage);
            this.tabPageCustomerService.Controls.Add(this.richTextBoxChatMessages);
            this.tabPageCustomerService.Controls.Add(this.panelChatInput);
            this.tabPageCustomerService.BackColor = System.Drawing.Color.White;
            this.tabPageCustomerService.Name = "tabPageCustomerService";
            this.tabPageCustomerService.Size = new System.Drawing.Size(730, 470);
            this.tabPageCustomerService.Text = "在线客服";
            // 
            // panelWelcomeMessage
            // 
            this.panelWelcomeMessage.Controls.Add(this.labelWelcomeText);
            this.panelWelcomeMessage.Location = new System.Drawing.Point(20, 16);
            this.panelWelcomeMessage.Name = "panelWelcomeMessage";
            this.panelWelcomeMessage.Size = new System.Drawing.Size(690, 254);
            // 
            // labelWelcomeText
            // 
            this.labelWelcomeText.BackColor = System.Drawing.Color.Transparent;
            this.labelWelcomeText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelWelcomeText.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.labelWelcomeText.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.labelWelcomeText.Name = "labelWelcomeText";
            this.labelWelcomeText.Padding = new System.Windows.Forms.Padding(30, 0, 0, 0);
            this.labelWelcomeText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // richTextBoxChatMessages
            // 
            this.richTextBoxChatMessages.BackColor = System.Drawing.Color.White;
            this.richTextBoxChatMessages.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.richTextBoxChatMessages.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.richTextBoxChatMessages.Location = new System.Drawing.Point(20, 16);
            this.richTextBoxChatMessages.Name = "richTextBoxChatMessages";
            this.richTextBoxChatMessages.ReadOnly = true;
            this.richTextBoxChatMessages.Size = new System.Drawing.Size(690, 254);
            this.richTextBoxChatMessages.Text = "";
            // 
            // panelChatInput
            // 
            this.panelChatInput.Controls.Add(this.textBoxCustomerInput);
            this.panelChatInput.Controls.Add(this.linkLabel1);
            this.panelChatInput.Controls.Add(this.imageButton19);
            this.panelChatInput.Controls.Add(this.buttonSendMessage);
            this.panelChatInput.Location = new System.Drawing.Point(20, 282);
            this.panelChatInput.Name = "panelChatInput";
            this.panelChatInput.Size = new System.Drawing.Size(690, 170);
            // 
            // textBoxCustomerInput
            // 
            this.textBoxCustomerInput.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.textBoxCustomerInput.Location = new System.Drawing.Point(0, 0);
            this.textBoxCustomerInput.Multiline = true;
            this.textBoxCustomerInput.Name = "textBoxCustomerInput";
            this.textBoxCustomerInput.Size = new System.Drawing.Size(690, 100);
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Font = new System.Drawing.Font("微软雅黑", 9.5F);
            this.linkLabel1.Location = new System.Drawing.Point(0, 116);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "微信扫码联系在线技术";
            // 
            // imageButton19
            // 
            this.imageButton19.BackColor = System.Drawing.Color.FromArgb(232, 241, 253);
            this.imageButton19.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.imageButton19.ForeColor = System.Drawing.Color.FromArgb(39, 116, 229);
            this.imageButton19.Location = new System.Drawing.Point(500, 108);
            this.imageButton19.Name = "imageButton19";
            this.imageButton19.Size = new System.Drawing.Size(90, 34);
            this.imageButton19.Text = "清空";
            this.imageButton19.Click += new System.EventHandler(this.ButtonClearChat_Click);
            // 
            // buttonSendMessage
            // 
            this.buttonSendMessage.BackColor = System.Drawing.Color.FromArgb(39, 116, 229);
            this.buttonSendMessage.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.buttonSendMessage.ForeColor = System.Drawing.Color.White;
            this.buttonSendMessage.Location = new System.Drawing.Point(600, 108);
            this.buttonSendMessage.Name = "buttonSendMessage";
            this.buttonSendMessage.Size = new System.Drawing.Size(90, 34);
            this.buttonSendMessage.Text = "发送";
            // 
            // Form1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(880, 520);
            this.Controls.Add(this.tabControlPages);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.panel3);
            this.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.Name = "Form1";
            this.Text = "Norreren 工具箱";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
            this.panelChatInput.ResumeLayout(false);
            this.panelChatInput.PerformLayout();
            this.panelWelcomeMessage.ResumeLayout(false);
            this.tabPageCustomerService.ResumeLayout(false);
            this.tableExtensionFeatures.ResumeLayout(false);
            this.tabPageSystemFunction.ResumeLayout(false);
            this.tabPageSystemFunction.PerformLayout();
            this.tableErrorButtons.ResumeLayout(false);
            this.tableErrorButtons.PerformLayout();
            this.panel8.ResumeLayout(false);
            this.panel8.PerformLayout();
            this.tabPageErrorRepair.ResumeLayout(false);
            this.tabPageDiskCleanup.ResumeLayout(false);
            this.tabPageDiskCleanup.PerformLayout();
            this.tabPageHome.ResumeLayout(false);
            this.tabPageHome.PerformLayout();
            this.tabControlPages.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
