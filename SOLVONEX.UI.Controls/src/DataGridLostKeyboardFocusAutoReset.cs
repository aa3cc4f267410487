/*
 * Discards unfinished work when keyboard focus leaves a DataGrid. The row is committed and edit
 * mode is cancelled. Any pending add or edit on the collection view is dropped, and the cell
 * selection is cleared.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SOLVONEX.UI.Controls
{
    public class DataGridLostKeyboardFocusAutoReset : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            AssociatedObject.IsKeyboardFocusWithinChanged += AssociatedObject_IsKeyboardFocusWithinChanged;
        }

        private void AssociatedObject_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AssociatedObject != null && ((bool)e.NewValue) == false)
            {
                try
                {
                    // CommitEdit with true commits the row and leaves edit mode; CancelEdit then
                    // ends anything still open.
                    AssociatedObject.CommitEdit(DataGridEditingUnit.Row, true);
                    AssociatedObject.CancelEdit();

                    // The default view must be a non-null ListCollectionView. Otherwise this line
                    // or the next throws, the catch ends the handler, and the selection is not
                    // cleared.
                    var collectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(AssociatedObject.ItemsSource);

                    if (collectionView.IsAddingNew)
                    {
                        collectionView.CancelNew();
                    }
                    else if (collectionView.IsEditingItem)
                    {
                        collectionView.CancelEdit();
                    }

                    if (AssociatedObject.SelectedCells != null && AssociatedObject.SelectedCells.Count > 0)
                    {
                        AssociatedObject.SelectedCells.Clear();
                    }
                }
                catch
                { }
            }
        }
    }
}
