using System.Windows;

namespace Jalmetec.App.Views
{
	/// <summary>
	/// Interaction logic for Storybook.xaml
	/// </summary>
	public partial class Storybook : Window
	{
		/// <summary>
		/// Window that only hosts a BrinefenButton named LoadingButton.
		/// </summary>
		public Storybook()
		{
			InitializeComponent();
		}
	}
}
