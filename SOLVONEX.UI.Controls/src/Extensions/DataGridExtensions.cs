/*
 * Fetches a DataGrid's row and cell containers by index, even when virtualization has not
 * generated them yet. Each lookup first asks the item container generator; on a null result it
 * scrolls the row or cell into view and asks once more. GetCell builds on GetRow and finds the
 * row's cells presenter with a depth-first visual-tree search.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SOLVONEX.UI.Controls.Extensions
{ 
    public static class DataGridExtensions
    {
        public static DataGridCell GetCell(this DataGrid dataGrid, int row, int column)
        {
            var rowContainer = dataGrid.GetRow(row);
            if (rowContainer != null)
            {
                // The presenter is found by searching the row's visual tree, so it can only be
                // found once the row's template has been applied.
                var presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);
                if (presenter != null)
                {
                    // try to get the cell but it may possibly be virtualized
                    var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);

                    if (cell == null)
                    {
                        // now try to bring into view and retreive the cell
                        dataGrid.ScrollIntoView(rowContainer.Item, dataGrid.Columns[column]);
                        // If the cell is still not generated after scrolling, null is returned.
                        cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                    }

                    return cell;
                }
            }

            return null;
        }

        public static DataGridRow GetRow(this DataGrid dataGrid, int index)
        {
            var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                // An index at or past Items.Count is not scrolled to; the container is then only
                // queried again.
                if (dataGrid.Items.Count > index)
                    dataGrid.ScrollIntoView(dataGrid.Items[index]);

                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        private static T GetVisualChild<T>(System.Windows.Media.Visual parent) where T : System.Windows.Media.Visual
        {
            var child = default(T);

            // Depth-first search: each child is tested, then its whole subtree, before the next
            // sibling. The first match in that order is returned, or null when there is none.
            for (int i = 0, numVisuals = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i < numVisuals; i++)
            {
                var v = (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }

            return child;
        }
    }
}
