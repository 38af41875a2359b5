using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RouterGuard.View.Converters {
    /// <summary>
    /// Shows a hosted view only while the bound SelectedView equals its name (the ConverterParameter).
    /// </summary>
    [ValueConversion(typeof(string), typeof(Visibility))]
    public class ViewNameToVisibilityConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return Equals(value, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
