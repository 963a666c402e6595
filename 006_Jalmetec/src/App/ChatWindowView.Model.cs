/*
 * Drives a chat window: it turns chat channel events into an observable message list with a date
 * header, shows the shop's typing indicator, and sends the user's text and typing state back over
 * the channel. Single live messages and history batches both go through ProcessMessage, which
 * picks an author and adds the message on the captured dispatcher unless its id is already listed.
 * Two timers share state with the event handlers. One sends typing-off after ten seconds without
 * input; the other raises TechUnavailable if no shop reply arrives within three minutes of a send.
 * HandleChatWindowDisconnecting unsubscribes from the channel, drops it and disposes both timers.
 */
using Jalmetec.Contracts.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls.ConversationalUI;
using Serilog;

namespace Jalmetec.App
{
    public class ChatWindowViewModel : INotifyPropertyChanged
    {
        private const string TimeBreakOneWeekAgo = "ONE WEEK AGO";
        private const string TimeBreakToday = "TODAY";
        private const string TimeBreakWeeksAgo = "WEEKS AGO";
        private const string TimeBreakYearAgo = "MORE THAN ONE YEAR AGO";
        private const string TimeBreakYesterday = "YESTERDAY";
        private const string CurrentAuthorName = "You";
        /// <summary>
        /// True after a typing-on notice has been sent and before typing-off, so InputBoxText sends
        /// one notice per change rather than one per keystroke.
        /// </summary>
        private bool _typing;
        private readonly Timer _typingTimer = new Timer(10000);
        /// <summary>
        /// One-shot three-minute timer, started on each send until the shop has answered; when it
        /// expires, TechUnavailable is raised.
        /// </summary>
        private readonly Timer _unavailableTimer = new Timer(180000) { AutoReset = false };
        private readonly string _unavailableMessage;
        private IChatChannel _chatChannel;
        private Author _currentAuthor;
        /// <summary>
        /// Authors are cached by name so that all messages from one side share one Author instance;
        /// only CurrentAuthorName and the shop name are ever added.
        /// </summary>
        private readonly List<Author> _authors = new List<Author>();
        private readonly string _shopName;
        /// <summary>
        /// Becomes true on the first shop message or when the unavailable timer expires, and is
        /// reset on archive and on disconnect; while it is false, each successful send starts the
        /// unavailable timer.
        /// </summary>
        private bool _firstMessageOfSessionAnswered;
        public event EventHandler ChatArchived;
        /// <summary>
        /// Captured from the constructing thread; ProcessMessage and the typing updates run through
        /// it, so Messages and the bound properties change on that thread.
        /// </summary>
        private Dispatcher _dispatcher;
        public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<IdentifiedTextMessage> Messages { get; private set; } = new ObservableCollection<IdentifiedTextMessage>();
        private string _typingText;
        private string _timeBreakHeader;
        private Visibility _typingIndicatorVisibility = Visibility.Hidden;
        public event EventHandler<TechUnavailableArgs> TechUnavailable;

        /// <summary>
        /// GetTimeHeader indexes this array by whole weeks; only indices 2 to 4 are reached there.
        /// </summary>
        private readonly string[] _numberNames = { "ZERO", "ONE", "TWO", "THREE", "FOUR", "FIVE", "SIX", "SEVEN", "EIGHT", "NINE", "TEN", "ELEVEN" };

        /// <summary>
        /// The dispatcher of the calling thread is captured, so the model should be built on the UI
        /// thread. All four channel events are subscribed immediately.
        /// </summary>
        public ChatWindowViewModel(IChatChannel chatChannel, string shopName, string unavailableMessage)
        {
            _chatChannel = chatChannel;
            _shopName = shopName;
            _typingTimer = new Timer(10000);
            _typingTimer.AutoReset = false;
            _typingTimer.Elapsed += TypingTimer_Elapsed;
            _unavailableTimer.Elapsed += UnavailableTimer_Elapsed;
            _unavailableMessage = unavailableMessage;
            _dispatcher = Dispatcher.CurrentDispatcher;

            WindowTitle = "Chat with " + shopName;

            _chatChannel.MessageReceived += MessageRecieved;
            _chatChannel.InteractionArchived += InteractionArchived;
            _chatChannel.TypingNoticeReceived += TypingNoticeReceived;
            _chatChannel.MessagesReceived += MessagesReceived;

            CurrentAuthor = new Author(CurrentAuthorName);
        }

        /// <summary>
        /// Stops the typing timer because ChatChannel.SendMessage already sends typing-off. A send
        /// failure is shown in a message box instead of being thrown.
        /// </summary>
        public void SendMessage(string text)
        {
            _typingTimer.Stop();
            try
            {
                _chatChannel.SendMessage(text);

                if (!_firstMessageOfSessionAnswered)
                {
                    _unavailableTimer.Start();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "ChatWindowViewModel: exception thrown in SendMessage.");
                MessageBox.Show("There is a problem sending your chat message to the chat service at " + _shopName +
                    ". Please report this to your representative.");
            }
        }

        /// <summary>
        /// Unsubscribes from all four channel events and disposes both timers; a second call skips
        /// the already-null channel.
        /// </summary>
        public void HandleChatWindowDisconnecting()
        {
            if (_chatChannel != null)
            {
                _chatChannel.MessageReceived -= MessageRecieved;
                _chatChannel.InteractionArchived -= InteractionArchived;
                _chatChannel.TypingNoticeReceived -= TypingNoticeReceived;
                _chatChannel.MessagesReceived -= MessagesReceived;
                _chatChannel = null;
            }
            _typingTimer?.Dispose();
            _unavailableTimer?.Dispose();
            _firstMessageOfSessionAnswered = false;
        }

        /// <summary>
        /// The batch is sorted oldest first, so after the loop TimeBreakHeader reflects the newest
        /// newly added message; one read receipt is then pushed for the whole batch.
        /// </summary>
        private void MessagesReceived(object sender, MessageRecievedEventArgs<IEnumerable<ChatMessage>> e)
        {
            foreach (var message in e.Content.OrderBy(m => m.TimeStamp))
            {
                ProcessMessage(message);
            }

            _chatChannel.PushMessagesRead();
        }

        /// <summary>
        /// Messages with an AssetId are shown as the user's own (see GetOrCreateAuthor), so only a
        /// message without one counts as the shop's answer and stops the unavailable timer.
        /// </summary>
        private void MessageRecieved(object sender, MessageRecievedEventArgs<ChatMessage> e)
        {
            ProcessMessage(e.Content);

            if (!_firstMessageOfSessionAnswered && e.Content.AssetId == null)
            {
                _firstMessageOfSessionAnswered = true;
                _unavailableTimer.Stop();
            }

            _chatChannel.PushMessagesRead();
        }

        /// <summary>
        /// Notices from ClientType.Asset are ignored, in line with asset messages being treated as
        /// the user's own, so only the shop's typing shows the indicator.
        /// </summary>
        private void TypingNoticeReceived(object sender, MessageRecievedEventArgs<ChatTypingNotice> e)
        {
            var typingNotice = e.Content;
            if (typingNotice.Client != ClientType.Asset)
            {
                _dispatcher.Invoke(new Action(() =>
                {
                    if (typingNotice.Typing)
                    {
                        TypingText = $"{ _shopName} is typing...";
                        TypingIndicatorVisibility = Visibility.Visible;
                    }
                    else
                    {
                        TypingText = null;
                        TypingIndicatorVisibility = Visibility.Hidden;
                    }
                }));
            }
        }

        /// <summary>
        /// Resetting the answered flag means the first send of the next session starts the
        /// unavailable timer again.
        /// </summary>
        private void InteractionArchived(object sender, EventArgs e)
        {
            ChatArchived?.Invoke(this, new EventArgs());
            _firstMessageOfSessionAnswered = false;

            this.Messages = new ObservableCollection<IdentifiedTextMessage>();
        }

        /// <summary>
        /// The author is resolved before the dispatcher call. The id check runs inside that call,
        /// so a message delivered both live and in a history batch appears once, and the header
        /// changes only when a message is actually added.
        /// </summary>
        private void ProcessMessage(ChatMessage chatMessage)
        {
            var author = GetOrCreateAuthor(chatMessage);
            _dispatcher.Invoke(new Action(() =>
            {
                if (Messages.All(m => m.Id != chatMessage.Id))
                {
                    TimeBreakHeader = GetTimeHeader(chatMessage.TimeStamp);
                    Messages.Add(new IdentifiedTextMessage(author, chatMessage.Content, chatMessage.Id, chatMessage.TimeStamp));
                }
            }));
        }

        /// <summary>
        /// A non-null AssetId maps to CurrentAuthorName and a null one to the shop name; for
        /// example, a message with AssetId 7 is shown as coming from "You".
        /// </summary>
        private Author GetOrCreateAuthor(ChatMessage message)
        {
            var userName = message.AssetId != null ? CurrentAuthorName : _shopName;
            var author = _authors.FirstOrDefault(a => userName == a.Name);
            if (author == null)
            {
                author = new Author(userName);
                _authors.Add(author);
            }
            return author;
        }

        /// <summary>
        /// Because AutoReset is false, this fires once, ten seconds after the last keystroke
        /// restarted the timer.
        /// </summary>
        private void TypingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _typing = false;
            _chatChannel.SendTyping(false);
        }

        /// <summary>
        /// Marks the session as answered so later sends stop starting the timer; the event is
        /// raised only if an unavailable message was configured.
        /// </summary>
        private void UnavailableTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _firstMessageOfSessionAnswered = true;
            if (!string.IsNullOrEmpty(_unavailableMessage))
            {
                TechUnavailable?.Invoke(this, new TechUnavailableArgs(_unavailableMessage));
            }
        }

        /// <summary>
        /// Buckets by calendar days before today: 0 gives TODAY, over 365 the year text, 1
        /// YESTERDAY, 2 to 7 the weekday, 8 to 14 ONE WEEK AGO, and 15 to 28 a week count, e.g. 20
        /// days gives 20 / 7 = 2, TWO WEEKS AGO; otherwise the month name. Future dates have a
        /// negative count and fall into the weekday branch.
        /// </summary>
        private string GetTimeHeader(DateTime time)
        {
            var today = DateTime.Now;
            var daysPassedFromMessageCame = Convert.ToInt32((today.Date - time.Date).TotalDays);

            if (time.Date == today.Date)
            {
                return TimeBreakToday;
            }

            if (daysPassedFromMessageCame > 365)
            {
                return TimeBreakYearAgo;
            }

            if (time.Date == today.Date.AddDays(-1))
            {
                return TimeBreakYesterday;
            }

            if (time.Date >= today.Date.AddDays(-7))
            {
                // Weekday names come from the DayOfWeek enum and so are always English, while the
                // month name below follows the current culture.
                return time.DayOfWeek.ToString().ToUpper();
            }

            if (time.Date >= today.Date.AddDays(-14))
            {
                return TimeBreakOneWeekAgo;
            }

            if (time.Date >= today.Date.AddDays(-28))
            {
                return $"{_numberNames[daysPassedFromMessageCame / 7]} {TimeBreakWeeksAgo}";
            }

            return time.ToString("MMMM").ToUpper();
        }

        /// <summary>
        /// The setter also adds the author to the cache by name, so GetOrCreateAuthor reuses this
        /// instance for the user's own messages.
        /// </summary>
        public Author CurrentAuthor
        {
            get
            {
                return _currentAuthor;
            }
            private set
            {
                if (_currentAuthor == value)
                    return;

                _currentAuthor = value;
                if (!_authors.Any(a => a.Name == value.Name))
                {
                    _authors.Add(value);
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentAuthor)));
            }
        }

        /// <summary>
        /// The first non-empty text sends typing-on and starts the timer, further text restarts the
        /// ten-second timer without another notice, and clearing the box sends typing-off at once.
        /// </summary>
        public string InputBoxText
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (_typing)
                    {
                        _typingTimer.Stop();
                        _typing = false;
                        _chatChannel.SendTyping(_typing);
                    }
                }
                else
                {
                    if (_typing)
                    {
                        _typingTimer.Stop();
                        _typingTimer.Start();
                    }
                    else
                    {
                        _typingTimer.Start();
                        _typing = true;
                        _chatChannel.SendTyping(_typing);
                    }
                }
            }
        }

        public string WindowTitle { get; set; }

        public string TypingText
        {
            get
            {
                return _typingText;
            }
            private set
            {
                if (_typingText == value)
                    return;
                _typingText = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TypingText)));
            }
        }

        public string TimeBreakHeader
        {
            get
            {
                return _timeBreakHeader;
            }
            set
            {
                if (_timeBreakHeader == value)
                    return;
                _timeBreakHeader = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TimeBreakHeader)));
            }
        }

        public Visibility TypingIndicatorVisibility
        {
            get
            {
                return _typingIndicatorVisibility;
            }
            private set
            {
                if (_typingIndicatorVisibility == value)
                    return;
                _typingIndicatorVisibility = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TypingIndicatorVisibility)));
            }
        }
    }
}
