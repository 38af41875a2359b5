namespace RouterGuard
{
    // Holds App's settings until App.xaml joins the build.
    public partial class App
    {
        public static Model.AppSettings Settings { get; internal set; }
    }
}
