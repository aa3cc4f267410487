/*
 * Lets Backspace or Delete clear a DatePicker through a bound command. A PreviewKeyDown handler,
 * added on attach and removed on detach, runs ClearCommand with ClearCommandParameter when
 * CanExecute allows it. Both are dependency properties, so XAML can bind them.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SOLVONEX.UI.Controls
{
    public class DatePickerClearOnBackspaceOrDeleteKey : Behavior<DatePicker>
    {
        public static readonly DependencyProperty ClearCommandParameterProperty = DependencyProperty.Register("ClearCommandParameter", typeof(object), typeof(DatePickerClearOnBackspaceOrDeleteKey), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static readonly DependencyProperty ClearCommandProperty = DependencyProperty.Register("ClearCommand", typeof(ICommand), typeof(DatePickerClearOnBackspaceOrDeleteKey), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public ICommand ClearCommand
        {
            get
            {
                return (ICommand)GetValue(ClearCommandProperty);
            }
            set
            {
                SetValue(ClearCommandProperty, value);
            }
        }

        public object ClearCommandParameter
        {
            get
            {
                return GetValue(ClearCommandParameterProperty);
            }
            set
            {
                SetValue(ClearCommandParameterProperty, value);
            }
        }

        protected override void OnAttached()
        {
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Unlike the ComboBox variant, there is no editable check; any enabled picker reacts,
            // whichever of its parts has focus.
            if (AssociatedObject.IsEnabled == true)
            {
                if (e.Key == Key.Back || e.Key == Key.Delete)
                {
                    if (ClearCommand != null && ClearCommand.CanExecute(ClearCommandParameter))
                    {
                        ClearCommand.Execute(ClearCommandParameter);
                    }
                    // The key is consumed here whenever the picker is enabled, so Backspace and
                    // Delete never edit the picker's typed text, even when the command is missing
                    // or refuses.
                    e.Handled = true;
                }
            }
        }
    }
}
