namespace RouterGuard.View.Controls.Icons {
    
    
    /// <summary>
    /// NoConnectionIcon
    /// </summary>
    public partial class NoConnectionIcon : System.Windows.Controls.UserControl {
        
        public NoConnectionIcon() {
            InitializeComponent();
        }
    }
}
