// Stand-in for the Telerik UI for WPF libraries (not served here; compile-only): desktop alerts. The manager shows
// each alert in its own small window at a corner of the work area, stacked with the given spacing; a click on the
// alert runs its command; an alert that may close itself closes after a few seconds.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Telerik.Windows.Controls
{
    public enum AlertScreenPosition
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    public class RadDesktopAlert : HeaderedContentControl
    {
        public RadDesktopAlert()
        {
            StyleManager.ApplyApplicationTheme(this);
        }

        public bool CanAutoClose { get; set; } = true;

        public ICommand Command { get; set; }

        public object Icon { get; set; }

        public Thickness IconMargin { get; set; }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (Command?.CanExecute(null) == true)
            {
                Command.Execute(null);
            }
        }
    }

    public class RadDesktopAlertManager
    {
        private static readonly TimeSpan AutoCloseAfter = TimeSpan.FromSeconds(5);
        private readonly AlertScreenPosition position;
        private readonly Point offset;
        private readonly double spacing;
        private readonly List<WindowBase> shown = new List<WindowBase>();

        public RadDesktopAlertManager(AlertScreenPosition position, Point offset, double spacing)
        {
            this.position = position;
            this.offset = offset;
            this.spacing = spacing;
        }

        public void ShowAlert(RadDesktopAlert alert, bool useAnimation)
        {
            var panel = new DockPanel { Margin = new Thickness(8) };
            if (alert.Icon is UIElement icon)
            {
                if (icon is FrameworkElement element)
                {
                    element.Margin = alert.IconMargin;
                }

                DockPanel.SetDock(icon, Dock.Left);
                panel.Children.Add(icon);
            }

            panel.Children.Add(alert);
            var window = new WindowBase
            {
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowActivated = false,
                Topmost = true,
                ShowInTaskbar = false
            };
            window.Closed += (sender, e) => shown.Remove(window);
            window.Loaded += (sender, e) => Place(window);
            shown.Add(window);
            window.Show();

            if (alert.CanAutoClose)
            {
                var timer = new DispatcherTimer { Interval = AutoCloseAfter };
                timer.Tick += (sender, e) =>
                {
                    timer.Stop();
                    window.Close();
                };
                timer.Start();
            }
        }

        public void CloseAllAlerts(bool useAnimation)
        {
            foreach (var window in shown.ToArray())
            {
                window.Close();
            }
        }

        /// <summary>Each new alert goes past the ones already shown, away from the chosen corner.</summary>
        private void Place(WindowBase window)
        {
            var area = SystemParameters.WorkArea;
            var before = 0d;
            foreach (var other in shown)
            {
                if (other == window)
                {
                    break;
                }

                before += other.ActualHeight + spacing;
            }

            var left = position == AlertScreenPosition.TopLeft || position == AlertScreenPosition.BottomLeft;
            var top = position == AlertScreenPosition.TopLeft || position == AlertScreenPosition.TopRight;
            window.Left = left ? area.Left + offset.X : area.Right - window.ActualWidth - offset.X;
            window.Top = top ? area.Top + offset.Y + before : area.Bottom - window.ActualHeight - offset.Y - before;
        }
    }

    /// <summary>The window that hosts an alert; a caption height of 0 leaves it without a caption bar.</summary>
    public class WindowBase : Window
    {
        private double captionHeight = SystemParameters.CaptionHeight;

        public double CaptionHeight
        {
            get => captionHeight;
            set
            {
                captionHeight = value;
                WindowStyle = value > 0 ? WindowStyle.ToolWindow : WindowStyle.None;
            }
        }
    }

    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;

        public DelegateCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute(parameter);
    }

    public static class ParentOfTypeExtensions
    {
        /// <summary>The nearest element of type T above the element, through the visual and then the logical tree.</summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            var parent = Parent(element);
            while (parent != null && !(parent is T))
            {
                parent = Parent(parent);
            }

            return (T)parent;
        }

        private static DependencyObject Parent(DependencyObject element) =>
            (element is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(element) : null)
            ?? LogicalTreeHelper.GetParent(element);
    }
}
