/*
 * Mirrors a TreeView's read-only SelectedItem into a bindable dependency property, updating it on
 * every SelectedItemChanged from attach until detach. Data flows only out of the tree: writing
 * SelectedItem doesn't change the tree's selection.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace SOLVONEX.UI.Controls
{
    public class TreeViewSelectedItemBinding : Behavior<TreeView>
    {
        #region dependency properties

        /// <summary>
        /// Identifies the SelectedItem dependency property.
        /// </summary>
        /// <value>
        /// The identifier for the SelectedItem dependency property.
        /// </value>
        /// <remarks>
        /// Bind TreeView selecteditem property with MVVM.
        /// 
        /// http://www.codeproject.com/Articles/36271/A-TreeView-SelectedItem-Binding-Behavior
        /// </remarks>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(TreeViewSelectedItemBinding), new PropertyMetadata(null));
        #endregion

        #region CLR wrappers

        /// <summary>
        /// Registered without BindsTwoWayByDefault, so a binding meant to carry the selection to a
        /// view model must set Mode to TwoWay or OneWayToSource.
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        #endregion

        protected virtual void AssociatedObject_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // SetCurrentValue updates the value while keeping any binding on the property in
            // place.
            SetCurrentValue(SelectedItemProperty, e.NewValue);
        }

        protected override void OnAttached()
        {
            AssociatedObject.SelectedItemChanged += AssociatedObject_SelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SelectedItemChanged -= AssociatedObject_SelectedItemChanged;
        }
    }
}
