/*
 * Binds an int to text through the shared PrimitiveConversions helpers, which decide formatting
 * and parsing; culture and parameter are ignored.
 */
using System;
using System.Windows.Data;

namespace SOLVONEX.UI.Controls
{
    public class IntegerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not an int, null included, reaches the helper as null.
            return SharedLibrary.Helper.PrimitiveConversions.GetStringFromInt(value as int?);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return SharedLibrary.Helper.PrimitiveConversions.GetIntFromString(value as string);
        }
    }
}
