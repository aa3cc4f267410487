/*
 * Copies a committed cell edit to the other selected cells through a bound command. CellEditEnding
 * is hooked on attach. When an edit is committed with several cells selected, the handler reads
 * the edited text and runs PopulateValueCommand once for the edited cell. It then runs the command
 * once for each other valid, editable selected cell, each time with a DataGridCellPopulateInfo
 * built from the source and the destination.
 */
using Microsoft.Xaml.Behaviors;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SOLVONEX.UI.Controls
{
    public class DataGridAutoPopulateValueToSelectedCells : Behavior<DataGrid>
    {
        public static readonly DependencyProperty PopulateValueCommandProperty = DependencyProperty.Register("PopulateValueCommand", typeof(ICommand), typeof(DataGridAutoPopulateValueToSelectedCells), new PropertyMetadata((PropertyChangedCallback)null));
        public ICommand PopulateValueCommand
        {
            get
            {
                return (ICommand)GetValue(PopulateValueCommandProperty);
            }
            set
            {
                SetValue(PopulateValueCommandProperty, value);
            }
        }

        protected override void OnAttached()
        {
            AssociatedObject.CellEditEnding += AssociatedObject_CellEditEnding;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.CellEditEnding -= AssociatedObject_CellEditEnding;
        }

        private void AssociatedObject_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // Only commits count, and only when more than one cell is selected; a cancelled
                // edit or a single-cell edit passes through untouched.
                if (e.EditAction == DataGridEditAction.Commit && PopulateValueCommand != null && AssociatedObject.SelectedCells.Count > 1)
                {
                    object sourceCell = e.EditingElement.DataContext;
                    string editValue = null;

                    var textBox = e.EditingElement as TextBox;
                    if (textBox != null)
                        editValue = textBox.Text;
                    var comboBox = e.EditingElement as ComboBox;
                    if (comboBox != null)
                        editValue = comboBox.Text;
                    // The three checks run in order, so when an element matches more than one of
                    // them, the IDataGridColumnEditControl value wins over the text.
                    var iEditControl = e.EditingElement as IDataGridColumnEditControl;
                    if (iEditControl != null)
                        editValue = iEditControl.EditedValue;

                    if (textBox == null && comboBox == null && iEditControl == null)
                        return;

                    int sourceColumnIndex = e.Column.DisplayIndex;
                    // The selection is copied before it is cleared, because the loop below still
                    // needs the cells that were selected when the edit ended.
                    var currentSelectedCells = AssociatedObject.SelectedCells.ToList();
                    AssociatedObject.SelectedCells.Clear();

                    // In this first call the source cell is both origin and destination and the
                    // flag is true; the later calls pass false. IsValueAccepted is read after
                    // Execute, so the command can set it.
                    DataGridCellPopulateInfo popuInfo = new DataGridCellPopulateInfo(sourceColumnIndex, sourceCell, editValue, sourceColumnIndex, sourceCell, true);
                    PopulateValueCommand.Execute(popuInfo);

                    var t1 = sourceCell as IChangeTracking;

                    // Stops the copying when the source item tracks changes, reports none, and the
                    // command did not accept the value.
                    if (t1 != null && t1.IsChanged == false && popuInfo.IsValueAccepted == false)
                        return;

                    foreach (var cell in currentSelectedCells)
                    {
                        if (cell.IsValid && !cell.Column.IsReadOnly)
                        {
                            var destCell = cell.Item;
                            var destIndex = cell.Column.DisplayIndex;

                            // Example: cells in column 2 of rows 0 to 2 are selected and row 0 is
                            // edited. The command runs for row 0 above, then here only for rows 1
                            // and 2.
                            if (sourceColumnIndex == destIndex && sourceCell == destCell)
                                continue;

                            PopulateValueCommand.Execute(new DataGridCellPopulateInfo(sourceColumnIndex, sourceCell, editValue, destIndex, destCell, false));
                        }
                    }
                }
            }
            catch
            {

            }
        }
    }
}
