/*
 * Behavior that gives keyboard focus to its element when the element raises Loaded. Focusable is
 * checked only once, when the behavior attaches, so an element that is not focusable then is never
 * hooked. Detaching removes the handler.
 */
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace SOLVONEX.UI.Controls
{
    /// <summary>
    /// 控件加载完成之后自动聚焦
    /// </summary>
    public class AutoFocusAfterLoaded : Behavior<FrameworkElement>
    {
        #region Methods

        protected override void OnAttached()
        {
            if (AssociatedObject.Focusable)
            {
                AssociatedObject.Loaded += AssociatedObject_Loaded;
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            AssociatedObject.Focus();
        }
        #endregion Methods
    }
}
