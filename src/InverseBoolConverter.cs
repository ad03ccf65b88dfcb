/*
 * Negates a boxed boolean in both directions, so a binding can show the opposite of a bool
 * property and write it back inverted; a null or non-bool value throws on the cast.
 */
using System;
using System.Windows.Data;

namespace AutoCAD_Scripter {
    [ValueConversion(typeof(bool), typeof(bool))]
    class InverseBoolConverter : System.Windows.Data.IValueConverter {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture) {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture) {
            return !(bool)value;
        }
    }
}
