using System.Windows;
using System.Windows.Controls;

namespace RouterGuard.View.Controls.Icons {
	/// <summary>
	/// Interaction logic for FritzBoxNewIcon.xaml
	/// </summary>
	public partial class FritzBoxNewIcon : UserControl
	{
		/// <summary>
		/// Builds the canvas and paths declared in FritzBoxNewIcon.xaml before first use.
		/// </summary>
		public FritzBoxNewIcon()
		{
			this.InitializeComponent();
		}
	}
}
