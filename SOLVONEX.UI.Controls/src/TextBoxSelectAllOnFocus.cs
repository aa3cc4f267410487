/*
 * Makes any TextBoxBase, such as a TextBox or RichTextBox, select all its text when it gains
 * keyboard focus or is double-clicked. A mouse press on an unfocused box is taken over: it focuses
 * the box and is marked handled, so the click can't collapse the fresh selection into a caret.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace SOLVONEX.UI.Controls
{
    public class TextBoxSelectAllOnFocus : Behavior<TextBoxBase>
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

        void AssociatedObject_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            AssociatedObject.SelectAll();
        }

        void AssociatedObject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AssociatedObject.SelectAll();
        }

        void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Climbs the visual tree from the element hit to the enclosing TextBoxBase. A hit
            // source that isn't a UIElement, or a press outside any text box, goes through
            // unchanged, as do presses once the box already has focus.
            DependencyObject parent = (e.OriginalSource as UIElement);

            while (parent != null && !(parent is TextBoxBase))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (parent != null)
            {
                var textBoxBase = (TextBoxBase)parent;
                if (!textBoxBase.IsKeyboardFocusWithin)
                {
                    textBoxBase.Focus();
                    e.Handled = true;
                }
            }
        }
    }
}
