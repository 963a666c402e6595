// Stand-in for the Telerik UI for WPF libraries (not served here; compile-only): the conversational UI chat control,
// its authors and text messages. RadChat lists the messages of its DataSource (following its changes) and the time
// breaks added to it, shows the typing indicator, and on Send (button or Enter) raises SendMessage with a message
// from the current author; a message not handled by the caller is listed by the control itself.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Telerik.Windows.Controls.ConversationalUI
{
    public class Author
    {
        public Author(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>True while this author is the current author of a chat.</summary>
        public bool IsCurrent { get; internal set; }
    }

    public class TextMessage
    {
        public TextMessage(Author author, string text, DateTime creationDate)
            : this(author, text, null, creationDate)
        {
        }

        public TextMessage(Author author, string text, string status, DateTime creationDate)
        {
            Author = author;
            Text = text;
            Status = status;
            CreationDate = creationDate;
        }

        public Author Author { get; }

        public string Text { get; }

        public string Status { get; }

        public DateTime CreationDate { get; }

        public override string ToString() =>
            $"{Author?.Name} ({CreationDate:t}): {Text}" + (string.IsNullOrEmpty(Status) ? "" : $" [{Status}]");
    }

    public class SendMessageEventArgs : EventArgs
    {
        public SendMessageEventArgs(TextMessage message)
        {
            Message = message;
        }

        public TextMessage Message { get; }

        public bool Handled { get; set; }
    }

    public class RadChat : ContentControl
    {
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            nameof(DataSource), typeof(IEnumerable), typeof(RadChat),
            new PropertyMetadata(null, (chat, e) => ((RadChat)chat).OnDataSourceChanged(e)));

        public static readonly DependencyProperty CurrentAuthorProperty = DependencyProperty.Register(
            nameof(CurrentAuthor), typeof(Author), typeof(RadChat),
            new PropertyMetadata(null, (chat, e) => OnCurrentAuthorChanged(e)));

        public static readonly DependencyProperty TypingIndicatorTextProperty = DependencyProperty.Register(
            nameof(TypingIndicatorText), typeof(string), typeof(RadChat), new PropertyMetadata(null));

        public static readonly DependencyProperty TypingIndicatorVisibilityProperty = DependencyProperty.Register(
            nameof(TypingIndicatorVisibility), typeof(Visibility), typeof(RadChat), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty InputBoxTextProperty = DependencyProperty.Register(
            nameof(InputBoxText), typeof(string), typeof(RadChat),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly ObservableCollection<object> items = new ObservableCollection<object>();

        public RadChat()
        {
            var input = new TextBox { AcceptsReturn = false };
            input.SetBinding(TextBox.TextProperty, new Binding(nameof(InputBoxText))
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            input.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    Send();
                }
            };

            var send = new Button { Content = "Send" };
            send.Click += (sender, e) => Send();

            var typing = new TextBlock();
            typing.SetBinding(TextBlock.TextProperty, new Binding(nameof(TypingIndicatorText)) { Source = this });
            typing.SetBinding(VisibilityProperty, new Binding(nameof(TypingIndicatorVisibility)) { Source = this });

            var inputRow = new DockPanel();
            DockPanel.SetDock(send, Dock.Right);
            inputRow.Children.Add(send);
            inputRow.Children.Add(input);

            var panel = new DockPanel();
            DockPanel.SetDock(inputRow, Dock.Bottom);
            DockPanel.SetDock(typing, Dock.Bottom);
            panel.Children.Add(inputRow);
            panel.Children.Add(typing);
            panel.Children.Add(new ListBox { ItemsSource = items });
            Content = panel;

            StyleManager.ApplyApplicationTheme(this);
        }

        public event EventHandler<SendMessageEventArgs> SendMessage;

        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public Author CurrentAuthor
        {
            get => (Author)GetValue(CurrentAuthorProperty);
            set => SetValue(CurrentAuthorProperty, value);
        }

        public string TypingIndicatorText
        {
            get => (string)GetValue(TypingIndicatorTextProperty);
            set => SetValue(TypingIndicatorTextProperty, value);
        }

        public Visibility TypingIndicatorVisibility
        {
            get => (Visibility)GetValue(TypingIndicatorVisibilityProperty);
            set => SetValue(TypingIndicatorVisibilityProperty, value);
        }

        public string InputBoxText
        {
            get => (string)GetValue(InputBoxTextProperty);
            set => SetValue(InputBoxTextProperty, value);
        }

        /// <summary>Lists a time break with the given header after the messages shown so far.</summary>
        public void AddTimeBreak(string header) => items.Add($"—— {header} ——");

        private static void OnCurrentAuthorChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is Author old)
            {
                old.IsCurrent = false;
            }

            if (e.NewValue is Author current)
            {
                current.IsCurrent = true;
            }
        }

        private void OnDataSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyCollectionChanged oldSource)
            {
                oldSource.CollectionChanged -= DataSourceCollectionChanged;
            }

            if (e.NewValue is INotifyCollectionChanged newSource)
            {
                newSource.CollectionChanged += DataSourceCollectionChanged;
            }

            Reload();
        }

        private void DataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    items.Add(item);
                }
            }
            else
            {
                Reload();
            }
        }

        private void Reload()
        {
            items.Clear();
            foreach (var item in DataSource ?? new object[0])
            {
                items.Add(item);
            }
        }

        private void Send()
        {
            if (!IsEnabled || string.IsNullOrEmpty(InputBoxText))
            {
                return;
            }

            var args = new SendMessageEventArgs(new TextMessage(CurrentAuthor, InputBoxText, DateTime.Now));
            SendMessage?.Invoke(this, args);
            if (!args.Handled)
            {
                items.Add(args.Message);
            }

            InputBoxText = string.Empty;
        }
    }
}
