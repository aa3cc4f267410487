using Microsoft.Xaml.Behaviors;
using Microsoft.Xaml.Behaviors.Core;
using System.Windows;

namespace SOLVONEX.UI.Controls
{
    /// <remarks>
    /// From http://stackoverflow.com/questions/2880981/is-there-a-trigger-for-wpf-that-is-triggered-once-controls-content-is-loaded
    /// Why DataTrigger - because EventTrigger doesn't easily support the various property and style updates I required.
    /// </remarks>
    public class LoadedDataTrigger : Microsoft.Xaml.Behaviors.Core.DataTrigger
    {
        #region Overriden Member Functions
        /// <summary>
        /// Subscribes only when attached to a FrameworkElement. Other targets never get the
        /// load-time evaluation.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject is FrameworkElement fe)
                fe.Loaded += this.fe_Loaded;
        }

        #endregion


        #region Private Implementation

        /// <summary>
        /// Unsubscribes first so the evaluation runs on the first Loaded only, not when the element
        /// is loaded again.
        /// </summary>
        void fe_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as FrameworkElement).Loaded -= this.fe_Loaded;

            EvaluateBindingChange(null); // Easy way to "re-evaluate" DataTrigger and execute applicable Conditions
        }

        #endregion

    }
}
