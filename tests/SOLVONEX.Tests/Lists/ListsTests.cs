using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SOLVONEX.Modules.DataLayer;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.Tests.DataLayer;
using SOLVONEX.Tests.Dialogs;
using SOLVONEX.UI.Views.Common.Views;
using SOLVONEX.UI.Views.Modules.Lists;
using SOLVONEX.UI.Views.Modules.Lists.Helper;
using SOLVONEX.UI.Views.Modules.Lists.Views;
using Xunit;

namespace SOLVONEX.Tests.Lists;

/// <summary>
/// The list pages on SQLite, for the admin (user 1) with write access. Division manager 2 has the
/// sites 10 and 20 (the Bahnhof, 30, is nobody's), so the "all" filter keeps 10 and 20.
/// </summary>
public class ListsTests
{
    /// <summary>
    /// Hands out the test repository as DataRepository. Everything else comes from DataService
    /// itself.
    /// </summary>
    private sealed class Service(TestRepository repository) : DataService(NullLogger.Instance, null, new DataLayer.Dialogs()), IDataService
    {
        IDataRepository IDataService.DataRepository => repository;
    }

    /// <summary>
    /// xUnit creates a new instance per test, so every test starts from a fresh database.
    /// </summary>
    private readonly TimeScheduleEntities _ctx = World.Create();

    public ListsTests()
    {
        // The admin is tied to sites 10 and 20 through relation type 2, and the division manager
        // through type 1.
        _ctx.Add(new TY_U_ObjectRelationTypes { TY_U_ObjectRelationTypeID = 2, Name = "Innendienst" });
        foreach (var site in new[] { 10, 20 })
            _ctx.AddRange(new U_ObjectRelations { U_UserID = 2, C_ObjectID = site, TY_U_ObjectRelationTypeID = 1 }, new U_ObjectRelations { U_UserID = 1, C_ObjectID = site, TY_U_ObjectRelationTypeID = 2 });
        _ctx.SaveChanges();
    }

    /// <summary>
    /// The lists' parent as OnNavigatedTo leaves it with the month chosen. ListsViewVM's and
    /// MonthSelectorVM's constructors need WPF (the new-employees page's sorted view, the
    /// design-mode check), so both are made without them; the division manager selector is the
    /// program's, on the lookups the scheduling repository reads.
    /// </summary>
    private ListsViewVM Parent(short year, short month)
    {
        // Stored first, so the dictionaries and lookups below see the rows each test added.
        _ctx.Store();
        var repository = new TestRepository
        {
            Context = _ctx, C_Companies = _ctx.C_Companies.ToDictionary(x => x.C_CompanyID), C_Objects = _ctx.C_Objects.ToDictionary(x => x.C_ObjectID),
            C_WorkZones = _ctx.C_WorkZones.ToDictionary(x => x.C_WorkZoneID), E_Employees = _ctx.E_Employees.ToDictionary(x => x.E_EmployeeID),
            U_Users = _ctx.U_Users.ToDictionary(x => x.U_UserID), TY_S_HoursRealDeviations = _ctx.TY_S_HoursRealDeviations.ToDictionary(x => x.TY_S_HoursRealDeviationID),
            TY_S_EmployeeTaxTypes = _ctx.TY_S_EmployeeTaxTypes.ToDictionary(x => x.TY_S_EmployeeTaxTypeID)
        };
        var service = new Service(repository);
        // Context and IsContextInitialized are set by reflection, so the service works on this
        // test's context without its own setup.
        typeof(DataService).GetProperty(nameof(DataService.Context))!.SetValue(service, _ctx);
        typeof(DataService).GetProperty(nameof(DataService.IsContextInitialized))!.SetValue(service, true);
        var admin = _ctx.U_Users.Find(1);
        var status = Fake<INavigationStatusService>.With(new { CurrentUser = admin });
        ServiceLocator.Current.SetServiceProvider(new ServiceCollection().AddSingleton<IDataService>(service).AddSingleton(status).AddSingleton(Fake<ISettingsService>.With(new { }))
                                                                         .AddSingleton(Fake<IConfigService>.With(new { })).AddSingleton<ILogger>(NullLogger.Instance).BuildServiceProvider());

        // GetUninitializedObject skips the WPF-bound constructors. Every field not set below stays
        // at its default.
        var months = (MonthSelectorVM)RuntimeHelpers.GetUninitializedObject(typeof(MonthSelectorVM));
        // The field names must match the private fields. If one is renamed, GetField returns null
        // and SetValue throws.
        Set(months, "_selectedYear", year);
        Set(months, "_selectedMonth", new MonthItem(month));
        var parent = (ListsViewVM)RuntimeHelpers.GetUninitializedObject(typeof(ListsViewVM));
        var lookups = World.Wait<ISchedulingLookupsDataResult>(done => service.SchedulingRepository.GetSchedulingLookups(admin, done));
        // These are set through the auto-property backing fields, by name. Renaming one of these
        // properties breaks this at run time.
        foreach (var (name, value) in new (string, object)[] { ("DataService", service), ("StatusService", status), ("CurrentUser", admin), ("UserAccessLevel", UserAccessLevel.Admin),
                                                               ("IsAdmin", true), ("HasUserWriteAccess", true), ("MonthSelectorVM", months),
                                                               ("DevisionManagerSelectorVM", new DevisionManagerSelectorVM(repository, lookups)) })
            Set(parent, $"<{name}>k__BackingField", value);
        return parent;
    }

    private static void Set(object item, string field, object value) =>
        item.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(item, value);

    /// <summary>
    /// The page as ListsViewVM selects it; returns once its rows are in.
    /// </summary>
    private static T Open<T>(T page, Func<T, int> rows, int expected) where T : ListViewTypeVMBase
    {
        // Rows load on another thread. The wait ends only at exactly the expected count, and the
        // failure message shows the count reached within 10 seconds.
        page.IsSelected = true;
        page.OnSelected();
        Assert.True(SpinWait.SpinUntil(() => rows(page) == expected, 10000), $"{rows(page)} rows");
        return page;
    }

    /// <summary>
    /// Waits until the database (read past the tracked entities) shows what a page saved.
    /// </summary>
    private void Stored(Func<TimeScheduleEntities, bool> check) =>
        Assert.True(SpinWait.SpinUntil(() => { lock (_ctx) return check(_ctx); }, 10000), "not stored");

    /// <summary>
    /// The zone's site is taken from the work zone's object.
    /// </summary>
    private S_ZoneSchedules Zone(TimeScheduleEntities ctx, short year, short month, int workZone, int? employee = null) =>
        World.Zone(ctx, ctx.C_WorkZones.Find(workZone).C_ObjectID, year, month, workZone, employee);

    /// <summary>
    /// AsNoTracking reads the stored row, not the tracked entity a page or the test changed.
    /// </summary>
    private S_ZoneSchedules Stored(int id) => _ctx.S_ZoneSchedules.AsNoTracking().Single(x => x.S_ZoneScheduleID == id);

    [Fact]
    public void UnapprovedChangesOfTheFilteredSitesAreApproved()
    {
        // Days 2 and 3 are unapproved, day 6 is already approved, and zone 301 lies at the Bahnhof
        // outside the filter, so two rows are expected.
        var zone = Zone(_ctx, 2025, 10, 101, 1000);
        var changed = new DateTime(2025, 10, 20);
        _ctx.AddRange(new S_DaySchedules { S_ZoneSchedule = zone, Day = 2, Date = new(2025, 10, 2), HoursTarget = 8, H_LastUpdate = changed },
                      new S_DaySchedules { S_ZoneSchedule = zone, Day = 3, Date = new(2025, 10, 3), HoursTarget = 6, H_LastUpdate = changed },
                      new S_DaySchedules { S_ZoneSchedule = zone, Day = 6, Date = new(2025, 10, 6), HoursTarget = 8, H_LastUpdate = changed, H_ApprovalDate = changed.AddDays(1) },
                      new S_DaySchedules { S_ZoneSchedule = Zone(_ctx, 2025, 10, 301, 2000), Day = 2, Date = new(2025, 10, 2), HoursTarget = 8, H_LastUpdate = changed });

        var page = Open(new UnapprovedItemsViewVM(Parent(2025, 10)), x => x.UnapprovedItems.Count, 2);
        Assert.Equal(("1 - Nord", "4711 - Rathaus", "Muster, Max (1)"), (page.UnapprovedItems[0].Customer, page.UnapprovedItems[0].Object, page.UnapprovedItems[0].Employee));

        page.UnapprovedItems[0].IsSelected = true;
        page.ApproveSelectedCommand.Execute();

        // Once day 2 is approved, only day 3 remains.
        Assert.True(SpinWait.SpinUntil(() => page.UnapprovedItems.Count == 1, 10000));
        Stored(ctx => ctx.S_DaySchedules.AsNoTracking().Count(x => x.H_ApprovalTokenID == 1) == 1);
        Assert.Equal(3, page.UnapprovedItems[0].DaySchedule.Day);
    }

    [Fact]
    public void InternalServiceNotesOfTheMonthAreCarriedOverAndCleared()
    {
        var note = Zone(_ctx, 2025, 10, 102, 1000);
        note.Notes = "Schlüssel abholen";
        // A blank note, a September note and the Bahnhof's note are all left out, so one row is
        // expected.
        Zone(_ctx, 2025, 10, 103).Notes = " ";
        Zone(_ctx, 2025, 9, 102).Notes = "Vormonat";
        Zone(_ctx, 2025, 10, 301).Notes = "Bahnhof";

        var page = Open(new UncheckedNoticesViewVM(Parent(2025, 10)), x => x.UnchekedNoticesItems.Count, 1);
        var item = page.UnchekedNoticesItems[0];
        Assert.Equal(("Schlüssel abholen", "2", "1"), (item.Notice, item.C_WorkZones.Number, item.EmployeeNumber));

        item.NotesApplyNextMonth = true;
        // Setting the flag saves it on its own, with no further call.
        Stored(_ => Stored(note.S_ZoneScheduleID).NotesApplyNextMonth);
        // Deleting clears the zone's notes. The zone row itself stays, as the read below shows.
        page.DeleteItems([item]);
        Stored(_ => Stored(note.S_ZoneScheduleID).Notes == null);
        Assert.Empty(page.UnchekedNoticesItems);
    }

    [Fact]
    public void DivisionManagerNotesOfTheMonthAndFilteredSitesAreCarriedOver()
    {
        var note = Zone(_ctx, 2025, 10, 201);
        note.NotesDevisionManager = "Fenster prüfen";
        // Only October counts, so November's note is left out.
        Zone(_ctx, 2025, 11, 201).NotesDevisionManager = "Folgemonat";
        Zone(_ctx, 2025, 10, 301).NotesDevisionManager = "Bahnhof";

        var page = Open(new DevisionManagerNoticesViewVM(Parent(2025, 10)), x => x.UnchekedNoticesItems.Count, 1);
        // A zone without an employee shows "-" as the employee number.
        Assert.Equal(("Fenster prüfen", "-"), (page.UnchekedNoticesItems[0].Notice, page.UnchekedNoticesItems[0].EmployeeNumber));

        page.ApplyNextMonth([.. page.UnchekedNoticesItems], true);
        Stored(_ => Stored(note.S_ZoneScheduleID).NotesDevisionManagerApplyNextMonth);
    }

    /// <summary>
    /// Rathaus has October and no November: November is made with October's zone count, staffed and
    /// timed like October, with the flagged note only. Schule's November exists and is taken over
    /// into; the Bahnhof is outside the filter.
    /// </summary>
    [Fact]
    public void MassCarryOverCreatesTheNextMonthAndCopiesZonesWeekdaysAndFlaggedNotes()
    {
        var first = Zone(_ctx, 2025, 10, 101, 1000);
        (first.HourlyRate, first.TY_S_EmployeeTaxTypeID, first.Notes, first.NotesApplyNextMonth, first.NotesDevisionManager) = (12.5, 1, "bleibt", true, "bleibt nicht");
        // November's Rathaus month is expected to take this count of 2.
        first.S_MonthSchedule.WorkZoneCount = 2;
        _ctx.Add(new S_WeekDaySchedules { S_ZoneSchedule = first, DayOfWeek = 1, HoursTotal = 4, WorkStart = new(6, 0, 0), WorkEnd = new(10, 0, 0) });
        Zone(_ctx, 2025, 10, 102);
        Zone(_ctx, 2025, 10, 201, 2000).S_MonthSchedule.WorkZoneCount = 1;
        Zone(_ctx, 2025, 11, 201).S_MonthSchedule.WorkZoneCount = 1;
        // The Bahnhof lies outside the filter and gets no row.
        Zone(_ctx, 2025, 10, 301, 2000);

        var page = Open(new MassMonthApplyViewVM(Parent(2025, 10)), x => x.MassApplyItems.Count, 2);
        Assert.Equal(["Monat leer", "Nicht übernommen"], page.MassApplyItems.Select(x => x.DataAvailable));
        foreach (var item in page.MassApplyItems)
            item.IsSelected = true;

        page.ApplyItems([.. page.MassApplyItems]);

        // Selections are cleared once the carry-over is done, so the test waits for that.
        Assert.True(SpinWait.SpinUntil(() => page.MassApplyItems.All(x => !x.IsSelected), 10000));
        Assert.All(page.MassApplyItems, x => Assert.StartsWith("Übernahme am", x.DataAvailable));
        lock (_ctx)
        {
            var november = _ctx.S_ZoneSchedules.AsNoTracking().Include(x => x.S_MonthSchedule).Include(x => x.S_WeekDaySchedules)
                               .Where(x => x.S_MonthSchedule.Month == 11).OrderBy(x => x.C_WorkZoneID).ToList();
            // Zones 101 and 102 are created, 201 already existed, and 301 has no November zone.
            Assert.Equal([101, 102, 201], november.Select(x => x.C_WorkZoneID));
            var zone = november[0];
            // The flagged note is carried over; the division manager note, with no flag, is not.
            Assert.Equal(((int?)1000, (double?)12.5, (short?)1, "bleibt", true, (string)null, 2), (zone.E_EmployeeID, zone.HourlyRate, zone.TY_S_EmployeeTaxTypeID, zone.Notes, zone.NotesApplyNextMonth, zone.NotesDevisionManager, zone.S_MonthSchedule.WorkZoneCount));
            Assert.Equal(((double?)4, (TimeSpan?)new TimeSpan(6, 0, 0)), (zone.S_WeekDaySchedules.Single().HoursTotal, zone.S_WeekDaySchedules.Single().WorkStart));
            // The existing November zone at the Schule takes over October's employee 2000.
            Assert.Equal((int?)2000, november[2].E_EmployeeID);
            Assert.All(november, x => Assert.NotNull(x.S_MonthSchedule.PreviousMonthAppliedDate));
        }
    }

    [Fact]
    public void LockedObjectsOfTheMonthAreLockedAndUnlocked()
    {
        var rathaus = Zone(_ctx, 2025, 10, 101).S_MonthSchedule;
        Zone(_ctx, 2025, 10, 201).S_MonthSchedule.IsLocked = true;
        Zone(_ctx, 2025, 10, 301);

        var page = Open(new LockedObjectsViewVM(Parent(2025, 10)), x => x.LockedObjects.Count, 2);
        // The Rathaus is open, the Schule locked, and the Bahnhof left out.
        Assert.Equal([("Rathaus", "Offen"), ("Schule", "Gesperrt")], page.LockedObjects.Select(x => (x.Object.Name, x.LockedDisplay)));

        page.ApplyItems(true, [page.LockedObjects[0]]);
        // The display changes at once, while the database is only waited for.
        Assert.Equal("Gesperrt", page.LockedObjects[0].LockedDisplay);
        Stored(ctx => ctx.S_MonthSchedules.AsNoTracking().Single(x => x.S_MonthScheduleID == rathaus.S_MonthScheduleID).IsLocked == true);
        page.ApplyItems(false, page.LockedObjects);
        Stored(ctx => ctx.S_MonthSchedules.AsNoTracking().Count(x => x.IsLocked == true) == 0);
    }

    /// <summary>
    /// December's 30 days less 22 taken leave 8 for January's previous-year leave; January's
    /// entitlement, already carried over as those 8, is set to 0. Eva already has previous-year
    /// leave in January and gets no suggestion.
    /// </summary>
    [Fact]
    public void LeaveAtTheTurnOfTheYearCarriesDecembersRestIntoJanuary()
    {
        var december = Zone(_ctx, 2025, 12, 101, 1000);
        (december.LeaveEntitlement, december.LeaveTaken) = (30, 22);
        var january = Zone(_ctx, 2026, 1, 101, 1000);
        january.LeaveEntitlement = 8;
        (Zone(_ctx, 2025, 12, 201, 2000).LeaveEntitlement, Zone(_ctx, 2026, 1, 201, 2000).LeavePreviousYear) = (25, 3);
        Zone(_ctx, 2026, 1, 102, 2000);

        var page = Open(new LeaveApplyTurnOfTheYearViewVM(Parent(2026, 1)), x => x.LeaveApplyItems.Count, 2);
        // Max gets 30 - 22 = 8 as previous-year leave and 0 as entitlement. Eva's row, which
        // already has previous-year leave, gets no values.
        Assert.Equal([((double?)8, (double?)0), (null, null)], page.LeaveApplyItems.Select(x => (x.ToBeAppliedLeavePreviousYear, x.ToBeAppliedLeaveEntitlement)));

        page.ApplyItems(page.LeaveApplyItems);

        Stored(_ => (Stored(january.S_ZoneScheduleID).LeavePreviousYear, Stored(january.S_ZoneScheduleID).LeaveEntitlement) == (8, 0));
        // Eva's existing 3 days stay as they were.
        Assert.Equal(3.0, Stored(page.LeaveApplyItems[1].CurrentZoneSchedule.S_ZoneScheduleID).LeavePreviousYear);
    }

    [Fact]
    public void CostUnitZeroZonesAreListedGivenADeviantCostUnitAndExported()
    {
        // The Schule's cost unit 0 puts zone 201 on the list. At the Rathaus, zone 101 is listed
        // through its deviant cost unit 0, while 102 (4000) and 103 are not.
        _ctx.C_Objects.Find(20).CostUnit = 0;
        var zero = Zone(_ctx, 2025, 10, 201, 2000);
        Zone(_ctx, 2025, 10, 101, 1000).DeviantCostUnit = 0;
        Zone(_ctx, 2025, 10, 102, 1000).DeviantCostUnit = 4000;
        Zone(_ctx, 2025, 10, 103);

        var page = Open(new ExportCostUnitZeroCheckViewVM(Parent(2025, 10)), x => x.CostUnitZeroItems.Count, 2);
        var item = page.CostUnitZeroItems.Single(x => x.S_ZoneSchedules.S_ZoneScheduleID == zero.S_ZoneScheduleID);
        // The command is disabled until a nonzero deviant cost unit is entered.
        Assert.False(((System.Windows.Input.ICommand)item.ApplyItemCommand).CanExecute(null));
        item.DeviantCostUnit = 4713;
        Assert.True(((System.Windows.Input.ICommand)item.ApplyItemCommand).CanExecute(null));

        page.ApplyItems([item]);

        Stored(_ => Stored(zero.S_ZoneScheduleID).DeviantCostUnit == 4713);
        Assert.Equal(["Kostenstelle;Objekt;Revier;Personalnummer;Name;Vorname;Abweichende Kostenstelle", "4711;Rathaus;1;1;Muster;Max;0", "0;Schule;1;2;Beispiel;Eva;4713"],
                     page.CreateExportData());
    }

    [Fact]
    public void EmployeesWithoutProductiveOrAbsentTimesAreListedAndExported()
    {
        // Max has target hours and Eva a "Krank" deviation. Lea has only a zero-hour day, so she
        // alone is listed; Max's Bahnhof zone is outside the filter.
        _ctx.Add(new TY_S_HoursRealDeviations { TY_S_HoursRealDeviationID = 1, Name = "Krank", ShortName = "K" });
        _ctx.Add(new E_Employees { E_EmployeeID = 3000, LastName = "Leer", FirstName = "Lea", EmployeeNumber = 3, IsActive = true });
        _ctx.Add(new S_DaySchedules { S_ZoneSchedule = Zone(_ctx, 2025, 10, 101, 1000), Day = 2, Date = new(2025, 10, 2), HoursTarget = 8 });
        _ctx.Add(new S_DaySchedules { S_ZoneSchedule = Zone(_ctx, 2025, 10, 102, 2000), Day = 2, Date = new(2025, 10, 2), TY_S_HoursRealDeviationID = 1 });
        _ctx.Add(new S_DaySchedules { S_ZoneSchedule = Zone(_ctx, 2025, 10, 201, 3000), Day = 2, Date = new(2025, 10, 2), HoursTarget = 0 });
        Zone(_ctx, 2025, 10, 301, 1000);

        var page = Open(new ExportEmployeesWithoutWorkOrDeviationsViewVM(Parent(2025, 10)), x => x.Employees.Count, 1);

        Assert.Equal(["Personalnummer;Name;Vorname", "3;Leer;Lea"], page.CreateExportData());
    }
    /// <summary>
    /// October 2025 (or the given month), every week: Max works Monday 14:00-23:00, Tuesday 06:00-10:00 and Wednesday
    /// 05:00-19:00 (14 h); Eva works Monday to Wednesday 06:00-14:00.
    /// </summary>
    private (E_Employees Max, E_Employees Eva) Weeks(short month = 10)
    {
        var max = Zone(_ctx, 2025, month, 101, 1000);
        var eva = Zone(_ctx, 2025, month, 201, 2000);
        // DayOfWeek 1 is Monday here. 1 October 2025 is a Wednesday, so Max's 14-hour day first
        // falls on the 1st.
        foreach (var (zone, day, from, to) in new[] { (max, 1, 14, 23), (max, 2, 6, 10), (max, 3, 5, 19), (eva, 1, 6, 14), (eva, 2, 6, 14), (eva, 3, 6, 14) })
            _ctx.Add(new S_WeekDaySchedules { S_ZoneSchedule = zone, DayOfWeek = (short)day, HoursTotal = to - from, WorkStart = new(from, 0, 0), WorkEnd = new(to, 0, 0) });
        _ctx.Store();
        return (_ctx.E_Employees.Find(1000), _ctx.E_Employees.Find(2000));
    }

    [Fact]
    public void MaxWorkTimeFlagsADayOverThirteenHoursAndPassesEightHourDays()
    {
        var (max, eva) = Weeks();
        var page = new CheckMaxWorkTimesViewVM(Parent(2025, 10));
        var items = new[] { max, eva }.Select(x => new UI.Views.Modules.Lists.Views.CheckMaxWorkTimes.Items.EmployeeItem(page, x)).ToArray();

        foreach (var item in items)
            World.Wait<bool>(done => item.LoadData(() => done(true)));

        // 14 hours exceeds the 13-hour limit, while Eva's 8 does not.
        Assert.Equal((14, new DateTime(2025, 10, 1), true), (items[0].MaxDayWork, items[0].MaxDayDay, items[0].MaxDayWorkExceedsLimit));
        Assert.Equal((8, false), (items[1].MaxDayWork, items[1].MaxDayWorkExceedsLimit));
    }

    [Fact]
    public void RestTimeFlagsSevenHoursBetweenMondayAndTuesdayAndPassesSixteen()
    {
        var (max, eva) = Weeks();
        var page = new CheckRestTimesViewVM(Parent(2025, 10));
        var items = new[] { max, eva }.Select(x => new UI.Views.Modules.Lists.Views.CheckRestTimes.Items.EmployeeItem(page, x)).ToArray();

        foreach (var item in items)
            World.Wait<bool>(done => item.LoadData(() => done(true)));

        // Max ends Monday 6 October at 23:00 and starts Tuesday at 06:00, 7 hours later, below 11.
        // Eva's gap is 14:00 to 06:00, which is 16 hours.
        Assert.True(items[0].RestTimeFallsBelowLimit);
        Assert.StartsWith("Ruhezeit von 11h unterschritten:", items[0].RestTimeStatus);
        Assert.Contains("Ende: 06.10. 23:00 Beginn: 07.10. 06:00", items[0].RestTimeStatus);
        Assert.Equal((false, "Keine Ruhezeit-Verletzung"), (items[1].RestTimeFallsBelowLimit, items[1].RestTimeStatus));
    }
    /// <summary>
    /// September and October alike, but Max's default site was the Schule (4712) until October:
    /// only his row is flagged and printed.
    /// </summary>
    [Fact]
    public void FactorListCheckFlagsAChangedCostUnitAndPrintsTheFlaggedRows()
    {
        // September's weeks give the previous month to compare against.
        Weeks(9);
        var (max, eva) = Weeks();
        // In the audit history Max's default site is 20 (Schule, 4712) from January and 10
        // (Rathaus, 4711) from 1 October.
        _ctx.Add(new H_E_Employees { AuditType = "U", AuditDate = new DateTime(2025, 1, 15), E_EmployeeID = 1000, C_ObjectID = 20 });
        _ctx.Add(new H_E_Employees { AuditType = "U", AuditDate = new DateTime(2025, 10, 1), E_EmployeeID = 1000, C_ObjectID = 10 });
        var page = new FactorListEvaluationViewVM(Parent(2025, 10));
        var items = new[] { max, eva }.Select(x => new UI.Views.Modules.Lists.Views.FactorListEvaluation.Items.EmployeeItem(page, x)).ToList();

        foreach (var item in items)
            World.Wait<bool>(done => item.LoadData(() => done(true)));

        Assert.Equal(("4712", "4711", true, true), (items[0].PreviousMonthCostUnit, items[0].CurrentMonthCostUnit, items[0].CurrentMonthCostUnitChanged, items[0].IsSelectedForPrinting));
        Assert.Equal(("4712", "4712", false), (items[1].PreviousMonthCostUnit, items[1].CurrentMonthCostUnit, items[1].IsSelectedForPrinting));
        // Only rows marked for printing are rendered. The text is read back word by word from
        // every page.
        using var pdf = UglyToad.PdfPig.PdfDocument.Open(new UI.Views.Modules.Lists.Views.FactorListEvaluation.Items.PdfRenderer().Render(2025, 10, [.. items.Where(x => x.IsSelectedForPrinting)]));
        var text = string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        Assert.Contains("Muster", text);
        Assert.DoesNotContain("Beispiel", text);
    }
}
