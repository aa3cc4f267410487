/*
 * One row of the maximum work time check, for a single employee. LoadData builds the employee's
 * bills for the parent's selected month in the background and finds two days: the one with the
 * most real hours and the one with the most summed deviation and holiday hours. It writes both
 * into bindable properties whose ExceedsLimit flags mark values over 13 and 8 hours. Two commands
 * publish events to open the employee's bill view or a month info dialog for the same month.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.EmployeeBills;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.CheckMaxWorkTimes.Items
{
    public class EmployeeItem : BindableBase
    {
        public EmployeeItem(CheckMaxWorkTimesViewVM parent, E_Employees employee)
        {
            Parent = parent;
            Employee = employee;
            Initialize();
        }

        public E_Employees Employee { get; }

        /// <summary>
        /// Set once in Initialize as " number - last, first"; the format string begins with a
        /// space.
        /// </summary>
        public string EmployeeName { get; set; }

        public DateTime? MaxDayDay
        {
            get => _maxDayDay;
            set
            {
                _maxDayDay = value;
                RaisePropertyChanged(nameof(MaxDayDay));
            }
        }

        public double? MaxDayWork
        {
            get => _maxDayWork;
            set
            {
                _maxDayWork = value;
                RaisePropertyChanged(nameof(MaxDayWork));
                RaisePropertyChanged(nameof(MaxDayWorkExceedsLimit));
            }
        }

        /// <summary>
        /// Lifted comparison: a null MaxDayWork gives false, so a row without a value is not
        /// flagged. The MaxDayWork setter raises this property too.
        /// </summary>
        public bool MaxDayWorkExceedsLimit => MaxDayWork > 13;

        public DateTime? MaxDeviationDay
        {
            get => _maxDeviationDay;
            set
            {
                _maxDeviationDay = value;
                RaisePropertyChanged(nameof(MaxDeviationDay));
            }
        }

        public double? MaxDeviationPerDay
        {
            get => _maxDeviationPerDay;
            set
            {
                _maxDeviationPerDay = value;
                RaisePropertyChanged(nameof(MaxDeviationPerDay));
                RaisePropertyChanged(nameof(MaxDeviationPerDayExceedsLimit));
            }
        }

        public string MaxDeviationPerDayString
        {
            get => _maxDeviationPerDayString;
            set
            {
                // Equal values raise no change notification.
                if (value == _maxDeviationPerDayString) return;
                _maxDeviationPerDayString = value;
                RaisePropertyChanged(nameof(MaxDeviationPerDayString));
            }
        }

        /// <summary>
        /// Null yields false; the MaxDeviationPerDay setter raises this property.
        /// </summary>
        public bool MaxDeviationPerDayExceedsLimit => MaxDeviationPerDay > 8;

        public CheckMaxWorkTimesViewVM Parent { get; }
        public DelegateCommand ShowEmployeeBillCommand { get; set; }
        public DelegateCommand ShowEmployeeInfoCommand { get; private set; }

        /// <summary>
        /// Creates a PrintTask for current month and iterates through bills to find out the maximum work day
        /// and the maximum deviation per day.
        /// </summary>
        public void LoadData(Action completed = null)
        {
            // Year and month are read before the background work starts, so the result belongs to
            // the selection at call time even if it changes meanwhile.
            var currentYear  = Parent.MonthSelectorVM.SelectedYear;
            var currentMonth = Parent.MonthSelectorVM.SelectedMonth.Month;

            TaskHelper.ExecuteAsync(async () =>
                {
                    var result = await PrintTask.Run(currentYear, currentMonth, Employee);
                    var maxDayWork = 0d;
                    var maxDeviationPerDay = 0d;
                    // MinValue stands for no day found and is passed on unchanged when nothing
                    // qualifies.
                    var maxDayDay = DateTime.MinValue;
                    var maxDeviationDay = DateTime.MinValue;
                    // Keyed by calendar date, then by duty short name, holding summed hours.
                    var dayDuviations = new Dictionary<DateTime, Dictionary<string, double>>();

                    foreach (var bill in result.ResultPageModels)
                    {
                        foreach (var wz in bill.EmployeeWorkzones)
                        {
                            foreach (var wd in wz.Workdays)
                            {
                                var workday = wd.Value;

                                var dutyName = "";
                                var hours    = 0d;
                                // A workday with a deviation counts unless the deviation is
                                // subtracted from the flat charge or its short name is P. Its
                                // hours are target plus additional, e.g. 8 + 2 = 10.
                                if (workday.TY_S_HoursRealDeviationID.HasValue)
                                {
                                    var deviation = Parent.Parent.DataService.DataRepository.TY_S_HoursRealDeviations[workday.TY_S_HoursRealDeviationID.Value];
                                    if (!deviation.SubstractFromFlatCharge && deviation.ShortName != "P")
                                    {
                                        dutyName = deviation.ShortName;
                                        hours    = workday.WorkHoursTarget + workday.WorkHoursAddtional;
                                    }
                                }
                                else if (workday.DayType == DayType.PublicHoliday && workday.WorkHoursPlanned > 0 && !workday.IsDeviation)
                                {
                                    // A planned public holiday without deviation counts as Fx with
                                    // its target hours. Negative additional hours reduce them but
                                    // not below zero, e.g. 8 and -3 give 5, and 8 and -10 give 0.
                                    dutyName = "Fx";
                                    hours    = workday.WorkHoursTarget;

                                    if (workday.WorkHoursAddtional < 0)
                                        hours = Math.Max(0, (hours + workday.WorkHoursAddtional));
                                }
                                else if (workday.DayType == DayType.PublicHoliday && workday.WorkHoursAddtional > 0 && !workday.IsDeviation)
                                {
                                    // Reached only when planned hours are not above zero, so only
                                    // the positive additional hours count as Fx.
                                    dutyName = "Fx";
                                    hours    = workday.WorkHoursAddtional;
                                }

                                // Entries with zero or negative hours or an empty duty name are
                                // skipped, so days with nothing qualifying get no dictionary
                                // entry.
                                if (hours > 0 && !string.IsNullOrWhiteSpace(dutyName))
                                {
                                    if (!dayDuviations.ContainsKey(workday.Day.Date))
                                        dayDuviations[workday.Day.Date] = new Dictionary<string, double>();

                                    var dayDeviation = dayDuviations[workday.Day.Date];

                                    if (!dayDeviation.ContainsKey(dutyName))
                                        dayDeviation[dutyName] = 0;

                                    // The same duty on the same date from several workzones adds
                                    // up, e.g. U 4 and U 4 give U 8.
                                    dayDeviation[dutyName] += hours;
                                }
                            }
                        }

                        foreach (var day in bill.DaySummaries)
                        {
                            // A null HoursReal compares false, so such days are skipped. The
                            // strict comparison keeps the first day found on a tie.
                            if (day.Value.HoursReal > maxDayWork)
                            {
                                maxDayWork = day.Value.HoursReal.Value;
                                maxDayDay  = day.Key;
                            }
                        }
                    }

                    // calculate max daily deviation
                    var maxDeviationPerDayString = string.Empty;
                    if (dayDuviations.Any())
                    {
                        foreach (var day in dayDuviations)
                        {
                            // Daily total across duty names, e.g. Fx 4 plus U 5 gives 9, which
                            // MaxDeviationPerDayExceedsLimit flags as over 8.
                            var dayMax = day.Value.Sum(x => x.Value);
                            if (dayMax > maxDeviationPerDay)
                            {
                                maxDeviationPerDay = dayMax;
                                maxDeviationDay    = day.Key;
                                // Lists the winning day's entries ordered by duty name, e.g. "Fx:
                                // 4, U: 5".
                                maxDeviationPerDayString = string.Join(", ", day.Value.OrderBy(x => x.Key).Select(x => x.Key + ": " + x.Value));
                            }
                        }
                    }

                    return (maxDayWork: maxDayWork,
                            maxDayDay: maxDayDay,
                            maxDeviationPerDayString: maxDeviationPerDayString,
                            maxDeviationPerDay: maxDeviationPerDay,
                            maxDeviationDay: maxDeviationDay);
                },
                task =>
                {
                    var result = task.Result;
                    // With no positive real hours, MaxDayWork and MaxDayDay are left untouched and
                    // stay null or keep an earlier value. The deviation values are always
                    // assigned, including 0 and MinValue.
                    if (result.maxDayWork > 0)
                    {
                        MaxDayWork  = result.maxDayWork;
                        MaxDayDay   = result.maxDayDay;
                    }

                    MaxDeviationPerDay       = result.maxDeviationPerDay;
                    MaxDeviationDay          = result.maxDeviationDay;
                    MaxDeviationPerDayString = result.maxDeviationPerDayString;

                    // The caller's callback runs only after all properties are set.
                    completed?.Invoke();
                }); // TaskHelper.ExecuteAsync
        }

        private DateTime? _maxDayDay;
        private double? _maxDayWork;
        private DateTime? _maxDeviationDay;
        private double? _maxDeviationPerDay;
        private string _maxDeviationPerDayString;

        private void Initialize()
        {
            ShowEmployeeInfoCommand = new DelegateCommand(ShowEmployeeInfo);

            EmployeeName = $" {Employee.EmployeeNumber} - {Employee.LastName}, {Employee.FirstName}";
            ShowEmployeeBillCommand = new DelegateCommand(ShowEmployeeBill);            
        }
        private void ShowEmployeeBill()
        {
            // Stores employee, month, year and Preload in the settings before publishing the menu
            // change to the bills view, so these values are written by the time the request goes
            // out.
            var settings = ServiceLocator.Current.GetInstance<ISettingsService>();
            settings.LastEmployeeID = Employee.E_EmployeeID;
            settings.LastMonth      = Parent.MonthSelectorVM.SelectedMonth.Month;
            settings.LastYear       = Parent.MonthSelectorVM.SelectedYear;
            settings.Preload        = true;
            
            var msg = new ChangeMenuRequest { RequestedMenu = nameof(EmployeeBillsView) };
            Parent.Parent.Aggregator.GetEvent<PubSubEvent<IChangeMenuRequest>>().Publish(msg);
        }
        private void ShowEmployeeInfo()
        {
            // Takes the aggregator from the service locator instead of the parent, and publishes a
            // month info event for this employee with the parent's current month and year.
            var aggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            aggregator.GetEvent<PubSubEvent<IShowUserDialogEvent>>()
                      .Publish(new ShowEmployeeMonthInfoEvent(Parent.MonthSelectorVM.SelectedMonth.Month,
                                                              Parent.MonthSelectorVM.SelectedYear,
                                                              Employee.E_EmployeeID,
                                                              EmployeeName,
                                                              Employee.EmployeeNumber));
        }
    }
}
