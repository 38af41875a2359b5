using System.Windows;
using System.Windows.Controls;

namespace RouterGuard.View.Controls.Icons {
	/// <summary>
	/// A Wi-Fi glyph in the Foreground brush with the band (Text, e.g. "2.4", "5" or "G") at its corner.
	/// </summary>
	public partial class WifiIcon : UserControl
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(WifiIcon));

		public WifiIcon()
		{
			this.InitializeComponent();
		}

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}
	}
}
