/*
 * Loads the product logo and window icon for WinForms and WPF. For each kind, it first tries an
 * image file under the ProgramData folder and then an image embedded in the assembly. The private
 * loaders catch and log every exception and report failure through false and a null out value. The
 * public methods turn that into a bool or a Result.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using CSharpFunctionalExtensions;
using ZenveVia.Common.Tools;
using Serilog;
using Bitmap = System.Drawing.Bitmap;

namespace Jalmetec.App
{
    public static class LogoLoader
    {
        /// <summary>
        /// Loads logo from ProgramData or fallback from resources. 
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
        /// The window icon for WPF: the shop's icon, else the product's icon from the resources.
        /// </summary>
        public static Result<System.Windows.Media.ImageSource> GetIconForWpf() =>
            Jalmetec.Tools.BrandingUtils.GetIconForWpf(AppResourceUtils.GetFallbackIconFromResources);

        /// <summary>
        /// Attempts to retrieve a BitmapImage WPF object containing the logo.
        /// </summary>
        public static Result<BitmapImage> TryGetLogoForWpf()
        {
            // Same order as TryGetLogo, but it yields a frozen WPF BitmapImage wrapped in a
            // Result.
            if (TryLoadWpfLogoFromProgramData(out var logo))
            {
                return Result.Success(logo);
            }

            if (TryLoadFallbackWpfLogo(out logo))
            {
                return Result.Success(logo);
            }

            return Result.Failure<BitmapImage>("Cant load logo");
        }

        private static bool TryLoadFallbackLogo(out Image logo)
        {
            Log.Debug("Loading fallback uninstaller logo from resources");
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                // Uses the lower-cased product name. For example, a name "Foo" gives
                // "Jalmetec.App.Images.foo-logo.png".
                var resourceName = "Jalmetec.App." + $@"Images.{ProductNameProvider.Instanse.Name.ToLower()}-logo.png";

                // A missing resource gives a null stream, so the BinaryReader constructor throws.
                // The catch logs it and the method returns false.
                using (var stream = assembly.GetManifestResourceStream(resourceName))
                using (var reader = new BinaryReader(stream))
                {
                    var data = reader.ReadBytes((int)stream.Length);
                    // The MemoryStream is not disposed, because a GDI+ Bitmap needs its source
                    // stream for as long as the Bitmap lives.
                    logo = new Bitmap(new MemoryStream(data));
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception while getting fallback logo");

            }

            logo = null;
            return false;
        }

        /// <summary>
        /// A missing file returns false with no error logged. Only exceptions are logged as errors.
        /// </summary>
        private static bool TryLoadLogoFromProgramData(out Image logo)
        {
            try
            {
                Log.Debug("Trying to load logo from program data");
                var path = PathUtils.ToProgramDataPath(@"\Images\logo.png");

                if (File.Exists(path))
                {
                    Log.Information("Logo found in {path}", path);
                    logo = ImageUtils.LoadImage(path);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Jalmetec - Load logo error");
            }

            logo = null;
            return false;
        }

        private static bool TryLoadFallbackWpfLogo(out BitmapImage logo)
        {
            Log.Debug("Loading fallback uninstaller logo from resources");
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                var resourceName =
                    "Jalmetec.App." + $@"Images.{ProductNameProvider.Instanse.Name.ToLower()}-logo.png";

                using (var stream = assembly.GetManifestResourceStream(resourceName))
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.StreamSource = stream;
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.EndInit();
                    bitmap.Freeze();

                    logo = bitmap;
                    return true;
                }
            }
            catch (Exception e)
            {
                // A failed embedded WPF logo is logged only as a warning, not an error, and gives
                // false.
                Log.Warning(e, "Exception while getting fallback logo");
            }

            logo = null;
            return false;
        }

        private static bool TryLoadWpfLogoFromProgramData(out BitmapImage logo)
        {
            try
            {
                Log.Debug("Trying to load logo from program data");
                var path = PathUtils.ToProgramDataPath(@"\Images\logo.png");

                if (File.Exists(path))
                {
                    Log.Information("Logo found in {path}", path);
                    // FileShare.ReadWrite allows opening the file while another process has it
                    // open for writing. OnLoad reads it fully, so the stream can close right
                    // after.
                    using (var str = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        var bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        bitmap.StreamSource = str;
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.EndInit();
                        bitmap.Freeze();

                        logo = bitmap;
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Jalmetec - Request Form Load Error");
            }

            logo = null;
            return false;
        }
    }
}
