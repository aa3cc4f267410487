using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging.Abstractions;
using SOLVONEX.Modules.DataLayer;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.Shell.Services;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Modules.Scheduling;
using SOLVONEX.UI.Views.Modules.Common.Scheduling;
using SOLVONEX.UI.Views.Modules.Lists.Views;
using SOLVONEX.UI.Views.Modules.Scheduling.Helper;
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using SOLVONEX.UI.Views.Modules.Scheduling.Views;
using Xunit;

namespace SOLVONEX.Tests.Scheduling;

public class SchedulingTests
{
    /// <summary>
    /// SchedulingViewVM and ZoneScheduleViewVM need WPF in their constructors (dispatcher timer,
    /// design-mode check), so the zone is put together from objects made without them, with the
    /// members the day rows read; the day rows and the weekday plan are made as the program makes them.
    /// </summary>
    private static T Bare<T>(params (string Name, object Value)[] members) => Set((T)RuntimeHelpers.GetUninitializedObject(typeof(T)), members);

    private static T Set<T>(T item, params (string Name, object Value)[] members)
    {
        foreach (var (name, value) in members)
            for (var type = typeof(T); ; type = type.BaseType!)
                if (type.GetField($"<{name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic) is { } field)
                {
                    field.SetValue(item, value);
                    break;
                }
        return item;
    }

    /// <summary>
    /// Zone 1 of an object in Bavaria, October 2025 (new tax mode): one day row per date with 8
    /// target hours, every weekday planned with 8 hours from start to end with the given night break.
    /// </summary>
    private static DayRowItem[] Zone(TimeSpan start, TimeSpan end, double breakNight, params DateTime[] days)
    {
        var repository = new TestRepository
        {
            TY_S_HoursRealDeviations = { [1] = new() { TY_S_HoursRealDeviationID = 1, ShortName = "UE", DoNotGrantPublicHolidayIfBeforeOrAfter = true, TY_S_WageTypeID = (short)WageType.AbsentUnexcused } }
        };
        var dataService = (IDataService)Bare<Service>(("DataRepository", repository));
        var objectItem = Bare<ObjectItem>(("Child", new C_Objects { C_ObjectID = 90, TY_COM_FederalStateID = 2 }));
        var scheduling = Bare<SchedulingViewVM>(("DataService", dataService), ("StatusService", Bare<NavigationStatusService>()), ("IsNewTaxMode", true));
        scheduling.SelectedObject = objectItem;
        var rows = new ObservableCollection<DayRowItem>();
        var settings = Bare<ZoneScheduleSettingsViewVM>();
        var zone = Bare<ZoneScheduleViewVM>(("Parent", scheduling), ("Child", new C_WorkZones { C_WorkZoneID = 1, Number = "1" }), ("ZoneSchedule", new S_ZoneSchedules { C_WorkZoneID = 1 }),
            ("ZoneScheduleSettings", settings), ("DayRows", rows));
        Set(scheduling, ("ZoneSchedules", new ObservableCollection<ZoneScheduleViewVM> { zone }));
        Set(settings, ("Parent", zone), ("DayControllers", Enum.GetValues<DayOfWeek>().ToDictionary(d => d,
            d => new WeekDayController(settings, new S_WeekDaySchedules { HoursTotal = 8, WorkStart = start, WorkEnd = end, WorkBreakNight = breakNight }, d))));
        foreach (var day in days)
        {
            var dayItem = new DayItem(day, false, scheduling);
            dayItem.RefreshForObject(objectItem);
            rows.Add(new DayRowItem(zone, null, dayItem) { HoursTarget = 8 });
        }
        return rows.ToArray();
    }

    private sealed class Service() : DataService(NullLogger.Instance, null, null), IDataService
    {
        public new IDataRepository DataRepository { get; set; }
    }

    private static string Parts(DayRowItem row)
    {
        row.CalculateBillingParts();
        return string.Join(" | ", row.BillingParts.Select(x => FormattableString.Invariant($"{x.RelatedDay:dd.} {(x.IsTimeIndeterminate ? "-" : $"{x.TimeFrom:HH:mm}-{x.TimeTo:HH:mm}")} {x.Hours} {x.WageType}{(x.IsNightAdditionWithTax ? " St." : "")}")));
    }

    /// <summary>
    /// A Monday night 22:00-06:00 with half an hour night break: night parts until 05:00 (the first
    /// hours after midnight free of tax), the last hour productive; the break comes off the first
    /// night part.
    /// </summary>
    [Fact]
    public void DayBilling_NightShift()
    {
        var monday = Zone(new(22, 0, 0), new(6, 0, 0), 0.5, new DateTime(2025, 10, 6))[0];
        Assert.Equal("06. 22:00-00:00 1.5 NightAddition St. | 07. 00:00-04:00 4 NightAddition | 07. 04:00-05:00 1 NightAddition St. | 07. 05:00-06:00 1 Productive", Parts(monday));
        Assert.Equal(0.5, monday.BillingParts[0].HoursBreakIncluded);
    }

    /// <summary>
    /// Sunday work is Sunday addition; on the public holiday 3 October the day is booked as one
    /// untimed holiday part, unless the worked day before it is an unexcused absence, which denies the
    /// holiday pay.
    /// </summary>
    [Fact]
    public void DayBilling_SundayAndPublicHoliday()
    {
        var rows = Zone(new(8, 0, 0), new(16, 0, 0), 0, new(2025, 10, 2), new(2025, 10, 3), new(2025, 10, 6), new(2025, 10, 12));
        Assert.Equal("12. 08:00-16:00 8 SundayAddition", Parts(rows[3]));
        Assert.Equal(DayType.PublicHoliday, rows[1].DayType);
        Assert.Equal("03. - 8 HolidayUnproductive", Parts(rows[1]));
        Assert.True(rows[1].PublicHolidayWageIsGranted);

        rows[0].TY_S_HoursRealDeviationID = 1;
        Assert.Equal("03. - 8 AbsentUnexcused", Parts(rows[1]));
        Assert.Equal((false, new DateTime(2025, 10, 2)), (rows[1].PublicHolidayWageIsGranted, rows[1].DayBecauseHolidayIsNotGranted));
    }

    /// <summary>
    /// Tax type N at 12.50 an hour, 8 hours every weekday in alternate weeks: the flat charge is the
    /// plan's day rates over half of 4.35 weeks, less the 2 hours taken off on Tuesday; with actual
    /// billing it is the calculated days' rates. Three VT hours on Monday make the VT sum, and the
    /// extra work 15:00-18:00 overlaps the shift until 16:00.
    /// </summary>
    [Fact]
    public void ZoneSettings_FlatChargeVtSumAndTimeConflicts()
    {
        var rows = Zone(new(8, 0, 0), new(16, 0, 0), 0, new(2025, 10, 6), new(2025, 10, 7));
        var settings = rows[0].Parent.ZoneScheduleSettings;
        settings.SelectedEmployeeTaxType = new() { TaxType = "N" };
        settings.HourlyRate = 12.5;
        settings.SelectedWeekCycle = new() { TY_S_WeekCycleID = (short)WeekCycles.TwoWeeks };
        foreach (var row in rows)
            row.IsCalculated = true;
        rows[1].SubstituteAdditionDisplay = "-2";
        // A discharge in the next month takes no day of this one.
        settings.DischargeDate = new DateTime(2025, 11, 3);

        settings.CalculateFlatCharge();
        Assert.Equal($"{7 * 100 * 2.175m - 25:c}", settings.FlatCharge);
        settings.SelectedActualBilling = new() { IsActualBilling = true };
        settings.CalculateFlatCharge();
        Assert.Equal($"{175m:c}", settings.FlatCharge);

        rows[0].SubstituteAdditionDisplay = "3";
        rows[0].SubstituteReason = "VT 2";
        Assert.Equal("3", settings.SumVt);

        rows[0].AdditionDetailItems.Add(new AdditionDetailItem(rows[0], null, false) { BeginTime = "15:00", EndTime = "18:00" });
        settings.CheckTimeConflicts();
        Assert.Equal("Zeitüberschneidungen:\r\n06.10.: R1 08:00-16:00 / R1 15:00-18:00", settings.TimeConflicts);
    }

    [Fact]
    public void Calculations_NightHoursAcrossMidnight()
    {
        // 20:00-06:00: 05:00-06:00 and 20:00-22:00 are day time, the 7 hours between night time.
        Assert.Equal(3, Calculations.GetHoursExceptNightTime(new TimeSpan(20, 0, 0), new TimeSpan(6, 0, 0)));
        Assert.Equal(7, Calculations.GetHoursInNightTime(new TimeSpan(20, 0, 0), new TimeSpan(6, 0, 0)));
        // A shift entirely in the day or in the night gives null for the other part.
        Assert.Null(Calculations.GetHoursInNightTime(new TimeSpan(8, 0, 0), new TimeSpan(16, 0, 0)));
        Assert.Null(Calculations.GetHoursExceptNightTime(new TimeSpan(23, 0, 0), new TimeSpan(4, 0, 0)));
        // A manual value replaces the times: the total counts as day hours, no night share.
        Assert.Equal(6.5, Calculations.GetHoursExceptNightTime(6.5, 6.5, new TimeSpan(22, 0, 0), new TimeSpan(6, 0, 0)));
        Assert.Null(Calculations.GetHoursInNightTime(6.5, new TimeSpan(22, 0, 0), new TimeSpan(6, 0, 0)));
    }

    [Fact]
    public void Calculations_ResolveVtAndRound()
    {
        Assert.Equal(new[] { "12", "3A", "7" }, Calculations.ResolveVT(" vt 12 + 3a, 7 ").Order());
        Assert.Equal(new[] { "5" }, Calculations.ResolveVT("VT5+5"));
        Assert.Empty(Calculations.ResolveVT("Vertretung 12"));
        Assert.Empty(Calculations.ResolveVT("VT 12 und 3"));
        Assert.Empty(Calculations.ResolveVT(null));
        // The day rows normalise a reason to the sorted form.
        Assert.Equal("VT 3+12", DayRowItem.RebuildVts(DayRowItem.ResolveVt("vt 12,3")));

        Assert.Equal(2.35, Calculations.Round(2.345));
        Assert.Equal(-2.35, Calculations.Round(-2.345));
        Assert.Equal(92.48m, Calculations.Round(7.5m * 12.33m));
    }

    /// <summary>
    /// A night shift 22:00-06:00 with half an hour break at night: the share of a substitution that
    /// goes to night hours comes from the weekday plan, less the night break.
    /// </summary>
    [Fact]
    public void NightShift_WeekdayPlanSplitsDayAndNightHours()
    {
        var plan = new WeekDayController(null, new S_WeekDaySchedules { WorkStart = new(22, 0, 0), WorkEnd = new(6, 0, 0), WorkBreak = 0.5, WorkBreakNight = 0.5 }, DayOfWeek.Monday);
        Assert.Equal(0.5, DayRowItem.GetHoursExceptNightTime(plan));
        Assert.Equal(6.5, DayRowItem.GetHoursInNightTime(plan));

        // With a manual value the plan's hours count as day hours only.
        var manual = new WeekDayController(null, new S_WeekDaySchedules { HoursTotal = 7.5, ManualAdvice = 7.5, WorkStart = new(22, 0, 0), WorkEnd = new(6, 0, 0) }, DayOfWeek.Sunday);
        Assert.Equal(7.5, DayRowItem.GetHoursExceptNightTime(manual));
        Assert.Null(DayRowItem.GetHoursInNightTime(manual));
    }

    /// <summary>
    /// In the summary a night part without tax from the new tax mode on (November 2019) is shown as
    /// free of tax and social security.
    /// </summary>
    [Fact]
    public void BillingPart_TaxFreeNightAdditionName()
    {
        var wageTypes = new Dictionary<short, TY_S_WageTypes>
        {
            [(short)WageType.NightAddition] = new() { DisplayName = "Nachtzuschlag" },
        };
        string Name(DateTime day, bool withTax = false)
        {
            var part = new BillingPart { WageType = WageType.NightAddition, RelatedDay = day, IsOverNight = true, IsNightAdditionWithTax = withTax };
            part.RefreshWageType(wageTypes);
            return part.WageTypeDisplay;
        }

        Assert.Equal("Nachtzuschlag (St./SV frei)", Name(new(2025, 10, 7)));
        Assert.Equal("Nachtzuschlag", Name(new(2025, 10, 7), withTax: true));
        Assert.Equal("Nachtzuschlag", Name(new(2019, 10, 31)));
    }

    [Fact]
    public void EmployeeLimit_WarnsOnlyAboveTheLimit()
    {
        var info = new EmployeeLimitInfo(1, "Muster, Max", 2025, 10, 556m) { ShowFlatCharge = true, FlatChargeSum = 500.004m, AdditionSum = 56m };
        Assert.Equal(556m, info.TotalSum);
        Assert.False(info.ShowFlatChargeWarning);
        info.AdditionSum = 56.01m;
        Assert.True(info.ShowFlatChargeWarning);
        // Without a Netto assignment there is no flat charge to warn about.
        info.ShowFlatCharge = false;
        Assert.False(info.ShowFlatChargeWarning);
    }

    /// <summary>
    /// "Datenübernahme Vormonat": the October zone is copied into November.
    /// </summary>
    [Fact]
    public void ApplyZoneSchedule_CopiesAZoneIntoTheNextMonth()
    {
        var october = new S_ZoneSchedules
        {
            E_EmployeeID = 7, HourlyRate = 12.5, HoursTarget = 40, TY_S_EmployeeTaxTypeID = 2, TY_S_WeekCycleID = 1, IsCycleEven = true,
            IsKeyObject = true, IsJumper = false, DeviantCostUnit = 4711, Surveillance = "Alarm", Information = "Schlüssel bei Pforte",
            LimitationDate = new(2026, 3, 31), LeaveEntitlement = 20, LeaveTaken = 2, CalcFlatCharge = "500,00 €",
            Notes = "bleibt", NotesApplyNextMonth = true, NotesDevisionManager = "nur Oktober"
        };
        var november = new S_ZoneSchedules { Notes = "alt", NotesDevisionManager = "November" };

        MassMonthApplyViewVM.ApplyZoneSchedule(october, november, new E_Employees { E_EmployeeID = 7 });

        Assert.Equal((7, 12.5, 40.0, (short)2, (short)1, true, true, 4711, "Alarm", "Schlüssel bei Pforte", new DateTime(2026, 3, 31)),
            (november.E_EmployeeID!.Value, november.HourlyRate!.Value, november.HoursTarget!.Value, november.TY_S_EmployeeTaxTypeID!.Value, november.TY_S_WeekCycleID!.Value,
             november.IsCycleEven!.Value, november.IsKeyObject!.Value, november.DeviantCostUnit!.Value, november.Surveillance, november.Information, november.LimitationDate!.Value));
        // Leave and calculated pay stay with their month; notes travel only when marked.
        Assert.Null(november.LeaveEntitlement);
        Assert.Null(november.CalcFlatCharge);
        Assert.Equal(("bleibt", true, "November"), (november.Notes, november.NotesApplyNextMonth, november.NotesDevisionManager));

        // An employee that no longer exists is not carried over.
        MassMonthApplyViewVM.ApplyZoneSchedule(october, november, null);
        Assert.Null(november.E_EmployeeID);
    }
}
