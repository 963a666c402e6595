// Stand-in for the MetroFramework WinForms library (not served here): the Metro button as a flat WinForms Button;
// a highlighted button is framed in its Style colour, and its colours follow the Theme unless custom ones are asked for.
using System.Windows.Forms;
using MetroFramework.Drawing;

namespace MetroFramework.Controls
{
    public class MetroButton : Button, IMetroStyled
    {
        private MetroColorStyle style = MetroColorStyle.Blue;
        private MetroThemeStyle theme = MetroThemeStyle.Light;
        private MetroButtonSize fontSize = MetroButtonSize.Small;
        private MetroButtonWeight fontWeight = MetroButtonWeight.Bold;
        private bool highlight;

        public MetroButton()
        {
            FlatStyle = FlatStyle.Flat;
            Font = MetroFonts.Button(fontSize, fontWeight);
            ApplyColours();
        }

        public MetroColorStyle Style
        {
            get => style;
            set
            {
                style = value;
                ApplyColours();
            }
        }

        public MetroThemeStyle Theme
        {
            get => theme;
            set
            {
                theme = value;
                ApplyColours();
            }
        }

        /// <summary>
        /// True frames the button in its Style colour.
        /// </summary>
        public bool Highlight
        {
            get => highlight;
            set
            {
                highlight = value;
                ApplyColours();
            }
        }

        public bool UseCustomBackColor { get; set; }

        public bool UseCustomForeColor { get; set; }

        public MetroButtonSize FontSize
        {
            get => fontSize;
            set
            {
                fontSize = value;
                Font = MetroFonts.Button(fontSize, fontWeight);
            }
        }

        public MetroButtonWeight FontWeight
        {
            get => fontWeight;
            set
            {
                fontWeight = value;
                Font = MetroFonts.Button(fontSize, fontWeight);
            }
        }

        public bool UseSelectable
        {
            get => GetStyle(ControlStyles.Selectable);
            set => SetStyle(ControlStyles.Selectable, value);
        }

        private void ApplyColours()
        {
            FlatAppearance.BorderSize = highlight ? 2 : 1;
            FlatAppearance.BorderColor = highlight ? MetroPaint.GetStyleColor(style) : MetroPaint.ForeColor(theme);
            if (!UseCustomBackColor)
            {
                BackColor = MetroPaint.BackColor(theme);
            }

            if (!UseCustomForeColor)
            {
                ForeColor = MetroPaint.ForeColor(theme);
            }
        }
    }
}
