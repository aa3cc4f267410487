/*
 * Replaces the placeholder text that a DatePicker shows when it is empty. The Watermark string is
 * pushed into the picker's inner DatePickerTextBox by reflection. This happens on load, after the
 * date is cleared, and when focus leaves an empty picker.
 */
using Microsoft.Xaml.Behaviors;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SOLVONEX.UI.Controls
{
    public class DatePickerCustomWatermark : Behavior<DatePicker>
    {
        /// <summary>
        /// Defaults to an empty string, which SetWatermark ignores, so the built-in placeholder
        /// stays.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(DatePickerCustomWatermark), new FrameworkPropertyMetadata((object)string.Empty));
        public string Watermark
        {
            get
            {
                return (string)GetValue(WatermarkProperty);
            }
            set
            {
                SetValue(WatermarkProperty, value);
            }
        }

        public static void OnWatermarkChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is DatePickerCustomWatermark pickerWk)
            {
                pickerWk.SetWatermark();
            }
        }

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.SelectedDateChanged += AssociatedObject_SelectedDateChanged;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            SetWatermark();
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            // Only an empty picker shows a watermark, so a picker with a date needs no update.
            if (AssociatedObject.SelectedDate == null)
            {
                SetWatermark();
            }
        }

        private void AssociatedObject_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AssociatedObject.SelectedDate == null)
            {
                SetWatermark();
            }
        }

        private void SetWatermark()
        {
            if (!string.IsNullOrWhiteSpace(Watermark))
            {
                // Reads the non-public _textBox field and then the non-public Watermark property
                // by name. If either is not found, or the text box has not been created yet,
                // nothing is set. GetType returns the runtime type, so on a subclass of DatePicker
                // the base class's private field is not found.
                var fieldInfo = AssociatedObject.GetType().GetField("_textBox", BindingFlags.Instance | BindingFlags.NonPublic);
                if (fieldInfo != null)
                {
                    var datePickerTextBox = (DatePickerTextBox)fieldInfo.GetValue(AssociatedObject);
                    if (datePickerTextBox != null)
                    {
                        var propertyInfo = datePickerTextBox.GetType().GetProperty("Watermark", BindingFlags.Instance | BindingFlags.NonPublic);
                        if (propertyInfo != null)
                        {
                            propertyInfo.SetValue(datePickerTextBox, Watermark, null);
                        }
                    }
                }
            }
        }
    }
}
