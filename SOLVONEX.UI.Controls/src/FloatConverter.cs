/*
 * Converts between a float and its text for bindings by handing both directions to the
 * PrimitiveConversions helpers; culture and parameter play no part.
 */
using System;
using System.Windows.Data;

namespace SOLVONEX.UI.Controls
{
    public class FloatConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a float, null included, is passed on as null.
            return SharedLibrary.Helper.PrimitiveConversions.GetStringFromFloat(value as float?);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return SharedLibrary.Helper.PrimitiveConversions.GetFloatFromString(value as string);
        }
    }
}
