// Stand-in for the MetroFramework WinForms library (not served here): the Metro label as a plain WinForms Label
// with Metro fonts and the Theme's text colour.
using System.Windows.Forms;
using MetroFramework.Drawing;

namespace MetroFramework.Controls
{
    public class MetroLabel : Label, IMetroStyled
    {
        private MetroLabelSize fontSize = MetroLabelSize.Medium;
        private MetroLabelWeight fontWeight = MetroLabelWeight.Light;
        private MetroThemeStyle theme = MetroThemeStyle.Light;
        private bool wrapToLine;

        public MetroLabel()
        {
            Font = MetroFonts.Label(fontSize, fontWeight);
        }

        public MetroColorStyle Style { get; set; } = MetroColorStyle.Blue;

        public MetroThemeStyle Theme
        {
            get => theme;
            set
            {
                theme = value;
                ForeColor = MetroPaint.ForeColor(value);
            }
        }

        public MetroLabelSize FontSize
        {
            get => fontSize;
            set
            {
                fontSize = value;
                Font = MetroFonts.Label(fontSize, fontWeight);
            }
        }

        public MetroLabelWeight FontWeight
        {
            get => fontWeight;
            set
            {
                fontWeight = value;
                Font = MetroFonts.Label(fontSize, fontWeight);
            }
        }

        /// <summary>
        /// True breaks the text into lines inside the label's size instead of growing it.
        /// </summary>
        public bool WrapToLine
        {
            get => wrapToLine;
            set
            {
                wrapToLine = value;
                if (value)
                {
                    AutoSize = false;
                }
            }
        }
    }
}
