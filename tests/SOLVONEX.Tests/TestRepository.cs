using SOLVONEX.Modules.DataLayer.QueryRepositories;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DataModel.Query;
using SOLVONEX.SharedLibrary.Services;

// The service locator, the lookup cache and the feature flags are process-wide, as in the program:
// tests run one after the other.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SOLVONEX.Tests;

/// <summary>
/// The lookup cache as [dbo].[GetDataRepository] would fill it (SQL Server only), filled by the test instead.
/// </summary>
public class TestRepository : IDataRepository
{
    /// <summary>
    /// Every dictionary starts empty; tests fill only what they use, and the indexer throws for a
    /// missing key.
    /// </summary>
    public Dictionary<int, C_Companies> C_Companies { get; set; } = new();
    public Dictionary<int, C_Objects> C_Objects { get; set; } = new();
    public Dictionary<int, List<C_Objects_SpecialHolidays>> C_Objects_SpecialHolidays { get; set; } = new();
    public Dictionary<int, C_WorkZones> C_WorkZones { get; set; } = new();
    public TimeScheduleEntities Context { get; set; }
    public Dictionary<int, E_Employees> E_Employees { get; set; } = new();
    /// <summary>
    /// Always reports initialised, and Initialize loads nothing.
    /// </summary>
    public bool IsInitialized { get; set; } = true;
    /// <summary>
    /// Each access creates a new provider over this repository.
    /// </summary>
    public IMySqlProvider MySqlProvider => new MySqlProvider(this);
    public Dictionary<int, S_CraftTypes> S_CraftTypes { get; set; } = new();
    public Dictionary<int, S_EmployeeFlatChargeLimits> S_EmployeeFlatChargeLimits { get; set; } = new();
    public Dictionary<Guid, SYS_FeatureFlags> SYS_FeatureFlags { get; set; } = new();
    public Dictionary<string, TY_COM_FederalStates> TY_COM_FederalStates { get; set; } = new();
    public Dictionary<short, TY_E_EmployeeFileTypes> TY_E_EmployeeFileTypes { get; set; } = new();
    public Dictionary<short, TY_COM_SpecialHolidays> TY_COM_SpecialHolidays { get; set; } = new();
    public Dictionary<short, TY_COM_WorkUnits> TY_COM_WorkUnits { get; set; } = new();
    public Dictionary<short, TY_S_EmployeeTaxTypes> TY_S_EmployeeTaxTypes { get; set; } = new();
    public Dictionary<short, TY_S_HoursRealDeviations> TY_S_HoursRealDeviations { get; set; } = new();
    public Dictionary<short, TY_S_SumTypes> TY_S_SumTypes { get; set; } = new();
    public Dictionary<short, TY_S_WageTypes> TY_S_WageTypes { get; set; } = new();
    public IEnumerable<TY_S_WageTypes_SumTypes> TY_S_WageTypes_SumTypes { get; set; } = new List<TY_S_WageTypes_SumTypes>();
    public Dictionary<short, TY_S_ExportSpecialWageTypes> TY_S_ExportSpecialWageTypes { get; set; } = new();
    public Dictionary<short, TY_S_WeekCycles> TY_S_WeekCycles { get; set; } = new();
    public Dictionary<short, TY_SYS_BugStates> TY_SYS_BugStates { get; set; } = new();
    public Dictionary<short, TY_U_UserAccessTypes> TY_U_UserAccessTypes { get; set; } = new();
    public Dictionary<short, TY_E_FactorTypes> TY_E_FactorTypes { get; set; } = new();
    public Dictionary<short, TY_E_FactorInputTypes> TY_E_FactorInputTypes { get; set; } = new();
    public Dictionary<int, string> U_Tokens { get; set; } = new();
    public Dictionary<int, U_Users> U_Users { get; set; } = new();
    /// <summary>
    /// The same limit of 450 is returned for every year and month.
    /// </summary>
    public decimal FlatChargeLimit { get; set; } = 450;

    /// <summary>
    /// Completes with true at once.
    /// </summary>
    public void Initialize(IDataService dataService, Action<bool> completedAction) => completedAction?.Invoke(true);
    public void Refresh(Action completedAction = null) => completedAction?.Invoke();
    /// <summary>
    /// Reports success without reloading anything.
    /// </summary>
    public bool RefreshWorkZones(int cObjectID) => true;
    /// <summary>
    /// Saves the context only when one is set, yet reports true either way; an exception from the
    /// save skips the callback.
    /// </summary>
    public void SaveChanges(Action<bool> completedAction = null, string message = "", string sourceName = "") { Context?.SaveChanges(); completedAction?.Invoke(true); }
    public decimal GetFlatChargeLimit(short year, short month) => FlatChargeLimit;
}
