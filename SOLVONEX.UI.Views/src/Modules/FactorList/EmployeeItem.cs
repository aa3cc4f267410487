/*
 * Wraps one employee record as a selectable entry of the factor list view, with name fields read
 * straight from the wrapped record and a selection flag that raises change notification. Its
 * command builds a month-info event from the parent view model's selected month and year and
 * publishes it through the event aggregator resolved from the service locator.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.UI.Views.Modules.FactorList.Print.Model;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;

namespace SOLVONEX.UI.Views.Modules.FactorList;

public class EmployeeItem : BindableBase
{
    private bool _isSelected;

    public EmployeeItem(FactorListViewVM parent, E_Employees employee)
    {
        this.Parent = parent;
        this.Employee = employee;
        this.ShowEmployeeMonthInfoCommand = new DelegateCommand(this.ShowEmployeeMonthInfo);
    }

    /// <summary>
    /// For example, number 17, last name "Muster" and first name "Anna" give "17 - Muster, Anna"; a
    /// null number leaves the text before the dash empty.
    /// </summary>
    public string DisplayName => $"{this.EmployeeNumber} - {this.LastName}, {this.FirstName}";

    public E_Employees Employee { get; set; }

    public int? EmployeeNumber => this.Employee.EmployeeNumber;

    public string FirstName => this.Employee.FirstName;

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public string LastName => this.Employee.LastName;

    public FactorListViewVM Parent { get; }

    public DelegateCommand ShowEmployeeMonthInfoCommand { get; set; }

    private void ShowEmployeeMonthInfo()
    {
        var employee = this.Employee;
        // The employee ID is needed for the event, so nothing is published when Employee has been
        // set to null.
        if (employee is not null)
        {
            // Month and year are read from the parent when the command runs, so the dialog follows
            // the month selected at that moment, not at construction.
            var showUserDialogEvent = new ShowEmployeeMonthInfoEvent(
                                          this.Parent.MonthSelectorVM.SelectedMonth.Month,
                                          this.Parent.MonthSelectorVM.SelectedYear,
                                          employee.E_EmployeeID,
                                          DisplayName,
                                          employee.EmployeeNumber
                                          );
            SharedLibrary.LegacyServiceLocation.ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PubSubEvent<IShowUserDialogEvent>>().Publish(showUserDialogEvent);
        }
    }
}
