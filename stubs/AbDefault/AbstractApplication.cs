// Stand-in for the AbDefault application framework: the application base class that owns the start-up order.
using AbCommons.Interfaces;
using AbCommons.Models;
using AbLanguage;
using AbNotification;
using AbLog.Commons.Interfaces;

namespace AbDefault
{
    public partial class AbstractApplication
#if !NO_WPF
        : System.Windows.Application
#endif
    {
        public static IAbLog Log { get; protected set; }

        public static AppInformation AppInformation { get; protected set; }

        public static ISettings Settings { get; protected set; }

        public static Language Language { get; protected set; }

        public static bool MinimizedMode { get; protected set; }

        public static NotificationManager NotificationManager { get; protected set; }

        public static bool TestTrial15Mode { get; protected set; }
    }
}
