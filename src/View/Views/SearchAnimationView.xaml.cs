/*
 * Code-behind for the search animation user control; no logic lives here, as the constructor only
 * loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RouterGuard.View.Views
{
    /// <summary>
    /// Interaction logic for SearchAnimationView.xaml
    /// </summary>
    public partial class SearchAnimationView : UserControl
    {
        public SearchAnimationView()
        {
            InitializeComponent();
        }
    }
}
