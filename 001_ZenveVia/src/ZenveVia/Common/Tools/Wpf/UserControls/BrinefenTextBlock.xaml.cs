/*
 * Code-behind for a text block whose Type property maps each of four kinds to a named style
 * resource and applies it. A new instance starts as Text.
 */
using System.Windows;

namespace ZenveVia.Common.Tools.Wpf.UserControls
{
    /// <summary>
    /// Interaction logic for BrinefenTextBlock.xaml
    /// </summary>
    public partial class BrinefenTextBlock
    {
        private BrinefenTextBlockType _type;

        public BrinefenTextBlock()
        {
            InitializeComponent();
            Type = BrinefenTextBlockType.Text;
        }

        public BrinefenTextBlockType Type
        {
            get => _type;
            set
            {
                _type = value;

                // A value outside the four cases matches no branch. Style then keeps its previous
                // value, while _type still records the new one.
                switch (value)
                {
                    case BrinefenTextBlockType.Text:
                        Style = (Style) TryFindResource("TextTypeStyle");
                        break;

                    case BrinefenTextBlockType.Header:
                        Style = (Style) TryFindResource("HeaderStyle");
                        break;

                    case BrinefenTextBlockType.Label:
                        Style = (Style) TryFindResource("LabelStyle");
                        break;

                    case BrinefenTextBlockType.Title:
                        Style = (Style) TryFindResource("TitleStyle");
                        break;
                }
            }
        }
    }
}
