using System.Windows.Controls;

namespace ZenveVia.Common.Tools.Wpf.UserControls
{
    /// <summary>
    /// The text box of the Brinefen forms (006's BrinefenRequestForm.xaml names it beside
    /// BrinefenTextBlock).
    /// </summary>
    public class BrinefenTextBox : TextBox
    {
    }
}
