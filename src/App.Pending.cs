namespace RouterGuard
{
    // Holds the App members other code uses until App.xaml joins the build.
    public partial class App
    {
        public static Model.AppSettings Settings { get; internal set; }
        public static bool IsCobi { get; private set; }

        public static bool TrialWasShownToday()
        {
            return Settings.LastTrialScreenShownDate.Date == System.DateTime.UtcNow.Date;
        }
    }
}
