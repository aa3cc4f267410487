using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Prism.Events;
using SOLVONEX.Modules.DataLayer;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.Shell.Services;
using SOLVONEX.Tests.DataLayer;
using SOLVONEX.UI.Views.Modules.Scheduling.Helper;
using SOLVONEX.UI.Views.Modules.SchedulingPrint;
using SOLVONEX.UI.Views.Modules.SchedulingPrint.Items;
using UglyToad.PdfPig;
using Xunit;

namespace SOLVONEX.Tests.MassPrint;

/// <summary>
/// May 2025 of the Rathaus (object 10, company 1 "Nord", Baden-Württemberg) on SQLite: zone 1 with
/// Max Muster (tax type B, 12.50 an hour) working Monday nights 22:00-06:00, Thursdays 08:00-16:00
/// (1 and 29 May are public holidays) and Sundays 08:00-12:00; zone 2 without an employee.
/// </summary>
public class MassPrintTests
{
    private static string H(double hours) => $"{hours:0.00}";

    private static TimeScheduleEntities Month()
    {
        var ctx = World.Create();
        ctx.Add(new TY_S_ExportSpecialWageTypes { TY_S_ExportSpecialWageTypeID = 1, SpecialWageType = "S", Name = "Sonder", Metadata = "Sonderlohn", IsActive = true });
        var zone = World.Zone(ctx, 10, 2025, 5, 101, 1000, 1);
        zone.HourlyRate = 12.5;
        zone.TY_S_ExportSpecialWageTypeID = 1;
        zone.S_MonthSchedule.WorkZoneCount = 2;
        World.Zone(ctx, 10, 2025, 5, 102);
        ctx.AddRange(new S_WeekDaySchedules { S_ZoneSchedule = zone, DayOfWeek = 1, HoursTotal = 8, WorkStart = new(22, 0, 0), WorkEnd = new(6, 0, 0) },
                     new S_WeekDaySchedules { S_ZoneSchedule = zone, DayOfWeek = 4, HoursTotal = 8, WorkStart = new(8, 0, 0), WorkEnd = new(16, 0, 0) },
                     new S_WeekDaySchedules { S_ZoneSchedule = zone, DayOfWeek = 0, HoursTotal = 4, WorkStart = new(8, 0, 0), WorkEnd = new(12, 0, 0) });
        ctx.Store();

        // The lookups as [dbo].[GetDataRepository] loads them: every sum type (prefix 100 + ID,
        // Holiday a minus sum) and the rules booking work into Hours, night, Sunday and holiday sums.
        static TY_S_WageTypes_SumTypes Rule(WageType wageType, SummaryTypeId sum, bool withTax = false) =>
            new() { TY_S_WageTypeID = (short)wageType, TY_S_SumTypeID = (short)sum, Include = true, HandleHours = true, GrantNightAdditionWithTax = withTax };
        var repository = new TestRepository
        {
            Context = ctx,
            C_Companies = ctx.C_Companies.ToDictionary(x => x.C_CompanyID),
            C_Objects = ctx.C_Objects.ToDictionary(x => x.C_ObjectID),
            C_WorkZones = ctx.C_WorkZones.ToDictionary(x => x.C_WorkZoneID),
            E_Employees = ctx.E_Employees.ToDictionary(x => x.E_EmployeeID),
            TY_S_EmployeeTaxTypes = ctx.TY_S_EmployeeTaxTypes.ToDictionary(x => x.TY_S_EmployeeTaxTypeID),
            TY_S_ExportSpecialWageTypes = ctx.TY_S_ExportSpecialWageTypes.ToDictionary(x => x.TY_S_ExportSpecialWageTypeID),
            TY_S_WageTypes = Enum.GetValues<WageType>().ToDictionary(x => (short)x, x => new TY_S_WageTypes { TY_S_WageTypeID = (short)x, Name = $"{x}" }),
            TY_S_SumTypes = Enum.GetValues<SummaryTypeId>().ToDictionary(x => (short)x, x => new TY_S_SumTypes
            {
                TY_S_SumTypeID = (short)x, Name = $"{x}", SumPrefix = $"{100 + (short)x}", MinusValue = x == SummaryTypeId.Holiday,
                IsNightSum = x is SummaryTypeId.NightAddition or SummaryTypeId.NightAdditionWithTax
            }),
            TY_S_WageTypes_SumTypes = [Rule(WageType.Productive, SummaryTypeId.Hours), Rule(WageType.NightAddition, SummaryTypeId.Hours), Rule(WageType.NightAddition, SummaryTypeId.NightAddition),
                                       Rule(WageType.NightAddition, SummaryTypeId.NightAdditionWithTax, true), Rule(WageType.SundayAddition, SummaryTypeId.Hours),
                                       Rule(WageType.SundayAddition, SummaryTypeId.SundayAddition), Rule(WageType.HolidayUnproductive, SummaryTypeId.Holiday)]
        };
        ServiceLocator.Current.SetServiceProvider(new ServiceCollection().AddSingleton<IEventAggregator>(new EventAggregator()).AddSingleton(World.Service(ctx, repository))
            .AddSingleton<ILogger>(NullLogger.Instance).AddSingleton<ILoadingDialogService>(new DataLayer.Dialogs()).AddSingleton<INavigationStatusService, NavigationStatusService>().BuildServiceProvider());
        return ctx;
    }

    /// <summary>
    /// The program's DataService on the SQLite context, with the test's lookups in place of
    /// DataRepository.Instance; the context is there, so initializing has nothing left to do.
    /// </summary>
    private static PrintTask Print(bool printEmptyWorkZones = false, bool refreshBilling = false, bool refreshCalculation = false) =>
        PrintTask.Run(printEmptyWorkZones, false, refreshBilling, refreshCalculation, 2025, 5, 10, null, null, 1, 1).Result;

    private static string Text(string file)
    {
        using var pdf = PdfDocument.Open(file);
        return string.Join("\n", pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
    }

    /// <summary>
    /// The night shift books 2 + 1 taxed and 4 tax-free night hours (00-04 of the next day) and one
    /// day hour, four times; each holiday is one untimed holiday part of the day's 8 hours.
    /// </summary>
    [Fact]
    public void PrintTask_ComputesTheZonesMonth()
    {
        using var ctx = Month();

        var zone = Print().ResultViewModels.Single().Schedule1;

        var sums = zone.ZoneScheduleSettings.Sums;
        Assert.Equal((H(72), H(16), H(16), H(12), H(16), null), (sums.Hours, sums.SundayAddition, sums.NightAddition, sums.NightAdditionWithTax, sums.Holiday, sums.AdditionDay));
        var may = zone.DayRows.ToDictionary(x => x.Day.DayOfMonth);
        Assert.Equal((8d, WageType.HolidayUnproductive), (may[1].BillingParts.Single().Hours, may[1].BillingParts.Single().WageType));
        Assert.True(may[1].PublicHolidayWageIsGranted);
        Assert.Equal(("NZ", "80%", null), (may[5].HoursPercentageDisplay, may[4].HoursPercentageDisplay, may[8].HoursPercentageDisplay));
        Assert.Null(may[6].HoursTarget);

        // With tax type N the flat charge is computed; a discharge in June takes no day of May.
        var stored = ctx.S_ZoneSchedules.Single(x => x.E_EmployeeID == 1000);
        stored.TY_S_EmployeeTaxTypeID = 2;
        ctx.SaveChanges();
        var flatCharge = Print().ResultViewModels.Single().Schedule1.ZoneScheduleSettings.FlatCharge;
        stored.DischargeDate = new DateTime(2025, 6, 10);
        ctx.SaveChanges();
        Assert.NotNull(flatCharge);
        Assert.Equal(flatCharge, Print().ResultViewModels.Single().Schedule1.ZoneScheduleSettings.FlatCharge);
    }

    /// <summary>
    /// Empty zones are printed only when asked for.
    /// </summary>
    [Fact]
    public void PrintTask_LeavesEmptyZonesOutUnlessAsked()
    {
        using var ctx = Month();

        Assert.Null(Print().ResultViewModels.Single().Schedule2);
        Assert.True(Print(printEmptyWorkZones: true).ResultViewModels.Single().Schedule2.IsEmpty);
    }

    /// <summary>
    /// A refresh makes no pages; it writes the sums into the zone's Calc columns and, refreshing the
    /// billing, the zone's bill with its billing parts.
    /// </summary>
    [Fact]
    public void PrintTask_RefreshWritesCalculationAndBill()
    {
        using var ctx = Month();

        Assert.Empty(Print(refreshCalculation: true).ResultViewModels);
        var zone = ctx.S_ZoneSchedules.AsNoTracking().Single(x => x.E_EmployeeID == 1000);
        Assert.Equal((H(72), H(12), H(16)), (zone.CalcHours, zone.CalcNightAdditionWithTax, zone.CalcHoliday));
        Assert.Empty(ctx.S_ZoneScheduleBills);

        Print(refreshBilling: true);
        Assert.Contains("\"WageType\":4", ctx.S_ZoneScheduleBills.AsNoTracking().Single(x => x.S_ZoneScheduleID == zone.S_ZoneScheduleID).BillData);
    }

    [Fact]
    public void PdfRenderer_PrintsTheSums()
    {
        using var ctx = Month();

        var text = Text(new PdfRenderer().Render(Print().ResultViewModels));

        Assert.Contains("Rathaus", text);
        Assert.Contains("Muster, Max", text);
        foreach (var sum in new[] { H(72), H(16), H(12) })
            Assert.Contains(sum, text);
    }

    /// <summary>
    /// One data line a sum with a value, the wage type being the sum's prefix and the zone's
    /// special wage type, minus sums negative; one metadata line a staffed zone (the empty one has
    /// none).
    /// </summary>
    [Fact]
    public void CsvExport_GivesTheSumsAndTheMetadata()
    {
        using var ctx = Month();

        var (csv, metaData) = SchedulingPrintViewVM.CalculateCsvExport(Print(printEmptyWorkZones: true).ResultViewModels, ServiceLocator.Current.GetInstance<IDataService>(), null);

        Assert.Equal([$"1;1;4711;1;107S;;-{H(16)};05/2025", $"1;1;4711;1;109S;;{H(72)};05/2025", $"1;1;4711;1;115S;;{H(16)};05/2025",
                      $"1;1;4711;1;116S;;{H(16)};05/2025", $"1;1;4711;1;119S;;{H(12)};05/2025"], csv.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        Assert.Equal($"1;1;Muster, Max;4711;Rathaus;1;B;{12.5};;S;Sonderlohn;05/2025{Environment.NewLine}", metaData);
    }

    /// <summary>
    /// The export dialog's view model needs WPF to be made (its month selectors) and to finish (a
    /// message box), so it is put together without its constructor, with what the dialog sets, and
    /// the month is exported as StartExport exports each one: billing area "Nord", whole objects as
    /// PDF and CSV into the given folder.
    /// </summary>
    [Fact]
    public void MassExport_WritesPdfAndCsvFiles()
    {
        using var ctx = Month();
        var folder = Directory.CreateTempSubdirectory().FullName;
        var print = Bare<SchedulingPrintViewVM>(("DataService", ServiceLocator.Current.GetInstance<IDataService>()), ("Logger", NullLogger.Instance));
        var export = Bare<MassExportViewVM>(("Parent", print), ("BillingAreaItems", new ObservableCollection<BillingAreaItem>()));
        var nord = new BillingAreaItem(export, 1, "Nord", [1]) { IsSelected = true };
        export.BillingAreaItems.Add(nord);
        (export.FolderPath, export.ExportPdf, export.ExportWholeObjects, export.ExportCsv, export.SeparatelyByCompany) = (folder, true, true, true, true);
        var errors = new List<(string, Exception)>();
        var month = Activator.CreateInstance(typeof(MassExportViewVM).GetNestedType("ExportTask", BindingFlags.NonPublic)!)!;
        foreach (var (name, value) in new (string, object)[] { ("Month", new DateTime(2025, 5, 1)), ("SelectedCompanies", new List<BillingAreaItem> { nord }), ("Errors", errors) })
            month.GetType().GetProperty(name)!.SetValue(month, value);

        typeof(MassExportViewVM).GetMethod("ProcessMonth", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(export, [month]);
        Assert.True(((ManualResetEvent)month.GetType().GetProperty("CompletedEvent")!.GetValue(month)!).WaitOne(60000));

        Assert.Empty(errors);
        Assert.Contains(H(72), Text(Path.Combine(folder, "alle", "1_Nord_05-2025_alle.pdf")));
        Assert.Contains($"1;1;4711;1;109S;;{H(72)};05/2025", File.ReadAllText(Path.Combine(folder, "csv", "1_Nord_05-2025_stundenlisten-export.csv")));
        Assert.StartsWith("1;1;Muster, Max;", File.ReadAllText(Path.Combine(folder, "csv", "1_Nord_05-2025_metadaten-export.csv")));
    }

    private static T Bare<T>(params (string Name, object Value)[] members)
    {
        var item = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
        foreach (var (name, value) in members)
            for (var type = typeof(T); type != null; type = type.BaseType)
                type.GetField($"<{name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(item, value);
        return item;
    }
}
