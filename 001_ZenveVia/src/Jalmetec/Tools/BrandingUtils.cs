using System;
using System.Drawing;
using System.IO;
using CSharpFunctionalExtensions;
using ZenveVia.Common.Tools;

namespace Jalmetec.Tools
{
    /// <summary>
    /// The window icon of the shop's branding: the logo.ico that the branding download keeps under
    /// ProgramData\Images, else the icon stream that the caller falls back on (its own resource).
    /// A failure of both is a failed Result.
    /// </summary>
    public static class BrandingUtils
    {
        private static string ShopIconPath => PathUtils.ToProgramDataPath(@"\Images\logo.ico");

        public static Result<Icon> GetIcon(Func<Stream> fallbackIconStream)
        {
            return Result.Try(() =>
            {
                if (!File.Exists(ShopIconPath))
                {
                    return new Icon(fallbackIconStream());
                }

                using (var stream = new FileStream(ShopIconPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return new Icon(stream);
                }
            });
        }

        /// <summary>
        /// The same icon as a frozen WPF image.
        /// </summary>
        public static Result<System.Windows.Media.ImageSource> GetIconForWpf(Func<Stream> fallbackIconStream)
        {
            return Result.Try(() =>
            {
                using (var stream = File.Exists(ShopIconPath)
                           ? new FileStream(ShopIconPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
                           : fallbackIconStream())
                {
                    var image = new System.Windows.Media.Imaging.BitmapImage();
                    image.BeginInit();
                    image.StreamSource = stream;
                    image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    image.EndInit();
                    image.Freeze();
                    return (System.Windows.Media.ImageSource)image;
                }
            });
        }
    }
}
