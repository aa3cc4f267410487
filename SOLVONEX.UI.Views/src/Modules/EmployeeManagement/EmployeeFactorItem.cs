/*
 * Keeps an editable copy of one stored employee factor for the UI. The constructor loads the
 * entity's values into backing fields through RejectChanges. Every setter raises change
 * notification and calls the owning employee's EscalateChanges. HasChanges compares the copy with
 * the entity, and AcceptChanges writes it back. Factor types and the status and data services are
 * reached through Parent.Parent. Deleting flags the entity inactive, saves through the repository
 * and removes this item from the parent's collection in the save callback.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Prism.Mvvm;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.UI.Views.Modules.EmployeeManagement;

public class EmployeeFactorItem : BindableBase
{
    #region Fields

    private string _factorValue;

    private EmployeeFactorTypeItem _selectedFactorTypeItem;

    private DateTime _validFrom;

    private DateTime? _validUntil;

    #endregion Fields

    #region Constructors

    public EmployeeFactorItem(EmployeeItem parent, E_EmployeeFactors factor)
    {
        Parent = parent;
        Factor = factor;
        // Runs after Parent and Factor are set because RejectChanges reads both; loading goes
        // through the setters, so the parent's EscalateChanges can already fire during
        // construction.
        Initialize();
    }

    #endregion Constructors

    #region Properties

    public DelegateCommand DeleteFactorCommand { get; private set; }

    public E_EmployeeFactors Factor { get; }

    public ObservableCollection<EmployeeFactorTypeItem> FactorTypes => Parent.Parent.FactorTypes;

    public string FactorValue
    {
        get => _factorValue;
        set
        {
            if (value == _factorValue)
            {
                return;
            }

            _factorValue = value;
            RaisePropertyChanged();
            EscalateChanges();
        }
    }

    public EmployeeItem Parent { get; }

    public EmployeeFactorTypeItem SelectedFactorTypeItem
    {
        get => _selectedFactorTypeItem;
        set
        {
            if (Equals(value, _selectedFactorTypeItem))
            {
                return;
            }

            _selectedFactorTypeItem = value;
            RaisePropertyChanged();
            EscalateChanges();
        }
    }

    public DateTime ValidFrom
    {
        get => _validFrom;
        set
        {
            if (value.Equals(_validFrom)) return;
            _validFrom = value;
            RaisePropertyChanged();
            EscalateChanges();
        }
    }

    public DateTime? ValidUntil
    {
        get => _validUntil;
        set
        {
            if (value.Equals(_validUntil))
            {
                return;
            }

            _validUntil = value;
            RaisePropertyChanged();
            EscalateChanges();
        }
    }

    #endregion Properties

    #region Methods

    public void AcceptChanges()
    {
        if (HasChanges())
        {
            Factor.ValidFrom = ValidFrom;
            Factor.ValidUntil = ValidUntil;
            Factor.FactorValue = FactorValue;
            // A missing selection is stored as type ID 1; HasChanges uses the same fallback, so
            // accepting and comparing stay consistent.
            Factor.TY_E_FactorTypeID = SelectedFactorTypeItem?.FactorType.TY_E_FactorTypeID ?? 1;

            // Audit fields change only when some value differed, so accepting an unchanged item
            // keeps its old timestamp; no save happens in this method.
            Factor.H_LastUpdate = DateTime.Now;
            Factor.H_LastUpdateTokenID = Parent.Parent.StatusService.CurrentUser.U_UserID;
        }
    }

    private void DeleteFactor()
    {
        // Soft delete: the entity is flagged inactive and stamped rather than removed, and this
        // item leaves the parent's list only inside the save callback.
        Factor.IsActive = false;
        Factor.H_LastUpdate = DateTime.Now;
        Factor.H_LastUpdateTokenID = Parent.Parent.StatusService.CurrentUser.U_UserID;
        Parent.Parent.DataService.DataRepository.SaveChanges(r =>
        {
            Parent.EmployeeFactors.Remove(this);
        }, "Lösche Faktor...", "EmployeeFactorItem.DeleteFactor");
    }

    private void EscalateChanges()
    {
        Parent.EscalateChanges();
    }

    public bool HasChanges()
    {
        return Factor.ValidFrom != ValidFrom ||
               Factor.ValidUntil != ValidUntil ||
               Factor.FactorValue != FactorValue ||
               Factor.TY_E_FactorTypeID != (SelectedFactorTypeItem?.FactorType.TY_E_FactorTypeID ?? 1);
    }

    private void Initialize()
    {
        DeleteFactorCommand = new DelegateCommand(DeleteFactor);
        RejectChanges();
    }

    public void RejectChanges()
    {
        ValidFrom = Factor.ValidFrom;
        ValidUntil = Factor.ValidUntil;
        FactorValue = Factor.FactorValue;
        // If the stored type ID has no entry in FactorTypes the selection becomes null, and
        // HasChanges then compares the stored ID against 1.
        SelectedFactorTypeItem = FactorTypes.FirstOrDefault(x => x.FactorType.TY_E_FactorTypeID == Factor.TY_E_FactorTypeID);
    }

    #endregion Methods
}
