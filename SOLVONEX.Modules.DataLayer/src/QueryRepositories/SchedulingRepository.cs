using System.Data;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using SOLVONEX.Modules.DataLayer.Common;
using SOLVONEX.Modules.DataLayer.QueryRepositories.Results;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.GlobalEnums;
using SOLVONEX.SharedLibrary.Services;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataLayer.QueryRepositories;

/// <summary>
/// Scheduling queries over the shared context. Every access locks the context, as
/// DataService.SaveChanges does, because the print tasks call the synchronous members from several
/// threads at once. Month data holds the month before and after the requested one as well, which
/// the day rows read for the days next to the month.
/// </summary>
public class SchedulingRepository : QueryRepositoryBase, ISchedulingRepository
{
    public SchedulingRepository(IDataService parent) : base(parent) { }

    private TimeScheduleEntities Context => Parent.Context;

    public void CreateExportData(int objectID, short year, short month, Action<IList<string>> completedAction)
    {
        // One semicolon-separated line per staffed zone of the month with its stored sums.
        Run<IList<string>>(() => Context.S_ZoneSchedules.AsNoTracking()
                                        .Where(z => z.E_EmployeeID != null && z.S_MonthSchedule.C_ObjectID == objectID && z.S_MonthSchedule.Year == year && z.S_MonthSchedule.Month == month)
                                        .Select(z => new
                                        {
                                            z.S_MonthSchedule.C_Object.CostUnit, z.S_MonthSchedule.C_Object.Name, z.C_WorkZone.Number, z.E_Employee.EmployeeNumber, z.E_Employee.LastName,
                                            z.E_Employee.FirstName, TaxType = z.TY_S_EmployeeTaxType.ShortName, z.HourlyRate, z.CalcHours, z.CalcFlatCharge, z.CalcAdditionDay, z.CalcAdditionNight,
                                            z.CalcAdditionSunday, z.CalcNightAddition, z.CalcNightAdditionWithTax, z.CalcSundayAddition, z.CalcLeave, z.CalcDiseased, z.CalcHoliday
                                        })
                                        .AsEnumerable()
                                        .OrderBy(x => x.Number.PadLeft(5, '0'))
                                        .Select(x => $"{x.CostUnit};{x.Name};{x.Number};{x.EmployeeNumber};{x.LastName};{x.FirstName};{x.TaxType};{x.HourlyRate};{x.CalcHours};{x.CalcFlatCharge};" +
                                                     $"{x.CalcAdditionDay};{x.CalcAdditionNight};{x.CalcAdditionSunday};{x.CalcNightAddition};{x.CalcNightAdditionWithTax};{x.CalcSundayAddition};{x.CalcLeave};{x.CalcDiseased};{x.CalcHoliday}")
                                        .Prepend("Kostenstelle;Objekt;Revier;Personalnummer;Name;Vorname;Lohnart;Stundenlohn;Stunden;Pauschale;Zus. Tag;Zus. Nacht;Zus. So.;NZ;NZ St.;SZ;Urlaub;Krank;Feiertag")
                                        .ToList(),
                                 completedAction,
                                 "Erstellen des Exports...");
    }

    /// <summary>
    /// Creates the month with a zone schedule for each of the first workZoneCount active work zones
    /// of the object, in the order the scheduling view shows them, and saves it.
    /// </summary>
    public void CreateMonthSchedule(int objectID, short month, short year, int workZoneCount, int creatingUserID, Action completedAction)
    {
        Run(() =>
            {
                var now = DateTime.Now;
                var begin = new DateTime(year, month, 1);
                var schedule = new S_MonthSchedules { C_ObjectID = objectID, Year = year, Month = month, BeginTime = begin, EndTime = begin.AddMonths(1).AddDays(-1), WorkZoneCount = workZoneCount, H_Created = now, H_CreatedTokenID = creatingUserID };

                foreach (var zone in Context.C_WorkZones.AsNoTracking().Where(x => x.C_ObjectID == objectID && x.IsActive).Select(x => new { x.C_WorkZoneID, x.Number }).AsEnumerable()
                                            .OrderBy(x => x.Number.PadLeft(5, '0')).Take(workZoneCount))
                    schedule.S_ZoneSchedules.Add(new S_ZoneSchedules { C_WorkZoneID = zone.C_WorkZoneID, IsJumper = false, H_Created = now, H_CreatedTokenID = creatingUserID });

                Context.S_MonthSchedules.Add(schedule);
                Context.SaveChanges();
                return true;
            },
            _ => completedAction?.Invoke(),
            "Anlegen des Monatsplans...");
    }

    /// <summary>
    /// The contract hours are the working hours stored on the employee.
    /// </summary>
    public double? GetEmployeeCurrentContractWeekWorkTime(int employeeID)
    {
        lock (Context)
            return Context.E_Employees.AsNoTracking().Where(x => x.E_EmployeeID == employeeID).Select(x => x.WorkingHoursPerUnit).FirstOrDefault();
    }

    /// <summary>
    /// The default object as the employee's last audit record up to the end of the month has it;
    /// without such a record the current one.
    /// </summary>
    public int? GetEmployeeDefaultCostUnitForMonth(int employeeID, short month, short year)
    {
        var end = new DateTime(year, month, 1).AddMonths(1);
        lock (Context)
        {
            var history = Context.H_E_Employees.AsNoTracking().Where(x => x.E_EmployeeID == employeeID && x.AuditDate < end).OrderByDescending(x => x.AuditDate).Select(x => new { x.C_ObjectID }).FirstOrDefault();

            return history != null ? history.C_ObjectID : Context.E_Employees.AsNoTracking().Where(x => x.E_EmployeeID == employeeID).Select(x => x.C_ObjectID).FirstOrDefault();
        }
    }

    public void GetMassExportData(short year, short month, List<int> selectedCompanies, Action<ISchedulingMonthDataResult> completedAction)
    {
        var (from, to) = Window(month, year);
        Run<ISchedulingMonthDataResult>(() => Load(m => selectedCompanies.Contains(m.C_Object.C_CompanyID) && m.BeginTime >= from && m.BeginTime < to, z => true, false),
                                        completedAction,
                                        "Lade Daten für den Massenexport...");
    }

    /// <summary>
    /// Month, zone and week day schedules only, which the factor list needs.
    /// </summary>
    public ISchedulingMonthDataResult GetSchedulingForMonthAndEmployeeFast(int employeeID, short month, short year)
    {
        var (from, to) = Window(month, year);
        lock (Context)
            return Load(m => m.BeginTime >= from && m.BeginTime < to && m.S_ZoneSchedules.Any(z => z.E_EmployeeID == employeeID), z => z.E_EmployeeID == employeeID, false, fast: true);
    }

    /// <summary>
    /// The employee's zone schedules in every object, with the month schedules that hold them.
    /// </summary>
    public ISchedulingMonthDataResult GetSchedulingForMonthAndEmployeeSync(int employeeID, short month, short year)
    {
        var (from, to) = Window(month, year);
        lock (Context)
            return Load(m => m.BeginTime >= from && m.BeginTime < to && m.S_ZoneSchedules.Any(z => z.E_EmployeeID == employeeID), z => z.E_EmployeeID == employeeID, true);
    }

    /// <summary>
    /// The entities stay tracked by the shared context, since the scheduling view edits and saves
    /// them.
    /// </summary>
    public void GetSchedulingForMonthAndObject(int objectID, short month, short year, bool includeBilling, Action<ISchedulingMonthDataResult> completedAction)
    {
        var (from, to) = Window(month, year);
        Run<ISchedulingMonthDataResult>(() => Load(m => m.C_ObjectID == objectID && m.BeginTime >= from && m.BeginTime < to, z => true, includeBilling, true),
                                        completedAction,
                                        "Lade Stundenliste...");
    }

    public ISchedulingMonthDataResult GetSchedulingForMonthAndObjectSync(int objectID, short month, short year, bool includeBilling)
    {
        var (from, to) = Window(month, year);
        lock (Context)
            return Load(m => m.C_ObjectID == objectID && m.BeginTime >= from && m.BeginTime < to, z => true, includeBilling);
    }

    /// <summary>
    /// Users with administrative access get the relations of all users, from which the division
    /// manager selector builds its list; everyone else gets their own.
    /// </summary>
    public void GetSchedulingLookups(U_Users user, Action<ISchedulingLookupsDataResult> completedAction)
    {
        var all = (UserAccessLevel)user.TY_U_UserAccessTypeID is UserAccessLevel.Admin or UserAccessLevel.CentralUser or UserAccessLevel.ReadOnly;
        Run<ISchedulingLookupsDataResult>(() => new SchedulingLookupsDataResult
                                                {
                                                    UserAssignedEmployees = Read("SELECT r.E_EmployeeID, r.U_UserID FROM U_EmployeeRelations r WHERE @All = 1 OR r.U_UserID = @UserID",
                                                                                 AssignedEmployee.FromDB, all, user.U_UserID),
                                                    UserAssignedObjects = Read("SELECT r.C_ObjectID, o.C_CompanyID, r.U_UserID, r.TY_U_ObjectRelationTypeID FROM U_ObjectRelations r " +
                                                                               "INNER JOIN C_Objects o ON o.C_ObjectID = r.C_ObjectID WHERE @All = 1 OR r.U_UserID = @UserID",
                                                                               AssignedObject.FromDB, all, user.U_UserID)
                                                },
                                          completedAction,
                                          "Lade Zuordnungen...");
    }

    public IEmployeeSchedulingZonesMonthDataResult GetSchedulingZonesForMonthAndEmployeeSync(int employeeID, short month, short year)
    {
        lock (Context)
            return new EmployeeSchedulingZonesMonthDataResult
                   {
                       EmployeeSchedulingZones = Context.S_ZoneSchedules.Where(x => x.E_EmployeeID == employeeID && x.S_MonthSchedule.Year == year && x.S_MonthSchedule.Month == month)
                                                        .Select(x => new EmployeeSchedulingZone { MonthScheduleID = x.S_MonthScheduleID, ZoneScheduleID = x.S_ZoneScheduleID, ObjectID = x.S_MonthSchedule.C_ObjectID, WorkZoneID = x.C_WorkZoneID })
                                                        .ToList()
                   };
    }

    /// <summary>
    /// A day or zone schedule awaits approval when it was changed and not approved since. Without
    /// the admin flag only the objects related to the current user count.
    /// </summary>
    public void GetUnapprovedItems(int currentUser, bool isAdmin, short month, short year, Action<IUnapprovedItemsResult> completedAction)
    {
        Run<IUnapprovedItemsResult>(() =>
                                    {
                                        var zones = Context.S_ZoneSchedules.Where(z => z.S_MonthSchedule.Year == year && z.S_MonthSchedule.Month == month &&
                                                                                       (isAdmin || Context.U_ObjectRelations.Any(r => r.U_UserID == currentUser && r.C_ObjectID == z.S_MonthSchedule.C_ObjectID)));

                                        return new UnapprovedItemsResult
                                               {
                                                   S_ZoneSchedules = zones.Where(z => z.H_LastUpdate != null && (z.H_ApprovalDate == null || z.H_ApprovalDate < z.H_LastUpdate)).ToList(),
                                                   S_DaySchedules = Context.S_DaySchedules.Include(d => d.S_ZoneSchedule)
                                                                           .Where(d => d.H_LastUpdate != null && (d.H_ApprovalDate == null || d.H_ApprovalDate < d.H_LastUpdate) &&
                                                                                       zones.Any(z => z.S_ZoneScheduleID == d.S_ZoneScheduleID))
                                                                           .ToList()
                                               };
                                    },
                                    completedAction,
                                    "Lade freizugebende Änderungen...");
    }

    /// <summary>
    /// Working are the employees assigned to a zone schedule of the month.
    /// </summary>
    public void GetWorkingEmployeesInMonth(short year, short month, Action<IList<IWorkingEmployee>> completedAction)
    {
        GetWorkingEmployees(year, month, false, completedAction);
    }

    /// <summary>
    /// Only zone schedules whose tax type is the flat charge ("N") count.
    /// </summary>
    public void GetWorkingEmployeesInMonthWithFlatCharge(short year, short month, Action<IList<IWorkingEmployee>> completedAction)
    {
        GetWorkingEmployees(year, month, true, completedAction);
    }

    /// <summary>
    /// Reads the lock flag from the database, past the tracked entity; a month without a stored
    /// flag keeps the current state.
    /// </summary>
    public void RefreshIsLockedForCurrentMonthSchedule(int sMonthScheduleId, bool currentState, Action<bool> completedAction)
    {
        Run(() => Context.S_MonthSchedules.AsNoTracking().Where(x => x.S_MonthScheduleID == sMonthScheduleId).Select(x => x.IsLocked).FirstOrDefault() ?? currentState,
            completedAction,
            "Prüfe die Sperre...");
    }

    /// <summary>
    /// Sets the tax type on the employee's zone schedules of the months from changeFrom to
    /// changeUntil and on the employee.
    /// </summary>
    public void UpdateEmployeeTaxType(int employeeID, DateTime changeFrom, DateTime changeUntil, short? employeeTaxTypeID, Action completedAction = null)
    {
        Run(() =>
            {
                Context.S_ZoneSchedules.Where(z => z.E_EmployeeID == employeeID &&
                                                   Context.S_MonthSchedules.Any(m => m.S_MonthScheduleID == z.S_MonthScheduleID && m.BeginTime >= changeFrom && m.BeginTime <= changeUntil))
                       .ExecuteUpdate(s => s.SetProperty(z => z.TY_S_EmployeeTaxTypeID, employeeTaxTypeID));
                Context.E_Employees.Where(x => x.E_EmployeeID == employeeID).ExecuteUpdate(s => s.SetProperty(x => x.TY_S_EmployeeTaxTypeID, employeeTaxTypeID));
                return true;
            },
            _ => completedAction?.Invoke(),
            "Ändern der Lohnart...");
    }

    /// <summary>
    /// Writes the bill of a zone schedule; a bill not stored yet is added and saved with the
    /// context.
    /// </summary>
    public void UpdateScheduleBill(S_ZoneScheduleBills bill)
    {
        lock (Context)
            if (Context.S_ZoneScheduleBills.Where(x => x.S_ZoneScheduleID == bill.S_ZoneScheduleID)
                       .ExecuteUpdate(s => s.SetProperty(x => x.BillData, bill.BillData).SetProperty(x => x.H_LastUpdate, DateTime.Now).SetProperty(x => x.H_LastUpdateTokenID, bill.H_LastUpdateTokenID)) == 0)
            {
                Context.Add(bill);
                Context.SaveChanges();
            }
    }

    /// <summary>
    /// Writes the calculated sums (the Calc columns) of the zone schedule and stamps CalcUpdated.
    /// </summary>
    public void UpdateScheduleCalulations(S_ZoneSchedules schedule)
    {
        lock (Context)
        {
            var sums = Context.Model.FindEntityType(typeof(S_ZoneSchedules))!.GetProperties().Where(p => p.Name.StartsWith("Calc") && p.ClrType == typeof(string)).ToList();
            Context.S_ZoneSchedules.Where(x => x.S_ZoneScheduleID == schedule.S_ZoneScheduleID)
                   .ExecuteUpdate(s =>
                   {
                       foreach (var sum in sums)
                           s.SetProperty(x => EF.Property<string>(x, sum.Name), (string)sum.PropertyInfo!.GetValue(schedule));
                       s.SetProperty(x => x.CalcUpdated, DateTime.Now);
                   });
        }
    }

    private void GetWorkingEmployees(short year, short month, bool flatChargeOnly, Action<IList<IWorkingEmployee>> completedAction)
    {
        Run<IList<IWorkingEmployee>>(() => Context.S_ZoneSchedules
                                                  .Where(z => z.E_EmployeeID != null && z.S_MonthSchedule.Year == year && z.S_MonthSchedule.Month == month &&
                                                              (!flatChargeOnly || z.TY_S_EmployeeTaxType.TaxType == "N"))
                                                  .Select(z => new WorkingEmployee { C_CompanyID = z.S_MonthSchedule.C_Object.C_CompanyID, C_ObjectID = z.S_MonthSchedule.C_ObjectID, E_EmployeeID = z.E_EmployeeID.Value })
                                                  .Distinct()
                                                  .ToList<IWorkingEmployee>(),
                                     completedAction,
                                     "Lade Mitarbeiter des Monats...",
                                     flatChargeOnly ? nameof(GetWorkingEmployeesInMonthWithFlatCharge) : nameof(GetWorkingEmployeesInMonth));
    }

    /// <summary>
    /// The month schedules the filter picks, their zone schedules the zone filter keeps, and what
    /// hangs on those. Fast leaves days, details, craft types and default employees empty.
    /// </summary>
    private SchedulingMonthDataResult Load(Expression<Func<S_MonthSchedules, bool>> monthFilter, Expression<Func<S_ZoneSchedules, bool>> zoneFilter, bool includeBilling,
                                           bool tracking = false, bool fast = false)
    {
        IQueryable<T> Set<T>() where T : class => tracking ? Context.Set<T>() : Context.Set<T>().AsNoTracking();

        var months = Set<S_MonthSchedules>().Where(monthFilter);
        var zones = Set<S_ZoneSchedules>().Where(z => months.Any(m => m.S_MonthScheduleID == z.S_MonthScheduleID)).Where(zoneFilter);
        var days = Set<S_DaySchedules>().Where(d => zones.Any(z => z.S_ZoneScheduleID == d.S_ZoneScheduleID));

        return new SchedulingMonthDataResult
               {
                   S_MonthSchedules = months.ToList(),
                   S_ZoneSchedules = zones.ToList(),
                   S_WeekDaySchedules = Set<S_WeekDaySchedules>().Where(w => zones.Any(z => z.S_ZoneScheduleID == w.S_ZoneScheduleID)).ToList(),
                   S_DaySchedules = fast ? [] : days.ToList(),
                   S_DayAdditionDetails = fast ? [] : Set<S_DayAdditionDetails>().Where(a => days.Any(d => d.S_DayScheduleID == a.S_DayScheduleID)).ToList(),
                   S_ZoneScheduleBills = includeBilling ? Set<S_ZoneScheduleBills>().Where(b => zones.Any(z => z.S_ZoneScheduleID == b.S_ZoneScheduleID)).ToList() : [],
                   C_Objects_CraftTypes = fast ? [] : Set<C_Objects_CraftTypes>().Where(c => c.IsActive && months.Any(m => m.C_ObjectID == c.C_ObjectID)).ToList(),
                   EmployeesWithObjectAsDefault = fast ? [] : Set<E_Employees>().Where(e => months.Any(m => m.C_ObjectID == e.C_ObjectID)).Select(e => e.E_EmployeeID).ToHashSet()
               };
    }

    /// <summary>
    /// Runs the query on a command of the context's own connection and reads its rows with the
    /// result's FromDB reader.
    /// </summary>
    private List<T> Read<T>(string sql, Func<IDataRecord, T> fromDB, bool all, int userID)
    {
        Context.Database.OpenConnection();
        try
        {
            using var command = Context.Database.GetDbConnection().CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in new (string, object)[] { ("@All", all ? 1 : 0), ("@UserID", userID) })
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = name;
                parameter.Value = value;
                command.Parameters.Add(parameter);
            }

            using var reader = command.ExecuteReader();
            var list = new List<T>();
            while (reader.Read())
                list.Add(fromDB(reader));
            return list;
        }
        finally
        {
            Context.Database.CloseConnection();
        }
    }

    /// <summary>
    /// Runs the query in the background through the data service and hands its result to the
    /// callback, as the other repositories do.
    /// </summary>
    private void Run<TResult>(Func<TResult> query, Action<TResult> completedAction, string message, [CallerMemberName] string caller = "")
    {
        Parent.ExecuteAsyncOperation(ds =>
                                     {
                                         lock (Context)
                                             return query();
                                     },
                                     result => completedAction?.Invoke(result.Result),
                                     true,
                                     message,
                                     $"SOLVONEX.Modules.DataLayer.QueryRepositories.SchedulingRepository.{caller}()");
    }

    /// <summary>
    /// From the first of the month before to the first of the month after the next one.
    /// </summary>
    private static (DateTime from, DateTime to) Window(short month, short year)
    {
        var from = new DateTime(year, month, 1).AddMonths(-1);
        return (from, from.AddMonths(3));
    }
}
