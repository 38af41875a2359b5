using RouterGuard.Model.Enums;
using RouterGuard.View.Controls.Icons;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace RouterGuard.View.Converters {

    /// <summary>
    /// Value Converter to convert an enum <see cref="DeviceConnectionType"/> to its icon
    /// </summary>
    [ValueConversion(typeof(DeviceConnectionType), typeof(UserControl))]
    public class DeviceConnectionTypeToIconConverter : IMultiValueConverter {
        /// <summary>
        /// Value Converter to convert an enum <see cref="DeviceConnectionType"/> to its corresponding icon.
        /// If online status is passed, it's used to determine the icon brush style
        /// </summary>
        /// <param name="values">Value should be of type <see cref="DeviceConnectionType"/>, an optional second value can be passed with a boolean if device is online</param>
        /// <param name="targetType">Target type - not used</param>
        /// <param name="parameter">Parameter - not used</param>
        /// <param name="culture">Culture - not used</param>
        /// <returns>User Control with the corresponding icon</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // A null values array throws here; an empty array returns no icon.
            if (values.Length < 1) {
                return null;
            }

            // UnsetValue or any non-enum value while the binding is loading gives no icon.
            if (!(values[0] is DeviceConnectionType type)) {
                return null;
            }

            // White is used when no online state is passed.
            var foreground = Brushes.White;
            if (values.Length == 2 && values[1] is bool isOnline) {
                var brushKey = isOnline ? "DashbboardView.Wifi.Active" : "DashbboardView.Wifi.Inactive";
                // A missing resource makes the as cast give null, so the icon gets no foreground
                // brush.
                foreground = Application.Current.TryFindResource(brushKey) as SolidColorBrush;
            }

            switch (type) {
                // The text overlays the band label on the Wi-Fi icon.
                case DeviceConnectionType.Wifi24:
                    return new WifiIcon {
                        Text = "2.4",
                        Foreground = foreground
                    };
                case DeviceConnectionType.Wifi5:
                    return new WifiIcon {
                        Text = "5",
                        Foreground = foreground
                    };
                case DeviceConnectionType.GuestWifi:
                    return new WifiIcon {
                        Text = "G",
                        Foreground = foreground
                    };
                // Unknown Wi-Fi shows the icon without a band label.
                case DeviceConnectionType.UnknownWifi:
                    return new WifiIcon {
                        Foreground = foreground
                    };
                case DeviceConnectionType.Cable:
                    return new LanIcon {
                        Foreground = foreground,
                    };
                // Any other connection type, including new enum members, shows no icon.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            // Icons are display only, so converting back is never called.
            throw new NotImplementedException();
        }
    }
}
