/*
 * Lets an editing control expose its current edited value as text.
 */
namespace SOLVONEX.UI.Controls
{
    public interface IDataGridColumnEditControl
    {
        string EditedValue { get; }
    }
}
