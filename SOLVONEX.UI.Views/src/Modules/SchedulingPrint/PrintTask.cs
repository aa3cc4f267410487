/*
 * Builds the printable monthly schedule pages for one object, or recalculates and stores its
 * billing data instead of printing. Run builds the task on the caller's thread, where Initialize
 * resolves the services, looks up the object and company, and collects wage types. It then runs
 * LoadData on a thread-pool thread. LoadData fetches the month's scheduling data or reuses data
 * passed in. It picks and filters the work zones, makes one DayItem per calendar day, and creates
 * and calculates a ZoneScheduleItem for each zone with this task as its parent. Finally it splits
 * the zones into pages of one or three.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using SOLVONEX.SharedLibrary.Services;

using SOLVONEX.UI.Views.Modules.Scheduling.Helper;
using SOLVONEX.UI.Views.Modules.SchedulingPrint.Items;

namespace SOLVONEX.UI.Views.Modules.SchedulingPrint;

public class PrintTask : BindableBase, IZoneScheduleParent
{
    /// <summary>
    /// monthScheduleResult may be null. The null-forgiving assignment stores it as it is, and
    /// LoadData then loads the data itself.
    /// </summary>
    private PrintTask(bool printEmptyWorkZones, bool singleWorkzonePrint, bool refreshBilling, bool refreshCalculation,
        short year, short month, int cObjectID, int? cWorkZoneId, int? eEmployeeId, int taskId, int taskCount,
        string? doi,
        ISchedulingMonthDataResult? monthScheduleResult)
    {
        PrintEmptyWorkZones = printEmptyWorkZones;
        SingleWorkzonePrint = singleWorkzonePrint;
        RefreshBilling = refreshBilling;
        RefreshCalculation = refreshCalculation;
        Year = year;
        Month = month;
        ObjectID = cObjectID;
        WorkZoneIdFilter = cWorkZoneId;
        EmployeeIdFilter = eEmployeeId;
        TaskId = taskId;
        TaskCount = taskCount;
        Doi = doi;
        MonthScheduleResult = monthScheduleResult!;
        Initialize();
    }

    /// <summary>
    /// LoadData fills this with at most one schedule per work zone, ordered by zone number.
    /// </summary>
    private List<S_ZoneSchedules> ActiveWorkZones { get; set; } = null!;
    public List<ZoneScheduleItem> AllZoneSchedules { get; private set; } = null!;

    public C_Companies Company { get; set; } = null!;

    public FederalStates CurrentFederalState { get; private set; }

    public short CurrentFederalStateID { get; private set; }
    public S_MonthSchedules CurrentMonthSchedule { get; private set; } = null!;

    public IDataRepository DataRepository => DataService!.DataRepository;

    public string? Doi { get; set; }

    public int? EmployeeIdFilter { get; set; }
    public IDataService DataService { get; set; } = null!;
    public List<DayItem> Days { get; private set; } = null!;
    private ILoadingDialogService LoadingDialogService { get; set; } = null!;

    private ILogger Logger { get; set; } = null!;

    public short Month { get; private set; }

    public ISchedulingMonthDataResult MonthScheduleResult { get; private set; } = null!;

    public C_Objects Object { get; private set; } = null!;
    public int ObjectID { get; private set; }
    private bool PrintEmptyWorkZones { get; set; }

    public bool RefreshBilling { get; private set; }

    public bool RefreshCalculation { get; set; }

    public List<PrintPageViewVM> ResultViewModels { get; private set; } = null!;

    public bool SingleWorkzonePrint { get; set; }

    private INavigationStatusService StatusService { get; set; } = null!;

    /// <summary>
    /// Holds the wage types of deviations flagged to be subtracted from the flat charge. The set
    /// keeps each type once, even when several deviations share it.
    /// </summary>
    public HashSet<WageType> SubstractWageTypesFromFlatCharge { get; private set; } = null!;

    public int TaskCount { get; set; }
    public int TaskId { get; set; }

    public int? WorkZoneIdFilter { get; set; }

    public short Year { get; private set; }

    /// <summary>
    /// Initialize runs from the constructor, so these service and dictionary lookups happen on the
    /// thread that calls Run. Any exception they raise is thrown by Run itself, not through the
    /// returned task.
    /// </summary>
    private void Initialize()
    {
        DataService = ServiceLocator.Current.GetInstance<IDataService>();
        Logger = ServiceLocator.Current.GetInstance<ILogger>();
        StatusService = ServiceLocator.Current.GetInstance<INavigationStatusService>();
        LoadingDialogService = ServiceLocator.Current.GetInstance<ILoadingDialogService>();

        Object = DataService.DataRepository.C_Objects[ObjectID];
        Company = DataService.DataRepository.C_Companies[Object.C_CompanyID];

        SubstractWageTypesFromFlatCharge = new();
        foreach (TY_S_HoursRealDeviations deviation in DataService.DataRepository.TY_S_HoursRealDeviations.Values
                     .OrderBy(x => x.SortOrder))
        {
            if (!deviation.SubstractFromFlatCharge)
            {
                continue;
            }

            // Flagged deviations without a wage type add nothing.
            if (deviation.TY_S_WageTypeID.HasValue)
            {
                SubstractWageTypesFromFlatCharge.Add((WageType)deviation.TY_S_WageTypeID);
            }
        }

        ResultViewModels = new List<PrintPageViewVM>();
        AllZoneSchedules = new List<ZoneScheduleItem>();
    }

    /// <summary>
    /// Results land in ResultViewModels. The list stays empty when no month schedule matches or
    /// when a refresh was requested.
    /// </summary>
    private void LoadData()
    {
        // The loading dialog appears only when no data was passed in. The finally block hides it
        // again whatever the outcome.
        ILoadingDialogMessage? msg = MonthScheduleResult is not null
            ? null
            : LoadingDialogService.ShowDialog($"Lade Daten für KST: {Object.CostUnit} - {Object.Name}   ({TaskId} / {TaskCount})",
                false);
        try
        {
            DataService.Initialize(null);

            // Data passed to Run is reused. Otherwise it is loaded synchronously on the pool
            // thread that runs LoadData, with RefreshBilling passed through.
            MonthScheduleResult ??=
                DataService.SchedulingRepository.GetSchedulingForMonthAndObjectSync(ObjectID,
                    Month, Year, RefreshBilling);

            CurrentMonthSchedule =
                MonthScheduleResult.S_MonthSchedules.FirstOrDefault(x => x.Month == Month && x.Year == Year)!;

            // With no schedule for this month and year, nothing is built and the task completes
            // without pages.
            if (CurrentMonthSchedule is null)
            {
                return;
            }

            // Keeps this month's zones that exist in C_WorkZones, and the first schedule found for
            // each zone. Zones are sorted by number padded to five digits, so "2" (as "00002")
            // comes before "10". The count is capped at the month's WorkZoneCount.
            ActiveWorkZones = MonthScheduleResult.S_ZoneSchedules.Where(x =>
                        x.S_MonthScheduleID == CurrentMonthSchedule.S_MonthScheduleID &&
                        DataService.DataRepository.C_WorkZones.ContainsKey(x.C_WorkZoneID))
                    .GroupBy(x => x.C_WorkZoneID)
                    .Select(x => x.First())
                    .OrderBy(x => DataService.DataRepository.C_WorkZones[x.C_WorkZoneID].Number.PadLeft(5, '0'))
                    .Take(CurrentMonthSchedule.WorkZoneCount)
                    .ToList();


            // The filters apply after the cap, so they narrow the zones already chosen rather than
            // pulling in others. A null filter matches every zone.
            if (EmployeeIdFilter != null || WorkZoneIdFilter != null)
            {
                ActiveWorkZones = ActiveWorkZones
                    .Where(x => (EmployeeIdFilter == null || x.E_EmployeeID == EmployeeIdFilter) &&
                                (WorkZoneIdFilter == null || x.C_WorkZoneID == WorkZoneIdFilter))
                    .ToList();
            }

            // The object's federal state takes precedence over the company's. The ID becomes a
            // single bit: ID 3 gives 2^(3-1) = 4.
            CurrentFederalStateID = Object.TY_COM_FederalStateID ?? Company.TY_COM_FederalStateID;
            CurrentFederalState = (FederalStates)Math.Pow(2, CurrentFederalStateID - 1);

            // The loop walks from the 1st until the month rolls over, so February 2024 yields 29
            // items. Every page shares this same list.
            DateTime current = new(Year, Month, 1);
            Days = new();
            while (current.Month == Month)
            {
                DayItem di = new(current);
                di.DayType = HolidayCalculator.GetDayType(current, DataService.DataRepository, CurrentFederalStateID,
                    ObjectID,
                    out HolidayInformation hi);
                di.HolidayInformation = hi;
                Days.Add(di);
                current = current.AddDays(1);
            }

            // This loop builds the day rows for all zones. Calculate runs only in the next loop,
            // after every zone has its rows.
            foreach (S_ZoneSchedules workZoneSchedule in ActiveWorkZones)
            {
                C_WorkZones workZone = DataService.DataRepository.C_WorkZones[workZoneSchedule.C_WorkZoneID];
                ZoneScheduleItem zsi = new(this, workZoneSchedule,
                    workZone);

                zsi.CalculateDayRows();
                AllZoneSchedules.Add(zsi);
            }

            foreach (ZoneScheduleItem zsi in AllZoneSchedules)
            {
                zsi.Calculate();
                // In refresh mode each zone stores its billing info, and is told whether billing
                // itself is being refreshed.
                if (RefreshBilling || RefreshCalculation)
                {
                    zsi.PersistBillingInfo(RefreshBilling);
                }
            }

            // Refresh runs end here, so no print pages are created.
            if (RefreshBilling || RefreshCalculation)
            {
                return;
            }

            // Empty zones are dropped unless PrintEmptyWorkZones is set.
            List<ZoneScheduleItem> zoneSchedules =
                AllZoneSchedules.Where(x => PrintEmptyWorkZones || x.IsEmpty is false).ToList();

            // A page holds one zone or three. With 7 zones and a page size of 3, totalPageCount =
            // ceil(7/3) = 3, and the last page has only Schedule1 set.
            int pageSize = SingleWorkzonePrint ? 1 : 3;
            int totalPageCount = (int)Math.Ceiling(zoneSchedules.Count / (double)pageSize);
            // All pages of this task share one creation timestamp and one version string.
            DateTime created = DateTime.Now;
            string version = $"v. {StatusService.ClientVersion} © Example Software {System.DateTime.Now.Year}";
            int p = 0;
            bool firstPageDoi = false;
            for (int i = 0; i < zoneSchedules.Count; i += pageSize)
            {
                PrintPageViewVM printPage = new()
                {
                    CompanyName = Company.CompanyName,
                    CompanyNumber = Company.CompanyNumber,
                    CostUnit = Object.CostUnit,
                    Created = created.ToString("dd.MM.yyyy HH:mm"),
                    FederalState = CurrentFederalState.ToString(),
                    Month = Month,
                    ObjectName = Object.Name,
                    Page = ++p,
                    TotalPages = totalPageCount,
                    Year = Year,
                    Version = version,
                    Days = Days,
                };

                List<ZoneScheduleItem> localSchedules = zoneSchedules.Skip(i).Take(pageSize).ToList();

                printPage.Schedule1 = localSchedules.Count > 0 ? localSchedules[0] : null;
                printPage.Schedule2 = localSchedules.Count > 1 ? localSchedules[1] : null;
                printPage.Schedule3 = localSchedules.Count > 2 ? localSchedules[2] : null;


                // The Doi goes on the first page only.
                if (Doi is not null && !firstPageDoi)
                {
                    firstPageDoi = true;
                    printPage.Doi = Doi;
                }

                ResultViewModels.Add(printPage);
            }
        }
        catch (Exception exception)
        {
            // The exception is logged and rethrown, so the task returned by Run faults with the
            // original exception.
            Logger.LogError(exception, "[ReportTask] Error while loading/processing data");
            throw;
        }
        finally
        {
            if (msg is not null)
            {
                LoadingDialogService.HideDialog(msg.ID);
            }
        }
    }

    /// <summary>
    /// Run constructs the task synchronously, then runs LoadData on a pool thread. It returns the
    /// task object itself, so callers read ResultViewModels or AllZoneSchedules from it.
    /// </summary>
    public static Task<PrintTask> Run(bool printEmptyWorkZones, bool singleWorkzonePrint, bool refreshBilling,
        bool refreshCalculation,
        short year, short month, int cObject, int? cWorkZoneId, int? eEmployeeId, int taskId, int taskCount,
        string? doi = null,
        ISchedulingMonthDataResult? monthScheduleResult = null)
    {
        PrintTask task = new(printEmptyWorkZones, singleWorkzonePrint, refreshBilling, refreshCalculation, year, month,
            cObject, cWorkZoneId, eEmployeeId,
            taskId, taskCount, doi, monthScheduleResult);

        return Task.Run(() =>
        {
            task.LoadData();
            return task;
        });
    }
}
