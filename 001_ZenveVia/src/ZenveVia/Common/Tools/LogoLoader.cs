/*
 * Loads the product icon and logo, each in a WinForms/GDI form (Icon, Image) and a WPF form
 * (ImageSource, BitmapImage). Each public method first tries the customer's file in the Images
 * folder of the path PathUtils.ToProgramDataPath builds (logo.ico for icons, logo.png for logos).
 * If that fails, it falls back to an embedded resource whose name ends with the lower-cased
 * product main name plus "-logo.ico" or "-logo.png". The icon getters chain Result values, while
 * the logo getters use try-pattern helpers that catch every exception and report false. Nothing is
 * cached, so every call reads from disk or resources again.
 */
using CSharpFunctionalExtensions;
using Serilog;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// Logo loader.
    /// </summary>
    public static class LogoLoader
    {
        public static Result<Icon> GetIcon()
        {
            // Compensate runs the resource fallback only when the customer icon fails, and it
            // discards that first error. TapError fires only if the fallback also fails, so a
            // success passes through without being logged.
            return GetIconFromCustomer()
                .Compensate(_ =>
                {
                    return GetIconFallback(GetFallbackIconFromResources);
                })
                .TapError(error =>
                {
                    Log.Warning(error);
                });
        }

        /// <summary>
        /// Works like GetIcon but decodes into a frozen WPF image, so the result can be used from
        /// the WpfDispatcher thread or any other thread.
        /// </summary>
        public static Result<ImageSource> GetIconForWpf()
        {
            return GetWpfIconFromCustomer()
                .Compensate(_ =>
                {
                    return GetWpfIconFallback(GetFallbackIconFromResources);
                })
                .TapError(error =>
                {
                    Log.Warning(error);
                });
        }

        /// <summary>
        /// The program data logo.png takes priority, and the embedded resource is tried second.
        /// When both fail, logo is null and the method returns false.
        /// </summary>
        public static bool TryGetLogo(out Image logo)
        {
            if (TryLoadLogoFromProgramData(out logo))
            {
                return true;
            }

            if (TryLoadFallbackLogo(out logo))
            {
                return true;
            }

            logo = null;
            return false;
        }

        /// <summary>
        /// Follows the same order as TryGetLogo but returns a Result instead of an out value. The
        /// single failure message does not say which source failed, because each helper logs its
        /// own reason.
        /// </summary>
        public static Result<BitmapImage> TryGetLogoForWpf() 
        {
            if (TryLoadWpfLogoFromProgramData(out var logo))
            {
                return Result.Success(logo);
            }

            if (TryLoadFallbackWpfLogo(out logo))
            {
                return Result.Success(logo);
            }

            return Result.Failure<BitmapImage>("Can't load logo");
        }

        private static Stream GetFallbackIconFromResources() 
        {
            var assembly = Assembly.GetExecutingAssembly();
            // For a main name of "Abc" this looks for the first resource name ending in
            // "abc-logo.ico", such as "Some.Namespace.abc-logo.ico". FirstOrDefault yields null
            // when nothing matches.
            var iconResourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith($"{ProductNameProvider.Instanse.MainName.ToLower()}-logo.ico"));
            var iconStream = assembly.GetManifestResourceStream(iconResourceName);
            // A null stream is logged and still returned, and GetIconFallback turns it into a
            // Failure.
            if (iconStream == null) 
            {
                Log.Error("Can't find {iconResourceName} in {assembly}", iconResourceName, assembly.FullName);
            }

            return iconStream;
        }

        private static Result<Icon> GetIconFallback(Func<Stream> fallbackResourceStreamFunc) 
        {
            try
            {
                // The stream is fetched through the delegate inside this try, so exceptions from
                // the resource lookup also become a Failure instead of escaping.
                var fallBackLogoStream = fallbackResourceStreamFunc();
                if (fallBackLogoStream == null)
                {
                    return Result.Failure<Icon>($"Can't load fallback icon, stream is null");
                }

                var icon = new Icon(fallBackLogoStream);
                return Result.Success(icon);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while getting icon fallback");
                return Result.Failure<Icon>(e.Message);
            }
        }

        private static Result<Icon> GetIconFromCustomer()
        {
            try
            {
                var icoPath = PathUtils.ToProgramDataPath(@"\Images\logo.ico");
                // A missing file is the normal case when the customer supplies no icon. It returns
                // a Failure without logging, and GetIcon then moves on to the fallback.
                if (!File.Exists(icoPath))
                {
                    return Result.Failure<Icon>($"logo.ico not found");
                }

                // FileShare.ReadWrite lets the icon be read even while another process has the
                // file open for writing.
                using (var stream = new FileStream(icoPath,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.ReadWrite))
                {
                    return Result.Success(new Icon(stream));
                }
            }
            catch (ArgumentException e)
            {
                // An ArgumentException from the Icon constructor means the file is not a usable
                // icon and is logged only as a warning. Any other exception is logged as an error.
                // Both return the same "Invalid ico" message, so the caller compensates the same
                // way.
                Log.Warning(e, "It's valid ico probably");
                return Result.Failure<Icon>("Invalid ico");
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while using ico from customer");
                return Result.Failure<Icon>("Invalid ico");
            }
        }

        private static Result<ImageSource> GetWpfIconFallback(Func<Stream> fallbackResourceStreamFunc)
        {
            try
            {
                var fallBackLogoStream = fallbackResourceStreamFunc();
                if (fallBackLogoStream == null)
                {
                    return Result.Failure<ImageSource>($"Can't load fallback icon, stream is null");
                }

                BitmapImage fallbackLogoBitmapImage = new BitmapImage();

                fallbackLogoBitmapImage.BeginInit();

                fallbackLogoBitmapImage.StreamSource = fallBackLogoStream;
                // OnLoad makes EndInit decode the whole image at once, so the BitmapImage no
                // longer depends on the stream afterwards.
                fallbackLogoBitmapImage.CacheOption = BitmapCacheOption.OnLoad;

                fallbackLogoBitmapImage.EndInit();
                // Freeze makes the image read-only and usable on threads other than the one that
                // created it.
                fallbackLogoBitmapImage.Freeze();

                return Result.Success((ImageSource)fallbackLogoBitmapImage);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while getting icon fallback");
                return Result.Failure<ImageSource>(e.Message);
            }
        }

        private static Result<ImageSource> GetWpfIconFromCustomer()
        {
            try
            {
                var icoPath = PathUtils.ToProgramDataPath(@"\Images\logo.ico");
                if (!File.Exists(icoPath))
                {
                    return Result.Failure<ImageSource>($"logo.ico not found");
                }

                using (var stream = new FileStream(icoPath,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.ReadWrite))
                {

                    BitmapImage logoBitmapImage = new BitmapImage();

                    logoBitmapImage.BeginInit();

                    logoBitmapImage.StreamSource = stream;
                    // OnLoad is required here because the using block disposes the file stream
                    // right after return. Without it, WPF would try to read a closed stream later.
                    logoBitmapImage.CacheOption = BitmapCacheOption.OnLoad;

                    logoBitmapImage.EndInit();
                    logoBitmapImage.Freeze();

                    return Result.Success((ImageSource)logoBitmapImage);
                }
            }
            catch (ArgumentException e)
            {
                Log.Warning(e, "It's valid ico probably");
                return Result.Failure<ImageSource>("Invalid ico");
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while using ico from customer");
                return Result.Failure<ImageSource>("Invalid ico");
            }
        }

        /// <summary>
        /// The resource bytes are copied into a MemoryStream that stays open, because a GDI+ Bitmap
        /// keeps reading its source stream and the resource stream is closed by the using blocks.
        /// </summary>
        private static bool TryLoadFallbackLogo(out Image logo)
        {
            Log.Information("Loading fallback uninstaller logo from resources");
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                var imageResourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith($"{ProductNameProvider.Instanse.MainName.ToLower()}-logo.png"));
                using (var imageResource = assembly.GetManifestResourceStream(imageResourceName))
                using (var brImageResource = new BinaryReader(imageResource))
                {
                    var imageData = brImageResource.ReadBytes((int)imageResource.Length);
                    logo = new Bitmap(new MemoryStream(imageData));
                    return true;
                }
            }
            catch (Exception e)
            {
                // Every failure lands here, including a resource name that matched nothing (a null
                // name throws), and the method reports false.
                Log.Warning(e, "Exception while getting fallback logo");
            }

            logo = null;
            return false;
        }

        private static bool TryLoadFallbackWpfLogo(out BitmapImage logo)
        {
            Log.Information("Loading fallback logo from resources");
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                var imageResourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith($"{ProductNameProvider.Instanse.MainName.ToLower()}-logo.png"));
                using (var imageResourceStream = assembly.GetManifestResourceStream(imageResourceName))
                {
                    BitmapImage fallbackLogoBitmapImage = new BitmapImage();

                    fallbackLogoBitmapImage.BeginInit();

                    // The image is decoded with OnLoad and then frozen before the using block
                    // disposes the resource stream, the same pattern as the program data loader.
                    fallbackLogoBitmapImage.StreamSource = imageResourceStream;
                    fallbackLogoBitmapImage.CacheOption = BitmapCacheOption.OnLoad;

                    fallbackLogoBitmapImage.EndInit();
                    fallbackLogoBitmapImage.Freeze();

                    logo = fallbackLogoBitmapImage;
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Warning(e, "Exception while getting fallback logo");
            }

            logo = null;
            return false;
        }

        private static bool TryLoadLogoFromProgramData(out Image logo)
        {
            try
            {
                Log.Information("Trying to load logo from program data");
                var logoPath = PathUtils.ToProgramDataPath(@"\Images\logo.png");
                // If the file is absent the method falls through to return false without logging
                // an error, so the caller silently tries the fallback.
                if (File.Exists(logoPath))
                {
                    Log.Information("Logo found in {path}", logoPath);
                    // Decoding is left to ImageUtils.LoadImage, and any exception it throws is
                    // logged as an error and turned into false.
                    logo = ImageUtils.LoadImage(logoPath);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error loading logo from ProgramData.");
            }

            logo = null;
            return false;
        }

        private static bool TryLoadWpfLogoFromProgramData(out BitmapImage logo)
        {
            try
            {
                Log.Information("Trying to load logo from program data");
                var logoPath = PathUtils.ToProgramDataPath(@"\Images\logo.png");
                if (File.Exists(logoPath))
                {
                    Log.Information("Logo found in {path}", logoPath);

                    // The stream opens with FileShare.ReadWrite, and the image is fully decoded
                    // with OnLoad before the using block closes it.
                    using (var stream = new FileStream(logoPath,
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.ReadWrite))
                    {

                        BitmapImage logoBitmapImage = new BitmapImage();

                        logoBitmapImage.BeginInit();

                        logoBitmapImage.StreamSource = stream;
                        logoBitmapImage.CacheOption = BitmapCacheOption.OnLoad;

                        logoBitmapImage.EndInit();
                        logoBitmapImage.Freeze();

                        logo = logoBitmapImage;
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error loading logo from ProgramData.");
            }

            logo = null;
            return false;
        }
    }
}
