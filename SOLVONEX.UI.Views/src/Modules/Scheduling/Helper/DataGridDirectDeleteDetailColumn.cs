/*
 * A DataGrid column whose cells show a "-" button and delete the row's AdditionDetailItem when the
 * mouse is released over the cell; edit mode shows the same element.
 */
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using System.Windows.Controls;
using System.Windows.Input;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Helper
{
    public class DataGridDirectDeleteDetailColumn : DataGridColumn
    {
        private void Cell_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Rows whose item is not an AdditionDetailItem are ignored.
            AdditionDetailItem additionDetail = ((DataGridCell)sender).DataContext as AdditionDetailItem;
            additionDetail?.DeleteDetail();
        }

        protected override System.Windows.FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }

        protected override System.Windows.FrameworkElement GenerateElement(System.Windows.Controls.DataGridCell cell, object dataItem)
        {
            // The button ignores hit testing, so the release reaches the cell's PreviewMouseUp
            // handler instead of being taken by the button.
            Button button = new Button
            {
                IsHitTestVisible = false,
                Content = "-"
            };

            // Prevent doubling handler
            cell.PreviewMouseUp -= Cell_PreviewMouseUp;
            // GenerateElement can run again for the same cell, e.g. on entering edit mode, so
            // without the removal above one release would call DeleteDetail several times.
            cell.PreviewMouseUp += Cell_PreviewMouseUp;

            return button;
        }
    }
}
