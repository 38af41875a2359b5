using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AbCommons.Model.Enums;

namespace RouterGuard.View.Dialogs {
	/// <summary>
	/// Logic for ExtendedWifiLoggingDialogView
	/// </summary>
	public partial class ExtendedWifiLoggingDialogView : UserControl {
		/// <summary>
		/// Constructor
		/// </summary>
		public ExtendedWifiLoggingDialogView() {
			// The view only loads its XAML, and any behaviour lives in the bound view model.
			InitializeComponent();
		}
	}
}
