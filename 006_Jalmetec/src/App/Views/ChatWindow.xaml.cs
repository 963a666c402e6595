/*
 * Chat window placed at the bottom-right of the work area that relays view-model events to a
 * Telerik RadChat control. Handlers are attached once content renders and detached on archive or
 * on close, and each of these paths also tells the view model it is disconnecting. New messages
 * restore and flash a minimized window.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using CSharpFunctionalExtensions;
using Jalmetec.Contracts.Models;
using ZenveVia.Common.Tools;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ConversationalUI;


namespace Jalmetec.App.Views
{
	public partial class ChatWindow : Window
	{
		/// <summary>
		/// Null whenever DataContext is unset or holds another type, which OnClosing and
		/// OnSendMessage check for.
		/// </summary>
		ChatWindowViewModel _viewModel => DataContext as ChatWindowViewModel;

		public ChatWindow()
		{
			FluentPalette.Palette.AccentFocusedColor = Color.FromRgb(30, 140, 162);
			StyleManager.ApplicationTheme = new FluentTheme();
			InitializeComponent();
			// Set the left position
			this.Left = SystemParameters.WorkArea.Width - this.Width;

			//Set the top position
			this.Top = SystemParameters.WorkArea.Height - this.Height;

			LogoLoader.GetIconForWpf().Tap(icon => Icon = icon);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if (_viewModel != null)
			{
				_viewModel.PropertyChanged -= _viewModel_PropertyChanged;
				_viewModel.ChatArchived -= _viewModel_ChatArchived;
				_viewModel.TechUnavailable -= _viewModel_TechUnavailable;
				_viewModel.Messages.CollectionChanged -= Messages_CollectionChanged;
				_viewModel.HandleChatWindowDisconnecting();
				// Clearing DataContext makes _viewModel null, so a second closing pass skips this
				// block.
				DataContext = null;
			}
			base.OnClosing(e);
		}

		private void Windows_ContentRendered(object sender, EventArgs e)
		{
			// There is no null check here, so DataContext must already hold a ChatWindowViewModel
			// when content renders.
			_viewModel.PropertyChanged += _viewModel_PropertyChanged;
			_viewModel.ChatArchived += _viewModel_ChatArchived;
			_viewModel.TechUnavailable += _viewModel_TechUnavailable;
			_viewModel.Messages.CollectionChanged += Messages_CollectionChanged;
		}

		void Messages_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only additions to a minimized window act on it: the window is restored and its
			// taskbar button flashed. EnsureHandle creates the native handle if none exists yet.
			if (e.Action == NotifyCollectionChangedAction.Add && WindowState == WindowState.Minimized)
			{
				WindowState = WindowState.Normal;
				FlashWindow(new WindowInteropHelper(this).EnsureHandle(), true);
			}
		}

		void _viewModel_ChatArchived(object sender, EventArgs e)
		{
			// Dispatcher.Invoke runs the block on the window's thread, so the event may be raised
			// from another thread.
			Dispatcher.Invoke(() =>
			{
				chatControl.AddTimeBreak("This chat session has been closed.");
				chatControl.IsEnabled = false;
				_viewModel.PropertyChanged -= _viewModel_PropertyChanged;
				_viewModel.ChatArchived -= _viewModel_ChatArchived;
				_viewModel.TechUnavailable -= _viewModel_TechUnavailable;
				_viewModel.Messages.CollectionChanged -= Messages_CollectionChanged;
				// These bindings are cleared so the chat control stops following the view model's
				// author, typing and input properties, while the archived log stays visible.
				BindingOperations.ClearBinding(chatControl, RadChat.CurrentAuthorProperty);
				BindingOperations.ClearBinding(chatControl, RadChat.TypingIndicatorTextProperty);
				BindingOperations.ClearBinding(chatControl, RadChat.InputBoxTextProperty);
				BindingOperations.ClearBinding(chatControl, RadChat.TypingIndicatorVisibilityProperty);
				_viewModel.HandleChatWindowDisconnecting();
			});
		}

		void _viewModel_TechUnavailable(object sender, TechUnavailableArgs e)
		{
			Dispatcher.Invoke(() => 
			{
				chatControl.AddTimeBreak(e.UnavailableMessageText);
			});
		}

		private void _viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(_viewModel.TimeBreakHeader))
			{
				chatControl.AddTimeBreak(_viewModel.TimeBreakHeader);
			}
		}

		private void OnSendMessage(object sender, SendMessageEventArgs e)
		{
			// Marking the event handled stops RadChat from processing it further; only the text
			// goes to the view model.
			e.Handled = true;
			_viewModel?.SendMessage((e.Message as TextMessage).Text);
		}

		[DllImport("user32.dll")]
		private static extern Int32 FlashWindow(IntPtr Hwnd, Boolean Revert);
	}
}
