/*
 * Keeps a DataGrid cell in edit mode while a Popup inside its editor is open. On CellEditEnding
 * the editing element's visual tree is searched for a Popup, and the end of the edit is cancelled
 * if that popup is showing.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace SOLVONEX.UI.Controls
{
    public class DataGridCancelCellEditEndingWhenPopupIsOpen : Behavior<DataGrid>
    {
        private static void AssociatedObject_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.Column != null)
            {
                var popup = GetVisualChild<Popup>(e.EditingElement);
                if (popup != null)
                {
                    // A closed popup, or no popup at all, lets the edit end normally.
                    if (popup.IsOpen == true)
                        e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Searches depth first: each child is tested before its own descendants, and the first
        /// match in that order is returned. A null or childless element yields null.
        /// </summary>
        private static T GetVisualChild<T>(DependencyObject visual) where T : DependencyObject
        {
            if (visual == null)
                return null;

            int count = VisualTreeHelper.GetChildrenCount(visual);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(visual, i);
                var visualChild = child as T ?? GetVisualChild<T>(child);
                if (visualChild != null)
                    return visualChild;
            }

            return null;
        }

        protected override void OnAttached()
        {
            AssociatedObject.CellEditEnding += AssociatedObject_CellEditEnding;
        }
    }
}
