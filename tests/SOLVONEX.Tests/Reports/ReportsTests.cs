using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SOLVONEX.Modules.DataLayer;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.Tests.DataLayer;
using SOLVONEX.UI.Views.Modules.ReportingV2;
using SOLVONEX.UI.Views.Modules.ReportingV2.Items;
using SOLVONEX.UI.Views.Modules.ReportingV2.Views;
using UglyToad.PdfPig;
using Xunit;
using Factor = SOLVONEX.UI.Views.Modules.FactorList;

namespace SOLVONEX.Tests.Reports;

/// <summary>
/// The World's company in March 2025 (31 days from a Saturday; ISO weeks 9 to 14) with the week
/// cycles 1 (14-tägig) and 2 (1x monatlich).
/// </summary>
public static class ReportsWorld
{
    /// <summary>
    /// The program's DataService on the SQLite context; the lookups come from the test's repository,
    /// as [dbo].[GetDataRepository] would load them.
    /// </summary>
    public sealed class Service(TestRepository repository) : DataService(NullLogger.Instance, null, new DataLayer.Dialogs()), IDataService
    {
        IDataRepository IDataService.DataRepository => repository;
    }

    public static TimeScheduleEntities Create()
    {
        // Two decimals for "F", as Windows has it (ICU's de-DE has three).
        var culture = (CultureInfo)CultureInfo.GetCultureInfo("de-DE").Clone();
        culture.NumberFormat.NumberDecimalDigits = 2;
        CultureInfo.CurrentCulture = culture;
        var ctx = World.Create();
        ctx.AddRange(new TY_S_WeekCycles { TY_S_WeekCycleID = 1, Name = "14-tägig", ShortName = "14" },
                     new TY_S_WeekCycles { TY_S_WeekCycleID = 2, Name = "1x monatlich", ShortName = "1x" });
        return ctx;
    }

    /// <summary>
    /// A planned zone schedule (no jumper) with its week days: (day of week, hours).
    /// </summary>
    public static S_ZoneSchedules Zone(TimeScheduleEntities ctx, int objectID, short year, short month, int workZoneID, int? employeeID, short? cycle, bool? even, params (short Day, double Hours)[] days)
    {
        var zone = World.Zone(ctx, objectID, year, month, workZoneID, employeeID, 2);
        (zone.IsJumper, zone.TY_S_WeekCycleID, zone.IsCycleEven, zone.HourlyRate, zone.HoursTarget) = (false, cycle, even, 12.5, 40);
        foreach (var (day, hours) in days)
            ctx.Add(new S_WeekDaySchedules { S_ZoneSchedule = zone, DayOfWeek = day, HoursTotal = hours, WorkStart = new(6, 0, 0), WorkEnd = TimeSpan.FromHours(6 + hours) });
        return zone;
    }

    /// <summary>
    /// Stores the data and registers the service as the service locator's IDataService.
    /// </summary>
    public static Service Start(TimeScheduleEntities ctx)
    {
        ctx.Store();
        var service = new Service(new TestRepository
        {
            C_Companies = ctx.C_Companies.ToDictionary(x => x.C_CompanyID), C_Objects = ctx.C_Objects.ToDictionary(x => x.C_ObjectID),
            C_WorkZones = ctx.C_WorkZones.ToDictionary(x => x.C_WorkZoneID), E_Employees = ctx.E_Employees.ToDictionary(x => x.E_EmployeeID)
        });
        typeof(DataService).GetProperty(nameof(DataService.Context))!.SetValue(service, ctx);
        typeof(DataService).GetProperty(nameof(DataService.IsContextInitialized))!.SetValue(service, true);
        ServiceLocator.Current.SetServiceProvider(new ServiceCollection().AddSingleton<IDataService>(service).BuildServiceProvider());
        return service;
    }

    public static string Text(string file)
    {
        using var pdf = PdfDocument.Open(file);
        return string.Join("\n", pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
    }
}

public class FactorListTests
{
    /// <summary>
    /// Employee 1000 (default object 4711): 4711 R1 every week Mon and Wed 4 h; 4712 R1 in even
    /// weeks Fri 8 h. Employee 2000 (4712): 4800 R1 once a month Sat 8.7 h, 4711 R2 as jumper 5 h.
    /// </summary>
    private static List<Factor.PrintTask> March()
    {
        var ctx = ReportsWorld.Create();
        ReportsWorld.Zone(ctx, 10, 2025, 3, 101, 1000, null, null, (1, 4), (3, 4));
        ReportsWorld.Zone(ctx, 20, 2025, 3, 201, 1000, 1, true, (5, 8));
        ReportsWorld.Zone(ctx, 30, 2025, 3, 301, 2000, 2, false, (6, 8.7));
        ReportsWorld.Zone(ctx, 10, 2025, 3, 102, 2000, null, null, (0, 5)).IsJumper = true;
        ReportsWorld.Start(ctx);
        // As FactorListViewVM.PrintSelection and ExportSelection join them.
        return ctx.E_Employees.OrderBy(x => x.EmployeeNumber).ToList().Select(x => Factor.PrintTask.Run(2025, 3, x).Result).ToList();
    }

    [Fact]
    public void FactorListOfAnEmployeeIsCalculatedAndRendered()
    {
        var factors = March()[0].ResultPageModels.Single();

        var zones = factors.EmployeeZones.ToDictionary(x => x.Object.CostUnit);
        Assert.Equal(("jede Woche", 8d, true, "4,00h"), (zones[4711].RuleType, zones[4711].WeekWorkTime, zones[4711].IsDefaultCostUnit, zones[4711].WeekRules[DayOfWeek.Monday]));
        // Two weeks of 8 h in a month of 4.35 weeks.
        Assert.Equal(("14-tägig ger. KW", 3.68, false), (zones[4712].RuleType, zones[4712].WeekWorkTime, zones[4712].IsDefaultCostUnit));
        Assert.Equal(("4711", 11.68, 3d), (factors.DefaultCostUnit, factors.TotalWeekWorkTime, factors.TotalWeekWorkDays));

        var text = ReportsWorld.Text(new Factor.PdfRenderer().Render(2025, 3, [factors]));

        // The Stundensatz of 12.50 over 40 target hours is listed for the flat-charge tax type.
        foreach (var expected in new[] { "Faktorenliste März 2025", "1 - Muster, Max", "4711 R1", "jede Woche", "4712 R1", "14-tägig ger. KW", "8,00h", "3,68h", "12,50", "500,00", "3,00", "11,68h", "Seite 1 von 1" })
            Assert.Contains(expected, text);
    }

    [Fact]
    public void CsvRowsGiveTheWeeklyShareOfEachDay()
    {
        var csv = Factor.FactorListViewVM.CreateCsvExport(March().SelectMany(x => x.ResultPageModels).ToList());

        // Weekly hours stay, two-weekly ones count half, monthly ones a 4.35th; a jumper has no days
        // but its hours count in the total.
        Assert.Equal(["1;4711;4,00;0,00;4,00;0,00;4,00;0,00;0,00;3;11,68", "2;4712;0,00;0,00;0,00;0,00;0,00;2,00;0,00;1;7"], csv.TrimEnd().Split(Environment.NewLine));
    }
}

public class ReportingTests
{
    /// <summary>
    /// The parent a ReportTask is, for object 10 in March 2025.
    /// </summary>
    private sealed record Parent(IDataService DataService, ISchedulingMonthDataResult MonthScheduleResult, List<E_Employees> RelevantEmployees, bool PrintEmptyWorkZones = false) : IResultCalculatorParent
    {
        public List<S_ZoneSchedules> ActiveWorkZones => MonthScheduleResult.S_ZoneSchedules.ToList();
        public S_MonthSchedules CurrentMonthSchedule => MonthScheduleResult.S_MonthSchedules.Single();
        public ILogger Logger => NullLogger.Instance;
        public ISchedulingLookupsDataResult LookupsResult => null;
        public short Month => 3;
        public int ObjectID => 10;
        public EmployeeItem SelectedEmployee => new(null);
        public short Year => 2025;
    }

    private static Parent March(bool summarize, bool printEmptyWorkZones = false)
    {
        var ctx = ReportsWorld.Create();
        ctx.C_Objects.Find(10)!.SummarizeWorkZonesForReport = summarize;
        // Every day in zones 1 and 2: 62 rows.
        var week = Enumerable.Range(0, 7).Select(x => ((short)x, 2d)).ToArray();
        ReportsWorld.Zone(ctx, 10, 2025, 3, 101, 1000, null, null, week);
        ReportsWorld.Zone(ctx, 10, 2025, 3, 102, 1000, null, null, week);
        ReportsWorld.Zone(ctx, 10, 2025, 3, 103, null, null, null);
        var service = ReportsWorld.Start(ctx);
        return new Parent(service, service.SchedulingRepository.GetSchedulingForMonthAndObjectSync(10, 3, 2025, false), [ctx.E_Employees.Find(1000)], printEmptyWorkZones);
    }

    [Fact]
    public void ReportOfTheMonthIsPagedBy34Rows()
    {
        var pages = ResultCalculator.Calculate(March(summarize: true));

        // Both zones on one sheet, ordered by day and zone; the day shows in its first row.
        Assert.Equal(["1/2", "2/2"], pages.Select(x => x.Pages));
        Assert.Equal((34, 28), (pages[0].Events.Count, pages[1].Events.Count));
        Assert.Equal(("Nord", "4711", "Rathaus", "Muster, Max", "1", true), (pages[0].CompanyName, pages[0].CostUnit, pages[0].ObjectName, pages[0].EmployeeName, pages[0].EmployeeNumber, pages[0].Month == $"{new DateTime(2025, 3, 1):MMM} 2025"));
        Assert.Equal([("01", "Sa", "06:00", "08:00", "2", "1", true), ("01", "Sa", "06:00", "08:00", "2", "2", false)],
                     pages[0].Events.Take(2).Select(x => (x.Day, x.DayOfWeek, x.WorkStart, x.WorkEnd, x.HoursTotal, x.WorkZone, x.IsFirst)));
        Assert.Equal(("18", "1", true), (pages[1].Events[0].Day, pages[1].Events[0].WorkZone, pages[1].Events[0].IsFirst));
    }

    [Fact]
    public void ADaysOwnDisplayReplacesTheWeekdaysHoursAlsoWhereTheWeekdayHasNone()
    {
        var ctx = ReportsWorld.Create();
        var zone = ReportsWorld.Zone(ctx, 10, 2025, 3, 101, 1000, null, null, (1, 2));
        ctx.AddRange(new S_WeekDaySchedules { S_ZoneSchedule = zone, DayOfWeek = 2 },
                     new S_DaySchedules { S_ZoneSchedule = zone, Day = 3, Date = new(2025, 3, 3), HoursTargetDisplay = "Fx" },
                     new S_DaySchedules { S_ZoneSchedule = zone, Day = 4, Date = new(2025, 3, 4), HoursTargetDisplay = "x" });
        var service = ReportsWorld.Start(ctx);

        var pages = ResultCalculator.Calculate(new Parent(service, service.SchedulingRepository.GetSchedulingForMonthAndObjectSync(10, 3, 2025, false), [ctx.E_Employees.Find(1000)]));

        Assert.Equal([("03", "Fx"), ("04", "x"), ("10", "2"), ("17", "2"), ("24", "2"), ("31", "2")], pages.Single().Events.Select(x => (x.Day, x.HoursTotal)));
    }

    [Fact]
    public void WithoutSummaryEachZoneHasItsOwnSheetsAndEmptyZonesABlankOne()
    {
        var pages = ResultCalculator.Calculate(March(summarize: false, printEmptyWorkZones: true));

        // Page numbers run on across the employee's zones; the blank sheet lists every day.
        Assert.Equal([("1/2", "1", 31), ("2/2", "2", 31), ("1/1", "10", 31)], pages.Select(x => (x.Pages, x.Events[0].WorkZone, x.Events.Count)));
        Assert.Equal("___________________________________", pages[2].EmployeeName);
        Assert.All(pages[0].Events, x => Assert.True(x.IsFirst));
    }
}
