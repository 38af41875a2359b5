/*
 * Code-behind for the notification overview user control; the constructor only loads the XAML
 * layout and adds no state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Effects;
using AbDefault;
using RouterGuard.Model;
using RouterGuard.ViewModel;
using Binding = System.Windows.Data.Binding;
using ComboBox = System.Windows.Controls.ComboBox;
using Panel = System.Windows.Controls.Panel;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace RouterGuard.View.Views;

/// <summary>
/// Interaction logic for NotificationOverviewView.xaml
/// </summary>
public partial class NotificationOverviewView : UserControl
{
    public NotificationOverviewView()
    {
        // Builds the element tree from the XAML markup, so it must run before any named element is
        // used.
        InitializeComponent();
    }
}
