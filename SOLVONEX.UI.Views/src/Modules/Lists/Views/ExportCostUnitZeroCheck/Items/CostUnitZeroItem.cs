/*
 * Represents one zone schedule as a row in the export cost-unit check. The user enters a deviant
 * cost unit and applies it through the parent view model, or opens the row's object and work zone
 * for its month. Each change to DeviantCostUnit re-evaluates the apply command, whose condition
 * compares the edited value with the one stored on the schedule. The update date and user text is
 * built exactly as in the notice rows.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Commands;
using Prism.Mvvm;
using System;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.ExportCostUnitZeroCheck.Items;

public class CostUnitZeroItem : BindableBase
{
    private int? _deviantCostUnit;
    private bool _isSelected;

    public CostUnitZeroItem(ExportCostUnitZeroCheckViewVM parent)
    {
        Parent = parent;
        Initialize();
    }

    public DelegateCommand ApplyItemCommand { get; set; }
    public C_Objects C_Object { get; set; }
    public C_WorkZones C_WorkZones { get; set; }
    public DateTime CurrentMonth { get; set; }

    /// <summary>
    /// Equal values are ignored; for int?, null equals null, so clearing an already empty value
    /// raises neither notification nor command refresh.
    /// </summary>
    public int? DeviantCostUnit
    {
        get => _deviantCostUnit;
        set
        {
            if (value == _deviantCostUnit)
                return;
            _deviantCostUnit = value;
            RaisePropertyChanged();
            OnDeviantCostUnitChange();
        }
    }

    public E_Employees Employee { get; set; }
    public string EmployeeNumber => Employee?.EmployeeNumber.ToString() ?? "-";

    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Notifies on every set and does not affect either command.
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            _isSelected = value;
            RaisePropertyChanged();
        }
    }

    public DelegateCommand NavigateToObjectCommand { get; set; }
    public ExportCostUnitZeroCheckViewVM Parent { get; set; }
    public S_ZoneSchedules S_ZoneSchedules { get; set; }

    public DateTime UpdatedDate { get => S_ZoneSchedules.H_LastUpdate ?? S_ZoneSchedules.H_Created; }

    public string UpdatedToken
    {
        get
        {
            return UpdatedDate.ToString("ddd. dd. MMMM yyyy, HH:mm") + (UpdateUser != null ? $", {UpdateUser.LoginName}" : ", unbekannt");
        }
    }

    public string UpdatedTokenToolTip
    {
        get
        {
            return UpdateUser != null ? $"{UpdatedToken} ({UpdateUser.LastName}, {UpdateUser.FirstName})" : UpdatedToken;
        }
    }

    public U_Users UpdateUser { get; set; }

    /// <summary>
    /// Passes this row to the parent as a one-element collection, the same entry point used for
    /// applying several rows.
    /// </summary>
    private void ApplyItem() => Parent.ApplyItems([this]);

    private void Initialize()
    {
        // Apply is enabled only for users other than restricted readers with write access and only while the
        // edited cost unit differs from the one on the schedule.
        ApplyItemCommand = new DelegateCommand(ApplyItem, () =>
                        Parent.Parent.UserAccessLevel != SharedLibrary.GlobalEnums.UserAccessLevel.ReadOnlyObjectsLimited && Parent.HasUserWriteAccess && (DeviantCostUnit != S_ZoneSchedules.DeviantCostUnit)
                        );
        NavigateToObjectCommand = new DelegateCommand(NavigateToObject);
        // Set last, after both commands exist; it can be read publicly but written only inside the
        // class.
        IsInitialized = true;
    }

    private void NavigateToObject() => Parent.Parent.NavigateToObject(C_Object.C_ObjectID, C_WorkZones.C_WorkZoneID, (short)CurrentMonth.Year, (short)CurrentMonth.Month);

    private void OnDeviantCostUnitChange() => ApplyItemCommand.RaiseCanExecuteChanged();
}
