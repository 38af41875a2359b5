// Stand-in for the AbCommons library: program information read from the application settings.
using System.Configuration;
using AbCommons.Models;

namespace AbCommons.Models
{
    public enum Purpose
    {
        Buy
    }

    public class AppFeatures
    {
        public bool Expires { get; set; }

        public bool LiteRegistration { get; set; }

        public bool Advertisements { get; set; }

        public bool TipScreen { get; set; }
    }

    public class AppInformation
    {
        public string AppName { get; set; }

        public string PromoTag { get; set; }

        public string VersionString { get; set; }

        public bool DebugMode { get; set; }

        public Purpose Purpose { get; set; }

        public AppFeatures Features { get; } = new AppFeatures();
    }
}

namespace AbCommons.Factories
{
    public static class AppInformationFactory
    {
        public static AppInformation Create(SettingsPropertyCollection properties, object options)
        {
            string Get(string name) => properties[name]?.DefaultValue as string;

            return new AppInformation
            {
                AppName = Get("AppName"),
                PromoTag = Get("PromoTag"),
                VersionString = Get("Version")
            };
        }
    }
}
