/*
 * Maps a bool to Visibility: true shows the element, while false or null hides it but keeps its
 * layout space. Converting back gives true only for Visible, so Collapsed also reads as false.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SOLVONEX.UI.Controls
{
    public class BoolToHiddenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
         => ((bool?)value).GetValueOrDefault() ? Visibility.Visible : Visibility.Hidden;

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
         => (Visibility?)value == Visibility.Visible;
    }
}
