/*
 * Code-behind for the login user control; the constructor only loads the XAML layout, so
 * everything it shows or does is declared in the markup.
 */
using System.Windows;
using System.Windows.Controls;
using AbDefault;
using RouterGuard.Model;
using RouterGuard.ViewModel;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;

namespace RouterGuard.View.Views;

/// <summary>
/// Interaction logic for LoginView.xaml
/// </summary>
public partial class LoginView : UserControl
{
    public LoginView()
    {
        InitializeComponent();
    }
}
