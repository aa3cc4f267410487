/*
 * Wraps one factor type record for selection lists, exposing its Name as DisplayName;
 * EmployeeFactorItem matches entries by the record's type ID.
 */
using Prism.Mvvm;
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.UI.Views.Modules.EmployeeManagement;

public class EmployeeFactorTypeItem : BindableBase
{
    #region Constructors

    public EmployeeFactorTypeItem(TY_E_FactorTypes factorType)
    {
        FactorType = factorType;
    }

    #endregion Constructors

    #region Properties

    public string DisplayName => FactorType.Name;

    public TY_E_FactorTypes FactorType { get; }

    #endregion Properties
}
