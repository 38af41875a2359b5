using System.Windows.Controls;
using System.Windows.Data;

namespace RouterGuard.View.Views;

/// <summary>
/// Interaction logic for WifiOverviewView.xaml
/// </summary>
public partial class WifiOverviewView : UserControl
{
    public WifiOverviewView()
    {
        InitializeComponent();
    }

    /// <summary>
    ///     The description is really long and after a restart it is cut off. This event handler makes sure that it gets
    ///     resized so it is visible properly.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void DataGrid_TargetUpdated(object sender, DataTransferEventArgs e)
    {
        // Column 1 holds the long description and needs at least two columns in the grid.
        var dataGrid = sender as DataGrid;
        // The width goes to zero and a layout pass runs before the star width is set again, so the
        // column is measured anew.
        dataGrid.Columns[1].Width = 0; //column must first be in 0 so stack overflow can be avoided
        dataGrid.UpdateLayout();
        // One star width fills the space that is left over.
        dataGrid.Columns[1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
    }
}
