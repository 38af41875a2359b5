using AbDefault;

using RouterGuard.Model.Enums;

using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace RouterGuard.View.Converters {
    /// <summary>
    /// Value Converter to convert an enum (<see cref="LogType"/>, <see cref="DeviceConnectionType"/> or <see cref="ColorScheme"/>) to its value in the respective language - returns the enum value itself if the translation fails
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class EnumToTranslationConverter : IValueConverter {
        /// <returns>Value of enum in its language, empty if parameter is not a known enum name</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Without a value or an enum name in the parameter there is nothing to translate, so
            // the result is empty.
            if (value is null || parameter is null) {
                return "";
            }
            string enumTypeName = parameter.ToString();
            // Check if Log Type value is passed
            if (enumTypeName.Equals("LogType")) {
                // The cast throws if the value is not a LogType, and that happens outside the try
                // block.
                LogType logType = (LogType)value;
                try {
                    // The enum name forms the translation key, so renaming an enum member requires
                    // a matching language entry.
                    return AbstractApplication.Language.GetTranslation(string.Format("RouterGuard.LogType.{0}.Name", logType));
                } catch (Exception) {
                    // Returns the enum itself, which WPF displays through ToString, as the
                    // fallback text.
                    return logType;
                }
            } else if (enumTypeName.Equals("DeviceConnectionType")) {
                // The cast happens outside the try block, so a wrong value type is not caught
                // here.
                DeviceConnectionType deviceConnectionType = (DeviceConnectionType)value;
                try {
                    return AbstractApplication.Language.GetTranslation(string.Format("RouterGuard.DeviceConnectionType.{0}", deviceConnectionType));
                } catch (Exception) {
                    return deviceConnectionType;
                }
            } else if (enumTypeName.Equals("ColorScheme")) {
                // The key pattern has no .Name suffix here, unlike the LogType key.
                ColorScheme colorScheme = (ColorScheme)value;
                try {
                    return AbstractApplication.Language.GetTranslation(string.Format("RouterGuard.ColorScheme.{0}", colorScheme));
                } catch (Exception) {
                    return colorScheme;
                }
            }

            // Any parameter other than these three names gives an empty string.
            return "";
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
