using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AbCommons.Model.Enums;

namespace RouterGuard.View.Dialogs {
	/// <summary>
	/// Logic for KeywordSetDialogView
	/// </summary>
	public partial class KeywordSetDialogView : UserControl {
		/// <summary>
		/// Constructor
		/// </summary>
		public KeywordSetDialogView() {
			// The view only loads its XAML, and the dialog behaviour comes from bindings.
			InitializeComponent();
		}
	}
}
