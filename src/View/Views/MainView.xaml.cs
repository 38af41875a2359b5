using System.Windows.Controls;
using RouterGuard.Model;
using RouterGuard.ViewModel;

namespace RouterGuard.View.Views;

/// <summary>
/// Interaction logic for MainView.xaml
/// </summary>
public partial class MainView : UserControl
{
    /// <summary>
    /// Builds the main view from its XAML layout.
    /// </summary>
    public MainView()
    {
        InitializeComponent();
    }
}
