/*
 * Raises desktop alerts for incoming chat messages and opens the chat window, using a shared chat
 * channel and the user request service. The constructor subscribes to the channel's events, and
 * Initialize must run before any window or alert is built, because it sets the dispatcher and icon
 * that later steps use. ShowAlert() creates the alert manager and connects the socket. When
 * messages arrive, ChatChannel_MessagesReceived filters out the read ones, builds a header and
 * text, shows one alert on the dispatcher thread and disconnects again. Clicking the alert calls
 * ShowChatWindow, which keeps one window and its connection until the window closes or the
 * interaction is archived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Jalmetec.Contracts;
using Jalmetec.Contracts.Models;
using Jalmetec.App.Views;
using Serilog;
using Telerik.Windows.Controls;
using WindowsDispatcher = System.Windows.Threading.Dispatcher;

namespace Jalmetec.App
{
    /// <summary>
    /// Represents an object that manages chat-related notifications within Brinefen.
    /// </summary>
    public class ChatNotificationService : IChatNotificationService
    {
        /// <summary>
        /// Created on first use by ShowAlert(). ShowAlert(header, content) uses it without creating
        /// it, so ShowAlert() must have run before messages arrive.
        /// </summary>
        private RadDesktopAlertManager _alertManager;
        private readonly IChatChannel _chatChannel;
        /// <summary>
        /// Built and frozen once in Initialize, then shared by every alert's icon.
        /// </summary>
        private BitmapImage _chatAlertBitmap;
        /// <summary>
        /// Thread that owns all WPF objects made here; every window and alert is created through
        /// Invoke on it.
        /// </summary>
        private WindowsDispatcher _dispatcher;
        private readonly IUserRequestService _userRequestService;

        /// <summary>
        /// Non-null while a chat window is open. The message handler uses it to suppress alerts,
        /// and ShowChatWindow uses it to reuse the window.
        /// </summary>
        public ChatWindow ChatWindow { get; private set; }

        public ChatNotificationService(IChatChannel chatChannel, IUserRequestService userRequestService)
        {
            _userRequestService = userRequestService ?? throw new ArgumentNullException(nameof(userRequestService));
            _chatChannel = chatChannel ?? throw new ArgumentNullException(nameof(chatChannel));

            Log.Information("{chatNotificationService} instantiating", nameof(ChatNotificationService));
            // Both handlers can fire as soon as the constructor returns, before Initialize has set
            // the dispatcher.
            chatChannel.InteractionArchived += ChatChannel_InteractionArchived;
            chatChannel.MessagesReceived += ChatChannel_MessagesReceived;
        }

        public void Initialize()
        {
            // Without a WPF Application, the calling thread's dispatcher is used, so Initialize
            // should be called on the thread that will own the windows.
            if (Application.Current != null)
            {
                _dispatcher = Application.Current.Dispatcher;
            }
            else
            {
                _dispatcher = WindowsDispatcher.CurrentDispatcher;
            }

            // Takes the first manifest resource whose name ends with the file name. If none
            // matches, the name is null and GetManifestResourceStream throws ArgumentNullException
            // out of Initialize.
            var chatIconName =
                Assembly.GetExecutingAssembly().GetManifestResourceNames().FirstOrDefault(x => x.EndsWith("chat-bubbles-icon.png"));
            _chatAlertBitmap = new BitmapImage();
            using (var s = Assembly.GetExecutingAssembly().GetManifestResourceStream(chatIconName))
            {
                _chatAlertBitmap.BeginInit();
                _chatAlertBitmap.StreamSource = s;
                // OnLoad decodes all pixels during EndInit, so the stream can be disposed when the
                // using block ends.
                _chatAlertBitmap.CacheOption = BitmapCacheOption.OnLoad;
                _chatAlertBitmap.EndInit();
                // Freezing makes the bitmap read-only and usable from threads other than the one
                // that created it.
                _chatAlertBitmap.Freeze();
            }
        }

        /// <summary>
        /// Builds no alert itself. It prepares the manager and opens the socket, and alerts are
        /// built later in the message handler. Errors, including a failed connection, are logged
        /// and not rethrown.
        /// </summary>
        public async Task ShowAlert()
        {
            try
            {
                Log.Information("{chatNotificationService} message alert requested.",
                    nameof(ChatNotificationService));

                if (_alertManager == null)
                {
                    _alertManager = new RadDesktopAlertManager(AlertScreenPosition.BottomRight, new Point(), 10);
                }

                await _chatChannel.ConnectToSocket();
            }
            catch (Exception e)
            {
                Log.Error(e, "{chatNotificationService} exception displaying alert.",
                    nameof(ChatNotificationService));
            }
        }

        /// <summary>
        /// Creates the window and connects the socket only when no window exists. Later calls just
        /// show the existing window without reconnecting.
        /// </summary>
        public async Task ShowChatWindow()
        {
            try
            {
                // A null shop name ends the call through the catch below, so no window is created
                // or shown.
                var shopName = this._userRequestService.Shop.Name;
                if (shopName == null)
                {
                    throw new ApplicationException("Could not retrieve Shop name from IUserRequestService");
                }

                Log.Information("{chatNotificationService} chat window requested.",
                    nameof(ChatNotificationService));

                if (ChatWindow == null)
                {
                    // The unavailable message is null when the device options hold no "live_chat"
                    // tray item.
                    var menuItem =
                        _userRequestService.Device.BrinefenOptionStorage.SystemTrayMenuItems.FirstOrDefault(m =>
                            m.MenuType == "live_chat");
                    var unavailableMessage = menuItem?.ChatUnavailableMessage;

                    // Invoke is synchronous, so ChatWindow is already set when the socket
                    // connection starts.
                    _dispatcher.Invoke(() =>
                    {
                        ChatWindow = new ChatWindow();
                        ChatWindow.Closed += ChatWindow_Closed;
                        ChatWindow.DataContext = new ChatWindowViewModel(_chatChannel, shopName, unavailableMessage);
                        // Lets the WPF window get keyboard input while the thread runs a WinForms
                        // message loop.
                        System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(ChatWindow);
                    });
                    await _chatChannel.ConnectToSocket();
                }

                ChatWindow.Show();
            }
            catch (Exception e)
            {
                Log.Error(e, "{chatNotificationService} exception showing chat window.",
                    nameof(ChatNotificationService));
            }
        }

        /// <summary>
        /// Disconnects and clears the reference, so the next ShowChatWindow builds a new window and
        /// connects again.
        /// </summary>
        private void ChatWindow_Closed(object sender, EventArgs e)
        {
            _chatChannel.DisconnectFromSocket();
            ChatWindow.Closed -= ChatWindow_Closed;
            ChatWindow = null;
        }

        /// <summary>
        /// Called when the chat interaction has been archived and can no longer receive messages.
        /// Sets ChatWindow to null.
        /// </summary>
        private void ChatChannel_InteractionArchived(object sender, EventArgs e)
        {
            // The archive event can also come while no chat window is open.
            if (ChatWindow != null)
            {
                ChatWindow.Closed -= ChatWindow_Closed;
            }
            // A window that is still open stays on screen, but closing it no longer disconnects
            // the socket, and the next request builds a new window.
            ChatWindow = null;
        }

        /// <summary>
        /// Returns (null, null) for an empty sequence. For example, three unread messages from shop
        /// "X" give "New messages from X" and "You have 3 new messages.". Each Count() call
        /// enumerates the lazy query again.
        /// </summary>
        private (string, string) GetAlertHeaderAndContent(IEnumerable<ChatMessage> unreadMessages, string shopName)
        {
            string header = null, content = null;

            if (unreadMessages.Count() == 1)
            {
                Log.Information("{chatNotificationService} building 1 alert.",
                    nameof(ChatNotificationService));
                header = @"Message from " + shopName;
                content = unreadMessages.First().Content;
            }
            else if (unreadMessages.Count() > 1)
            {
                Log.Information("{chatNotificationService} building multiple alerts.",
                    nameof(ChatNotificationService));
                header = @"New messages from " + shopName;
                content = $@"You have {unreadMessages.Count()} new messages.";
            }

            return (header, content);
        }

        /// <summary>
        /// Runs on the dispatcher thread. It closes any alerts already shown, so at most one chat
        /// alert is visible. CanAutoClose false keeps it up until the user acts.
        /// </summary>
        private void ShowAlert(string header, string content)
        {
            _dispatcher.Invoke(() =>
            {
                _alertManager.CloseAllAlerts(true);
                
                var alert = new RadDesktopAlert
                {
                    Header = header,
                    Content = content,
                    CanAutoClose = false,
                    Command = new DelegateCommand(obj => ShowChatWindow()),
                    Icon = new Image
                    {
                        Source = _chatAlertBitmap,
                        Width = 64,
                        Height = 64
                    },
                    IconMargin = new Thickness(20, 0, 0, 0)
                };

                StyleManager.SetTheme(alert, new FluentTheme());

                _alertManager.ShowAlert(alert, true);

                // The hosting window exists only after ShowAlert has placed the alert, so this
                // lookup must follow that call.
                var alertWindow = alert.ParentOfType<WindowBase>();
                alertWindow.CaptionHeight = 0;

                // забираем событие нажатия на Alert себе.
                alertWindow.MouseDown += (sender, e) => { ShowChatWindow(); };
            });
        }

        /// <summary>
        /// Handles every batch from the channel. A batch that arrives while a window is open
        /// returns early, before the try, so it neither alerts nor disconnects.
        /// </summary>
        private void ChatChannel_MessagesReceived(object sender, MessageRecievedEventArgs<IEnumerable<ChatMessage>> e)
        {
            // Chat window is open, the user can see the chat notification; don't show alert
            if (ChatWindow != null)
            {
                return;
            }

            try
            {
                // Lazy filter: each enumeration compares the messages with the channel's current
                // last-read time.
                var unreadMessages = e.Content.Where(m => m.TimeStamp > _chatChannel.InteractionLastReadTime);

                // A batch with no unread messages still reaches the finally block and disconnects.
                if (unreadMessages.Count() == 0)
                {
                    return;
                }

                var shopName = this._userRequestService.Shop.Name;
                if (shopName == null)
                {
                    throw new ApplicationException("Could not retrieve Shop name from IUserRequestService");
                }

                var (header, content) = GetAlertHeaderAndContent(unreadMessages, shopName);
                ShowAlert(header, content);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "{chatNotificationService}: exception thrown receiving messages.",
                    nameof(ChatNotificationService));
            }
            finally
            {
                // Runs on every path after the open-window check: after an alert, after an empty
                // batch and after an error.
                _chatChannel.DisconnectFromSocket();
            }
        }
    }
}
