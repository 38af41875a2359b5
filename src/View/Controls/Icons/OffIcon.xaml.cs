using System.Windows;
using System.Windows.Controls;

namespace RouterGuard.View.Controls.Icons {
	/// <summary>
	/// Interaction logic for OffIcon.xaml
	/// </summary>
	public partial class OffIcon : UserControl
	{
		/// <summary>
		/// Builds the vector paths declared in OffIcon.xaml; it must run before the control is
		/// used.
		/// </summary>
		public OffIcon()
		{
			this.InitializeComponent();
		}
	}
}
