/*
 * Three view containers numbered 0 to 2; MainWindow is the default.
 */
namespace RouterGuard.Model.Enums
{
    public enum ViewContainer
    {
        MainWindow = 0,
        MainView = 1,
        SettingsView = 2
    }
}
