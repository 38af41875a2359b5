using System.Windows;
using System.Windows.Controls;

namespace RouterGuard.View.Controls.Icons {
	/// <summary>
	/// Interaction logic for QuestionIcon.xaml
	/// </summary>
	public partial class QuestionIcon : UserControl
	{
		/// <summary>
		/// Builds the nested canvases declared in QuestionIcon.xaml before first use.
		/// </summary>
		public QuestionIcon()
		{
			this.InitializeComponent();
		}
	}
}
