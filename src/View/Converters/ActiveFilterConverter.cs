using AbDefault;

using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace RouterGuard.View.Converters {
    /// <summary>
    /// Value Converter for activie filters
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class ActiveFilterConverter : IValueConverter {
        /// <summary>
        /// Value Converter to get the current markup text - preffixed with "RouterGuard.Filter." for the amount of filters that are currently active
        /// </summary>
        /// <param name="value">Not used</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>Text Markup key as string</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // With no value, the no-filter text is used and formatted with 0.
            string markUp = "RouterGuard.Filter.NoFilterActive";
            int activeFilterCount = 0;
            if (value != null) {
                // The unboxing cast throws if the bound value is anything other than a boxed int.
                activeFilterCount = (int)value;
                if (activeFilterCount > 0) {
                    // Exactly 1 selects the singular text; any larger count selects the plural key
                    // as it is spelled here.
                    markUp = activeFilterCount > 1 ? "RouterGuard.Filter.MulitpleFilterActive" : "RouterGuard.Filter.OneFilterActive";
                }
            }
            // The translation may contain {0}, which receives the count; a malformed placeholder
            // makes string.Format throw.
            return string.Format(AbstractApplication.Language.GetTranslation(markUp), activeFilterCount);
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            // The active filter text is display only, so it is never converted back.
            throw new NotImplementedException();
        }
    }
}
