// Stand-in for the Telerik UI for WPF libraries (not served here; compile-only): the Fluent theme, its palette and the
// style manager. A theme set on a control (or the application theme, for stand-in controls made after it is set)
// frames the control in the palette's accent colour.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public abstract class Theme
    {
        internal abstract void Apply(DependencyObject element);
    }

    public class FluentTheme : Theme
    {
        internal override void Apply(DependencyObject element)
        {
            if (element is Control control)
            {
                control.BorderBrush = new SolidColorBrush(FluentPalette.Palette.AccentFocusedColor);
            }
        }
    }

    public class FluentPalette
    {
        public static FluentPalette Palette { get; } = new FluentPalette();

        public Color AccentFocusedColor { get; set; } = Color.FromRgb(0, 120, 215);
    }

    public static class StyleManager
    {
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.RegisterAttached(
            "Theme", typeof(Theme), typeof(StyleManager),
            new PropertyMetadata(null, (element, e) => (e.NewValue as Theme)?.Apply(element)));

        public static Theme ApplicationTheme { get; set; }

        public static void SetTheme(DependencyObject element, Theme theme) => element.SetValue(ThemeProperty, theme);

        internal static void ApplyApplicationTheme(DependencyObject element) => ApplicationTheme?.Apply(element);
    }
}
