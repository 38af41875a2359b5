namespace RouterGuard.View.Controls.Icons {
    
    
    /// <summary>
    /// WarningIcon
    /// </summary>
    public partial class WarningIcon : System.Windows.Controls.UserControl {
        
        public WarningIcon() {
            InitializeComponent();
        }
    }
}
