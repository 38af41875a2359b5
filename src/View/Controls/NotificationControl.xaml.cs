using System.Windows.Controls;
using AbNotification.Interface;

namespace RouterGuard.View.Controls;

/// <summary>
/// The toast shown by the NotificationManager; its DataContext is a NotificationViewModel.
/// </summary>
public partial class NotificationControl : UserControl, ICustomNotification
{
    public NotificationControl()
    {
        InitializeComponent();
    }
}
