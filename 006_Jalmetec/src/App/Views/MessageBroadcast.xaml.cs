using Jalmetec.App.ViewModels;
using Jalmetec.Contracts.Models;
using System.Windows;

namespace Jalmetec.App.Views
{
	/// <summary>
	/// Interaction logic for MessageBroadcast.xaml
	/// </summary>
	public partial class MessageBroadcast : Window
	{
		/// <summary>
		/// The window's DataContext, set in the constructor.
		/// </summary>
		public MessageBroadcastViewModel ViewModel => DataContext as MessageBroadcastViewModel;

		public MessageBroadcast()
		{
			InitializeComponent();
			DataContext = new MessageBroadcastViewModel();
		}
	}
}
