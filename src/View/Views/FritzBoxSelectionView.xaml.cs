/*
 * Code-behind for this selection user control, which holds no logic beyond loading its XAML
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using RouterGuard.Model;

namespace RouterGuard.View.Views;

/// <summary>
/// Interaction logic for FritzBoxSelectionView.xaml
/// </summary>
public partial class FritzBoxSelectionView : UserControl
{
    public FritzBoxSelectionView()
    {
        InitializeComponent();
    }
}
