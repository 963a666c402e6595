using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Serilog;

namespace Jalmetec.App
{
    public static class ScreenCapture
    {
        /// <summary>
        /// Saves the whole virtual screen as a PNG at path. A failure is logged and leaves no file,
        /// which the callers check for.
        /// </summary>
        public static void TakeSnapshot(string path)
        {
            try
            {
                var bounds = SystemInformation.VirtualScreen;
                using (var bitmap = new Bitmap(bounds.Width, bounds.Height))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                    bitmap.Save(path, ImageFormat.Png);
                }
            }
            catch (Exception e)
            {
                Log.Warning(e, "Can't take a screenshot to {path}", path);
            }
        }
    }
}
