// Stand-in for the MetroFramework WinForms library (not served here): the Metro text box as a plain WinForms TextBox
// whose colours follow the Theme unless a custom back colour is asked for.
using System.Windows.Forms;
using MetroFramework.Drawing;

namespace MetroFramework.Controls
{
    public class MetroTextBox : TextBox, IMetroStyled
    {
        private MetroTextBoxSize fontSize = MetroTextBoxSize.Small;
        private MetroThemeStyle theme = MetroThemeStyle.Light;

        public MetroTextBox()
        {
            Font = MetroFonts.TextBox(fontSize);
        }

        public MetroColorStyle Style { get; set; } = MetroColorStyle.Blue;

        public MetroThemeStyle Theme
        {
            get => theme;
            set
            {
                theme = value;
                ForeColor = MetroPaint.ForeColor(value);
                if (!UseCustomBackColor)
                {
                    BackColor = MetroPaint.BackColor(value);
                }
            }
        }

        public bool UseCustomBackColor { get; set; }

        public MetroTextBoxSize FontSize
        {
            get => fontSize;
            set
            {
                fontSize = value;
                Font = MetroFonts.TextBox(value);
            }
        }

        public bool UseSelectable
        {
            get => GetStyle(ControlStyles.Selectable);
            set => SetStyle(ControlStyles.Selectable, value);
        }
    }
}
