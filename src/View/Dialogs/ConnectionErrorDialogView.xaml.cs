using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AbCommons.Model.Enums;

namespace RouterGuard.View.Dialogs {
	/// <summary>
	/// Logic for ConnectionErrorDialogView
	/// </summary>
	public partial class ConnectionErrorDialogView : UserControl {
		/// <summary>
		/// Constructor
		/// </summary>
		public ConnectionErrorDialogView() {
			// The dialog view has no code-behind logic; its layout and bindings are defined in
			// XAML.
			InitializeComponent();
		}
	}
}
