using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using SOLVONEX.Modules.DataLayer;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.Tests.DataLayer;
using SOLVONEX.UI.Views.Modules.CustomsList.Print.Model;
using UglyToad.PdfPig;
using Xunit;
using Bill = SOLVONEX.UI.Views.Modules.EmployeeBills;
using Customs = SOLVONEX.UI.Views.Modules.CustomsList;

namespace SOLVONEX.Tests.Bills;

/// <summary>
/// October 2025 of employee 1000 (Muster, Max) in Bavaria: zone 4711 R1 works Thursdays and
/// Fridays 06:00-14:30, zone 4712 R1 Sundays 18:00-22:00. Unexcused absence ("UE", denies the
/// holiday next to it) on Thu 2nd before the holiday Fri 3rd; Fri 31st is Reformationstag, which
/// Bavaria does not make statutory. Sun
/// 12th: 2 h window cleaning (GR) 14:00-16:00 in 4712 and 3 h substitution "VT 2" in 4711; Sat
/// 18th: 7 h substitution "VT 1" in 4711 on a day with no timed work.
/// </summary>
public class BillsTests
{
    /// <summary>
    /// The program's DataService on the SQLite context; the lookups come from the test's
    /// repository, as [dbo].[GetDataRepository] would load them.
    /// </summary>
    private sealed class Service(TestRepository repository) : DataService(NullLogger.Instance, null, new DataLayer.Dialogs()), IDataService
    {
        IDataRepository IDataService.DataRepository => repository;
    }

    private static E_Employees October()
    {
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        var ctx = World.Create();
        ctx.Add(new TY_S_WageTypes { TY_S_WageTypeID = 14, Name = "Fehlen unentschuldigt", DisplayName = "Fehlen unentschuldigt" });
        ctx.Add(new TY_S_HoursRealDeviations { TY_S_HoursRealDeviationID = 1, Name = "Unentschuldigt", ShortName = "UE", SubstractFromFlatCharge = true, DoNotGrantPublicHolidayIfBeforeOrAfter = true, TY_S_WageTypeID = 14 });
        ctx.Add(new S_CraftTypes { S_CraftTypeID = 1, Name = "Glasreinigung", FullName = "Glasreinigung", ShortName = "GR", IsActive = true });
        var a = World.Zone(ctx, 10, 2025, 10, 101, 1000);
        var b = World.Zone(ctx, 20, 2025, 10, 201, 1000);
        foreach (short weekday in new short[] { 4, 5 })
            ctx.Add(new S_WeekDaySchedules { S_ZoneSchedule = a, DayOfWeek = weekday, HoursTotal = 8, WorkStart = new(6, 0, 0), WorkEnd = new(14, 30, 0), WorkBreak = 0.5 });
        ctx.Add(new S_WeekDaySchedules { S_ZoneSchedule = b, DayOfWeek = 0, HoursTotal = 4, WorkStart = new(18, 0, 0), WorkEnd = new(22, 0, 0) });
        var cleaning = new S_DaySchedules { S_ZoneSchedule = b, Day = 12, Date = new(2025, 10, 12), HoursTarget = 4, SubstituteAddition = 2 };
        ctx.AddRange(new S_DaySchedules { S_ZoneSchedule = a, Day = 2, Date = new(2025, 10, 2), HoursTarget = 8, TY_S_HoursRealDeviationID = 1 }, cleaning,
                     new S_DayAdditionDetails { S_DaySchedule = cleaning, S_CraftTypeID = 1, HoursTotal = 2, BeginTime = new(14, 0, 0), EndTime = new(16, 0, 0) },
                     new S_DaySchedules { S_ZoneSchedule = a, Day = 12, Date = new(2025, 10, 12), SubstituteAddition = 3, SubstituteReason = "VT 2" },
                     new S_DaySchedules { S_ZoneSchedule = a, Day = 18, Date = new(2025, 10, 18), SubstituteAddition = 7, SubstituteReason = "VT 1" });
        ctx.Store();

        var repository = new TestRepository
        {
            C_Companies = ctx.C_Companies.ToDictionary(x => x.C_CompanyID), C_Objects = ctx.C_Objects.ToDictionary(x => x.C_ObjectID),
            C_WorkZones = ctx.C_WorkZones.ToDictionary(x => x.C_WorkZoneID), S_CraftTypes = ctx.S_CraftTypes.ToDictionary(x => x.S_CraftTypeID),
            TY_S_HoursRealDeviations = ctx.TY_S_HoursRealDeviations.ToDictionary(x => x.TY_S_HoursRealDeviationID)
        };
        var service = new Service(repository);
        typeof(DataService).GetProperty(nameof(DataService.Context))!.SetValue(service, ctx);
        typeof(DataService).GetProperty(nameof(DataService.IsContextInitialized))!.SetValue(service, true);
        ServiceLocator.Current.SetServiceProvider(new ServiceCollection().AddSingleton<IDataService>(service).BuildServiceProvider());
        return ctx.E_Employees.Find(1000);
    }

    private static string Text(string file)
    {
        using var pdf = PdfDocument.Open(file);
        return string.Join("\n", pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
    }

    [Fact]
    public void EmployeeBillOfTheMonthIsCalculatedAndRendered()
    {
        // As EmployeeBillsViewVM.PrintSelection joins them.
        var bill = Bill.PrintTask.Run(2025, 10, October()).Result.ResultPageModels.Single();

        var zones = bill.EmployeeWorkzones.ToDictionary(x => x.CostUnit);
        // 10 Thursdays and Fridays of 8 h: the absence removes the 2nd's hours and, as the working
        // day before, the holiday's on the 3rd; the 31st is worked. Plus 3 + 7 h substitution.
        Assert.Equal(74, zones[4711].ZoneSum);
        Assert.Equal("UE", zones[4711].Workdays[new(2025, 10, 3)].WorkDisplay);
        Assert.Equal("8,00", zones[4711].Workdays[new(2025, 10, 31)].WorkDisplay);
        // Four Sundays of 4 h and the 2 h cleaning.
        Assert.Equal(18, zones[4712].ZoneSum);
        Assert.Equal("6,00*", zones[4712].Workdays[new(2025, 10, 12)].WorkDisplay);
        Assert.Equal((80d, 92d, 12d, 0d), (bill.TotalHoursPlanned, bill.TotalHoursReal, bill.TotalHoursDeviation, bill.TotalLeaveTaken));
        Assert.Equal(2m, bill.CraftTypeSums["GR"]);
        // The Sunday's day runs from the cleaning to the shift's end; the time between is break.
        var sunday = bill.DaySummaries[new(2025, 10, 12)];
        Assert.Equal((new DateTime(2025, 10, 12, 14, 0, 0), new DateTime(2025, 10, 12, 22, 0, 0), 2d), (sunday.WorkStart, sunday.WorkEnd, sunday.WorkBreak));
        Assert.Null(bill.DaySummaries[new(2025, 10, 3)].WorkStart);
        // A detail inside the cleaning leaves the day's break as it was.
        var context = ServiceLocator.Current.GetInstance<IDataService>().Context;
        context.Add(new S_DayAdditionDetails { S_DayScheduleID = context.S_DayAdditionDetails.Single().S_DayScheduleID, S_CraftTypeID = 1, HoursTotal = 0.5, BeginTime = new(14, 30, 0), EndTime = new(15, 0, 0) });
        context.SaveChanges();
        Assert.Equal(2d, Bill.PrintTask.Run(2025, 10, context.E_Employees.Find(1000)).Result.ResultPageModels.Single().DaySummaries[new(2025, 10, 12)].WorkBreak);

        var text = Text(new Bill.PdfRenderer().Render([bill]));

        foreach (var expected in new[] { "Stundenabrechnung", "Muster, Max", "Oktober", "2025", "4711 R1", "74,00", "18,00", "80,00", "92,00", "12,00", "GR" })
            Assert.Contains(expected, text);
    }

    [Fact]
    public void CustomsListOfTheMonthPlacesSubstitutionsIntoTheGapsAndRendersThem()
    {
        var employee = October();

        // As CustomsListViewVM.PrintSelection joins them. Without a configuration the template
        // lookup (SQL Server) finds nothing, as when the server cannot be reached.
        var list = Customs.PrintTask.LoadPrintTasks([new Customs.EmployeeItem(null, employee, true)], 2025, 10, null).Single().ResultPageModels.Single();

        var sunday = list.EmployeeWorkzones.SelectMany(x => x.Workdays).Where(x => x.Day == new DateTime(2025, 10, 12))
                         .Select(x => (x.WorkStart, x.WorkEnd, x.WorkHoursAddtional, x.Hint)).OrderBy(x => x.WorkStart).ToList();
        // The 3 h substitution fills the 2 h gap between the cleaning and the shift; 1 h follows the last part.
        Assert.Equal([(new(14, 0, 0), new(16, 0, 0), 2, " (GR)"), (new(16, 0, 0), new(18, 0, 0), 2, " VT 2 [L]"), (new(18, 0, 0), new(22, 0, 0), 2, null),
                      (new(22, 0, 0), new(23, 0, 0), 1, " VT 2 [E]")], sunday);
        // On a day without timed work the template times of zone 1 are read by the given SQL, which
        // runs on SQL Server only; failing that the part stays without times, with a break above 6 h.
        var saturday = list.EmployeeWorkzones.SelectMany(x => x.Workdays).Single(x => x.Day == new DateTime(2025, 10, 18));
        Assert.Equal((null, null, 0.5, " VT 1 [X]"), (saturday.WorkStart, saturday.WorkEnd, saturday.WorkBreak, saturday.Hint));
        // Statutory holidays without "P" are not listed, a holiday the state does not make statutory
        // is; the absence is kept but not printed.
        Assert.DoesNotContain(list.EmployeeWorkzones.SelectMany(x => x.Workdays), x => x.Day.Day == 3);
        var reformationDay = list.EmployeeWorkzones.SelectMany(x => x.Workdays).Single(x => x.Day.Day == 31);
        Assert.Equal((new(6, 0, 0), new(14, 30, 0)), (reformationDay.WorkStart, reformationDay.WorkEnd));
        Assert.False(list.HasIntersections());

        var text = Text(new Customs.PdfRenderer().Render([list], false));

        foreach (var expected in new[] { "Zollliste", "Muster, Max", "Oktober", "12.10.2025", "4711 - Rathaus - R1 VT 2 [L]", "16:00", "23:00", "SZ", "4711 - Rathaus - R1 VT 1 [X]", "Seite 1/1" })
            Assert.Contains(expected, text);
        Assert.DoesNotContain("02.10.2025", text);
    }

    [Fact]
    public void IntersectionsAreOverlappingShiftsOfADayAndOnlyTheyRemain()
    {
        var list = new EmployeeCustomsList(null);
        var a = new EmployeeWorkzone(list);
        var b = new EmployeeWorkzone(list);
        list.EmployeeWorkzones.AddRange([a, b]);
        EmployeeWorkdayPart Part(EmployeeWorkzone zone, int day, int from, int to, bool isDeviation = false)
        {
            var part = new EmployeeWorkdayPart(zone) { Day = new(2025, 10, day), WorkStart = TimeSpan.FromHours(from), WorkEnd = TimeSpan.FromHours(to), IsRegularWork = true, WorkHoursPlanned = 4, IsDeviation = isDeviation };
            zone.Workdays.Add(part);
            return part;
        }

        // Touching shifts and a shift over one marked as deviation do not intersect.
        Part(a, 1, 6, 10);
        Part(b, 1, 10, 14);
        Part(b, 1, 7, 9, isDeviation: true);
        Assert.False(list.HasIntersections());
        Assert.Equal(3, a.Workdays.Count + b.Workdays.Count);

        // A night shift reaches into the next day's times of the same date.
        var night = Part(a, 2, 22, 6);
        var late = Part(b, 2, 23, 1);
        Assert.True(list.HasIntersections());
        Assert.Equal([night, late], list.IntersectingItems.OrderBy(x => x.WorkStart));
        Assert.Equal([night, late], a.Workdays.Concat(b.Workdays));
    }
}
