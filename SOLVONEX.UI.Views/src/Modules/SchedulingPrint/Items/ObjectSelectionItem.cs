/*
 * Wraps an object record as a checkable list entry, copying its ID, cost unit and name once at
 * construction so that later edits to the record do not show here.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint.Items;

public class ObjectSelectionItem : BindableBase
{
    private bool _isSelected;

    public ObjectSelectionItem(C_Objects cObject)
    {
        ObjectID = cObject.C_ObjectID;
        CostUnit = cObject.CostUnit;
        Name = cObject.Name;
    }

    public int CostUnit { get; }
    /// <summary>
    /// For example, cost unit 7 and name "Depot" give "7 - Depot".
    /// </summary>
    public string DisplayName => $"{CostUnit} - {Name}";
    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }
    public string Name { get; }
    public int ObjectID { get; }
}
