/*
 * Row view model for one employee in a flat-charge evaluation list. On construction it builds a
 * display name, shows a loading placeholder and asks EmployeeLimitValidator for the employee's
 * limit info for the parent's selected year and month. When the callback delivers a result for
 * that same period, Refresh copies the totals and builds a per-object summary string, then raises
 * change notifications so the bound row updates. A command publishes a dialog event that shows the
 * employee's month info.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.FlatChargeEvaluation.Items
{
    public class EmployeeItem : BindableBase
    {
        public EmployeeItem(FlatChargeEvaluationViewVM parent, E_Employees employee)
        {
            Parent = parent;
            Employee = employee;
            Initialize();
        }

        public E_Employees Employee { get; }
        /// <summary>
        /// EmployeeName and the totals below are plain auto-properties without notification of
        /// their own, so bindings see new values only through the explicit RaisePropertyChanged
        /// calls in Refresh.
        /// </summary>
        public string EmployeeName
        {
            get; set;
        }
        public FlatChargeEvaluationViewVM Parent { get; }
        public EmployeeLimitInfo Result { get; set; }
        public DelegateCommand ShowEmployeeInfoCommand { get; private set; }
        public bool ShowFlatChargeWarning
        {
            get; set;
        }
        public string Summary
        {
            get; set;
        }
        public double TotalAddition
        {
            get; set;
        }
        public double? TotalFlatCharge
        {
            get; set;
        }
        public double TotalSum
        {
            get; set;
        }

        private void Initialize()
        {
            ShowEmployeeInfoCommand = new DelegateCommand(ShowEmployeeInfo);
            EmployeeName = $" {Employee.EmployeeNumber} - {Employee.LastName}, {Employee.FirstName}";
            // Placeholder text until the asynchronous result arrives and Refresh overwrites it.
            Summary = "Wird geladen...";
            // Must run after EmployeeName is set, because LoadData passes the name to the
            // validator.
            LoadData();
        }

        private void LoadData()
        {
            // Year and month are captured before the call; the callback compares the result
            // against these copies and ignores any result whose Year or Month differs.
            var year = Parent.MonthSelectorVM.SelectedYear;
            var month = Parent.MonthSelectorVM.SelectedMonth.Month;
            EmployeeLimitValidator.GetFlatChargeLimit(Parent.DataService, Parent.ConfigService, Employee.E_EmployeeID, EmployeeName, year, month, completed =>
            {
                if (completed.Year == year && completed.Month == month)
                {
                    Result = completed;
                    Refresh();
                }
            });
        }

        private void Refresh()
        {
            TotalFlatCharge = (double)Result.FlatChargeSum;
            // The other-cost total adds the addition, holiday and unproductive sums, e.g. 50 + 20
            // + 10 gives 80.
            TotalAddition = (double)(Result.AdditionSum + Result.HolidaySum + Result.UnproductiveSum);
            TotalSum = (double)Result.TotalSum;
            ShowFlatChargeWarning = Result.ShowFlatChargeWarning;

            var result = "";
            // Each limit item appends "object - zone: flat charge Pauschale + other Sonstige /  ",
            // so every entry, including the last, ends with the separator; with no items the
            // summary becomes empty.
            foreach (var limitInfo in Result.EmployeeLimitInfoItems)
            {
                var sumOther = limitInfo.CalcAddition + limitInfo.CalcHoliday + limitInfo.CalcUnproductive;

                result += $"{limitInfo.ObjectName} - {limitInfo.WorkzoneName}: {limitInfo.Schedule.CalcFlatCharge} Pauschale + {sumOther:c} Sonstige /  ";
            }

            Summary = result;
            RaisePropertyChanged(nameof(Summary));
            RaisePropertyChanged(nameof(TotalFlatCharge));
            RaisePropertyChanged(nameof(TotalAddition));
            RaisePropertyChanged(nameof(TotalSum));
            RaisePropertyChanged(nameof(ShowFlatChargeWarning));
        }

        private void ShowEmployeeInfo()
        {
            // Month and year come from the current clock rather than the parent's month selector,
            // so the dialog opens on today's month.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PubSubEvent<SharedLibrary.Events.IShowUserDialogEvent>>().Publish(new ShowEmployeeMonthInfoEvent((short)DateTime.Now.Month, (short)DateTime.Now.Year, 
                Employee.E_EmployeeID, EmployeeName, Employee.EmployeeNumber));
        }
    }
}
