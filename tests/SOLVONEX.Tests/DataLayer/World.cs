using System.Reflection;
using Microsoft.Extensions.Logging.Abstractions;
using SOLVONEX.Modules.DataLayer;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using Xunit;

namespace SOLVONEX.Tests.DataLayer;

/// <summary>
/// Records what the data service shows in the loading dialog.
/// </summary>
public sealed class Dialogs : ILoadingDialogService
{
    public List<(string Message, bool IsError, Action Repeat)> Shown { get; } = [];

    public void HideDialog(Guid id) { }

    public ILoadingDialogMessage ShowDialog(string message, bool isError = false, Action reapeatAction = null)
    {
        lock (Shown)
            Shown.Add((message, isError, reapeatAction));
        return new Handle();
    }

    private sealed class Handle : ILoadingDialogMessage
    {
        public Guid ID { get; } = Guid.NewGuid();
        public bool IsError => false;
        public string Message => "";
    }
}

/// <summary>
/// The program's DataService on a SQLite context, and a small company to schedule: two objects of
/// company 1 and one of company 2, work zones, a flat-charge ("N") and a gross tax type, an admin
/// (user 1) and a division manager (user 2), employees 1000 (default object 10) and 2000.
/// </summary>
public static class World
{
    static World()
    {
        // The callbacks of TaskHelper run on this scheduler; the program sets the UI one.
        lock (typeof(StaticSyncContext))
            if (StaticSyncContext.SyncScheduler is null)
            {
                StaticSyncContext.Initialize();
                StaticSyncContext.SyncScheduler = TaskScheduler.Default;
            }
    }

    /// <summary>
    /// The context is put in as ContinueInitialize would after reading the configuration.
    /// </summary>
    public static DataService Service(TimeScheduleEntities context, Dialogs dialogs = null)
    {
        var service = new DataService(NullLogger.Instance, null, dialogs ?? new Dialogs());
        typeof(DataService).GetProperty(nameof(DataService.Context))!.SetValue(service, context);
        typeof(DataService).GetProperty(nameof(DataService.IsContextInitialized))!.SetValue(service, true);
        return service;
    }

    /// <summary>
    /// The same service with the test's lookup cache in place of DataRepository.Instance, which
    /// [dbo].[GetDataRepository] fills (SQL Server only).
    /// </summary>
    public static IDataService Service(TimeScheduleEntities context, IDataRepository repository) => WithRepository.Create(Service(context), repository);

    public static T Wait<T>(Action<Action<T>> call)
    {
        var done = new TaskCompletionSource<T>();
        call(done.SetResult);
        Assert.True(done.Task.Wait(10000), "callback not called");
        return done.Task.Result;
    }

    public static TimeScheduleEntities Create()
    {
        var ctx = SqliteDb.Create();
        ctx.Add(new TY_COM_Nations { TY_COM_NationID = 1, Name = "Deutschland", ShortName = "DE" });
        ctx.Add(new TY_COM_FederalStates { TY_COM_FederalStateID = 2, Name = "Bayern", ShortName = "BY", TY_COM_NationID = 1 });
        ctx.AddRange(new TY_S_EmployeeTaxTypes { TY_S_EmployeeTaxTypeID = 1, Name = "Brutto", ShortName = "B", TaxType = "B" },
                     new TY_S_EmployeeTaxTypes { TY_S_EmployeeTaxTypeID = 2, Name = "Netto (Pauschal)", ShortName = "N", TaxType = "N" });
        ctx.AddRange(new TY_U_UserAccessTypes { TY_U_UserAccessTypeID = 1, Name = "Admin" }, new TY_U_UserAccessTypes { TY_U_UserAccessTypeID = 3, Name = "Bereichsleiter" });
        ctx.Add(new TY_U_ObjectRelationTypes { TY_U_ObjectRelationTypeID = 1, Name = "Bereichsleiter" });
        ctx.Add(new TY_U_EmployeeRelationTypes { TY_U_EmployeeRelationTypeID = 1, Name = "Bereichsleiter" });
        ctx.AddRange(new C_Companies { C_CompanyID = 1, CompanyName = "Nord", Name = "Nord", FullName = "Nord", CompanyNumber = 1, TY_COM_FederalStateID = 2, IsActive = true },
                     new C_Companies { C_CompanyID = 2, CompanyName = "Süd", Name = "Süd", FullName = "Süd", CompanyNumber = 2, TY_COM_FederalStateID = 2, IsActive = true });
        ctx.AddRange(new C_Objects { C_ObjectID = 10, C_CompanyID = 1, Name = "Rathaus", FullName = "Rathaus", CostUnit = 4711, IsActive = true },
                     new C_Objects { C_ObjectID = 20, C_CompanyID = 1, Name = "Schule", FullName = "Schule", CostUnit = 4712, IsActive = true },
                     new C_Objects { C_ObjectID = 30, C_CompanyID = 2, Name = "Bahnhof", FullName = "Bahnhof", CostUnit = 4800, IsActive = true });
        foreach (var (id, obj, number) in new[] { (101, 10, "1"), (102, 10, "2"), (103, 10, "10"), (201, 20, "1"), (301, 30, "1") })
            ctx.Add(new C_WorkZones { C_WorkZoneID = id, C_ObjectID = obj, Number = number, IsActive = true });
        ctx.AddRange(new U_Users { U_UserID = 1, LastName = "Admin", LoginName = "admin", TY_U_UserAccessTypeID = 1, C_CompanyID = 1 },
                     new U_Users { U_UserID = 2, LastName = "Leiter", LoginName = "leiter", TY_U_UserAccessTypeID = 3, C_CompanyID = 1 });
        ctx.AddRange(new E_Employees { E_EmployeeID = 1000, LastName = "Muster", FirstName = "Max", EmployeeNumber = 1, C_ObjectID = 10, WorkingHoursPerUnit = 20 },
                     new E_Employees { E_EmployeeID = 2000, LastName = "Beispiel", FirstName = "Eva", EmployeeNumber = 2, C_ObjectID = 20 });
        ctx.SaveChanges();
        return ctx;
    }

    /// <summary>
    /// A zone schedule of the object's month; the month schedule is added when it is missing.
    /// </summary>
    public static S_ZoneSchedules Zone(TimeScheduleEntities ctx, int objectID, short year, short month, int workZoneID, int? employeeID = null, short? taxType = null)
    {
        var monthSchedule = ctx.S_MonthSchedules.Local.FirstOrDefault(x => x.C_ObjectID == objectID && x.Year == year && x.Month == month)
                            ?? ctx.S_MonthSchedules.Add(new S_MonthSchedules { C_ObjectID = objectID, Year = year, Month = month, BeginTime = new DateTime(year, month, 1), EndTime = new DateTime(year, month, 1).AddMonths(1).AddDays(-1) }).Entity;
        return ctx.S_ZoneSchedules.Add(new S_ZoneSchedules { S_MonthSchedule = monthSchedule, C_WorkZoneID = workZoneID, E_EmployeeID = employeeID, TY_S_EmployeeTaxTypeID = taxType }).Entity;
    }

    /// <summary>
    /// Saves and forgets the tracked entities, so what follows reads the database.
    /// </summary>
    public static void Store(this TimeScheduleEntities ctx)
    {
        ctx.SaveChanges();
        ctx.ChangeTracker.Clear();
    }
}

/// <summary>
/// Hands every IDataService call on to the program's DataService but for the lookup cache, which it
/// answers from the test's repository; Initialize calls back at once, the context being in place.
/// </summary>
public class WithRepository : DispatchProxy
{
    private IDataService _service;

    protected IDataRepository Repository { get; private set; }

    public static IDataService Create(IDataService service, IDataRepository repository) => Create<WithRepository>(service, repository);

    protected static IDataService Create<TProxy>(IDataService service, IDataRepository repository) where TProxy : WithRepository
    {
        var proxy = Create<IDataService, TProxy>();
        ((WithRepository)(object)proxy)._service = service;
        ((WithRepository)(object)proxy).Repository = repository;
        return proxy;
    }

    protected override object Invoke(MethodInfo method, object[] args)
    {
        if (method.Name == "get_DataRepository")
            return Repository;
        if (method.Name == nameof(IDataService.Initialize))
        {
            ((Action)args[0])?.Invoke();
            return null;
        }
        return method.Invoke(_service, args);
    }
}
