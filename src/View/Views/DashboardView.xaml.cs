/*
 * Code-behind for the dashboard user control, which does nothing beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace RouterGuard.View.Views
{
    /// <summary>
    /// Interaktionslogik für DashboardView.xaml
    /// </summary>
    public partial class DashboardView : UserControl
    {
        public DashboardView()
        {
            InitializeComponent();
        }
    }
}
