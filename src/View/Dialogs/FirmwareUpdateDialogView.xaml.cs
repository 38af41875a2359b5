using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AbCommons.Model.Enums;

namespace RouterGuard.View.Dialogs {
	/// <summary>
	/// Logic for FirmwareUpdateDialogView
	/// </summary>
	public partial class FirmwareUpdateDialogView : UserControl {
		/// <summary>
		/// Constructor
		/// </summary>
		public FirmwareUpdateDialogView() {
			// The view has no code of its own beyond loading the markup defined in XAML.
			InitializeComponent();
		}
	}
}
