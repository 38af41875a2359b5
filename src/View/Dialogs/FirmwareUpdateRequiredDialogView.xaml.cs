using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AbCommons.Model.Enums;

namespace RouterGuard.View.Dialogs {
	/// <summary>
	/// Logic for FirmwareUpdateRequiredDialogView
	/// </summary>
	public partial class FirmwareUpdateRequiredDialogView : UserControl {
		/// <summary>
		/// Constructor
		/// </summary>
		public FirmwareUpdateRequiredDialogView() {
			// Only the XAML is loaded here; the dialog takes its content and actions from
			// bindings.
			InitializeComponent();
		}
	}
}
