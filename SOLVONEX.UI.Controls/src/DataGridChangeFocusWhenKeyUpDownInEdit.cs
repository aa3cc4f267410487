/*
 * Moves editing between cells with the arrow keys and Tab while a DataGrid cell is being edited.
 * Each time a cell is prepared for edit, its row and column are stored and a PreviewKeyDown
 * handler is added to the editing control. That handler works out the neighbouring cell, wrapping
 * across columns or rows at the edges. EditTargetCell then selects that cell and starts editing
 * it.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SOLVONEX.UI.Controls
{
    public class DataGridChangeFocusWhenKeyUpDownInEdit : Behavior<DataGrid>
    {
        /// <summary>
        /// Set by PreparingCellForEdit and read by the key handler; both must be non-null before
        /// any move is computed.
        /// </summary>
        public DataGridColumn CurrentEditColumn { get; set; }
        public DataGridRow CurrentEditRow { get; set; }

        protected override void OnAttached()
        {
            AssociatedObject.PreparingCellForEdit += AssociatedObject_PreparingCellForEdit;
        }

        private void AssociatedObject_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            try
            {
                var element = e.EditingElement as FrameworkElement;
                CurrentEditRow = e.Row;
                CurrentEditColumn = e.Column;

                // Removing the handler before adding it keeps a single subscription when the same
                // control is prepared for edit again.
                if (element is Control control)
                {
                    control.PreviewKeyDown -= Control_KeyPressed;
                    control.PreviewKeyDown += Control_KeyPressed;
                }
            }
            catch
            {

            }
        }

        private void Control_KeyPressed(object sender, KeyEventArgs e)
        {
            try
            {
                var key = e.Key;

                // Tab acts as Right and Shift+Tab as Left, so Tab follows the same wrapping rules
                // as the arrow keys.
                if (key == Key.Tab)
                    key = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) ? Key.Left : Key.Right;

                if (key == Key.Up || key == Key.Down)
                {
                    if (CurrentEditColumn != null && CurrentEditRow != null)
                    {
                        var sourceRowIndex = CurrentEditRow.GetIndex();
                        var sourceColIndex = CurrentEditColumn.DisplayIndex;
                        var targetRowIndex = sourceRowIndex;
                        var targetColIndex = sourceColIndex;

                        if (key == Key.Up)
                        {
                            // Up at the top row wraps to the last row of the previous column.
                            // Example: with 3 items, editing row 0 in column 2 targets row 2 in
                            // column 1. At row 0 of column 0 nothing moves and the key is not
                            // handled.
                            if (sourceRowIndex > 0)
                                targetRowIndex--;
                            else if (sourceColIndex > 0)
                            {
                                targetRowIndex = AssociatedObject.Items.Count - 1;
                                targetColIndex--;
                            }
                        }
                        else if (key == Key.Down)
                        {
                            // Down at the last row wraps to row 0 of the next column; at the last
                            // row of the last column nothing moves.
                            if (sourceRowIndex < AssociatedObject.Items.Count - 1)
                                targetRowIndex++;
                            else if (sourceColIndex < AssociatedObject.Columns.Count - 1)
                            {
                                targetRowIndex = 0;
                                targetColIndex++;
                            }
                        }

                        if (targetColIndex != sourceColIndex || targetRowIndex != sourceRowIndex)
                        {
                            EditTargetCell(targetRowIndex, targetColIndex);
                            e.Handled = true;
                        }
                    }
                }
                else if (key == Key.Left || key == Key.Right)
                {
                    if (CurrentEditColumn != null && CurrentEditRow != null)
                    {
                        var sourceRowIndex = CurrentEditRow.GetIndex();
                        var sourceColIndex = CurrentEditColumn.DisplayIndex;
                        var targetRowIndex = sourceRowIndex;
                        var targetColIndex = sourceColIndex;

                        if (key == Key.Left)
                        {
                            // Left at column 0 wraps to the last column of the previous row.
                            // Example: with 4 columns, row 3 column 0 goes to row 2 column 3.
                            if (sourceColIndex > 0)
                                targetColIndex--;
                            else if (sourceRowIndex > 0)
                            {
                                targetColIndex = AssociatedObject.Columns.Count - 1;
                                targetRowIndex--;
                            }

                            // Left is marked handled even when no move happens, so at the first
                            // cell the key never reaches the editor. Right is handled only when it
                            // moves.
                            e.Handled = true;
                        }
                        else if (key == Key.Right)
                        {
                            // Right at the last column wraps to column 0 of the next row.
                            if (sourceColIndex < AssociatedObject.Columns.Count - 1)
                                targetColIndex++;
                            else if (sourceRowIndex < AssociatedObject.Items.Count - 1)
                            {
                                targetColIndex = 0;
                                targetRowIndex++;
                            }
                        }

                        if (targetColIndex != sourceColIndex || targetRowIndex != sourceRowIndex)
                        {
                            e.Handled = true;
                            EditTargetCell(targetRowIndex, targetColIndex);
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Replaces the selection with the single target cell, makes it current and begins editing
        /// it. An index outside Items or the columns throws, and the exception is swallowed, so the
        /// key press does nothing further.
        /// </summary>
        private void EditTargetCell(int targetRow, int targetColumn)
        {
            try
            {
                AssociatedObject.SelectedCells.Clear();
                var targetCell = new DataGridCellInfo(AssociatedObject.Items[targetRow], AssociatedObject.ColumnFromDisplayIndex(targetColumn));
                AssociatedObject.SelectedCells.Add(targetCell);
                AssociatedObject.CurrentCell = targetCell;
                AssociatedObject.BeginEdit();
            }
            catch
            { }
        }
    }
}
