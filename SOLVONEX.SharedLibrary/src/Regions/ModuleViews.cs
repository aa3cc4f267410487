namespace SOLVONEX.SharedLibrary.Regions;

/// <summary>
/// Ansichtenkatalog für das Anzeigen von Module
/// </summary>
public static class ModuleViews
{
    /// <summary>
    /// Beschreibt den Einstiegspunkt des Mandantenmanagement
    /// </summary>
    public const string COMPANY_MANAGEMENT = "CompanyManagementView";

    /// <summary>
    /// Beschreibt den Einstiegspunkt in die Fliesentexte
    /// des Datenkatalogs
    /// </summary>
    public const string CUSTOMS_LIST = "CustomsListView";

    /// <summary>
    /// Beschreibt den Einstiegspunkt des Abrechnungsmanagements
    /// </summary>
    public const string EMPLOYEE_BILLS = "EmployeeBillsView";

    /// <summary>
    /// Beschreibt den Einstiegspunkt in die Benutzerübersicht
    /// des Mitarbeitermanagements
    /// </summary>
    public const string EMPLOYEE_MANAGEMENT = "EmployeeManagementView";

    /// <summary>
    /// Beschreibt den Einstiegspunkt in die Faktorliste
    /// des Mitarbeitermanagements
    /// </summary>
    public const string FACTOR_LIST = "FactorListView";

    /// <summary>
    /// Beschreibt den Einstiegspunkt in die Firmenübersicht
    /// des Datenkatalogs
    /// </summary>
    public const string OBJECT_OVERVIEW = "ObjectOverviewView";

    /// <summary>
    /// Beschreibt den Einstiegspunkt in die Kundenübersicht
    /// des Datenkatalogs
    /// </summary>
    public const string FORMS = "FormsView";

    /// <summary>
    /// Beschreibt den Einstiegspunkt in die Listenübersicht
    /// des Datenkatalogs
    /// </summary>
    public const string LISTS = "ListsView";

    /// <summary>
    /// Beschreibt den Einstiegspunkt des Reportingmanagements
    /// </summary>
    public const string REPORTING = "ReportingView";

    /// <summary>
    /// Beschreibt den Einstiegspunkt des Reportingmanagements für
    /// die Auswertungssicht.
    /// </summary>
    public const string REPORTING2 = "ReportingView2";

    /// <summary>
    /// Beschreibt den Einstiegspunkt des Arbeitszeitmanagements
    /// </summary>
    public const string SCHEDULING = "SchedulingView";

    /// <summary>
    /// Beschreibt den Einstiegspunkt des Arbeitszeitmanagementsdrucks
    /// </summary>
    public const string SCHEDULING_PRINT = "SchedulingPrintView";

    /// <summary>
    /// Beschreitd den Einstiegspunkt der Systemeinstellungen der
    /// Anwendung
    /// </summary>
    public const string SETTINGS = "SettingsView";

    /// <summary>
    /// Beschreibt den Einstiegspunkt der Benutzerübersicht
    /// des Projektmanagements
    /// </summary>
    public const string USER_MANAGEMENT = "UserManagementView";

    /// <summary>
    /// Beschreibt den Einstiegspunkt zur Übersicht der Arbeiszeit des Arbeitzeitmanagements
    /// </summary>
    public const string YEAR_OVERVIEW_WEEK_HOURS = "YearOverviewWeekHoursView";
}
