/*
 * Changes what Enter does on the last row of a DataGrid. Instead of the default move, the current
 * cell jumps to the next column, at the row given by JumpToIndex. PreviewKeyDown is hooked on
 * attach and unhooked on detach.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SOLVONEX.UI.Controls
{
    public class DataGridJumpToNextColumnAfterLastRowEdit : Behavior<DataGrid>
    {
        /// <summary>
        /// Index into the grid's Items of the row to jump to; it defaults to 0, the first row.
        /// </summary>
        public static readonly DependencyProperty JumpToIndexProperty = DependencyProperty.Register("JumpToIndex", typeof(int), typeof(DataGridJumpToNextColumnAfterLastRowEdit), new FrameworkPropertyMetadata(0));
        public int JumpToIndex
        {
            get
            {
                return (int)GetValue(JumpToIndexProperty);
            }
            set
            {
                SetValue(JumpToIndexProperty, value);
            }
        }

        protected override void OnAttached()
        {
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Enter)
                {
                    var currentCell = AssociatedObject.CurrentCell;

                    if (currentCell.IsValid)
                    {
                        var rowIndex = AssociatedObject.Items.IndexOf(currentCell.Item);
                        var destColumnIndex = currentCell.Column.DisplayIndex + 1;

                        // Applies only when a column exists to the right and the current item is
                        // the last one. Example: with 5 items and 3 columns, Enter at row 4 column
                        // 1 targets Items[JumpToIndex] in column 2. Enter in column 2 changes
                        // nothing.
                        if (destColumnIndex < AssociatedObject.Columns.Count && rowIndex == AssociatedObject.Items.Count - 1)
                        {
                            // A JumpToIndex outside Items throws here; the catch then leaves
                            // e.Handled false, so Enter behaves as usual.
                            var destItem = AssociatedObject.Items[JumpToIndex];
                            var destColumn = AssociatedObject.ColumnFromDisplayIndex(destColumnIndex);

                            // Only the current cell is dropped from the selection, so any other
                            // selected cells stay selected. The new cell is added and made
                            // current, but editing is not started.
                            AssociatedObject.SelectedCells.Remove(currentCell);
                            var targetCell = new DataGridCellInfo(destItem, destColumn);
                            AssociatedObject.SelectedCells.Add(targetCell);
                            AssociatedObject.CurrentCell = targetCell;
                            e.Handled = true;
                        }
                    }
                }
            }
            catch
            { }
        }
    }
}
