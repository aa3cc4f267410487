/*
 * Negates a bool in both binding directions. A null or non-bool value counts as false and so comes
 * out as true.
 */
using System;
using System.Windows.Data;

namespace SOLVONEX.UI.Controls
{
    public class InvertBooleanConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value as bool?).GetValueOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value as bool?).GetValueOrDefault();
        }
    }
}
