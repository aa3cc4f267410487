using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.SharedLibrary.Services;

public interface ISchedulingRepository
{
    /// <summary>
    /// Builds export lines for one object and month and passes them to the callback.
    /// </summary>
    void CreateExportData(int objectID, short year, short month, Action<IList<string>> completedAction);

    /// <summary>
    /// Month comes before year here, unlike the export methods, which take year then month.
    /// </summary>
    void CreateMonthSchedule(int objectID, short month, short year, int workZoneCount, int creatingUserID, Action completedAction);

    /// <summary>
    /// Null means no contract week work time was found for the employee.
    /// </summary>
    double? GetEmployeeCurrentContractWeekWorkTime(int employeeID);

    /// <summary>
    /// Holt die natürliche Kostenstelle für einen Mitarbeiter aus einem übergebenen Monat
    /// </summary>
    /// <param name="employeeID">Der Mitarbeiter</param>
    /// <param name="month">Der ausgewählte Monat</param>
    /// <param name="year">Das ausgewählte Jahr</param>
    /// <returns>Die C_ObjectID. Wenn null, dann wird die Zentralkostenstelle genutzt.</returns>
    int? GetEmployeeDefaultCostUnitForMonth(int employeeID, short month, short year);

    /// <summary>
    /// Year then month; only the selected companies are exported.
    /// </summary>
    void GetMassExportData(short year, short month, List<int> selectedCompanies, Action<ISchedulingMonthDataResult> completedAction);

    ISchedulingMonthDataResult GetSchedulingForMonthAndEmployeeFast(int employeeID, short month, short year);

    ISchedulingMonthDataResult GetSchedulingForMonthAndEmployeeSync(int employeeID, short month, short year);

    /// <summary>
    /// Callback variant of the synchronous overload below; both take month before year.
    /// </summary>
    void GetSchedulingForMonthAndObject(int objectID, short month, short year, bool includeBilling, Action<ISchedulingMonthDataResult> completedAction);

    ISchedulingMonthDataResult GetSchedulingForMonthAndObjectSync(int objectID, short month, short year, bool includeBilling);

    void GetSchedulingLookups(U_Users user, Action<ISchedulingLookupsDataResult> completedAction);

    IEmployeeSchedulingZonesMonthDataResult GetSchedulingZonesForMonthAndEmployeeSync(int employeeID, short month, short year);

    /// <summary>
    /// The admin flag decides whether items beyond the current user's own are returned.
    /// </summary>
    void GetUnapprovedItems(int currentUser, bool isAdmin, short month, short year, Action<IUnapprovedItemsResult> completedAction);

    void GetWorkingEmployeesInMonth(short year, short month, Action<IList<IWorkingEmployee>> completedAction);

    void GetWorkingEmployeesInMonthWithFlatCharge(short year, short month, Action<IList<IWorkingEmployee>> completedAction);

    /// <summary>
    /// The current lock state is passed in; the callback receives the resulting state.
    /// </summary>
    void RefreshIsLockedForCurrentMonthSchedule(int sMonthScheduleId, bool currentState, Action<bool> completedAction);

    /// <summary>
    /// Fügt ein neues E_EmployeeTaxTypes Element zu einem Mitarbeiter hinzu und
    /// aktualisiert die E_Employees Tabelle
    /// </summary>
    /// <param name="employeeID">Die E_EmployeeID des Mitarbeiters</param>
    /// <param name="changeFrom">Der vorige Änderungszeitpunkt vom E_EmployeeTaxType der geändert werden soll</param>
    /// <param name="changeUntil">Der Änderungszeitpunkt bis dem der neue Steuertyp gelten soll</param>
    /// <param name="employeeTaxTypeID">Der Steuertyp der dem Mitarbeiter zugewiesen werden soll</param>
    /// <param name="completedAction">Die Aktion, die nach Abschluss des Kontingents ausgeführt werden soll.</param>
    void UpdateEmployeeTaxType(int employeeID, DateTime changeFrom, DateTime changeUntil, short? employeeTaxTypeID, Action completedAction = null);

    void UpdateScheduleBill(S_ZoneScheduleBills bill);

    void UpdateScheduleCalulations(S_ZoneSchedules schedule);
}
