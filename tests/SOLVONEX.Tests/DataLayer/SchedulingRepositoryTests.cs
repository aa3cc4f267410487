using Microsoft.EntityFrameworkCore;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;
using Xunit;

namespace SOLVONEX.Tests.DataLayer;

public class SchedulingRepositoryTests
{
    /// <summary>
    /// The repository of a data service built on the given context.
    /// </summary>
    private static ISchedulingRepository Repository(TimeScheduleEntities ctx) => World.Service(ctx).SchedulingRepository;

    [Fact]
    public void LookupsGiveAdminsTheRelationsOfAllUsersAndOthersTheirOwn()
    {
        using var ctx = World.Create();
        // User 2 is related to object 20 and user 1 to object 30.
        ctx.AddRange(new U_ObjectRelations { U_UserID = 2, C_ObjectID = 20, TY_U_ObjectRelationTypeID = 1 },
                     new U_ObjectRelations { U_UserID = 1, C_ObjectID = 30, TY_U_ObjectRelationTypeID = 1 },
                     new U_EmployeeRelations { U_UserID = 2, E_EmployeeID = 1000, TY_U_EmployeeRelationTypeID = 1 });
        ctx.Store();
        var repository = Repository(ctx);

        // Access type 1 gets every user's relations: object 20 of user 2 and object 30 of user 1.
        // Access type 3 gets only its own.
        var admin = World.Wait<ISchedulingLookupsDataResult>(cb => repository.GetSchedulingLookups(new U_Users { U_UserID = 1, TY_U_UserAccessTypeID = 1 }, cb));
        var manager = World.Wait<ISchedulingLookupsDataResult>(cb => repository.GetSchedulingLookups(new U_Users { U_UserID = 2, TY_U_UserAccessTypeID = 3 }, cb));

        // C_CompanyID comes from the object: object 20 belongs to company 1 and object 30 to
        // company 2.
        Assert.Equal([(20, 1, 2, (short)1), (30, 2, 1, (short)1)],
                     admin.UserAssignedObjects.Select(x => (x.C_ObjectID, x.C_CompanyID, x.U_UserID, x.TY_U_ObjectRelationTypeID)).OrderBy(x => x));
        Assert.Equal((20, 1, 2, (short)1), manager.UserAssignedObjects.Select(x => (x.C_ObjectID, x.C_CompanyID, x.U_UserID, x.TY_U_ObjectRelationTypeID)).Single());
        Assert.Equal((1000, 2), manager.UserAssignedEmployees.Select(x => (x.E_EmployeeID, x.U_UserID)).Single());
        // User 3 has no relations, so the result is an empty list rather than null.
        Assert.Empty(World.Wait<ISchedulingLookupsDataResult>(cb => repository.GetSchedulingLookups(new U_Users { U_UserID = 3, TY_U_UserAccessTypeID = 3 }, cb)).UserAssignedObjects);
    }

    [Fact]
    public void ObjectMonthHoldsItsZonesWithTheMonthsBeforeAndAfter()
    {
        using var ctx = World.Create();
        // Only the March zone 101 gets week, day, addition and bill rows. The May zone and object
        // 20 lie outside what is read.
        var march = World.Zone(ctx, 10, 2024, 3, 101, 1000);
        World.Zone(ctx, 10, 2024, 3, 102, 2000);
        World.Zone(ctx, 10, 2024, 2, 101, 1000);
        World.Zone(ctx, 10, 2024, 4, 101, 1000);
        World.Zone(ctx, 10, 2024, 5, 101, 1000);
        World.Zone(ctx, 20, 2024, 3, 201, 1000);
        var day = new S_DaySchedules { S_ZoneSchedule = march, Day = 4, Date = new DateTime(2024, 3, 4), HoursTarget = 8 };
        ctx.AddRange(new S_WeekDaySchedules { S_ZoneSchedule = march, DayOfWeek = 1, HoursTotal = 8 }, day,
                     new S_DayAdditionDetails { S_DaySchedule = day, HoursTotal = 2 },
                     new S_ZoneScheduleBills { S_ZoneSchedule = march, BillData = "{}" },
                     new C_Objects_CraftTypes { C_ObjectID = 10, MonthlyHoursTarget = 10, IsActive = true }, new C_Objects_CraftTypes { C_ObjectID = 20, IsActive = true });
        ctx.Store();
        var repository = Repository(ctx);

        var result = World.Wait<ISchedulingMonthDataResult>(cb => repository.GetSchedulingForMonthAndObject(10, 3, 2024, true, cb));

        // March plus one month on each side: February, March and April, but not May.
        Assert.Equal([2, 3, 4], result.S_MonthSchedules.Select(x => (int)x.Month).Order());
        // Object 10 in February to April has March 101, March 102, February 101 and April 101,
        // which makes 4.
        Assert.Equal(4, result.S_ZoneSchedules.Count);
        Assert.Equal(8, result.S_WeekDaySchedules.Single().HoursTotal);
        Assert.Equal(2, result.S_DayAdditionDetails.Single().HoursTotal);
        Assert.Equal("{}", result.S_ZoneScheduleBills.Single().BillData);
        // Only object 10's craft type row is returned; object 20's row is left out.
        Assert.Equal(10, result.C_Objects_CraftTypes.Single().MonthlyHoursTarget);
        Assert.Equal([1000], result.EmployeesWithObjectAsDefault);
        // The scheduling view edits these entities and saves them through the shared context.
        Assert.Equal(EntityState.Unchanged, ctx.Entry(result.S_DaySchedules.Single()).State);
        Assert.Equal(101, result.S_DaySchedules.Single().S_ZoneSchedule.C_WorkZoneID);

        var print = repository.GetSchedulingForMonthAndObjectSync(10, 3, 2024, false);
        Assert.Equal(4, print.S_ZoneSchedules.Count);
        Assert.Empty(print.S_ZoneScheduleBills);
        // Unlike the async read, the sync read returns entities not tracked by the context.
        Assert.Equal(EntityState.Detached, ctx.Entry(print.S_DaySchedules.Single()).State);
    }

    [Fact]
    public void EmployeeMonthHoldsOnlyTheEmployeesZonesInEveryObject()
    {
        using var ctx = World.Create();
        var rathaus = World.Zone(ctx, 10, 2024, 3, 101, 1000);
        var schule = World.Zone(ctx, 20, 2024, 3, 201, 1000);
        World.Zone(ctx, 10, 2024, 3, 102, 2000);
        World.Zone(ctx, 30, 2024, 5, 301, 1000);
        ctx.AddRange(new S_WeekDaySchedules { S_ZoneSchedule = schule, DayOfWeek = 2, HoursTotal = 4 },
                     new S_DaySchedules { S_ZoneSchedule = schule, Day = 5, Date = new DateTime(2024, 3, 5), HoursTarget = 4 },
                     new H_E_Employees { AuditType = "U", AuditDate = new DateTime(2024, 1, 15), E_EmployeeID = 1000, C_ObjectID = 20 },
                     new H_E_Employees { AuditType = "U", AuditDate = new DateTime(2024, 4, 10), E_EmployeeID = 1000, C_ObjectID = 10 });
        ctx.Store();
        var repository = Repository(ctx);

        // The fast read brings zones and week schedules but no day schedules.
        var full = repository.GetSchedulingForMonthAndEmployeeSync(1000, 3, 2024);
        var fast = repository.GetSchedulingForMonthAndEmployeeFast(1000, 3, 2024);

        // Only March counts: the May zone in object 30 is left out, and zone 102 belongs to
        // employee 2000.
        Assert.Equal([10, 20], full.S_MonthSchedules.Select(x => x.C_ObjectID).Order());
        Assert.Equal([101, 201], full.S_ZoneSchedules.Select(x => x.C_WorkZoneID).Order());
        Assert.Equal(4, full.S_DaySchedules.Single().HoursTarget);
        Assert.Equal([101, 201], fast.S_ZoneSchedules.Select(x => x.C_WorkZoneID).Order());
        Assert.Equal(4, fast.S_WeekDaySchedules.Single().HoursTotal);
        Assert.Empty(fast.S_DaySchedules);
        Assert.Equal([(rathaus.S_ZoneScheduleID, 10, 101), (schule.S_ZoneScheduleID, 20, 201)],
                     repository.GetSchedulingZonesForMonthAndEmployeeSync(1000, 3, 2024).EmployeeSchedulingZones.Select(x => (x.ZoneScheduleID, x.ObjectID, x.WorkZoneID)).Order());

        // The default object of a month is the one the last audit record up to its end names.
        Assert.Equal(20, repository.GetEmployeeDefaultCostUnitForMonth(1000, 3, 2024));
        // The April record names object 10 and falls before the end of April, so it wins over the
        // January one.
        Assert.Equal(10, repository.GetEmployeeDefaultCostUnitForMonth(1000, 4, 2024));
        Assert.Equal(20, repository.GetEmployeeDefaultCostUnitForMonth(2000, 3, 2024));
        Assert.Equal(20, repository.GetEmployeeCurrentContractWeekWorkTime(1000));
        Assert.Null(repository.GetEmployeeCurrentContractWeekWorkTime(2000));
    }

    [Fact]
    public void WorkingEmployeesAreTheStaffedZonesOfTheMonthOnceEach()
    {
        using var ctx = World.Create();
        World.Zone(ctx, 10, 2024, 3, 101, 1000, 2);
        World.Zone(ctx, 10, 2024, 3, 103, 1000, 1);
        World.Zone(ctx, 10, 2024, 3, 102);
        World.Zone(ctx, 20, 2024, 3, 201, 2000, 1);
        World.Zone(ctx, 30, 2024, 3, 301, 1000, 1);
        World.Zone(ctx, 30, 2024, 4, 301, 2000, 2);
        ctx.Store();
        var repository = Repository(ctx);

        var all = World.Wait<IList<IWorkingEmployee>>(cb => repository.GetWorkingEmployeesInMonth(2024, 3, cb));
        var flatCharge = World.Wait<IList<IWorkingEmployee>>(cb => repository.GetWorkingEmployeesInMonthWithFlatCharge(2024, 3, cb));

        // Employee 1000 has two zones in object 10 but appears once there.
        Assert.Equal([(1, 10, 1000), (1, 20, 2000), (2, 30, 1000)], all.Select(x => (x.C_CompanyID, x.C_ObjectID, x.E_EmployeeID)).Order());
        // Only zone 101 carries tax type 2 in March, so only object 10 is listed.
        Assert.Equal((1, 10, 1000), flatCharge.Select(x => (x.C_CompanyID, x.C_ObjectID, x.E_EmployeeID)).Single());
    }

    [Fact]
    public void UnapprovedItemsAreChangesNotApprovedSinceAndNonAdminsSeeTheirObjectsOnly()
    {
        using var ctx = World.Create();
        var changed = new DateTime(2024, 3, 10, 12, 0, 0);
        var rathaus = World.Zone(ctx, 10, 2024, 3, 101, 1000);
        rathaus.H_LastUpdate = changed;
        var schule = World.Zone(ctx, 20, 2024, 3, 201, 2000);
        schule.H_LastUpdate = changed;
        schule.H_ApprovalDate = changed.AddHours(1);
        S_DaySchedules Day(S_ZoneSchedules zone, int day, DateTime? approved, bool isChanged = true) =>
            new() { S_ZoneSchedule = zone, Day = day, Date = new DateTime(2024, 3, day), H_LastUpdate = isChanged ? changed : null, H_ApprovalDate = approved };
        // Day 1 was changed and never approved. Day 2 was approved after the change. Day 3 was
        // approved before the change. Day 4 was never changed.
        ctx.AddRange(Day(rathaus, 1, null), Day(rathaus, 2, changed.AddHours(1)), Day(rathaus, 3, changed.AddHours(-1)), Day(rathaus, 4, null, false),
                     Day(schule, 1, null), new U_ObjectRelations { U_UserID = 2, C_ObjectID = 20, TY_U_ObjectRelationTypeID = 1 });
        World.Zone(ctx, 20, 2024, 4, 201, 2000).H_LastUpdate = changed;
        ctx.Store();
        var repository = Repository(ctx);

        var admin = World.Wait<IUnapprovedItemsResult>(cb => repository.GetUnapprovedItems(1, true, 3, 2024, cb));
        var manager = World.Wait<IUnapprovedItemsResult>(cb => repository.GetUnapprovedItems(2, false, 3, 2024, cb));

        // A day counts when its approval is missing or older than its last change: days 1 and 3 of
        // 101 and day 1 of 201.
        Assert.Equal([(101, 1), (101, 3), (201, 1)], admin.S_DaySchedules.Select(x => (x.S_ZoneSchedule.C_WorkZoneID, x.Day)).Order());
        // Zone 201 was approved after its change, and the April zone lies outside the month.
        Assert.Equal(101, admin.S_ZoneSchedules.Single().C_WorkZoneID);
        // User 2 is not an admin and is related only to object 20.
        Assert.Equal((201, 1), manager.S_DaySchedules.Select(x => (x.S_ZoneSchedule.C_WorkZoneID, x.Day)).Single());
        Assert.Empty(manager.S_ZoneSchedules);
    }

    [Fact]
    public void CreatedMonthScheduleHasAZoneForEachOfTheFirstActiveWorkZones()
    {
        using var ctx = World.Create();
        // A third work zone, numbered "3". With a count of 2 only the first two by number are
        // used.
        ctx.Add(new C_WorkZones { C_WorkZoneID = 104, C_ObjectID = 10, Number = "3" });
        ctx.Store();
        var repository = Repository(ctx);

        // 2 is the work zone count and 7 the creating token, as the assertion below shows.
        World.Wait<bool>(cb => repository.CreateMonthSchedule(10, 3, 2024, 2, 7, () => cb(true)));
        var result = World.Wait<ISchedulingMonthDataResult>(cb => repository.GetSchedulingForMonthAndObject(10, 3, 2024, false, cb));

        var month = result.S_MonthSchedules.Single();
        // The month runs from its first to its last day.
        Assert.Equal((new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), 2, 7), (month.BeginTime, month.EndTime, month.WorkZoneCount, month.H_CreatedTokenID));
        // Zone numbers count as numbers: "1", "2", then "10".
        Assert.Equal([101, 102], result.S_ZoneSchedules.Select(x => x.C_WorkZoneID).Order());
        Assert.All(result.S_ZoneSchedules, x => Assert.Equal((month.S_MonthScheduleID, 7, false), (x.S_MonthScheduleID, x.H_CreatedTokenID, x.IsJumper)));
    }

    [Fact]
    public void LockIsReadFromTheDatabasePastTheTrackedMonth()
    {
        using var ctx = World.Create();
        World.Zone(ctx, 10, 2024, 3, 101);
        ctx.Store();
        var repository = Repository(ctx);
        var month = World.Wait<ISchedulingMonthDataResult>(cb => repository.GetSchedulingForMonthAndObject(10, 3, 2024, false, cb)).S_MonthSchedules.Single();

        // This writes past the context, so the tracked month keeps its old value.
        ctx.Database.ExecuteSql($"UPDATE S_MonthSchedules SET IsLocked = 1");

        // The refresh returns the database value without changing the tracked entity.
        Assert.True(World.Wait<bool>(cb => repository.RefreshIsLockedForCurrentMonthSchedule(month.S_MonthScheduleID, false, cb)));
        Assert.Null(month.IsLocked);
        // An unknown month schedule gives false.
        Assert.False(World.Wait<bool>(cb => repository.RefreshIsLockedForCurrentMonthSchedule(999, false, cb)));
    }

    [Fact]
    public void TaxTypeChangeFromAMonthOnSetsTheEmployeesZonesUpToTheGivenEnd()
    {
        using var ctx = World.Create();
        foreach (short month in new short[] { 1, 2, 3, 4 })
            World.Zone(ctx, 10, 2024, month, 101, 1000, 1);
        World.Zone(ctx, 10, 2024, 2, 102, 2000, 1);
        ctx.Store();
        var repository = Repository(ctx);

        // Employee 1000 changes to tax type 2 for February 1 to March 31. Months 1 and 4 keep type
        // 1, and employee 2000 is untouched.
        World.Wait<bool>(cb => repository.UpdateEmployeeTaxType(1000, new DateTime(2024, 2, 1), new DateTime(2024, 3, 31), 2, () => cb(true)));

        Assert.Equal([(1, 1000, (short?)1), (2, 1000, 2), (2, 2000, 1), (3, 1000, 2), (4, 1000, 1)],
                     ctx.S_ZoneSchedules.Select(x => new { x.S_MonthSchedule.Month, x.E_EmployeeID, x.TY_S_EmployeeTaxTypeID }).AsEnumerable()
                        .Select(x => ((int)x.Month, x.E_EmployeeID.Value, x.TY_S_EmployeeTaxTypeID)).Order().ToList());
        // The employee row takes the new type too.
        Assert.Equal((short)2, ctx.E_Employees.Find(1000)!.TY_S_EmployeeTaxTypeID);
    }

    [Fact]
    public void ExportsReadTheStoredMonth()
    {
        using var ctx = World.Create();
        var zone = World.Zone(ctx, 10, 2024, 3, 103, 1000, 2);
        // The sums are stored as formatted strings and exported as they are.
        zone.CalcHours = "40,5";
        zone.HourlyRate = 13.5;
        (zone.CalcAdditionNight, zone.CalcNightAddition, zone.CalcNightAdditionWithTax, zone.CalcSundayAddition) = ("1,50", "12,00", "6,00", "32,00");
        World.Zone(ctx, 10, 2024, 3, 101, 2000, 1);
        World.Zone(ctx, 10, 2024, 3, 102);
        World.Zone(ctx, 30, 2024, 3, 301, 2000, 1);
        ctx.Store();
        var repository = Repository(ctx);

        var lines = World.Wait<IList<string>>(cb => repository.CreateExportData(10, 2024, 3, cb));
        // The list [2] matches only object 30, which belongs to company 2.
        var massExport = World.Wait<ISchedulingMonthDataResult>(cb => repository.GetMassExportData(2024, 3, [2], cb));

        // One header plus zones 101 and 103 of object 10. Zone 102 has no employee, and zone 301
        // belongs to another object.
        Assert.Equal(3, lines.Count);
        Assert.StartsWith("Kostenstelle;Objekt;Revier;Personalnummer;Name;Vorname;Lohnart;Stundenlohn;Stunden;", lines[0]);
        Assert.StartsWith("4711;Rathaus;1;2;Beispiel;Eva;B;;", lines[1]);
        // The rate is formatted in the current culture here, as the export formats it. Zone 103 is
        // numbered "10", so it follows zone 1.
        Assert.StartsWith($"4711;Rathaus;10;1;Muster;Max;N;{13.5};40,5;", lines[2]);
        // Each sum under the header the schedule's sums give it: extra hours ("Zus.") apart from the premiums.
        var max = lines[0].Split(';').Zip(lines[2].Split(';')).ToDictionary(x => x.First, x => x.Second);
        Assert.Equal(("1,50", "12,00", "6,00", "32,00"), (max["Zus. Nacht"], max["NZ"], max["NZ St."], max["SZ"]));
        Assert.Equal(30, massExport.S_MonthSchedules.Single().C_ObjectID);
        Assert.Equal(301, massExport.S_ZoneSchedules.Single().C_WorkZoneID);
    }

    [Fact]
    public void BillAndCalculationsAreWrittenToTheZoneSchedule()
    {
        using var ctx = World.Create();
        var zone = World.Zone(ctx, 10, 2024, 3, 101, 1000);
        ctx.Store();
        var repository = Repository(ctx);

        // A second bill for the same zone replaces the first: one row, holding "b" and token 2.
        repository.UpdateScheduleBill(new S_ZoneScheduleBills { S_ZoneScheduleID = zone.S_ZoneScheduleID, BillData = "a" });
        repository.UpdateScheduleBill(new S_ZoneScheduleBills { S_ZoneScheduleID = zone.S_ZoneScheduleID, BillData = "b", H_LastUpdateTokenID = 2 });
        // Only the calculation fields are written. The stored employee stays 1000, though the
        // passed entity has none, and CalcUpdated is stamped.
        repository.UpdateScheduleCalulations(new S_ZoneSchedules { S_ZoneScheduleID = zone.S_ZoneScheduleID, CalcHours = "12", CalcFlatCharge = "€ 150,00" });

        var bill = ctx.S_ZoneScheduleBills.AsNoTracking().Single();
        Assert.Equal(("b", 2), (bill.BillData, bill.H_LastUpdateTokenID));
        var stored = ctx.S_ZoneSchedules.AsNoTracking().Single();
        Assert.Equal(("12", "€ 150,00", 1000), (stored.CalcHours, stored.CalcFlatCharge, stored.E_EmployeeID));
        Assert.NotNull(stored.CalcUpdated);
    }
}
