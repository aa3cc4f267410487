namespace SOLVONEX.SharedLibrary.Regions;

/// <summary>
/// Beschreibt Konstanten der Ansichtennamen, die über
/// den jeweiligen Modulansichten in der "DialogRegion" angezeigt
/// werden nach dem sich die Anwendung verschiedene Zusammenstellungen
/// aufzeigt
/// </summary>
public static class ModuleDialogViews
{
    /// <summary>
    /// Beschreibt die Dialogansicht für die benutzerdefinierte
    /// Arbeitszeit
    /// </summary>
    public const string CUSTOM_WORK_TIME_VIEW = "CustomWorkTimeDialogView";

    /// <summary>
    /// Beschreibt die Dialogansicht für die benutzerdefinierte
    /// Vertretung der Arbeitszeit
    /// </summary>
    public const string CUSTOM_SUBSTITUTION_VIEW = "CustomSubstitutionDialogView";

    /// <summary>
    /// Beschreibt die ViewModel-Klasse für
    /// die Arbeitszeitübersicht
    /// </summary>
    public const string SCHEDULE_SUMMARY_VIEW = "ScheduleSummaryView";
}
