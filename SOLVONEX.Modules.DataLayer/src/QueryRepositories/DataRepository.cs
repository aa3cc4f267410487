/*
 * Keeps one process-wide, in-memory copy of the central reference data (companies, objects, work
 * zones, employees, users and many lookup tables) in dictionaries keyed by their IDs. The
 * singleton is created empty and has to be bound to an IDataService through
 * Initialize(dataService, completed) before any loading, because every database call goes through
 * Parent. GetDataRepository reads one multi-result stored procedure in a fixed order and replaces
 * the dictionaries. Refresh first asks a second procedure for the newest audit time and reloads
 * only when the cache is older than that or more than an hour old. RefreshWorkZones syncs one
 * object's work zones straight from the context.
 */
using System.Data;
using Dapper;
using SOLVONEX.Modules.DataLayer.Common;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DataModel.Query;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.FeatureFlags;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataLayer.QueryRepositories;

public class DataRepository : QueryRepositoryBase, IDataRepository
{
    #region Ctor

    /// <summary>
    /// Private so that the only instance is the one built by _INSTANCE; the collections set by
    /// Initialize() start empty until the first load.
    /// </summary>
    private DataRepository()
    {
        Initialize();
    }

    #endregion

    #region Properties

    public Dictionary<int, C_Companies> C_Companies { get; private set; }

    public Dictionary<int, C_Objects> C_Objects { get; private set; }

    /// <summary>
    /// Grouped by C_ObjectID, so an object with no special holidays has no key here.
    /// </summary>
    public Dictionary<int, List<C_Objects_SpecialHolidays>> C_Objects_SpecialHolidays { get; set; }

    public Dictionary<int, C_WorkZones> C_WorkZones { get; private set; }

    /// <summary>
    /// Resolves through Parent, so it is only usable after Initialize(dataService, completed) has
    /// set it.
    /// </summary>
    public TimeScheduleEntities Context => Parent.Context;

    public Dictionary<int, E_Employees> E_Employees { get; private set; }
    public static DataRepository Instance => _INSTANCE.Value;

    public bool IsInitialized { get; private set; }

    public DateTime LastRefresh { get; private set; }

    /// <summary>
    /// Each access builds a new MySqlProvider around this repository; nothing is cached.
    /// </summary>
    public IMySqlProvider MySqlProvider => new MySqlProvider(this);

    public Dictionary<int, S_CraftTypes> S_CraftTypes { get; private set; }

    public Dictionary<int, S_EmployeeFlatChargeLimits> S_EmployeeFlatChargeLimits { get; private set; }

    public Dictionary<Guid, SYS_FeatureFlags> SYS_FeatureFlags { get; private set; }

    public Dictionary<string, TY_COM_FederalStates> TY_COM_FederalStates { get; private set; }

    public Dictionary<short, TY_E_EmployeeFileTypes> TY_E_EmployeeFileTypes { get; private set; }

    public Dictionary<short, TY_COM_SpecialHolidays> TY_COM_SpecialHolidays { get; private set; }

    public Dictionary<short, TY_COM_WorkUnits> TY_COM_WorkUnits { get; private set; }

    public Dictionary<short, TY_E_FactorInputTypes> TY_E_FactorInputTypes { get; private set; }

    public Dictionary<short, TY_E_FactorTypes> TY_E_FactorTypes { get; private set; }

    public Dictionary<short, TY_S_EmployeeTaxTypes> TY_S_EmployeeTaxTypes { get; private set; }

    public Dictionary<short, TY_S_HoursRealDeviations> TY_S_HoursRealDeviations { get; private set; }

    public Dictionary<short, TY_S_SumTypes> TY_S_SumTypes { get; private set; }

    public Dictionary<short, TY_S_WageTypes> TY_S_WageTypes { get; private set; }

    /// <summary>
    /// Kept as a plain list rather than a dictionary, so lookups scan every row.
    /// </summary>
    public IEnumerable<TY_S_WageTypes_SumTypes> TY_S_WageTypes_SumTypes { get; private set; }

    public Dictionary<short, TY_S_ExportSpecialWageTypes> TY_S_ExportSpecialWageTypes { get; private set; }

    public Dictionary<short, TY_S_WeekCycles> TY_S_WeekCycles { get; private set; }

    public Dictionary<short, TY_SYS_BugStates> TY_SYS_BugStates { get; private set; }

    public Dictionary<short, TY_U_UserAccessTypes> TY_U_UserAccessTypes { get; private set; }

    /// <summary>
    /// Built from U_Users after each load, so its keys are always the same user IDs with each
    /// user's Token.
    /// </summary>
    public Dictionary<int, string> U_Tokens { get; private set; }

    public Dictionary<int, U_Users> U_Users { get; private set; }

    #endregion

    #region Fields

    /// <summary>
    /// Lazy defers construction to the first read of Instance and builds the repository only once.
    /// </summary>
    private static readonly Lazy<DataRepository> _INSTANCE = new(() => new DataRepository());

    #endregion

    #region Methods

    /// <summary>
    /// Parent must be set before GetDataRepository runs, since the load resolves its data service
    /// and connection string from it.
    /// </summary>
    public void Initialize(IDataService dataService, Action<bool> completed)
    {
        Parent = dataService;
        GetDataRepository(completed);
    }

    /// <summary>
    /// Workflow:
    /// 1. Lade MAX AuditsDates thin => GetDataRepositoryMaxAudit
    /// 2. Lade nur Datenbestand, wenn MAX AuditsDates größer ist als das letzte DataRepository => GetDataRepository
    /// </summary>
    /// <param name="completedAction"></param>
    public void Refresh(Action completedAction = null)
    {
        // The decision runs inside the callback, after the audit query finishes on the data
        // service's async path.
        GetMaxAuditDate(maxAuditDate =>
        {
            // Example: LastRefresh 10:00 and newest audit 09:50 give no reload at 10:30 but a
            // reload at 11:05 by the one-hour rule. If the audit query returns no row,
            // maxAuditDate is DateTime.MaxValue and a reload always follows.
            var isRefresh = LastRefresh < maxAuditDate || LastRefresh < DateTime.Now.AddHours(-1);
            if (isRefresh)
                // Refreche nur Datenbestand, wenn meine Instanz sich nicht auf den aktuellsten Stand befindet
                GetDataRepository(result => completedAction?.Invoke(), true);
            else
                completedAction?.Invoke();
        });
    }

    /// <summary>
    ///     Clients haben Reviere nur vom Objekt info
    ///     => daher standardmäßig neu laden und refreshen
    /// </summary>
    /// <param name="cObjectID"></param>
    /// <returns></returns>
    public bool RefreshWorkZones(int cObjectID)
    {
        // Stays false unless a zone is removed, reactivated or added, which lets callers skip work
        // when nothing changed.
        var isRefreshedFromDb = false;

        // Read without tracking, so the entities added to the cache below are not attached to the
        // context.
        var q = Context.C_WorkZones.AsNoTracking().Where(x => x.C_ObjectID == cObjectID).ToDictionary(x => x.C_WorkZoneID);

        // A separate dictionary snapshot, which is why the loop below can remove entries from
        // C_WorkZones while iterating it.
        var w = C_WorkZones.Values.Where(x => x.C_ObjectID == cObjectID).ToDictionary(x => x.C_WorkZoneID);

        foreach (var workZoneId in w.Keys)
            if (q.ContainsKey(workZoneId))
            {
                var fromDb = q[workZoneId];
                var local = w[workZoneId];

                if (fromDb.IsActive != local.IsActive)
                {
                    // Only two mismatches are possible: inactive in the database but active
                    // locally removes the zone; active in the database but inactive locally flips
                    // the cached entity back to active.
                    if (!fromDb.IsActive && local.IsActive)
                        C_WorkZones.Remove(workZoneId);
                    else
                        local.IsActive = true;

                    isRefreshedFromDb = true;
                }
            }
            else // nicht mehr vorhanden => löschen
            {
                // A zone deleted from the database is dropped from the cache whatever its local
                // state.
                C_WorkZones.Remove(workZoneId);
                isRefreshedFromDb = true;
            }

        // Neue Gebiete hinzufügen
        foreach (var workZoneId in q.Keys)
            if (!C_WorkZones.ContainsKey(workZoneId) && q[workZoneId].IsActive)
            {
                // Inactive database zones are not added, so the cache for this object holds only
                // active zones after the sync.
                C_WorkZones[workZoneId] = q[workZoneId];
                isRefreshedFromDb = true;
            }

        return isRefreshedFromDb;
    }

    /// <summary>
    /// Passes straight to the data service; the default message and source name are only used for
    /// its progress display and logging.
    /// </summary>
    public void SaveChanges(Action<bool> completedAction = null, string message = "Speichern der Daten...", string sourceName = "unknown")
    {
        Parent.SaveChanges(completedAction, message, sourceName);
    }

    public decimal GetFlatChargeLimit(short year, short month)
    {
        // Months outside 1 to 12 make the DateTime constructor throw ArgumentOutOfRangeException.
        var limitDate = new DateTime(year, month, 1);
        // Takes the limit with the newest ValidFrom not later than the first of the month.
        // Example: entries valid from month 1 and month 7, query for month 4 gives the month 1
        // limit. With no matching entry the result falls back to 450.
        return (decimal?)S_EmployeeFlatChargeLimits.Values
            .OrderByDescending(x => x.ValidFrom)
            .FirstOrDefault(x => limitDate >= x.ValidFrom)?.Limit ?? 450;
    }

    #region Helper

    private void GetDataRepository(Action<bool> completed, bool isRefresh = false)
    {
        // Set before the load runs, so Refresh compares against the start time of the last load
        // even if it failed or is still running.
        LastRefresh = DateTime.Now;
        Parent.ContinueInitialized(ds =>
        {
            ds.ExecuteAsyncOperation(dataService =>
            {
                // The reads below must follow the stored procedure's result sets exactly; a
                // changed order in either place shifts every later table. Explicit NextResult
                // calls follow only the Parse reads; TranslateToList reads go straight on to the
                // next one.
                dataService.Context.ExecuteAndMaterializeStoredProcedure(Parent.ConnectionString,
                    "[dbo].[GetDataRepository]", (ctx, reader) =>
                    {
                        // Each stage shows its own loading dialog and hides it by handle before
                        // the next, so h always holds the currently open one.
                        var dialogService = ServiceLocator.Current.GetInstance<ILoadingDialogService>();
                        var h = dialogService.ShowDialog("Lade Firmen...", false);
                        C_Companies = ctx.TranslateToList<C_Companies>(reader, x => x.C_CompanyID).ToDictionary(x => x.C_CompanyID);

                        dialogService.HideDialog(h.ID);
                        h = dialogService.ShowDialog("Lade Objekte...", false);
                        C_Objects = ctx.TranslateToList<C_Objects>(reader, x => x.C_ObjectID).ToDictionary(x => x.C_ObjectID);

                        dialogService.HideDialog(h.ID);
                        h = dialogService.ShowDialog("Lade Reviere...", false);
                        C_WorkZones = ctx.TranslateToList<C_WorkZones>(reader, x => x.C_WorkZoneID).ToDictionary(x => x.C_WorkZoneID);

                        dialogService.HideDialog(h.ID);
                        h = dialogService.ShowDialog("Lade Arbeitnehmer...", false);
                        E_Employees = ctx.TranslateToList<E_Employees>(reader, x => x.E_EmployeeID).ToDictionary(x => x.E_EmployeeID);

                        dialogService.HideDialog(h.ID);
                        h = dialogService.ShowDialog("Lade Benutzer...", false);
                        U_Users = ctx.TranslateToList<U_Users>(reader, x => x.U_UserID).ToDictionary(x => x.U_UserID);

                        dialogService.HideDialog(h.ID);
                        h = dialogService.ShowDialog("Lade Lookups...", false);
                        // Derived from the user data just loaded, with no read from the reader.
                        U_Tokens = U_Users.ToDictionary(x => x.Key, x => x.Value.Token);
                        S_CraftTypes = ctx.TranslateToList<S_CraftTypes>(reader, x => x.S_CraftTypeID).ToDictionary(x => x.S_CraftTypeID);

                        // A refresh skips the eleven static lookup result sets that only the
                        // initial load parses; those dictionaries keep their first values.
                        if (isRefresh)
                        {
                            // Eleven calls, one for each Parse plus NextResult pair in the else
                            // branch, so the reader lands on the special holiday assignments in
                            // both paths.
                            reader.NextResult();
                            reader.NextResult();
                            reader.NextResult();
                            reader.NextResult();
                            reader.NextResult();
                            reader.NextResult();
                            reader.NextResult();
                            reader.NextResult();
                            reader.NextResult();
                            reader.NextResult();
                            reader.NextResult();
                        }
                        else
                        {
                            TY_COM_FederalStates = reader.Parse<TY_COM_FederalStates>().ToDictionary(x => x.ShortName);
                            reader.NextResult();
                            TY_S_EmployeeTaxTypes = reader.Parse<TY_S_EmployeeTaxTypes>().ToDictionary(x => x.TY_S_EmployeeTaxTypeID);
                            reader.NextResult();
                            TY_S_HoursRealDeviations = reader.Parse<TY_S_HoursRealDeviations>().ToDictionary(x => x.TY_S_HoursRealDeviationID);
                            reader.NextResult();
                            TY_S_WageTypes = reader.Parse<TY_S_WageTypes>().ToDictionary(x => x.TY_S_WageTypeID);
                            reader.NextResult();
                            TY_S_WageTypes_SumTypes = reader.Parse<TY_S_WageTypes_SumTypes>().ToList();
                            reader.NextResult();
                            TY_S_SumTypes = reader.Parse<TY_S_SumTypes>().ToDictionary(x => x.TY_S_SumTypeID);
                            reader.NextResult();
                            TY_S_WeekCycles = reader.Parse<TY_S_WeekCycles>().ToDictionary(x => x.TY_S_WeekCycleID);
                            reader.NextResult();
                            TY_U_UserAccessTypes = reader.Parse<TY_U_UserAccessTypes>().ToDictionary(x => x.TY_U_UserAccessTypeID);
                            reader.NextResult();
                            TY_SYS_BugStates = reader.Parse<TY_SYS_BugStates>().ToDictionary(x => x.TY_SYS_BugStateID);
                            reader.NextResult();
                            TY_COM_WorkUnits = reader.Parse<TY_COM_WorkUnits>().ToDictionary(x => x.TY_COM_WorkUnitID);
                            reader.NextResult();
                            // Inactive special holiday types are filtered out here and never reach
                            // the dictionary.
                            TY_COM_SpecialHolidays = reader.Parse<TY_COM_SpecialHolidays>().Where(x => x.IsActive).ToDictionary(x => x.TY_COM_SpecialHolidayID);
                            reader.NextResult();
                        }

                        // Keyed per object by grouping the rows on C_ObjectID.
                        C_Objects_SpecialHolidays = ctx
                            .TranslateToList<C_Objects_SpecialHolidays>(reader, x => (x.C_ObjectID, x.TY_COM_SpecialHolidayID)).GroupBy(x => x.C_ObjectID)
                            .ToDictionary(x => x.Key, y => y.ToList());
                        
                        TY_E_FactorInputTypes = reader.Parse<TY_E_FactorInputTypes>().ToDictionary(x => x.TY_E_FactorInputTypeID);
                        reader.NextResult();
                        TY_E_FactorTypes = reader.Parse<TY_E_FactorTypes>().ToDictionary(x => x.TY_E_FactorTypeID);
                        reader.NextResult();
                        // Supplies the rows GetFlatChargeLimit searches.
                        S_EmployeeFlatChargeLimits = ctx.TranslateToList<S_EmployeeFlatChargeLimits>(reader, x => x.S_EmployeeFlatChargeLimitID).ToDictionary(x => x.S_EmployeeFlatChargeLimitID);
                        TY_S_ExportSpecialWageTypes = ctx.TranslateToList<TY_S_ExportSpecialWageTypes>(reader, x => x.TY_S_ExportSpecialWageTypeID).ToDictionary(x => x.TY_S_ExportSpecialWageTypeID);
                        
                        SYS_FeatureFlags = reader.Parse<SYS_FeatureFlags>().ToDictionary(x => x.FeatureID);
                        // Read through the context's set, not the reader, so it uses a separate
                        // query.
                        TY_E_EmployeeFileTypes = ctx.Set<TY_E_EmployeeFileTypes>().ToDictionary(x => x.TY_E_EmployeeFileTypeID);
                        if (!isRefresh)
                        {
                            // Feature flags are still reloaded into SYS_FeatureFlags on every
                            // refresh, but the static mapping receives them only on the first
                            // load.
                            FeatureFlags.Init(SYS_FeatureFlags); // Statische Mappings sind genau einmal beim Startup zu laden
                        }

                        dialogService.HideDialog(h.ID);
                    });
            }, result =>
            {
                // Reflects only the latest load, so a failed refresh sets it back to false.
                IsInitialized = result.IsSuccessful;
                completed?.Invoke(result.IsSuccessful);
            }, true, $"{(isRefresh ? "Aktualisiere zentralen" : "Lade initialen")} Datenbestand... (dieser Vorgang kann etwas länger dauern)",
                "SOLVONEX.Modules.DataLayer.QueryRepositories.DataRepository.GetDataRepository()");
        });
    }

    private void GetMaxAuditDate(Action<DateTime> completedAction)
    {
        Parent.ContinueInitialized(ds =>
        {
            ds.ExecuteAsyncOperation(dataService =>
                {
                    // Stays DateTime.MaxValue when the procedure returns no row, which forces
                    // Refresh to reload.
                    var maxAuditDateTime = DateTime.MaxValue;
                    dataService.Context.ExecuteAndMaterializeStoredProcedure(Parent.ConnectionString, "[dbo].[GetDataRepositoryMaxAudit]", (ctx, reader) =>
                    {
                        // Only the first column of the first row is read; further rows are
                        // ignored.
                        if (reader.Read())
                            maxAuditDateTime = reader.GetDateTime(0);
                    });

                    return maxAuditDateTime;
                },
                result => { completedAction.Invoke(result.Result); });
        });
    }

    /// <summary>
    /// Gives the collections listed below empty instances so they can be read before the first
    /// load; every successful load replaces them with new dictionaries.
    /// </summary>
    private void Initialize()
    {
        C_Companies = [];
        C_Objects = [];
        C_WorkZones = [];
        E_Employees = [];
        U_Users = [];
        TY_COM_FederalStates = [];
        TY_COM_WorkUnits = [];
        TY_S_EmployeeTaxTypes = [];
        TY_S_HoursRealDeviations = [];
        TY_S_WageTypes = [];
        TY_S_WageTypes_SumTypes = new List<TY_S_WageTypes_SumTypes>();
        TY_S_SumTypes = [];
        TY_S_WeekCycles = [];
        TY_U_UserAccessTypes = [];
        TY_SYS_BugStates = [];
        S_EmployeeFlatChargeLimits = [];
        TY_S_ExportSpecialWageTypes = [];
    }
    #endregion 

    #endregion
}
