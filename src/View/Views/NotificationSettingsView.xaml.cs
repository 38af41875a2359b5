using System.Windows.Controls;

namespace RouterGuard.View.Views;

/// <summary>
/// Interaction logic for NotificationSettingsView.xaml
/// </summary>
public partial class NotificationSettingsView : UserControl
{
    /// <summary>
    /// Builds the notification settings view from its XAML layout.
    /// </summary>
    public NotificationSettingsView()
    {
        InitializeComponent();
    }
}
