/*
 * Code-behind for a button whose Type property picks one of two style resources and applies it.
 * The button also declares two attached brush properties, ActiveBackground and ActiveBorderBrush.
 * Each has static get and set accessors and can be set on any DependencyObject.
 */
using System.Windows;
using System.Windows.Media;

namespace ZenveVia.Common.Tools.Wpf.UserControls
{
    /// <summary>
    /// Interaction logic for BrinefenButton.xaml
    /// </summary>
    public partial class BrinefenButton
    {
        private BrinefenButtonType _type;

        /// <summary>
        /// Both brushes default to null. AffectsRender makes an element re-render when either brush
        /// changes.
        /// </summary>
        public static readonly DependencyProperty ActiveBackgroundProperty = DependencyProperty.RegisterAttached("ActiveBackground", typeof(Brush), typeof(BrinefenButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty ActiveBorderBrushProperty = DependencyProperty.RegisterAttached("ActiveBorderBrush", typeof(Brush), typeof(BrinefenButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public BrinefenButton()
        {
            InitializeComponent();
            // Runs the Type setter, so a new button starts with the primary style.
            Type = BrinefenButtonType.Primary;
        }

        public BrinefenButtonType Type
        {
            get => _type;
            set
            {
                _type = value;

                // Any value other than Primary falls to the simple style, including a value
                // outside the enum.
                switch (value)
                {
                    case BrinefenButtonType.Primary:
                        // TryFindResource returns null for a missing key, so Style is cleared
                        // instead of an exception being thrown.
                        Style = (Style)TryFindResource("PrimaryButtonStyle");
                        break;

                    case BrinefenButtonType.Simple:
                    default:
                        Style = (Style)TryFindResource("SimpleButtonStyle");
                        break;
                }
            }
        }

        public static Brush GetActiveBackground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(ActiveBackgroundProperty);
        }

        public static void SetActiveBackground(DependencyObject obj, Brush value)
        {
            obj.SetValue(ActiveBackgroundProperty, value);
        }

        public static Brush GetActiveBorderBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(ActiveBorderBrushProperty);
        }

        public static void SetActiveBorderBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(ActiveBorderBrushProperty, value);
        }
    }
}
