/*
 * Undoes the display's DPI scaling for its child. Once loaded, it reads the device transform of
 * its presentation source and applies the inverse scale as a layout transform, so content is laid
 * out in device pixels.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Jalmetec.Contracts.Models;

namespace Jalmetec.App.Utils
{
    public class DpiDecorator : Decorator
    {

        public DpiDecorator()
        {
            Loaded += (s, e) =>
            {
                PresentationSource source = PresentationSource.FromVisual(this);

                if (source?.CompositionTarget == null)
                {
                    return;
                }

                Matrix m = source.CompositionTarget.TransformToDevice;

                // At 150% scaling M11 is 1.5, giving a scale of about 0.667, so a 300-unit child
                // spans 300 device pixels instead of 450.
                ScaleTransform dpiTransform = new ScaleTransform(1.0 / m.M11, 1.0 / m.M22);
                if (dpiTransform.CanFreeze)
                {
                    dpiTransform.Freeze();
                }

                LayoutTransform = dpiTransform;
            };
        }
    }
}
