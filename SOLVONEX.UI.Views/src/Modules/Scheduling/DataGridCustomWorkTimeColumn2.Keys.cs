using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace SOLVONEX.UI.Views.Modules.Scheduling;

public partial class DataGridCustomWorkTimeColumn2
{
    /// <summary>
    /// A letter or digit starts editing, as in the substitute column. The other rows selected in this
    /// column are handed to the row, so the dialog copies the accepted details to them.
    /// </summary>
    private void Cell_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        var cell = (DataGridCell)sender;
        var key = new KeyConverter().ConvertToString(e.Key);
        if (!cell.IsEditing && key.Length == 1 && char.IsLetterOrDigit(key[0]) && cell.DataContext is DayRowItem rowItem)
        {
            var others = DataGridOwner?.SelectedCells.Where(x => x.Column == this).Select(x => x.Item).OfType<DayRowItem>().Where(x => x != rowItem).ToList();
            rowItem.DayRowsToSyncDetailItems = others?.Count > 0 ? others : null;
            cell.IsEditing = true;
        }
    }
}
