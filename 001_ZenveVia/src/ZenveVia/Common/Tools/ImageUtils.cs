using System.Drawing;
using System.IO;

namespace ZenveVia.Common.Tools
{
    public static class ImageUtils
    {
        /// <summary>
        /// The file is read into memory first, so it is not kept open or locked while the image is
        /// in use.
        /// </summary>
        public static Image LoadImage(string path)
        {
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
        }
    }
}
