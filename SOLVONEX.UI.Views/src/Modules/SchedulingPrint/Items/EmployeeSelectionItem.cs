/*
 * Wraps an employee record as a checkable list entry whose name and number are read from the
 * record on each access, with IsSelected raising change notification.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;


namespace SOLVONEX.UI.Views.Modules.SchedulingPrint.Items;

public class EmployeeSelectionItem : BindableBase
{
    private bool _isSelected;

    public EmployeeSelectionItem(E_Employees employee)
    {
        Employee = employee;
    }

    /// <summary>
    /// A null EmployeeNumber leaves the text before the dash empty.
    /// </summary>
    public string DisplayName => $"{EmployeeNumber} - {LastName}, {FirstName}";
    public E_Employees Employee { get; set; }
    public int? EmployeeNumber => Employee.EmployeeNumber;
    public string FirstName => Employee.FirstName;
    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }
    public string LastName => Employee.LastName;
}
