using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DataModel.Query;

namespace SOLVONEX.SharedLibrary.Services;

/// <summary>
/// Beschreibt den Dienst für die Bereitstellung von Lookupdaten
/// als auch Betriebsdaten.
/// </summary>
public interface IDataRepository
{
    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Mandanten ab.
    /// </summary>
    Dictionary<int, C_Companies> C_Companies { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Objekte ab.
    /// </summary>
    Dictionary<int, C_Objects> C_Objects { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Objektspezifischen
    /// Feiertage ab.
    /// </summary>
    Dictionary<int, List<C_Objects_SpecialHolidays>> C_Objects_SpecialHolidays { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Sparten ab.
    /// </summary>
    Dictionary<int, C_WorkZones> C_WorkZones { get; }

    /// <summary>
    /// Ruft den aktuellen Modulkontext ab..
    /// </summary>
    TimeScheduleEntities Context { get; }

    /// <summary>
    /// Ruft das Lookup-Wörterbuch der Mitarbeiter ab.
    /// </summary>
    Dictionary<int, E_Employees> E_Employees { get; }

    /// <summary>
    /// Fragt ab, dass das Lookupdaten geladen sind
    /// </summary>
    bool IsInitialized { get; }

    /// <summary>
    /// Ruft die Abfragen ab, die direkt auf der Datenbank laufen.
    /// </summary>
    IMySqlProvider MySqlProvider { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der
    /// Handwerkertypen ab.
    /// </summary>
    Dictionary<int, S_CraftTypes> S_CraftTypes { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Pauschalenlimits ab.
    /// </summary>
    Dictionary<int, S_EmployeeFlatChargeLimits> S_EmployeeFlatChargeLimits { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Feature-Flags ab
    /// </summary>
    Dictionary<Guid, SYS_FeatureFlags> SYS_FeatureFlags { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Bundesländer ab.
    /// </summary>
    Dictionary<string, TY_COM_FederalStates> TY_COM_FederalStates { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Mitarbeiterdateiarten ab
    /// </summary>
    Dictionary<short, TY_E_EmployeeFileTypes> TY_E_EmployeeFileTypes { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Spezialfeiertage ab.
    /// </summary>
    Dictionary<short, TY_COM_SpecialHolidays> TY_COM_SpecialHolidays { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Arbeitszeiteinheiten ab.
    /// </summary>
    Dictionary<short, TY_COM_WorkUnits> TY_COM_WorkUnits { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch für die Steuertypen der Mitarbeiter ab.
    /// </summary>
    Dictionary<short, TY_S_EmployeeTaxTypes> TY_S_EmployeeTaxTypes { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Arbeitszeitdifferenztypen ab.
    /// </summary>
    Dictionary<short, TY_S_HoursRealDeviations> TY_S_HoursRealDeviations { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Arbeitszeitsummierungstypen ab.
    /// </summary>
    Dictionary<short, TY_S_SumTypes> TY_S_SumTypes { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Lohnarten ab.
    /// </summary>
    Dictionary<short, TY_S_WageTypes> TY_S_WageTypes { get; }

    /// <summary>
    /// Fragt die Liste der Lohnart-Summierungstyp-Zuweisungen ab.
    /// </summary>
    IEnumerable<TY_S_WageTypes_SumTypes> TY_S_WageTypes_SumTypes { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Sonderlohnarten ab.
    /// </summary>
    Dictionary<short, TY_S_ExportSpecialWageTypes> TY_S_ExportSpecialWageTypes { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Arbeitszeitzyklen ab.
    /// </summary>
    Dictionary<short, TY_S_WeekCycles> TY_S_WeekCycles { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Bugzustände ab.
    /// </summary>
    Dictionary<short, TY_SYS_BugStates> TY_SYS_BugStates { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Zugangstypen.
    /// </summary>
    Dictionary<short, TY_U_UserAccessTypes> TY_U_UserAccessTypes { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch für die Pauschalenfaktoren ab.
    /// </summary>
    Dictionary<short, TY_E_FactorTypes> TY_E_FactorTypes { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch für die Faktor-Eingabetypen ab.
    /// </summary>
    Dictionary<short, TY_E_FactorInputTypes> TY_E_FactorInputTypes { get; }

    /// <summary>
    /// Fragt das Wörterbuch der Token ab und die Benutzer
    /// die sie erstellt/editiert und genehmigt haben.
    /// </summary>
    Dictionary<int, string> U_Tokens { get; }

    /// <summary>
    /// Fragt das Lookup-Wörterbuch der Benutzer ab.
    /// </summary>
    Dictionary<int, U_Users> U_Users { get; }

    /// <summary>
    /// Initialisiert das Repository 
    /// </summary>
    /// <param name="dataService">instance</param>
    /// <param name="completedAction">Aktion, die nach Abschluss des Datenladens ausgeführt werden soll.</param>
    void Initialize(IDataService dataService, Action<bool> completedAction);

    /// <summary>
    /// Aktualisiert das Repository
    /// </summary>
    /// <param name="completedAction">Aktion, die nach Abschluss des Datenladens ausgeführt werden soll.</param>
    void Refresh(Action completedAction = null);

    /// <summary>
    /// Aktualisiert ausgewählte gefilterten Daten des Repositorys
    /// </summary>
    /// <param name="cObjectID">Das Objekt</param>
    /// <returns>Gibt ein Boolsches Wert an, ob erfolgreich oder fehlgeschlagen</returns>
    bool RefreshWorkZones(int cObjectID);

    /// <summary>
    /// Speichern asynchron die Zeitkontingent-Änderungen.
    /// </summary>
    /// <param name="completedAction">Das Abschlussaktion</param>
    /// <param name="message">Die anzuzeigende Nachricht im Ladedialog</param>
    /// <param name="sourceName">Der Name des anfordernden Objekts für die Ausgabe im Monitoring</param>
    void SaveChanges(Action<bool> completedAction = null, string message = "Speichern der Daten...", string sourceName = "unknown");

    /// <summary>
    /// Fragt das Limit der Pauschale pro Monat ab.
    /// </summary>
    /// <param name="year">Das Jahr.</param>
    /// <param name="month">Der Monat.</param>
    /// <returns>Die Höhe des Limits.</returns>
    decimal GetFlatChargeLimit(short year, short month);
}
