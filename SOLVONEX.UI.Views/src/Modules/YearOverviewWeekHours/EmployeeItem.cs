/*
 * Wraps one employee record as a selectable row for the year overview, building a display label
 * from number and names. Its command publishes a request to open that employee's month-info
 * dialog, taking the month and year from the parent view model's month selector at the moment the
 * command runs.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System.Reflection.Metadata;

namespace SOLVONEX.UI.Views.Modules.YearOverviewWeekHours
{
    public class EmployeeItem : BindableBase
    {
        public EmployeeItem(YearOverviewWeekHoursViewVM parent, E_Employees employee)
        {
            Parent = parent;
            Employee = employee;
            ShowEmployeeMonthInfoCommand = new DelegateCommand(ShowEmployeeMonthInfo);
        }

        /// <summary>
        /// With number 12, last name X and first name Y this yields "12 - X, Y"; a null number
        /// leaves the part before the dash empty.
        /// </summary>
        public string DisplayName => $"{EmployeeNumber} - {LastName}, {FirstName}";

        public E_Employees Employee { get; set; }

        public int? EmployeeNumber => Employee.EmployeeNumber;

        public string FirstName => Employee.FirstName;

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public string LastName => Employee.LastName;

        public YearOverviewWeekHoursViewVM Parent { get; }

        public DelegateCommand ShowEmployeeMonthInfoCommand { get; set; }

        private void ShowEmployeeMonthInfo()
        {
            var selectedEmployee = Employee;

            // Employee has a public setter, so it can be null; then the command does nothing.
            if (selectedEmployee != null)
            {
                var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                // Published on the generic IShowUserDialogEvent channel, so any subscriber to that
                // dialog event receives it.
                eventAggregator.GetEvent<PubSubEvent<IShowUserDialogEvent>>().Publish(new ShowEmployeeMonthInfoEvent(Parent.MonthSelectorVM.SelectedMonth.Month, Parent.MonthSelectorVM.SelectedYear, selectedEmployee.E_EmployeeID, DisplayName, selectedEmployee.EmployeeNumber));
            }
        }
    }
}
