/*
 * Lets Backspace or Delete clear a ComboBox through a bound command. OnAttached adds one
 * PreviewKeyDown handler and OnDetaching removes it. The handler runs ClearCommand with
 * ClearCommandParameter when CanExecute allows it. Both values are dependency properties, so XAML
 * can bind them.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SOLVONEX.UI.Controls
{
    public class ComboBoxClearOnBackspaceOrDeleteKey : Behavior<ComboBox>
    {
        public static readonly DependencyProperty ClearCommandParameterProperty = DependencyProperty.Register("ClearCommandParameter", typeof(object), typeof(ComboBoxClearOnBackspaceOrDeleteKey), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static readonly DependencyProperty ClearCommandProperty = DependencyProperty.Register("ClearCommand", typeof(ICommand), typeof(ComboBoxClearOnBackspaceOrDeleteKey), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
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
            // Editable combo boxes are left alone, so Backspace and Delete still edit their text.
            // A disabled box is ignored as well.
            if (AssociatedObject.IsEditable == false && AssociatedObject.IsEnabled == true)
            {
                if (e.Key == Key.Back || e.Key == Key.Delete)
                {
                    if (ClearCommand != null && ClearCommand.CanExecute(ClearCommandParameter))
                    {
                        ClearCommand.Execute(ClearCommandParameter);
                    }
                    // The key is consumed whenever it matches here, even when ClearCommand is null
                    // or CanExecute returns false, so the ComboBox itself never receives it.
                    e.Handled = true;
                }
            }
        }
    }
}
