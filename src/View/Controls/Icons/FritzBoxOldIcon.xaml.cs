using System.Windows;
using System.Windows.Controls;

namespace RouterGuard.View.Controls.Icons {
	/// <summary>
	/// Interaction logic for FritzBoxOldIcon.xaml
	/// </summary>
	public partial class FritzBoxOldIcon : UserControl
	{
		/// <summary>
		/// Builds the canvas and paths declared in FritzBoxOldIcon.xaml before first use.
		/// </summary>
		public FritzBoxOldIcon()
		{
			this.InitializeComponent();
		}
	}
}
