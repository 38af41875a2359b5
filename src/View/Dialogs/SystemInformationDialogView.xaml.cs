using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AbCommons.Model.Enums;

namespace RouterGuard.View.Dialogs {
	/// <summary>
	/// Logic for SystemInformationDialogView
	/// </summary>
	public partial class SystemInformationDialogView : UserControl {
		/// <summary>
		/// Constructor
		/// </summary>
		public SystemInformationDialogView() {
			// The view only loads its markup, and the information it shows is bound in XAML.
			InitializeComponent();
		}
	}
}
