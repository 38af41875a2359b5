/*
 * Code-behind for the main window, which does nothing beyond loading its XAML layout in the
 * constructor.
 */
using AbDefault.Interface;
using RouterGuard.Model;
using RouterGuard.ViewModel;
using System.Windows;
using SizeChangedEventArgs = System.Windows.SizeChangedEventArgs;

namespace RouterGuard.View.Windows;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
    }
}
