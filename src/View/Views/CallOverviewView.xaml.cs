using System.Windows.Controls;
using System.Windows.Data;

namespace RouterGuard.View.Views;

/// <summary>
/// Interaction logic for CallOverviewView.xaml
/// </summary>
public partial class CallOverviewView : UserControl
{
    public CallOverviewView()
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
        // This handler expects to be attached only to a DataGrid that has at least two columns.
        var dataGrid = sender as DataGrid;
        // Setting the width to zero first and then running a layout pass makes the description
        // column size itself again after a refresh.
        dataGrid.Columns[1].Width = 0; //column must first be in 0 so stack overflow can be avoided
        dataGrid.UpdateLayout();
        // One star width takes the space that is left over.
        dataGrid.Columns[1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
    }
}
