/*
 * Wraps one employee as a row of a list view and offers a command that asks for that employee's
 * month info dialog. The command publishes a ShowEmployeeMonthInfoEvent through the event
 * aggregator, using the month and year selected in the parent view model.
 */
using SOLVONEX.UI.Views.Modules.Scheduling.Views;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;

using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.ExportEmployeesWithoutWorkOrDeviations.Items
{
    public class ZoneScheduleWithoutWorkOrDeviationItem : BindableBase
    {
        public ZoneScheduleWithoutWorkOrDeviationItem(ExportEmployeesWithoutWorkOrDeviationsViewVM parent, E_Employees ee)
        {
            Parent = parent;
            this.E_Employee = ee;
            Initialize();
        }

        public E_Employees E_Employee { get; }

        /// <summary>
        /// Row text in the form "number - last name, first name", read from the employee each time
        /// the property is evaluated.
        /// </summary>
        public string EmployeeName => $"{this.E_Employee.EmployeeNumber} - {this.E_Employee.LastName}, {this.E_Employee.FirstName}";

        public ExportEmployeesWithoutWorkOrDeviationsViewVM Parent { get; }

        private void Initialize()
        {
            this.ShowEmployeeMonthInfoCommand = new DelegateCommand(ShowEmployeeMonthInfo);
        }

        public DelegateCommand ShowEmployeeMonthInfoCommand { get; set; }

        private void ShowEmployeeMonthInfo()
        {
            // Month and year are read from the parent when the command runs, so the dialog follows
            // the current selection; the name is passed without the number, which goes as its own
            // argument.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PubSubEvent<IShowUserDialogEvent>>().Publish(new ShowEmployeeMonthInfoEvent(Parent.MonthSelectorVM.SelectedMonth.Month, Parent.MonthSelectorVM.SelectedYear, E_Employee.E_EmployeeID, $"{this.E_Employee.LastName}, {this.E_Employee.FirstName}", this.E_Employee.EmployeeNumber));
        }
    }
}
