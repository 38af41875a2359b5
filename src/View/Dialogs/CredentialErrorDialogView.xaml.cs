using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AbCommons.Model.Enums;

namespace RouterGuard.View.Dialogs {
	/// <summary>
	/// Logic for CredentialErrorDialogView
	/// </summary>
	public partial class CredentialErrorDialogView : UserControl {
		/// <summary>
		/// Constructor
		/// </summary>
		public CredentialErrorDialogView() {
			// The view holds no logic of its own; everything it shows comes from XAML bindings.
			InitializeComponent();
		}
	}
}
