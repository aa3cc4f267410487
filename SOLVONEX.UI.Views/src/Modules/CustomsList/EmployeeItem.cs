/*
 * Wraps one employee row of the customs list. It reads its display fields through from the
 * employee record, holds the selection flag the parent reads when printing, and offers a command
 * that publishes a request to show the employee's month information.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.CustomsList
{
    public class EmployeeItem : BindableBase
    {
        private bool _isSelected;

        public EmployeeItem(CustomsListViewVM parent, E_Employees employee, bool isSelected)
        {
            Parent = parent;
            Employee = employee;
            // Written to the field directly, so building an item raises no change notification.
            _isSelected = isSelected;

            ShowEmployeeMonthInfoCommand = new DelegateCommand(ShowEmployeeMonthInfo);
        }

        public string DisplayName
        {
            get
            {
                // A number of 17 gives "17 - LastName, FirstName"; a null number leaves the part
                // before the dash empty.
                return $"{EmployeeNumber} - {LastName}, {FirstName}";
            }
        }

        public E_Employees Employee { get; set; }

        public int? EmployeeNumber
        {
            get { return Employee.EmployeeNumber; }
        }

        public string FirstName
        {
            get { return Employee.FirstName; }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        public string LastName
        {
            get { return Employee.LastName; }
        }

        /// <summary>
        /// Gets or sets a reference to this's parent item.
        /// </summary>
        public CustomsListViewVM Parent { get; set; }

        public DelegateCommand ShowEmployeeMonthInfoCommand { get; set; }

        /// <summary>
        /// The event aggregator comes from the service locator, and the event carries the parent's
        /// selected month and year, so a month must be selected when the command runs.
        /// </summary>
        private void ShowEmployeeMonthInfo()
        {
            var employee = Employee;
            if (employee != null)
            {
                var aggregator = SharedLibrary.LegacyServiceLocation.ServiceLocator
                .Current
                .GetInstance<IEventAggregator>();
                

                var notificationEvent = aggregator.GetEvent<PubSubEvent<SharedLibrary.Events.IShowUserDialogEvent>>();
                
                notificationEvent.Publish(new ShowEmployeeMonthInfoEvent(Parent.MonthSelectorVM.SelectedMonth.Month, Parent.MonthSelectorVM.SelectedYear, employee.E_EmployeeID, DisplayName, employee.EmployeeNumber));
            }
        }
    }
}
