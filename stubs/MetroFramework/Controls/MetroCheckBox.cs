// Stand-in for the MetroFramework WinForms library (not served here): the Metro check box as a plain WinForms CheckBox.
using System.Windows.Forms;

namespace MetroFramework.Controls
{
    public class MetroCheckBox : CheckBox, IMetroStyled
    {
        private MetroCheckBoxSize fontSize = MetroCheckBoxSize.Small;

        public MetroCheckBox()
        {
            Font = MetroFonts.CheckBox(fontSize);
        }

        public MetroColorStyle Style { get; set; } = MetroColorStyle.Blue;

        public MetroThemeStyle Theme { get; set; } = MetroThemeStyle.Light;

        public MetroCheckBoxSize FontSize
        {
            get => fontSize;
            set
            {
                fontSize = value;
                Font = MetroFonts.CheckBox(value);
            }
        }

        public bool UseSelectable
        {
            get => GetStyle(ControlStyles.Selectable);
            set => SetStyle(ControlStyles.Selectable, value);
        }
    }
}
