// Stand-in for the MetroFramework WinForms library (not served here): what the style manager sets on each Metro control.
namespace MetroFramework
{
    internal interface IMetroStyled
    {
        MetroColorStyle Style { get; set; }

        MetroThemeStyle Theme { get; set; }
    }
}
