using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace RouterGuard.View.Converters {
    /// <summary>
    /// Value Converter for Dictionary to check if a key is present
    /// </summary>
    [ValueConversion(typeof(Dictionary<string, string>), typeof(bool))]
    public class DictionaryContainsKeyConverter : IValueConverter {
        /// <summary>
        /// Value Converter to check if a given parameter is present in a given dictionary
        /// </summary>
        /// <param name="value">Dictionary that should be checked - <see cref="Dictionary{string, string}"/></param>
        /// <param name="targetType">Target type - not used</param>
        /// <param name="parameter">Key to check - string</param>
        /// <param name="culture">Culture to use</param>
        /// <returns>True if key is in dictionary, otherwise false</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A missing dictionary or key reads as "not present" instead of failing the binding.
            if (value is null || parameter is null) {
                return false;
            }
            // Only an exact Dictionary<string, string> matches; other dictionary types and blank
            // keys give false.
            return value is Dictionary<string, string> dictionary && parameter is string key && !string.IsNullOrWhiteSpace(key) && dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // This converter is used one way only, so converting back is never called.
            throw new NotImplementedException();
        }
    }
}
