/*
 * Edits one work zone of an object: its number, description, working hours per unit and an
 * optional work unit chosen from the shared WorkUnits list. Fields are loaded and validated only
 * through InitializeSelected, which creates the clear command and a number validator and then
 * copies the entity values in through RejectChanges. Each edit calls EscalateChanges, and
 * HasChanges compares the four edited fields with the entity. AcceptChanges copies the values onto
 * the tracked entity and stamps the update fields unless the number is critically invalid.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace SOLVONEX.UI.Views.Modules.CompanyManagement;

public class WorkZoneItem : CompanyItemViewModel<ObjectItem, C_WorkZones>, IModifiableCompanyItem
{
    /// <summary>
    /// Validator states used here: 0 means valid, and 3 marks an invalid number that blocks saving.
    /// </summary>
    private const int StateDefault = 0;
    private const int StateCritical = 3;

    private string _description;
    private string _number;
    private TY_COM_WorkUnits _selectedWorkUnit;
    private double? _workingHoursPerUnit;
    private DelegateCommand _clearWorkUnitCommand;
    private ValidationState<WorkZoneItem> _numberValidator;

    public DelegateCommand ClearWorkUnitCommand { get => _clearWorkUnitCommand; set => SetProperty(ref _clearWorkUnitCommand, value); }
    public string Created => TokenHelper.GetTokenString(Child.H_Created, Child.H_CreatedTokenID, TokenType.Created);
    public string Description { get => _description; set { _description = value; EscalateChanges(); RaisePropertyChanged(nameof(Description)); } }
    public override string DisplayName => "Revier " + Child.Number;
    /// <summary>
    /// Validation runs before EscalateChanges. While NumberValidator is still null, no validation
    /// happens.
    /// </summary>
    public string Number { get => _number; set { _number = value; NumberValidator?.Validate(); EscalateChanges(); RaisePropertyChanged(nameof(Number)); } }
    public ValidationState<WorkZoneItem> NumberValidator { get => _numberValidator; set => SetProperty(ref _numberValidator, value); }
    public TY_COM_WorkUnits SelectedWorkUnit
    {
        get => _selectedWorkUnit;
        set
        {
            _selectedWorkUnit = value;
            OnSelectedWorkUnitChanged();
            EscalateChanges();
            RaisePropertyChanged(nameof(SelectedWorkUnit));
        }
    }
    /// <summary>
    /// OnSelectedWorkUnitChanged keeps this in step with SelectedWorkUnit. HasChanges compares this
    /// value, and it is the one copied to the entity.
    /// </summary>
    public short? TY_COM_WorkUnitID { get; set; }
    public string Updated => TokenHelper.GetTokenString(Child.H_LastUpdate, Child.H_LastUpdateTokenID, TokenType.Updated);
    public double? WorkingHoursPerUnit { get => _workingHoursPerUnit; set { _workingHoursPerUnit = value; EscalateChanges(); RaisePropertyChanged(nameof(WorkingHoursPerUnit)); } }
    public ObservableCollection<TY_COM_WorkUnits> WorkUnits => Parent.Parent.Parent.Parent.WorkUnits; // Shortcut

    public WorkZoneItem(ObjectItem parent, C_WorkZones child) : base(CompanyItemTypes.WorkZone, parent, child) { }

    public bool AcceptChanges() { return AcceptChanges(true); }

    public bool AcceptChanges(bool reassignNumber)
    {

        if (!IsSelectedInitialized)
        {
            return false;
        }
        // A missing validator does not block saving; only state 3 does.
        if (NumberValidator?.State != StateCritical)
        {
            // SetValues copies each property of this view model whose name matches an entity
            // property. Number, Description, WorkingHoursPerUnit and TY_COM_WorkUnitID therefore
            // reach C_WorkZones by name alone, and renaming one here stops it being saved.
            Parent.Parent.Parent.Parent.DataService.DataRepository.Context.Entry(Child).CurrentValues.SetValues(this);
            Child.H_LastUpdate = DateTime.Now;
            Child.H_LastUpdateTokenID = Parent.Parent.Parent.Parent.StatusService.CurrentUser.U_UserID;
            RaisePropertyChanged(nameof(DisplayName));
            RaisePropertyChanged(nameof(Updated));
            return true;
        }
        return false;
    }

    private void ClearWorkUnit()
    {
        SelectedWorkUnit = null;
    }

    /// <summary>
    /// Example: "12" and "12B" pass, while "12b", "B12" and an empty string fail.
    /// </summary>
    private static readonly string NumberRegex = @"^(\d+)[A-Z]{0,1}$";

    /// <summary>
    /// Commands are refreshed on every change, but only after the item's fields were loaded on
    /// selection.
    /// </summary>
    public void EscalateChanges()
    {
        if (IsSelectedInitialized)
        {
            Parent.Parent.Parent.Parent.RefreshCommands();
        }
    }

    public bool HasChanges()
    {
        if (Number != Child.Number) return true;
        if (Description != Child.Description) return true;
        if (WorkingHoursPerUnit != Child.WorkingHoursPerUnit) return true;
        if (TY_COM_WorkUnitID != Child.TY_COM_WorkUnitID) return true;
        return false;
    }

    protected override void InitializeExpanded() { }

    protected override void InitializeSelected()
    {
        ClearWorkUnitCommand = new DelegateCommand(ClearWorkUnit);
        // The validator is created before RejectChanges, so the Number loaded from the entity is
        // validated at once.
        NumberValidator = new(this, (validate) =>
        {
            // check the whole number
            if (!Regex.IsMatch(Number, NumberRegex))
            {
                validate.State = StateCritical;
                validate.Message = "Sie müssen eine gültige Revier Nummer eintragen (eine Zahl und optinal ein Großbuchstabe [A-Z])";
                return;
            }

            validate.State = StateDefault;
            validate.Message = null;
        });
        // This loads the fields only if IsSelectedInitialized is already true at this point.
        RejectChanges();
    }

    protected virtual void OnSelectedWorkUnitChanged()
    {
        if (SelectedWorkUnit is null)
        {
            TY_COM_WorkUnitID = null;
        }
        else
        {
            TY_COM_WorkUnitID = SelectedWorkUnit.TY_COM_WorkUnitID;
        }
    }

    public void RejectChanges()
    {
        if (!IsSelectedInitialized) return;
        Number = Child.Number;
        Description = Child.Description;
        WorkingHoursPerUnit = Child.WorkingHoursPerUnit;
        TY_COM_WorkUnitID = Child.TY_COM_WorkUnitID;
        // Setting SelectedWorkUnit rewrites TY_COM_WorkUnitID from the match. If WorkUnits has no
        // entry with the stored ID, both become null, and HasChanges then reports a change
        // whenever the entity's value is not null.
        SelectedWorkUnit = WorkUnits.FirstOrDefault(x => x.TY_COM_WorkUnitID == TY_COM_WorkUnitID);
    }
}
