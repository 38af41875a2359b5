// Stand-in for the Hardcodet.Wpf.TaskbarNotification library: a WPF tray icon that hands on to Windows Forms' NotifyIcon.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// Shows Icon in the notification area while Visibility is Visible; a right click opens the
    /// ContextMenu, a double click runs DoubleClickCommand.
    /// </summary>
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        private readonly System.Windows.Forms.NotifyIcon _notifyIcon = new System.Windows.Forms.NotifyIcon();

        // Kept in a plain field, so the Icon setter may run on any thread.
        private bool _visible = true;

        static TaskbarIcon()
        {
            VisibilityProperty.OverrideMetadata(typeof(TaskbarIcon), new FrameworkPropertyMetadata(Visibility.Visible,
                (d, e) => ((TaskbarIcon)d)._notifyIcon.Visible = ((TaskbarIcon)d)._visible = (Visibility)e.NewValue == Visibility.Visible));
        }

        public TaskbarIcon()
        {
            _notifyIcon.DoubleClick += (_, _) => DoubleClickCommand?.Execute(null);
            _notifyIcon.MouseUp += (_, e) =>
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Right && ContextMenu != null)
                {
                    ContextMenu.Placement = PlacementMode.MousePoint;
                    ContextMenu.IsOpen = true;
                    // The menu's popup must be the foreground window, or a click elsewhere does not close it.
                    if (PresentationSource.FromVisual(ContextMenu) is HwndSource source)
                    {
                        SetForegroundWindow(source.Handle);
                    }
                }
            };
        }

        public System.Drawing.Icon Icon
        {
            get => _notifyIcon.Icon;
            set
            {
                _notifyIcon.Icon = value;
                _notifyIcon.Visible = _visible;
            }
        }

        /// <summary>
        /// The tray shows only text tips, so ToolTipText is what the user sees.
        /// </summary>
        public object TrayToolTip { get; set; }

        public string ToolTipText
        {
            get => _notifyIcon.Text;
            set => _notifyIcon.Text = value ?? string.Empty;
        }

        public ICommand DoubleClickCommand { get; set; }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public void Dispose()
        {
            _notifyIcon.Dispose();
        }
    }
}
