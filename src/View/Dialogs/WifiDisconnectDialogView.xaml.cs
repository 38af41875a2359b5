using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AbCommons.Model.Enums;

namespace RouterGuard.View.Dialogs {
	/// <summary>
	/// Logic for WifiDisconnectDialogView
	/// </summary>
	public partial class WifiDisconnectDialogView : UserControl {
		/// <summary>
		/// Constructor
		/// </summary>
		public WifiDisconnectDialogView() {
			// There is no code-behind logic here; the dialog is fully defined in XAML.
			InitializeComponent();
		}
	}
}
