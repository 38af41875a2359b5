using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace RouterGuard.View.Views;

/// <summary>
/// Interaction logic for CallBarringOverviewView.xaml
/// </summary>
public partial class CallBarringOverviewView : UserControl
{
    /// <summary>
    /// Constructor; the layout comes from the XAML.
    /// </summary>
    public CallBarringOverviewView()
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
        var dataGrid = sender as DataGrid;
        // Dropping the width to zero before the star width is restored makes the grid measure the
        // column again from scratch, so a long description is not left cut off after data is
        // reloaded.
        dataGrid.Columns[1].Width = 0; //column must first be in 0 so stack overflow can be avoided
        // Forces the zero width to be laid out before the star width is set again.
        dataGrid.UpdateLayout();
        // One star width lets this column take whatever space the other columns leave.
        dataGrid.Columns[1].Width = new DataGridLength(1, DataGridLengthUnitType.Star);
    }

    private void WatermarkTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Escape clears keyboard focus from the watermark text box, leaving its text as it is.
        if (e.Key == Key.Escape)
        {
            Keyboard.ClearFocus();
        }
    }
}
