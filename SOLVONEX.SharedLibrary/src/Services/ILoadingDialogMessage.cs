namespace SOLVONEX.SharedLibrary.Services;

/// <summary>
/// Beschreibt den Dienst für die Registrierung von
/// Dialoganzeigen als "View Model" und deren Rückgabetypen.
/// </summary>
public interface ILoadingDialogMessage
{
    /// <summary>
    /// Legt einen global eindeutigen Bezeichner fest.
    /// </summary>
    Guid ID { get; }

    /// <summary>
    /// Legt fest, ob die Nachricht einen Fehler beschreibt, und fragt diese Informationen
    /// gegebenenfalls ab.
    /// </summary>
    bool IsError { get; }

    /// <summary>
    /// Einen Nachrichtentext festlegen oder abfragen, der im Dialog angezeigt werden soll
    /// </summary>
    string Message { get; }
}
