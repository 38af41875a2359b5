/*
 * Code-behind for the program settings control; it lays out the color scheme combo box again on
 * each application language change.
 */
using AbDefault;
using System.Windows.Controls;

namespace RouterGuard.View.Views;

/// <summary>
/// Interaction logic for ProgramSettingsView.xaml
/// </summary>
public partial class ProgramSettingsView : UserControl
{
    public ProgramSettingsView()
    {
        InitializeComponent();
        // Skips the subscription when no language object exists.
        if (AbstractApplication.Language != null)
        {
            AbstractApplication.Language.LanguageChanged += LanguageChanged;
        }
    }

    private void LanguageChanged(AbLanguage.Model.LanguageMeta newLanguage)
    {
        ColorSchemeComboBox.UpdateLayout();
    }
}
