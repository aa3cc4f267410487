namespace SOLVONEX.SharedLibrary.Regions;

/// <summary>
/// Beschreibt die Konstanten der allgemein bekannten Ansichten
/// der Anwendung.
/// </summary>
public static class WellKnownViews
{
    /// <summary>
    /// Beschreibt die Dialogansicht für Fehlermeldungen.
    /// </summary>
    public const string BUG_REPORT_DIALOG_VIEW = "BugReportDialogView";

    /// <summary>
    /// Beschreibt die Dialogansicht für Kommentare.
    /// </summary>
    public const string COMMENT_DIALOG_VIEW = "CommentDialogView";

    /// <summary>
    /// Beschreibt die Dialogansicht für die Kennwortänderung.
    /// </summary>
    public const string CHANGE_PASSWORD_DIALOG_VIEW = "ChangePasswordDialogView";

    /// <summary>
    /// Beschreibt die leere Ansicht.
    /// </summary>
    public const string EMPTY_VIEW = "EmptyView";

    /// <summary>
    /// Beschreibt die Fehleransicht.
    /// </summary>
    public const string ERROR_VIEW = "ErrorView";

    /// <summary>
    /// Beschreibt die Footer-Ansicht.
    /// </summary>
    public const string FOOTER_VIEW = "FooterView";

    /// <summary>
    /// Beschreibt die Header-Ansicht.
    /// </summary>
    public const string HEADER_VIEW = "HeaderView";

    /// <summary>
    /// Beschreibt die Dialogansicht für das Laden von Daten.
    /// </summary>
    public const string LOADING_DIALOG_VIEW = "LoadingDialogView";

    /// <summary>
    /// Beschreibt die Anmeldeansicht.
    /// </summary>
    public const string LOGIN_VIEW = "LoginView";

    /// <summary>
    /// Beschreibt die Menüansicht.
    /// </summary>
    public const string MENU_VIEW = "MenuView";

    /// <summary>
    /// Beschreibt die Ansicht der Benutzernachrichten.
    /// </summary>
    public const string USER_MESSAGES_VIEW = "UserMessagesView";

    /// <summary>
    /// Beschreibt die Dialogansicht der Versionsinformationen.
    /// </summary>
    public const string VERSION_DIALOG_VIEW = "VersionDialogView";
}
