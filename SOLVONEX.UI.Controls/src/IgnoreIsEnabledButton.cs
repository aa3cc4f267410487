/*
 * A Button whose IsEnabled coercion returns the value it was given, so the property stays as set
 * instead of being forced to false, for example under a disabled parent.
 */
using System.Windows;
using System.Windows.Controls;

namespace SOLVONEX.UI.Controls
{
    public class IgnoreIsEnabledButton : Button
    {
        static IgnoreIsEnabledButton()
        {
            IsEnabledProperty.OverrideMetadata(typeof(IgnoreIsEnabledButton), new FrameworkPropertyMetadata(true, null, _CoerceIsEnabled));
        }

        static object _CoerceIsEnabled(DependencyObject source, object value)
        {
            return value;
        }
    }
}
