/*
 * Code-behind for the FAQ user control; the constructor only loads the XAML layout, so everything
 * it shows is declared in the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Binding = System.Windows.Data.Binding;
using ComboBox = System.Windows.Controls.ComboBox;
using Panel = System.Windows.Controls.Panel;

namespace RouterGuard.View.Views;

/// <summary>
/// Interaction logic for FaqView.xaml
/// </summary>
public partial class FaqView : UserControl
{
    public FaqView()
    {
        InitializeComponent();
    }
}
