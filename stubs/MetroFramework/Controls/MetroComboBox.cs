// Stand-in for the MetroFramework WinForms library (not served here): the Metro combo box as a plain WinForms ComboBox.
using System.Windows.Forms;

namespace MetroFramework.Controls
{
    public class MetroComboBox : ComboBox, IMetroStyled
    {
        public MetroColorStyle Style { get; set; } = MetroColorStyle.Blue;

        public MetroThemeStyle Theme { get; set; } = MetroThemeStyle.Light;

        public bool UseSelectable
        {
            get => GetStyle(ControlStyles.Selectable);
            set => SetStyle(ControlStyles.Selectable, value);
        }
    }
}
