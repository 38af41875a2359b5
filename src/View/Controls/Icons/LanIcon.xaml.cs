namespace RouterGuard.View.Controls.Icons {
    
    
    /// <summary>
    /// LanIcon
    /// </summary>
    public partial class LanIcon : System.Windows.Controls.UserControl {
        
        public LanIcon() {
            InitializeComponent();
        }
    }
}
