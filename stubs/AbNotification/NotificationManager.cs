// Stand-in for the AbNotification library: toast notifications shown one at a time in a popup at the bottom right of the screen.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using AbNotification.Interface;
using AbNotification.Model;

namespace AbNotification.Interface
{
    /// <summary>
    /// A control that can be shown as a notification; the implementer is a WPF element.
    /// </summary>
    public interface ICustomNotification
    {
    }
}

namespace AbNotification.Model
{
    public class NotificationClosedEventArgs : EventArgs
    {
    }
}

namespace AbNotification.NotificationTypes
{
    internal static class Placeholder
    {
    }
}

namespace AbNotification
{
    /// <summary>
    /// Queues notifications and shows them one after another. Must be called on the UI thread.
    /// </summary>
    public class NotificationManager
    {
        private readonly Queue<(ICustomNotification Notification, int? Duration, int FadeDuration)> _queue = new();
        private Window _window;
        private DispatcherTimer _timer;

        public event EventHandler<NotificationClosedEventArgs> NotificationClosed;

        /// <summary>
        /// A null duration keeps the notification open until it is cleared; otherwise it fades out
        /// over fadeDuration ms once duration ms have passed.
        /// </summary>
        public void AddNotification(ICustomNotification notification, int? duration, int messageId, int fadeDuration)
        {
            _queue.Enqueue((notification, duration, fadeDuration));
            if (_window == null)
            {
                ShowNext();
            }
        }

        public void ClearCurrentNotification()
        {
            _window?.Close();
        }

        public void ClearAllNotifications()
        {
            _queue.Clear();
            _window?.Close();
        }

        private void ShowNext()
        {
            if (_queue.Count == 0)
            {
                return;
            }

            var next = _queue.Dequeue();
            var window = new Window
            {
                Content = next.Notification,
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true
            };
            window.Loaded += (_, _) =>
            {
                window.Left = SystemParameters.WorkArea.Right - window.ActualWidth;
                window.Top = SystemParameters.WorkArea.Bottom - window.ActualHeight;
            };
            window.Closed += (_, _) =>
            {
                _timer?.Stop();
                _window = null;
                NotificationClosed?.Invoke(this, new NotificationClosedEventArgs());
                ShowNext();
            };

            _window = window;
            window.Show();

            if (next.Duration != null)
            {
                _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(next.Duration.Value) };
                _timer.Tick += (_, _) =>
                {
                    _timer.Stop();
                    var fade = new DoubleAnimation(0, TimeSpan.FromMilliseconds(next.FadeDuration));
                    fade.Completed += (_, _) =>
                    {
                        if (_window == window)
                        {
                            window.Close();
                        }
                    };
                    window.BeginAnimation(UIElement.OpacityProperty, fade);
                };
                _timer.Start();
            }
        }
    }
}
