/*
 * Wraps one employee entity as an editable, selectable list item for the employee management
 * screen. The constructor copies only last name, first name and employee number. The first time
 * IsSelected becomes true, the item creates its commands, validators and an empty factor
 * collection, and RejectChanges then copies every edited field from the entity. Property setters
 * run validators and EscalateChanges, which asks the parent to refresh its commands once the item
 * is initialized and differs from the entity. AcceptChanges writes the edited values back onto the
 * tracked entity, and RejectChanges restores them.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SOLVONEX.UI.Views.Modules.EmployeeManagement;

public class EmployeeItem : ChildViewModel<EmployeeManagementViewVM, E_Employees> {

  public EmployeeItem(EmployeeManagementViewVM parent, E_Employees child) : base(parent, child) {
    // At this point the validators are still null, so the validator calls in these setters do
    // nothing. IsInitialized is false, so EscalateChanges does not reach the parent either.
    Initialize();
  }

  private string? _addressCity;
  private string? _addressStreet;
  private string? _addressZipCode;
  private string? _birthCity;
  private string? _birthCountry;
  private string? _birthName;
  private int? _c_ObjectID;
  /// <summary>
  /// Only consulted by AcceptChanges. It is not compared in HasChanges and its setter does not
  /// escalate, so setting it alone does not count as a pending edit.
  /// </summary>
  private DateTime? _changeTaxTypeFrom;
  private string? _citizenship;
  private DelegateCommand? _clearEmployeeTaxTypeCommand;
  private DelegateCommand? _clearGenderCommand;
  private DelegateCommand? _clearWorkUnitCommand;
  private DateTime? _dateOfBirth;
  private DateTime? _dateOfWorkStart;
  private DateTime? _dischargeDate;
  private ObservableCollection<EmployeeFactorItem>? _employeeFactors;
  private int? _employeeNumber;
  private ValidationState<EmployeeItem>? _employeeNumberValidator;
  private string? _firstName;
  private string? _gender;
  private bool _isApproved;
  private bool _isDefaultJumper;
  private bool _isSelected;
  private string? _lastName;
  private DateTime? _limitationDate;
  private TY_S_EmployeeTaxTypes? _selectedEmployeeTaxType;
  private TY_COM_WorkUnits? _selectedWorkUnit;
  private string? _socialSecurityNumber;
  private double? _workingHoursPerUnit;
  /// <summary>
  /// Stays null until the item is first selected.
  /// </summary>
  public DelegateCommand AddEmployeeFactorCommand { get; private set; } = null!;

  public bool IsDefaultJumper {
    get => _isDefaultJumper;
    set {
      _isDefaultJumper = value;
      // Unlike the other setters, this one escalates and raises the notification on every
      // assignment, even when the value is unchanged.
      EscalateChanges();
      RaisePropertyChanged();
    }
  }

  public bool IsSelected {
    get => _isSelected;
    set => SetProperty(ref _isSelected, value, OnIsSelectedChanged);
  }

  private void OnIsSelectedChanged() {
    // Runs the lazy setup once: IsInitialized is set at the end, so later selections skip it.
    if (IsInitialized == false && IsSelected == true) {
      ClearGenderCommand = new(ClearGender);
      ClearEmployeeTaxTypeCommand = new(ClearEmployeeTaxType);
      ClearWorkUnitCommand = new(ClearWorkUnit);
      // Starts empty. RefreshFactors fills it, and RefreshFactors and AddEmployeeFactor need this
      // instance to exist.
      EmployeeFactors = [ ];
      AddEmployeeFactorCommand = new(AddEmployeeFactor);
      LastNameValidator = new(this, validate => {
        if (string.IsNullOrWhiteSpace(validate.Target.LastName)) {
          validate.State = ValidationState<EmployeeItem>.Invalid;
          validate.Message = "Sie müssen einen Nachnamen eintragen.";
        } else {
          validate.State = ValidationState<EmployeeItem>.Valid;
          validate.Message = null;
        }
      });
      FirstNameValidator = new(this, validate => {
        if (string.IsNullOrWhiteSpace(validate.Target.FirstName)) {
          validate.State = ValidationState<EmployeeItem>.Invalid;
          validate.Message = "Sie müssen einen Vornamen eintragen.";
        } else {
          validate.State = ValidationState<EmployeeItem>.Valid;
          validate.Message = null;
        }
      });
      EmployeeNumberValidator = new(this, validate => {
        if (validate.Target.EmployeeNumber == null) {
          validate.State = ValidationState<EmployeeItem>.Invalid;
          validate.Message = "Sie müssen eine Arbeitnehmernummer eintragen.";
        } else {
          validate.State = ValidationState<EmployeeItem>.Valid;
          validate.Message = null;
        }
      });
      // Loads all fields while IsInitialized is still false, so loading does not make
      // EscalateChanges call Parent.RefreshCommands. EmployeeFactors is already non-null here,
      // which RejectChanges requires.
      RejectChanges();
      IsInitialized = true;
    }
  }

  public bool IsSelectedInitialized { get; set; }

  public string? AddressCity {
    get => _addressCity;
    set => SetProperty(ref _addressCity, value, EscalateChanges);
  }

  public string? AddressStreet {
    get => _addressStreet;
    set => SetProperty(ref _addressStreet, value, EscalateChanges);
  }

  public string? AddressZipCode {
    get => _addressZipCode;
    set => SetProperty(ref _addressZipCode, value, EscalateChanges);
  }

  public string? BirthCity {
    get => _birthCity;
    set => SetProperty(ref _birthCity, value, EscalateChanges);
  }

  public string? BirthCountry {
    get => _birthCountry;
    set => SetProperty(ref _birthCountry, value, EscalateChanges);
  }

  public string? BirthName {
    get => _birthName;
    set => SetProperty(ref _birthName, value, EscalateChanges);
  }

  public int? C_ObjectID {
    get => _c_ObjectID;
    set => SetProperty(ref _c_ObjectID, value, OnObjectIdChanged);
  }

  private void OnObjectIdChanged() {
    // Clearing the object ID also clears the parent's object selector, but only when that selector
    // currently has a selection.
    if (_c_ObjectID == null && Parent.ObjectSelectorVM.SelectedObject != null) {
      Parent.ObjectSelectorVM.SelectedObject = null;
    }
    EscalateChanges();
  }

  public DateTime? ChangeTaxTypeFrom {
    get => _changeTaxTypeFrom;
    set => SetProperty(ref _changeTaxTypeFrom, value);
  }

  public string? Citizenship {
    get => _citizenship;
    set => SetProperty(ref _citizenship, value, EscalateChanges);
  }

  public DelegateCommand? ClearEmployeeTaxTypeCommand {
    get => _clearEmployeeTaxTypeCommand;
    set => SetProperty(ref _clearEmployeeTaxTypeCommand, value);
  }

  public DelegateCommand? ClearGenderCommand {
    get => _clearGenderCommand;
    set => SetProperty(ref _clearGenderCommand, value);
  }

  public DelegateCommand? ClearWorkUnitCommand {
    get => _clearWorkUnitCommand;
    set => SetProperty(ref _clearWorkUnitCommand, value);
  }

  /// <summary>
  /// Built from the entity's stored creation fields, not from any edited value.
  /// </summary>
  public string Created => TokenHelper.GetTokenString(Child.H_Created, Child.H_CreatedTokenID, TokenType.Created);

  public DateTime? DateOfBirth {
    get => _dateOfBirth;
    set => SetProperty(ref _dateOfBirth, value, EscalateChanges);
  }

  public DateTime? DateOfWorkStart {
    get => _dateOfWorkStart;
    set => SetProperty(ref _dateOfWorkStart, value, EscalateChanges);
  }

  public DateTime? DischargeDate {
    get => _dischargeDate;
    set => SetProperty(ref _dischargeDate, value, EscalateChanges);
  }

  public string DisplayName {
    get {
      // A new record that still carries the placeholder last name shows just the placeholder.
      // Otherwise the result looks like "42 - Muster, Anna". It reads the entity, so it shows
      // saved values, and AcceptChanges raises it again after writing.
      if (Child.LastName == "<neuer Arbeitnehmer>") {
        return Child.LastName;
      }
      else {
        return $"{Child.EmployeeNumber} - {Child.LastName}, {Child.FirstName}";
      }
    }
  }

  public ObservableCollection<EmployeeFactorItem> EmployeeFactors {
    get => _employeeFactors!;
    private set => SetProperty(ref _employeeFactors, value);
  }

  public int? EmployeeNumber {
    get => _employeeNumber;
    set => SetProperty(ref _employeeNumber, value, OnEmployeeNumberChanged);
  }

  private void OnEmployeeNumberChanged() {
    EmployeeNumberValidator?.Validate();
    EscalateChanges();
  }

  public ValidationState<EmployeeItem>? EmployeeNumberValidator {
    get => _employeeNumberValidator;
    set => SetProperty(ref _employeeNumberValidator, value);
  }

  /// <summary>
  /// Shared lookup list owned by the parent; the selected tax type is resolved against it.
  /// </summary>
  public ObservableCollection<TY_S_EmployeeTaxTypes> EmployeeTaxTypes => Parent.EmployeeTaxTypes;

  public string? FirstName {
    get => _firstName;
    set => SetProperty(ref _firstName, value, OnFirstNameChanged);
  }

  private void OnFirstNameChanged() {
    FirstNameValidator?.Validate();
    EscalateChanges();
  }

  public ValidationState<EmployeeItem>? FirstNameValidator { get; set; }

  public string? Gender {
    get => _gender;
    set => SetProperty(ref _gender, value, EscalateChanges);
  }

  public bool IsApproved {
    get => _isApproved;
    set => SetProperty(ref _isApproved, value, OnIsApprovedChanged);
  }

  public bool IsInitialized { get; private set; }

  public string? LastName {
    get => _lastName;
    set => SetProperty(ref _lastName, value, OnLastNameChanged);
  }

  private void OnLastNameChanged() {
    LastNameValidator?.Validate();
    EscalateChanges();
  }

  public ValidationState<EmployeeItem>? LastNameValidator { get; set; }

  public DateTime? LimitationDate {
    get => _limitationDate;
    set => SetProperty(ref _limitationDate, value, EscalateChanges);
  }

  public TY_S_EmployeeTaxTypes? SelectedEmployeeTaxType {
    get => _selectedEmployeeTaxType;
    set => SetProperty(ref _selectedEmployeeTaxType, value, OnSelectedEmployeeTaxTypeChanged);
  }

  public TY_COM_WorkUnits? SelectedWorkUnit {
    get => _selectedWorkUnit;
    set => SetProperty(ref _selectedWorkUnit, value, OnSelectedWorkUnitChanged);
  }

  public string? SocialSecurityNumber {
    get => _socialSecurityNumber;
    set => SetProperty(ref _socialSecurityNumber, value, EscalateChanges);
  }

  /// <summary>
  /// Kept in step with SelectedWorkUnit by OnSelectedWorkUnitChanged. This is the value that
  /// HasChanges compares and SetValues copies to the entity.
  /// </summary>
  public short? TY_COM_WorkUnitID { get; set; }

  /// <summary>
  /// Mirrors SelectedEmployeeTaxType. AcceptChanges compares it with the entity to decide whether
  /// to warn.
  /// </summary>
  public short? TY_S_EmployeeTaxTypeID { get; set; }

  public string Updated => TokenHelper.GetTokenString(Child.H_LastUpdate, Child.H_LastUpdateTokenID, TokenType.Updated);

  public double? WorkingHoursPerUnit {
    get => _workingHoursPerUnit;
    set => SetProperty(ref _workingHoursPerUnit, value, EscalateChanges);
  }

  public ObservableCollection<TY_COM_WorkUnits> WorkUnits => Parent.WorkUnits;

  public bool AcceptChanges() {
    // A validator that is still null is not Invalid, so an item that was never selected passes
    // this check.
    if (FirstNameValidator?.State != ValidationState<EmployeeItem>.Invalid &&
        LastNameValidator?.State != ValidationState<EmployeeItem>.Invalid &&
        EmployeeNumberValidator?.State != ValidationState<EmployeeItem>.Invalid) {
      // With no backdating date, changing the tax type asks for confirmation, because it affects
      // the current and all later months. Cancel aborts the whole accept and returns false.
      if (ChangeTaxTypeFrom == null)
        if (TY_S_EmployeeTaxTypeID != Child.TY_S_EmployeeTaxTypeID)
          if (MessageBox.Show("Eine Änderung der Lohnart wirkt sich in den Stundenlisten auf den Aktuellen sowie alle Folgemonate aus. Sollte die Änderung erst später erforderlich werden, führen Sie die Änderung bitte erst ab dem betreffenden Monat durch.",
              "Wichtiger Hinweis!",
              MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel) return false;

      if (ChangeTaxTypeFrom != null) {
        // Both dates are cut to the first of their month. For a ChangeTaxTypeFrom on the 20th
        // three months ago, changeDate is the 1st of that month. The range then runs to startDate
        // minus one day, the last day of the previous month.
        DateTime startDate = new(DateTime.Now.Year, DateTime.Now.Month, 1);
        DateTime changeDate = new(ChangeTaxTypeFrom.Value.Year, ChangeTaxTypeFrom.Value.Month, 1);
        // A date in the current month or later is rejected as a backdating date. OK continues
        // without updating past tax types; Cancel returns false.
        if (changeDate >= startDate) {
          if (MessageBox.Show("Das 'rückwirkend ab'-Datum darf nur für Zeitpunkte in der Vergangenheit verwendet werden, da sich eine Änderung automatisch auf den aktuellen, sowie alle folgenden Monate auswirkt.",
              "Wichtiger Hinweis!",
              MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
            return false;
        }
        else {
          Parent.DataService.SchedulingRepository.UpdateEmployeeTaxType(Child.E_EmployeeID, changeDate, startDate.AddDays(-1), TY_S_EmployeeTaxTypeID);
        }
      }
      // EF Core copies every property of this object whose name matches an entity property into
      // the tracked entity's current values. View-model property names must therefore match the
      // entity's column properties. Nothing here calls SaveChanges.
      Parent.DataService.DataRepository.Context.Entry(Child).CurrentValues.SetValues(this);
      foreach (EmployeeFactorItem employeeFactor in EmployeeFactors) {
        employeeFactor.AcceptChanges();
      }
      // Stamps the entity after the copy, so these audit fields are not overwritten by SetValues.
      Child.H_LastUpdate = DateTime.Now;
      Child.H_LastUpdateTokenID = Parent.StatusService.CurrentUser.U_UserID;
      RaisePropertyChanged(nameof(DisplayName));
      RaisePropertyChanged(nameof(Updated));
      return true;
    }
    return false;
  }

  public void RefreshFactors() {
    // Clears first, so if the query throws the list stays empty and the error is only logged.
    EmployeeFactors.Clear();
    try {
      // ToList materializes the result before items are added. The list holds only active factors
      // of active factor types, newest ValidFrom first, with ties broken by newest creation time.
      foreach (E_EmployeeFactors factor in Parent.DataService.DataRepository.Context.E_EmployeeFactors
                                                 .Where(x => x.IsActive == true
                                                          && x.E_EmployeeID == Child.E_EmployeeID
                                                          && x.TY_E_FactorType.IsActive == true)
                                                 .OrderByDescending(x => x.ValidFrom)
                                                 .ThenByDescending(x => x.H_Created)
                                                 .ToList()) {
        EmployeeFactors.Add(new(this, factor));
      }
    }
    catch (Exception ex) {
      Parent.Logger.LogError(ex, "error loading employee factors of employee " + Child.E_EmployeeID);
    }
  }

  private void AddEmployeeFactor() {
    E_EmployeeFactors factor = new() {
      E_EmployeeID = Child.E_EmployeeID,
      TY_E_FactorTypeID = Parent.FactorTypes.FirstOrDefault()?.FactorType?.TY_E_FactorTypeID ?? 1,
      ValidFrom = DateTime.Today,
      IsActive = true,
      H_Created = DateTime.Now,
      H_CreatedTokenID = Parent.StatusService.CurrentUser.U_UserID
    };
    Parent.DataService.DataRepository.Context.E_EmployeeFactors.Add(factor);
    // The item is added to the list only after a successful save. Inserting at index 0 keeps the
    // newest-first order that RefreshFactors produces.
    Parent.DataService.DataRepository.SaveChanges(result => {
      if (result == true) {
        EmployeeFactors.Insert(0, new(this, factor));
      }
    }, "Speichere neuen Faktor", $"{nameof(EmployeeItem)}.{nameof(AddEmployeeFactor)}");
  }

  private void ClearEmployeeTaxType() {
    // Setting null runs OnSelectedEmployeeTaxTypeChanged, which also clears
    // TY_S_EmployeeTaxTypeID.
    SelectedEmployeeTaxType = null;
  }

  private void ClearGender() {
    Gender = null;
  }

  private void ClearWorkUnit() {
    SelectedWorkUnit = null;
  }

  public void EscalateChanges() {
    // Does nothing during initial loading or when the item matches the entity. Edits therefore
    // only notify the parent after setup.
    if (IsInitialized == true && HasChanges() == true) {
      Parent.RefreshCommands();
    }
  }

  public bool HasChanges() {
    // Reports changes only after the first selection has created EmployeeFactors and while
    // IsSelectedInitialized is false. In every other case it returns false.
    if (IsSelectedInitialized == false && EmployeeFactors != null) {
      if (FirstName == Child.FirstName &&
          LastName == Child.LastName &&
          EmployeeNumber == Child.EmployeeNumber &&
          IsApproved == Child.IsApproved &&
          TY_S_EmployeeTaxTypeID == Child.TY_S_EmployeeTaxTypeID &&
          C_ObjectID == Child.C_ObjectID &&
          DateOfWorkStart == Child.DateOfWorkStart &&
          LimitationDate == Child.LimitationDate &&
          DischargeDate == Child.DischargeDate &&
          SocialSecurityNumber == Child.SocialSecurityNumber &&
          BirthName == Child.BirthName &&
          DateOfBirth == Child.DateOfBirth &&
          BirthCity == Child.BirthCity &&
          BirthCountry == Child.BirthCountry &&
          AddressStreet == Child.AddressStreet &&
          AddressZipCode == Child.AddressZipCode &&
          AddressCity == Child.AddressCity &&
          Citizenship == Child.Citizenship &&
          Gender == Child.Gender &&
          WorkingHoursPerUnit == Child.WorkingHoursPerUnit &&
          TY_COM_WorkUnitID == Child.TY_COM_WorkUnitID &&
          IsDefaultJumper == Child.IsDefaultJumper) {
        // Any differing field short-circuits to true. When all fields match, factor edits alone
        // still count as a change.
        return EmployeeFactors.Any(x => x.HasChanges());
      }
      else {
        return true;
      }
    }
    return false;
  }

  private void Initialize() {
    LastName = Child.LastName;
    FirstName = Child.FirstName;
    EmployeeNumber = Child.EmployeeNumber;
  }

  /// <summary>
  /// Empty hook that derived classes can override to react to approval changes.
  /// </summary>
  protected virtual void OnIsApprovedChanged() { }

  private void OnSelectedEmployeeTaxTypeChanged() {
    // Keeps the ID in step with the selection, so HasChanges and AcceptChanges see the new choice.
    if (SelectedEmployeeTaxType == null) TY_S_EmployeeTaxTypeID = null;
    else TY_S_EmployeeTaxTypeID = SelectedEmployeeTaxType.TY_S_EmployeeTaxTypeID;
    EscalateChanges();
  }

  private void OnSelectedWorkUnitChanged() {
    if (SelectedWorkUnit == null) TY_COM_WorkUnitID = null;
    else TY_COM_WorkUnitID = SelectedWorkUnit.TY_COM_WorkUnitID;
    EscalateChanges();
  }

  public void RejectChanges() {
    // Same guard as HasChanges, so before the first selection this call leaves everything
    // untouched.
    if (IsSelectedInitialized == false && EmployeeFactors != null) {
      LastName = Child.LastName;
      FirstName = Child.FirstName;
      EmployeeNumber = Child.EmployeeNumber;
      IsDefaultJumper = Child.IsDefaultJumper;
      IsApproved = Child.IsApproved;
      C_ObjectID = Child.C_ObjectID;
      DateOfWorkStart = Child.DateOfWorkStart;
      DischargeDate = Child.DischargeDate;
      LimitationDate = Child.LimitationDate;
      SocialSecurityNumber = Child.SocialSecurityNumber;
      BirthName = Child.BirthName;
      DateOfBirth = Child.DateOfBirth;
      BirthCity = Child.BirthCity;
      BirthCountry = Child.BirthCountry;
      AddressStreet = Child.AddressStreet;
      AddressZipCode = Child.AddressZipCode;
      AddressCity = Child.AddressCity;
      Citizenship = Child.Citizenship;
      Gender = Child.Gender;
      WorkingHoursPerUnit = Child.WorkingHoursPerUnit;
      TY_COM_WorkUnitID = Child.TY_COM_WorkUnitID;

      // The tax type ID is not copied directly. It is derived through this lookup in the parent's
      // list, whose change handler sets TY_S_EmployeeTaxTypeID.
      SelectedEmployeeTaxType = EmployeeTaxTypes.FirstOrDefault(x => x.TY_S_EmployeeTaxTypeID == Child.TY_S_EmployeeTaxTypeID);
      SelectedWorkUnit = WorkUnits.FirstOrDefault(x => x.TY_COM_WorkUnitID == Child.TY_COM_WorkUnitID);

      // Factors revert too, so a reject undoes both field edits and factor edits.
      // ChangeTaxTypeFrom is not reset.
      foreach (EmployeeFactorItem employeeFactor in EmployeeFactors) {
        employeeFactor.RejectChanges();
      }
    }
  }
}
