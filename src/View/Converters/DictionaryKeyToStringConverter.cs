using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace RouterGuard.View.Converters {
    /// <summary>
    /// Value Converter for DictionaryKey to String
    /// </summary>
    [ValueConversion(typeof(Dictionary<string, string>), typeof(bool))]
    public class DictionaryKeyToStringConverter : IValueConverter {
        /// <summary>
        /// Value Converter to convert a Dictionary with string keys to its value
        /// </summary>
        /// <param name="value">Dictionary that should be checked - of type <see cref="Dictionary{string, string}"/></param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Key to check - string</param>
        /// <param name="culture">Not used</param>
        /// <returns>Value of key in dictionary, nothing if string is not present</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A missing dictionary or key shows an empty string instead of failing the binding.
            if (value is null || parameter is null) {
                return "";
            }
            // Only an exact Dictionary<string, string> and a non-blank key that is present return
            // a value; everything else returns "".
            return value is Dictionary<string, string> dictionary
                && parameter is string key
                && !string.IsNullOrWhiteSpace(key)
                && dictionary.ContainsKey(key)
                    ? dictionary[key]
                    : "";
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // The converter is used for display only, so converting back is never called.
            throw new NotImplementedException();
        }
    }
}
