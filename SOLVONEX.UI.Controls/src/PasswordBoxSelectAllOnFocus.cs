/*
 * Makes a PasswordBox select all its content whenever it gains keyboard focus or is
 * double-clicked. A mouse press on an unfocused box only focuses it and is marked handled, so the
 * press doesn't place the caret and undo the selection the focus handler just made.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace SOLVONEX.UI.Controls
{
    public class PasswordBoxSelectAllOnFocus : Behavior<PasswordBox>
    {
        protected override void OnAttached()
        {
            AssociatedObject.PreviewMouseDown += SelectivelyIgnoreMouseButton;
            AssociatedObject.GotKeyboardFocus += AssociatedObject_GotKeyboardFocus;
            AssociatedObject.MouseDoubleClick += AssociatedObject_MouseDoubleClick;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseDown -= SelectivelyIgnoreMouseButton;
            AssociatedObject.GotKeyboardFocus -= AssociatedObject_GotKeyboardFocus;
            AssociatedObject.MouseDoubleClick -= AssociatedObject_MouseDoubleClick;
        }

        private void AssociatedObject_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            AssociatedObject.SelectAll();
        }

        private void AssociatedObject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AssociatedObject.SelectAll();
        }

        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the element actually hit to the enclosing PasswordBox. If the hit
            // source isn't a UIElement or no PasswordBox is found, the press passes through
            // untouched. Once the box has focus, presses are left alone so the user can place the
            // caret.
            DependencyObject parent = (e.OriginalSource as UIElement);

            while (parent != null && !(parent is PasswordBox))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (parent != null)
            {
                var passwordBox = (PasswordBox)parent;
                if (!passwordBox.IsKeyboardFocusWithin)
                {
                    passwordBox.Focus();
                    e.Handled = true;
                }
            }
        }
    }
}
