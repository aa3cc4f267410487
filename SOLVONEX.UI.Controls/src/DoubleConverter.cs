/*
 * Binds a double to text through the shared PrimitiveConversions helpers, which decide formatting
 * and parsing; the culture and parameter arguments are not used.
 */
using System;
using System.Windows.Data;

namespace SOLVONEX.UI.Controls
{
    public class DoubleConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a double, including null, reaches the helper as null.
            return SharedLibrary.Helper.PrimitiveConversions.GetStringFromDouble(value as double?);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return SharedLibrary.Helper.PrimitiveConversions.GetDoubleFromString(value as string);
        }
    }
}
