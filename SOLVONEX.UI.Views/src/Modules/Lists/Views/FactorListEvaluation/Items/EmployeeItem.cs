/*
 * Holds one employee row of the factor-list evaluation: it loads the employee's figures for the
 * parent's selected month and for the month before, then compares them to raise warnings. LoadData
 * fetches scheduling data, calculated factors, the previous default cost unit and the contract
 * week work time inside a TaskHelper.ExecuteAsync work delegate. In the result delegate it stores
 * these values and calls Refresh, which copies the totals into bindable properties and sets
 * ShowFactorWarning and IsSelectedForPrinting. Each setter also raises change notifications for
 * the computed flags that read it, so bindings on those flags update too. PdfRenderer in this
 * document prints rows from these properties.
 */
using SOLVONEX.UI.Views.Modules.FactorList.Print;
using SOLVONEX.UI.Views.Modules.FactorList.Print.Model;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;

using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

using System;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.FactorListEvaluation.Items
{
    public class EmployeeItem : BindableBase
    {
        private double? _contractWeekWorkTime;
        /// <summary>
        /// Both cost-unit fields start with the same placeholder, so CurrentMonthCostUnitChanged
        /// stays false until loading replaces them.
        /// </summary>
        private string _currentMonthCostUnit = "wird geladen...";
        private double? _currentMonthDayRate;
        private double? _currentMonthWeekWorkDays;
        private double? _currentMonthWeekWorkTime;
        private bool _isSelectedForPrinting;
        private string _previousMonthCostUnit = "wird geladen...";
        private double? _previousMonthDayRate;
        private double? _previousMonthWeekWorkDays;
        private double? _previousMonthWeekWorkTime;
        private bool _showFactorWarning;

        public EmployeeItem(FactorListEvaluationViewVM parent, E_Employees employee)
        {
            Parent = parent;
            Employee = employee;

            Initialize();
        }

        public double? ContractWeekWorkTime
        {
            get => _contractWeekWorkTime;
            set
            {
                // Nullable Equals treats null and null as equal, so assigning null to a null field
                // raises no notification.
                if (value.Equals(_contractWeekWorkTime)) return;
                _contractWeekWorkTime = value;
                RaisePropertyChanged(nameof(ContractWeekWorkTime));
                RaisePropertyChanged(nameof(ContractWeekWorkTimeIsViolated));
            }
        }

        /// <summary>
        /// Lifted comparisons give false when either side is null, so a missing value never counts
        /// as a violation. A contract below 1 hour is ignored. Example: contract 38.5 and current
        /// 30 gives true.
        /// </summary>
        public bool ContractWeekWorkTimeIsViolated => ContractWeekWorkTime >= 1 && CurrentMonthWeekWorkTime < ContractWeekWorkTime;

        public string CurrentMonthCostUnit
        {
            get => _currentMonthCostUnit;
            set
            {
                if (value == _currentMonthCostUnit) return;
                _currentMonthCostUnit = value;
                RaisePropertyChanged(nameof(CurrentMonthCostUnit));
                RaisePropertyChanged(nameof(CurrentMonthCostUnitChanged));
            }
        }

        /// <summary>
        /// "fehlt" marks a previous month with no resolvable default site and is never reported as
        /// a change. Otherwise any difference counts, including a null current value against a
        /// previous "12".
        /// </summary>
        public bool CurrentMonthCostUnitChanged => PreviousMonthCostUnit != null && PreviousMonthCostUnit != "fehlt" && CurrentMonthCostUnit != PreviousMonthCostUnit;

        public double? CurrentMonthDayRate
        {
            get => _currentMonthDayRate;
            set
            {
                if (value.Equals(_currentMonthDayRate)) return;
                _currentMonthDayRate = value;
                RaisePropertyChanged(nameof(CurrentMonthDayRate));
                RaisePropertyChanged(nameof(CurrentMonthDayRateChanged));
            }
        }

        /// <summary>
        /// Nullable inequality gives true for a null against a value and false for two nulls. There
        /// is no positive-value guard here, unlike the other change flags.
        /// </summary>
        public bool CurrentMonthDayRateChanged => CurrentMonthDayRate != PreviousMonthDayRate;

        public EmployeeFactors CurrentMonthResult { get; private set; }

        public double? CurrentMonthWeekWorkDays
        {
            get => _currentMonthWeekWorkDays;
            set
            {
                if (value.Equals(_currentMonthWeekWorkDays)) return;
                _currentMonthWeekWorkDays = value;
                RaisePropertyChanged(nameof(CurrentMonthWeekWorkDays));
                RaisePropertyChanged(nameof(CurrentMonthWeekWorkDaysChanged));
            }
        }

        /// <summary>
        /// A previous value that is null or 0 fails the comparison, so there is nothing to compare
        /// against. Example: previous 5 and current 4 gives true, while previous 0 gives false
        /// whatever the current value is.
        /// </summary>
        public bool CurrentMonthWeekWorkDaysChanged => PreviousMonthWeekWorkDays > 0 && CurrentMonthWeekWorkDays != PreviousMonthWeekWorkDays;

        public double? CurrentMonthWeekWorkTime
        {
            get => _currentMonthWeekWorkTime;
            set
            {
                if (value.Equals(_currentMonthWeekWorkTime)) return;
                _currentMonthWeekWorkTime = value;
                RaisePropertyChanged(nameof(CurrentMonthWeekWorkTime));
                // Every flag computed from the current week work time is notified here, because
                // the UI cannot see that dependency on its own.
                RaisePropertyChanged(nameof(ContractWeekWorkTimeIsViolated));
                RaisePropertyChanged(nameof(CurrentMonthWeekWorkTimeChanged));
                RaisePropertyChanged(nameof(CurrentMonthWeekWorkTimeDifference));
                RaisePropertyChanged(nameof(CurrentMonthWeekWorkTimeExceedsFortyHours));
            }
        }

        public bool CurrentMonthWeekWorkTimeChanged => PreviousMonthWeekWorkTime > 0 && CurrentMonthWeekWorkTime != PreviousMonthWeekWorkTime;

        /// <summary>
        /// Null gives false, and exactly 40 also gives false.
        /// </summary>
        public bool CurrentMonthWeekWorkTimeExceedsFortyHours => CurrentMonthWeekWorkTime > 40;

        public double? CurrentMonthWeekWorkTimeDifference
        {
            get
            {
                // Returns null when either month is missing. Example: current 38 and previous 40
                // gives -2.
                if (CurrentMonthWeekWorkTime == null || PreviousMonthWeekWorkTime == null)
                {
                    return null;
                }
                return CurrentMonthWeekWorkTime - PreviousMonthWeekWorkTime;
            }
        }

        public E_Employees Employee { get; }

        /// <summary>
        /// Set once by Initialize. It is shown in the info dialog and printed in the PDF's first
        /// column.
        /// </summary>
        public string EmployeeName { get; set; }

        public bool IsSelectedForPrinting
        {
            get => _isSelectedForPrinting;
            set
            {
                if (value == _isSelectedForPrinting) return;
                _isSelectedForPrinting = value;
                RaisePropertyChanged(nameof(IsSelectedForPrinting));
            }
        }

        public FactorListEvaluationViewVM Parent { get; }

        public string PreviousMonthCostUnit
        {
            get => _previousMonthCostUnit;
            set
            {
                if (value == _previousMonthCostUnit) return;
                _previousMonthCostUnit = value;
                RaisePropertyChanged(nameof(PreviousMonthCostUnit));
                RaisePropertyChanged(nameof(CurrentMonthCostUnitChanged));
            }
        }

        public double? PreviousMonthDayRate
        {
            get => _previousMonthDayRate;
            set
            {
                if (value.Equals(_previousMonthDayRate)) return;
                _previousMonthDayRate = value;
                RaisePropertyChanged(nameof(PreviousMonthDayRate));
                RaisePropertyChanged(nameof(CurrentMonthDayRateChanged));
            }
        }

        public EmployeeFactors PreviousMonthResult { get; private set; }

        public double? PreviousMonthWeekWorkDays
        {
            get => _previousMonthWeekWorkDays;
            set
            {
                if (value.Equals(_previousMonthWeekWorkDays)) return;
                _previousMonthWeekWorkDays = value;
                RaisePropertyChanged(nameof(PreviousMonthWeekWorkDays));
                RaisePropertyChanged(nameof(CurrentMonthWeekWorkDaysChanged));
            }
        }

        public double? PreviousMonthWeekWorkTime
        {
            get => _previousMonthWeekWorkTime;
            set
            {
                if (value.Equals(_previousMonthWeekWorkTime)) return;
                _previousMonthWeekWorkTime = value;
                RaisePropertyChanged(nameof(PreviousMonthWeekWorkTime));
                RaisePropertyChanged(nameof(CurrentMonthWeekWorkTimeChanged));
                RaisePropertyChanged(nameof(CurrentMonthWeekWorkTimeDifference));
            }
        }

        public DelegateCommand ShowEmployeeInfoCommand { get; private set; }

        public bool ShowFactorWarning
        {
            get => _showFactorWarning;
            set
            {
                if (value == _showFactorWarning) return;
                _showFactorWarning = value;
                RaisePropertyChanged(nameof(ShowFactorWarning));
            }
        }

        private void Initialize()
        {
            ShowEmployeeInfoCommand = new DelegateCommand(ShowEmployeeInfo);

            // Built once at construction, so later changes to Employee's name fields are not
            // reflected.
            EmployeeName = $" {Employee.EmployeeNumber} - {Employee.LastName}, {Employee.FirstName}";
        }

        /// <summary>
        /// Starts the load and returns at once; the properties are filled only when the result
        /// delegate runs. After the flags are refreshed, completed is invoked, if one was given.
        /// </summary>
        public void LoadData(Action completed = null)
        {
            var currentYear = Parent.MonthSelectorVM.SelectedYear;
            var currentMonth = Parent.MonthSelectorVM.SelectedMonth.Month;

            // Going through DateTime lets the month roll over the year boundary: January of year Y
            // becomes December of Y-1.
            var previous = new DateTime(currentYear, currentMonth, 1).AddMonths(-1);
            var previousMonth = (short)previous.Month;
            var previousYear = (short)previous.Year;

            // The context object captures the employee, both month/year pairs, a new calculator
            // and the repository for the work delegate. Parent.DataService is still read directly
            // inside the delegate.
            TaskHelper.ExecuteAsync(new
            {
                Employee,
                CurrentMonth = currentMonth,
                CurrentYear = currentYear,
                PreviousMonth = previousMonth,
                PreviousYear = previousYear,
                Calculator = new EmployeeFactorCalculator(),
                DataRepository = Parent.DataService.DataRepository,
            },
                (context) =>
                {
                    // Previous and current months go through the same fetch-then-Calculate steps,
                    // each with its own month and year from the context.
                    var previousMonthSchedulingData =
                        Parent.DataService.SchedulingRepository.GetSchedulingForMonthAndEmployeeFast(
                            context.Employee.E_EmployeeID, context.PreviousMonth, context.PreviousYear);

                    var previousMonthProcessor = context.Calculator.Calculate(context.Employee,
                        context.PreviousMonth, context.PreviousYear, previousMonthSchedulingData,
                        context.DataRepository);

                    var currentMonthSchedulingData =
                        Parent.DataService.SchedulingRepository.GetSchedulingForMonthAndEmployeeFast(
                            context.Employee.E_EmployeeID, context.CurrentMonth, context.CurrentYear);

                    var currentMonthProcessor = context.Calculator.Calculate(context.Employee,
                        context.CurrentMonth, context.CurrentYear, currentMonthSchedulingData,
                        context.DataRepository);

                    var previousCostunit =
                        Parent.DataService.SchedulingRepository.GetEmployeeDefaultCostUnitForMonth(
                            context.Employee.E_EmployeeID, context.PreviousMonth, context.PreviousYear);

                    var contractWeekWorkTime =
                        Parent.DataService.SchedulingRepository.GetEmployeeCurrentContractWeekWorkTime(
                            context.Employee.E_EmployeeID);

                    // The tuple order (previous factors, current factors, previous cost-unit
                    // object id, contract hours) must match the Item1 to Item4 reads in the result
                    // delegate.
                    return Tuple.Create(previousMonthProcessor, currentMonthProcessor, previousCostunit,
                        contractWeekWorkTime);
                },
                (result) =>
                {
                    PreviousMonthResult = result.Item1;
                    CurrentMonthResult = result.Item2;

                    // The repository names the previous month's default site; its cost unit is
                    // what the current month's is compared with. A missing one becomes "fehlt",
                    // which CurrentMonthCostUnitChanged deliberately ignores.
                    PreviousMonthCostUnit = result.Item3 is int objectID && Parent.DataService.DataRepository.C_Objects.TryGetValue(objectID, out var previousObject)
                        ? previousObject.CostUnit.ToString() : "fehlt";
                    // Assigned before Refresh, so ContractWeekWorkTimeIsViolated already sees the
                    // contract hours when the warning is computed.
                    ContractWeekWorkTime = result.Item4;

                    // Must follow the assignments above, because Refresh reads PreviousMonthResult
                    // and CurrentMonthResult.
                    Refresh();
                    completed?.Invoke();
                });
        }

        /// <summary>
        /// A null result leaves that month's properties unchanged, e.g. the cost unit keeps its
        /// placeholder. The warning is the OR of five flags. Example: a current week of 42 hours
        /// exceeds forty, so the warning is set and the row is selected for printing.
        /// </summary>
        private void Refresh()
        {
            if (PreviousMonthResult != null)
            {
                PreviousMonthWeekWorkTime = PreviousMonthResult.TotalWeekWorkTime;
                PreviousMonthWeekWorkDays = PreviousMonthResult.TotalWeekWorkDays;
            }

            if (CurrentMonthResult != null)
            {
                CurrentMonthWeekWorkTime = CurrentMonthResult.TotalWeekWorkTime;
                CurrentMonthCostUnit = CurrentMonthResult.DefaultCostUnit;
                CurrentMonthWeekWorkDays = CurrentMonthResult.TotalWeekWorkDays;
            }

            ShowFactorWarning = ContractWeekWorkTimeIsViolated ||
                                CurrentMonthWeekWorkTimeExceedsFortyHours ||
                                CurrentMonthWeekWorkTimeChanged ||
                                CurrentMonthCostUnitChanged ||
                                CurrentMonthWeekWorkDaysChanged;

            // Overwrites any manual selection each time data is reloaded.
            IsSelectedForPrinting = ShowFactorWarning;
        }

        private void ShowEmployeeInfo()
        {
            // Unlike the list row's dialog call, this passes EmployeeName, which already contains
            // the employee number.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PubSubEvent<IShowUserDialogEvent>>()
                .Publish(new ShowEmployeeMonthInfoEvent(Parent.MonthSelectorVM.SelectedMonth.Month,
                    Parent.MonthSelectorVM.SelectedYear, Employee.E_EmployeeID,
                    EmployeeName, Employee.EmployeeNumber));
        }
    }
}
