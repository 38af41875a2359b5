/*
 * Code-behind for a dialog user control that builds its XAML content and, on Loaded, puts keyboard
 * focus in NewNameTextBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RouterGuard.View.Dialogs {
	/// <summary>
	/// Logic for RenameNetworkDeviceDialogView
	/// </summary>
	public partial class RenameNetworkDeviceDialogView : UserControl {
		/// <summary>
		/// Constructor
		/// </summary>
		public RenameNetworkDeviceDialogView() {
			InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e) {
			// Focus is set here rather than in the constructor, since an element must be loaded
			// into the visual tree before it can take focus.
			NewNameTextBox.Focus();
		}
	}
}
