using System.Windows.Controls;

namespace RouterGuard.View.Views;

/// <summary>
/// Interaction logic for SettingsView.xaml
/// </summary>
public partial class SettingsView : UserControl
{
    /// <summary>
    /// Builds the settings view from its XAML layout.
    /// </summary>
    public SettingsView()
    {
        InitializeComponent();
    }
}
