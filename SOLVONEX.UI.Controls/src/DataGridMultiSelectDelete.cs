/*
 * Clears the content of the selected DataGrid cells when Delete or Backspace is pressed, through a
 * bound command. The PreviewKeyDown handler skips keys that come from a popup, or from a cell
 * being edited outside the combo box column types. It then runs DeleteCellContentCommand once for
 * each valid, editable selected cell, passing a DataGridCellDeleteInfo with the cell's display
 * index and item.
 */
using SOLVONEX.UI.Controls.Helper;
using Microsoft.Xaml.Behaviors;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace SOLVONEX.UI.Controls
{
    public class DataGridMultiSelectDelete : Behavior<DataGrid>
    {
        public static readonly DependencyProperty DeleteCellContentCommandProperty = DependencyProperty.Register("DeleteCellContentCommand", typeof(ICommand), typeof(DataGridMultiSelectDelete), new PropertyMetadata((PropertyChangedCallback)null));
        public ICommand DeleteCellContentCommand
        {
            get
            {
                return (ICommand)GetValue(DeleteCellContentCommandProperty);
            }
            set
            {
                SetValue(DeleteCellContentCommandProperty, value);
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
                if (e.Key == Key.Delete || e.Key == Key.Back)
                {
                    if (DeleteCellContentCommand != null && AssociatedObject.SelectedCells.Any())
                    {
                        // Keys whose original source has a Popup found for it are left to the
                        // popup.
                        var popup = TreeHelper.FindAncestor<Popup>(e.OriginalSource);

                        if (popup != null)
                            return;

                        var cell = TreeHelper.FindAncestor<DataGridCell>(e.OriginalSource);
                        var cellType = cell?.Column.GetType();

                        // An editing cell keeps Delete and Backspace for its own editor, except in
                        // DataGridComboBoxColumn and CustomDataGridComboBoxColumn columns, where
                        // the keys still clear the selected cells. The exact type is compared, so
                        // subclasses of those columns are treated like any other column.
                        if (cell != null && cell.IsEditing == true && cellType != typeof(DataGridComboBoxColumn) && cellType != typeof(CustomDataGridComboBoxColumn))
                            return;

                        foreach (var targetCell in AssociatedObject.SelectedCells)
                        {
                            // Invalid cells and cells in read-only columns are skipped.
                            if (targetCell.IsValid && !targetCell.Column.IsReadOnly)
                            {
                                var destIndex = targetCell.Column.DisplayIndex;
                                var destItem = targetCell.Item;
                                DeleteCellContentCommand.Execute(new DataGridCellDeleteInfo(destIndex, destItem));
                            }
                        }

                        // The key is consumed once the loop has run, even if every cell was
                        // skipped.
                        e.Handled = true;
                    }
                }
            }
            catch
            { }
        }
    }
}
