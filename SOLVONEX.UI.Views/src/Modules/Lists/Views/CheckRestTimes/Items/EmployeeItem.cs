/*
 * Represents one employee as a row in the rest-time check and works out whether the break between
 * consecutive worked days falls under 11 hours. LoadData reads the month and year selected in the
 * parent view and runs PrintTask for this employee. It then walks the resulting day summaries in
 * order and writes RestTimeStatus and RestTimeFallsBelowLimit, which notify bound views. The
 * constructor builds both commands and the display name before any load. Both commands read the
 * parent's month selection at the moment they run.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.EmployeeBills;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
namespace SOLVONEX.UI.Views.Modules.Lists.Views.CheckRestTimes.Items;

public class EmployeeItem : BindableBase
{
    private string _restTimeStatus;
    private bool _restTimeFallsBelowLimit;

    public EmployeeItem(CheckRestTimesViewVM parent, E_Employees employee)
    {
        Parent = parent;
        Employee = employee;
        Initialize();
    }

    public E_Employees Employee { get; }
    public string EmployeeName { get; set; }
    public string RestTimeStatus
    {
        get => _restTimeStatus;
        set
        {
            if (value == _restTimeStatus)
                return;
            _restTimeStatus = value;
            RaisePropertyChanged();
        }
    }
    public bool RestTimeFallsBelowLimit
    {
        get => _restTimeFallsBelowLimit;
        set
        {
            if (value == _restTimeFallsBelowLimit)
                return;
            _restTimeFallsBelowLimit = value;
            RaisePropertyChanged();
        }
    }
    public CheckRestTimesViewVM Parent { get; }

    public DelegateCommand ShowEmployeeBillCommand { get; set; }
    public DelegateCommand ShowEmployeeInfoCommand { get; private set; }

    /// <summary>
    /// The year and month are captured before the asynchronous work starts, so the run uses the
    /// selection current at call time.
    /// </summary>
    public void LoadData(Action completed = null)
    {
        short currentYear = Parent.MonthSelectorVM.SelectedYear;
        short currentMonth = Parent.MonthSelectorVM.SelectedMonth.Month;

        TaskHelper.ExecuteAsync(
        async () => (await PrintTask.Run(currentYear, currentMonth, Employee)).ResultPageModels,
        result =>
        {
            // Each short break is kept as one tuple of end, next start and hours; identical tuples
            // are stored once.
            var restTimeLimitReached = new HashSet<(DateTime lastEnd, DateTime nextStart, double hours)>();
            // Carries over from day to day and across bills; null means there is no preceding
            // worked day to measure from.
            DateTime? lastEnd = null;

            foreach (var bill in result.Result)
            {
                foreach (var summary in bill.DaySummaries)
                {
                    var day = summary.Key.Date;
                    var daySummary = summary.Value;

                    // A day counts as worked only with positive real hours and both a start and an
                    // end. Any other day clears lastEnd, so a break that spans such a day is not
                    // checked.
                    if (daySummary.HoursReal > 0 && daySummary.WorkStart != null && daySummary.WorkEnd != null)
                    {
                        var actStart = daySummary.WorkStart.Value;

                        if (lastEnd != null)
                        {
                            var ruhezeit = actStart - lastEnd.Value;
                            var ruhezeitTotalHours = ruhezeit.TotalHours;
                            // Only strictly positive breaks under 11 hours are recorded. For
                            // example, an end at 22:00 followed by a start at 06:00 the next day
                            // gives 8.0 and is recorded. A start at or before the previous end
                            // gives zero or less and is skipped.
                            if (ruhezeitTotalHours > 0 && ruhezeitTotalHours < 11)
                                    restTimeLimitReached.Add((lastEnd.Value, actStart, ruhezeit.TotalHours));
                        }

                        lastEnd = daySummary.WorkEnd.Value;

                        // An end earlier than its start is read as crossing midnight. A start at
                        // 22:00 with an end at 06:00 on the same date becomes an end at 06:00 the
                        // next day, and the next break is measured from there.
                        if (lastEnd < actStart)
                            lastEnd = lastEnd + TimeSpan.FromDays(1);
                    }
                    else
                    {
                        lastEnd = null;
                    }
                }
            }

            if (restTimeLimitReached.Any())
            {
                RestTimeFallsBelowLimit = true;
                // A heading line is followed by one line per recorded break, showing end, next
                // start and the hours to one decimal.
                RestTimeStatus = @$"Ruhezeit von 11h unterschritten:{Environment.NewLine}" + String.Join(Environment.NewLine,
                    restTimeLimitReached.Select(x => $"Ende: {x.lastEnd:dd.MM. HH:mm} Beginn: {x.nextStart:dd.MM. HH:mm} Ruhezeit: {x.hours:F1}h"));
            }
            else
            {
                RestTimeStatus = "Keine Ruhezeit-Verletzung";
            }

            // The callback runs only after both status properties have been set.
            completed?.Invoke();
        });
    }

    private void Initialize()
    {
        ShowEmployeeInfoCommand = new DelegateCommand(ShowEmployeeInfo);
        // Starts with a space and joins number, last name and first name, for example " 42 - Last,
        // First".
        EmployeeName = $" {Employee.EmployeeNumber} - {Employee.LastName}, {Employee.FirstName}";
        ShowEmployeeBillCommand = new DelegateCommand(ShowEmployeeBill);
    }

    /// <summary>
    /// Stores the employee, month, year and the Preload flag in the settings service, then asks the
    /// parent's parent aggregator to switch to EmployeeBillsView. The settings are written first,
    /// so they are already in place when the request is published.
    /// </summary>
    private void ShowEmployeeBill()
    {
        var customSettingsService = ServiceLocator.Current.GetInstance<ISettingsService>();
        customSettingsService.LastEmployeeID = Employee.E_EmployeeID;
        customSettingsService.LastMonth = Parent.MonthSelectorVM.SelectedMonth.Month;
        customSettingsService.LastYear = Parent.MonthSelectorVM.SelectedYear;
        customSettingsService.Preload = true;

        var message = new ChangeMenuRequest
        {
            RequestedMenu = "EmployeeBillsView"
        };

        Parent.Parent.Aggregator.GetEvent<PubSubEvent<SharedLibrary.Events.IChangeMenuRequest>>()
                                   .Publish(message);
    }

    private void ShowEmployeeInfo()
    {
        // The event carries the selected month and year together with the employee's ID, display
        // name and number. It goes out on an aggregator resolved through the service locator, not
        // through the parent chain.
        var showEmployeeMonthInfoEvent = new ShowEmployeeMonthInfoEvent(Parent.MonthSelectorVM.SelectedMonth.Month, Parent.MonthSelectorVM.SelectedYear, Employee.E_EmployeeID, EmployeeName, Employee.EmployeeNumber);
        ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<Prism.Events.PubSubEvent<SharedLibrary.Events.IShowUserDialogEvent>>()
                                                    .Publish(showEmployeeMonthInfoEvent);
    }
}
