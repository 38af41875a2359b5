/*
 * View identifiers passed in SwitchView messages, such as the log and call barring switches in
 * NotificationHelper. MainView is also the name of a ViewContainer member used as a target
 * container.
 */
namespace RouterGuard.Model
{
    public static class ViewNames
    {
        /// <summary>
        /// Each value equals its member name, so renaming one without the other makes them differ.
        /// </summary>
        public const string DashboardView = "DashboardView";
        public const string DeviceWhitelistSettingsView = "DeviceWhitelistSettingsView";
        public const string FaqView = "FaqView";
        public const string FritzBoxSelectionView = "FritzBoxSelectionView";
        public const string FritzBoxSettingsView = "FritzBoxSettingsView";
        public const string LoginView = "LoginView";
        public const string LogOverviewView = "LogOverviewView";
        public const string CallBarringOverviewView = "CallBarringOverviewView";
        public const string CallOverviewView = "CallOverviewView";
        public const string MainView = "MainView";
        public const string NotificationOverviewView = "NotificationOverviewView";
        public const string NotificationSettingsView = "NotificationSettingsView";
        public const string ProgramSettingsView = "ProgramSettingsView";
        public const string SearchAnimationView = "SearchAnimationView";
        public const string SettingsView = "SettingsView";
        public const string WifiOverviewView = "WifiOverviewView";
    }
}
