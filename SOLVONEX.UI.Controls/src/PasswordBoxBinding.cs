/*
 * Exposes a PasswordBox's text as the bindable string BindablePassword, which binds two-way by
 * default, and keeps the two in step. Typing raises PasswordChanged, which copies the text into
 * the property. A new value from the binding goes into the box, and the equality check there stops
 * the round trip from writing the same text back.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace SOLVONEX.UI.Controls
{
    public class PasswordBoxBinding : Behavior<PasswordBox>
    {
        public static readonly DependencyProperty BindablePasswordProperty = DependencyProperty.Register(
            "BindablePassword",
            typeof(string),
            typeof(PasswordBoxBinding),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBindablePasswordPropertyChanged));

        public string BindablePassword
        {
            get
            {
                return (string)GetValue(BindablePasswordProperty);
            }

            set
            {
                SetValue(BindablePasswordProperty, value);
            }
        }

        protected virtual void OnAssociatedObject_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // SetCurrentValue changes the value without replacing a binding on the property, so
            // typed text still flows to the source.
            SetCurrentValue(BindablePasswordProperty, AssociatedObject.Password);
        }

        protected override void OnAttached()
        {
            AssociatedObject.PasswordChanged += OnAssociatedObject_PasswordChanged;
        }

        protected virtual void OnBindablePasswordPropertyChanged(string oldValue, string newValue)
        {
            if (AssociatedObject.Password != newValue)
            {
                AssociatedObject.Password = newValue;

                // When the source sets the value to null and the box lacks focus, both logical and
                // keyboard focus move to the box.
                if (!AssociatedObject.IsFocused && newValue == null)
                {
                    AssociatedObject.Focus();
                    System.Windows.Input.Keyboard.Focus(AssociatedObject);
                }
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PasswordChanged -= OnAssociatedObject_PasswordChanged;
        }

        private static void OnBindablePasswordPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as PasswordBoxBinding).OnBindablePasswordPropertyChanged((string)args.OldValue, (string)args.NewValue);
        }
    }
}
