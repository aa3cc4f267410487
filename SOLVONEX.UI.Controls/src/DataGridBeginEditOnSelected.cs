/*
 * Puts the DataGrid into edit mode as soon as a single editable cell becomes selected, committing
 * any pending row edit first; SelectedCellsChanged is hooked on attach.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows.Controls;

namespace SOLVONEX.UI.Controls
{
    public class DataGridBeginEditOnSelected : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            AssociatedObject.SelectedCellsChanged += AssociatedObject_SelectedCellsChanged;
        }

        private void AssociatedObject_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                var grid = AssociatedObject;
                // Count must be exactly 1, so a selection of several cells never starts editing.
                // CommitEdit with false commits the row but stays in edit mode, then BeginEdit
                // opens the current cell. Any exception is swallowed.
                if (grid != null && grid.SelectedCells != null && grid.SelectedCells.Count == 1)
                {
                    if (grid.SelectedCells[0].Column != null)
                    {
                        if (grid.SelectedCells[0].Column.IsReadOnly == false)
                        {
                            grid.CommitEdit(DataGridEditingUnit.Row, false);
                            grid.BeginEdit();
                        }
                    }
                }
            }
            catch
            { }
        }
    }
}
