/*
 * Converts a bool to a Visibility for WPF bindings and back. True shows the element and false
 * collapses it, and a parameter of "invert" in any letter case swaps the two.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SOLVONEX.UI.Controls
{
    public class BoolToCollapsedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string par = (parameter as string)?.ToLower();
            // Null counts as false. The value must otherwise be a bool, because the cast unboxes
            // it. Example: true with "Invert" gives Collapsed.
            return ((bool?)value).GetValueOrDefault() ? par == "invert" ? Visibility.Collapsed : Visibility.Visible : (object)(par != "invert" ? Visibility.Collapsed : Visibility.Visible);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string par = (parameter as string)?.ToLower();
            // Hidden matches neither target, so it converts back to false in both modes.
            return (Visibility?)value == (par != "invert" ? Visibility.Visible : Visibility.Collapsed);
        }
    }
}
