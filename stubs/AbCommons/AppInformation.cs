// Stand-in for the AbCommons library: program information read from the application settings.
using System.Configuration;
using System.Globalization;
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

        public string Title { get; set; }

        public string CompanyName { get; set; }

        public int Year { get; set; }

        public string PromoTag { get; set; }

        public string VersionString { get; set; }

        public int AppId { get; set; }

        public double Price { get; set; }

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

            int.TryParse(Get("Year"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var year);
            int.TryParse(Get("AppId"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var appId);
            double.TryParse(Get("Price"), NumberStyles.Float, CultureInfo.InvariantCulture, out var price);

            return new AppInformation
            {
                AppName = Get("AppName"),
                Title = Get("Title"),
                CompanyName = Get("CompanyName"),
                Year = year,
                PromoTag = Get("PromoTag"),
                VersionString = Get("Version"),
                AppId = appId,
                Price = price
            };
        }
    }
}
