/*
 * Shows one employee's monthly summary in a dialog. OnNavigatedTo reads the month, year and
 * employee from the navigation parameters and brings the month selector into line with them. It
 * then calls LoadEmployeeData, which sets the header and asks EmployeeLimitValidator for limit
 * items through a callback. That callback fills EmployeeZones and then starts
 * EmployeeWorkConflictCheck, whose text ends up in Conflicts. IsInitialzed stops selector changes
 * made during navigation from loading data; after navigation, a selector change reloads.
 * SearchText filters the default collection view over EmployeeZones.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Dialogs.Events;
using SOLVONEX.UI.Views.Modules.CustomsList;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views;

[RegisterDependency(DependencyReuse.Transient)]
public class EmployeeMonthInfoVM : BindableBase, IRegionMemberLifetime, INavigationAware
{
    #region members

    private string _headerLabel;
    private string _searchText;
    private bool _showFlatChargeWarning;

    /// <summary>
    /// False lets Prism remove this view model's view from its region once it is navigated away, so
    /// each navigation gets a fresh transient instance.
    /// </summary>
    public bool KeepAlive => false;

    #endregion members

    #region ctor

    public EmployeeMonthInfoVM()
    {
        // Services are resolved through ServiceLocator inside Initialize, so DataService and
        // ConfigService are set before any navigation call uses them.
        Initialize();
    }

    #endregion ctor

    #region properties

    public DelegateCommand CloseDialogCommand { get; private set; }

    public IConfigService ConfigService { get; set; }

    public IDataService DataService { get; set; }

    public int EmployeeID { get; set; }

    public string EmployeeName { get; set; }

    public string EmployeeNumber { get; set; }

    public ObservableCollection<EmployeeInfoItem> EmployeeZones { get; set; }

    public string HeaderLabel
    {
        get => _headerLabel;
        set
        {
            _headerLabel = value;
            RaisePropertyChanged(nameof(HeaderLabel));
        }
    }

    /// <summary>
    /// False while OnNavigatedTo is still setting fields and the selector, so that
    /// ReloadAfterDateChanged ignores selector events until one explicit load has been started.
    /// </summary>
    public bool IsInitialzed { get; set; }

    public short Month { get; set; }

    public MonthSelectorVM MonthSelectorVM { get; set; }

    public string SearchText
    {
        get => _searchText;
        set
        {
            _searchText = value;
            // The field is assigned first, so OnSearchTextChanged already filters on the new value
            // before bindings are notified.
            OnSearchTextChanged();
            RaisePropertyChanged(nameof(SearchText));
        }
    }

    public bool ShowFlatChargeWarning
    {
        get => _showFlatChargeWarning;
        set
        {
            _showFlatChargeWarning = value;
            RaisePropertyChanged(nameof(ShowFlatChargeWarning));
        }
    }

    public short Year { get; set; }

    #endregion properties

    #region methods

    public void CloseDialog()
    {
        var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        eventAggregator.GetEvent<PubSubEvent<ICloseUserDialogEvent>>().Publish(new CloseUserDialogEvent());
    }

    private void Initialize()
    {
        CloseDialogCommand = new DelegateCommand(CloseDialog);

        MonthSelectorVM = new MonthSelectorVM(false);
        // Both events lead to ReloadAfterDateChanged, which reads the selector's current month and
        // year rather than the event arguments.
        MonthSelectorVM.MonthChanged += MonthSelectorVM_MonthChanged;
        MonthSelectorVM.YearChanged += MonthSelectorVM_YearChanged;

        EmployeeZones = new();

        DataService = ServiceLocator.Current.GetInstance<IDataService>();
        ConfigService = ServiceLocator.Current.GetInstance<IConfigService>();
    }

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    private void LoadEmployeeData()
    {
        // The values are copied into locals so both callbacks use the month, year and employee of
        // this call even if the properties change before the callbacks run. new DateTime throws
        // ArgumentOutOfRangeException for a month outside 1–12.
        var year = Year;
        var month = Month;
        var employeeId = EmployeeID;
        DateTime currentMonth = new(year, month, 1);
        HeaderLabel = $"Monatsübersicht {EmployeeName} ({EmployeeNumber}) für {currentMonth:MMM. yyyy}";

        EmployeeLimitValidator.GetFlatChargeLimit(DataService, ConfigService, employeeId, EmployeeName, year, month, result =>
        {
            // The list is cleared on every result, so a reload replaces the previous month's
            // items. If the result has no items, the list stays empty and ShowFlatChargeWarning
            // and the header keep their earlier values.
            EmployeeZones.Clear();

            if (result.EmployeeLimitInfoItems.Any())
            {
                foreach (var item in result.EmployeeLimitInfoItems)
                {
                    EmployeeInfoItem eh = new(this, item);
                    EmployeeZones.Add(eh);
                }

                ShowFlatChargeWarning = result.ShowFlatChargeWarning;
                // The sums are appended with the "c" format, which uses the current culture's
                // currency symbol and decimals.
                if (result.ShowFlatCharge)
                    HeaderLabel = $"{HeaderLabel}  PAUSCH.: {result.FlatChargeSum:c} ZUSATZ: {result.AdditionSum:c} Fx: {result.HolidaySum:c} UNPROD.: {result.UnproductiveSum:c} GESAMT: {result.TotalSum:c}";
            }

            // The conflict check starts only after the limit result has arrived. It looks up the
            // employee entity by ID in E_Employees and runs for every load, including one that
            // returned no items.
            EmployeeWorkConflictCheck.CheckEmployee(DataService.DataRepository.E_Employees[employeeId], year, month, completed =>
            {
                Conflicts = completed;
                RaisePropertyChanged(nameof(Conflicts));
            });
        });
    }

    /// <summary>
    /// Null until the first conflict check completes. An empty string means the check found no
    /// conflicts or failed.
    /// </summary>
    public string? Conflicts { get; set; }

    private void MonthSelectorVM_MonthChanged(MonthItem newMonth) => ReloadAfterDateChanged();

    private void MonthSelectorVM_YearChanged(short newYear) => ReloadAfterDateChanged();

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        IsInitialzed = false;

        // A missing parameter becomes an empty string, which short.Parse and int.Parse reject with
        // a FormatException. Name and number fall back to empty text instead.
        Month = short.Parse((navigationContext.Parameters["month"])?.ToString() ?? "");
        Year = short.Parse((navigationContext.Parameters["year"])?.ToString() ?? "");

        EmployeeID = int.Parse((navigationContext.Parameters["employeeID"])?.ToString() ?? "");
        EmployeeName = (navigationContext.Parameters["employeeName"])?.ToString() ?? "";
        EmployeeNumber = (navigationContext.Parameters["employeeNumber"])?.ToString() ?? "";

        // First throws if no selector entry has this month. Any change events these assignments
        // raise reach ReloadAfterDateChanged while IsInitialzed is false, so only the load below
        // runs.
        if (MonthSelectorVM.SelectedMonth.Month != Month)
            MonthSelectorVM.SelectedMonth = MonthSelectorVM.Months.First(x => x.Month == Month);
        if (MonthSelectorVM.SelectedYear != Year)
            MonthSelectorVM.SelectedYear = Year;

        IsInitialzed = true;
        LoadEmployeeData();
    }

    private void OnSearchTextChanged()
    {
        // WPF bindings to EmployeeZones use this default view, so setting its Filter changes what
        // the bound list shows. Setting it to null shows every item again.
        ICollectionView filteredView = CollectionViewSource.GetDefaultView(EmployeeZones);

        if (string.IsNullOrWhiteSpace(SearchText))
        {
            filteredView.Filter = null;
        }
        else
        {
            // Matching is a case-insensitive substring test after trimming, for example "ab "
            // matches an ObjectName of "Lab".
            var trimmedSearchText = SearchText.ToLower().Trim();
            filteredView.Filter = item => ((EmployeeInfoItem)item).ObjectName.ToLower().Trim().Contains(trimmedSearchText);
        }
    }

    private void ReloadAfterDateChanged()
    {
        if (IsInitialzed)
        {
            // The selector's state becomes the source of truth here, and LoadEmployeeData then
            // reads these properties.
            Month = MonthSelectorVM.SelectedMonth.Month;
            Year = MonthSelectorVM.SelectedYear;

            LoadEmployeeData();
        }
    }

    #endregion methods
}

/// <summary>
/// Checks for parts of workdays that cause conflicts
/// </summary>
public static class EmployeeWorkConflictCheck
{
    /// <summary>
    /// Checks the workdays of an employee in a month for overlapping times and reports the affected workdays.
    /// </summary>
    public static void CheckEmployee(SOLVONEX.Modules.DataModel.E_Employees employee, short year, short month, Action<string> completed)
    {
        // The EmployeeItem is built before the work is handed to TaskHelper.ExecuteAsync. The work
        // delegate returns the report text, which the second delegate passes on to completed.
        EmployeeItem item = new(null, employee, true);

        TaskHelper.ExecuteAsync(() =>
        {
            string result = "";
            var loadingDialogService = ServiceLocator.Current.GetInstance<ILoadingDialogService>();
            var configService = ServiceLocator.Current.GetInstance<IConfigService>();
            // The loading dialog is hidden in the finally block, so it closes whether the check
            // succeeds or throws.
            var loadingDialog = loadingDialogService.ShowDialog($"Überprüfe Überschneidungs-Konflikte {employee.LastName}, {employee.FirstName}", false);
            try
            {
                var employeeItems = new List<EmployeeItem>()
                {
                    item
                };

                var printTasks = PrintTask.LoadPrintTasks(employeeItems, year, month, configService!);

                // Page models are flattened in employee-number, last-name and first-name order.
                // With the single employee passed here, this mainly keeps the order of that
                // employee's pages.
                var pageModels =
                    printTasks
                        .OrderBy(x => x.Employee.EmployeeNumber)
                        .ThenBy(x => x.Employee.LastName)
                        .ThenBy(x => x.Employee.FirstName)
                        .SelectMany(x => x.ResultPageModels)
                        .ToList();

                var allConflicts = new List<CustomsList.Print.Model.EmployeeWorkdayPart>();
                foreach (var model in pageModels.ToArray())
                {
                    if (model.HasIntersections())
                    {
                        // For each page model that reports intersections, every workday part of
                        // all its zones is collected, not only the parts that overlap.
                        allConflicts.AddRange(model.EmployeeWorkzones.SelectMany(x => x.Workdays));
                    }
                }

                // With no conflicts the result stays an empty string.
                if (allConflicts.Any())
                {
                    result += $"Es wurden folgende Überschneidungs-Konflikte für {employee.LastName}, {employee.FirstName} ({employee.EmployeeNumber}) im Monat {month}/{year} gefunden: {Environment.NewLine}{Environment.NewLine}";

                    // The report lines are sorted by day, start, end and then cost unit.
                    foreach (var workday in allConflicts.OrderBy(x => x.Day).ThenBy(x => x.StartDateTime).ThenBy(x => x.EndDateTime).ThenBy(x => x.Parent.CostUnit))
                    {
                        result += $"{workday.Day:dd.MM.yyyy} | {workday.WorkStart:hh\\:mm}-{workday.WorkEnd:hh\\:mm} | {workday.Parent.CostUnit} - {workday.Parent.ObjectName} - R {workday.Parent.Workzone} | {workday.Hint} {Environment.NewLine}";
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, so completed still receives the text built
                // before the exception, possibly empty.
                var logger = ServiceLocator.Current.GetInstance<Microsoft.Extensions.Logging.ILogger>();
                logger.LogError(ex, $"[EmployeeWorkConflictCheck] error during check for employee {employee.E_EmployeeID} and month {month}.{year}.");
            }
            finally
            {
                loadingDialogService.HideDialog(loadingDialog.ID);
            }

            return result;
        }, result =>
        {
            // The null-conditional call means a null callback simply discards the result.
            completed?.Invoke(result);
        });
    }
}
