// Stand-in for the MetroFramework WinForms library (not served here): the Metro progress bar as a plain WinForms
// ProgressBar whose bar takes the Style colour.
using System.Windows.Forms;
using MetroFramework.Drawing;

namespace MetroFramework.Controls
{
    public class MetroProgressBar : ProgressBar, IMetroStyled
    {
        private MetroColorStyle style = MetroColorStyle.Blue;

        public MetroProgressBar()
        {
            ForeColor = MetroPaint.GetStyleColor(style);
        }

        /// <summary>
        /// The Metro colour of the bar; the WinForms bar kind is <see cref="ProgressBarStyle"/>.
        /// </summary>
        public new MetroColorStyle Style
        {
            get => style;
            set
            {
                style = value;
                ForeColor = MetroPaint.GetStyleColor(value);
            }
        }

        public MetroThemeStyle Theme { get; set; } = MetroThemeStyle.Light;

        public ProgressBarStyle ProgressBarStyle
        {
            get => base.Style;
            set => base.Style = value;
        }
    }
}
