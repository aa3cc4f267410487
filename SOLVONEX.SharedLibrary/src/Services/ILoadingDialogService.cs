namespace SOLVONEX.SharedLibrary.Services;

/// <summary>
/// Beschreibt den Dienst für die Registrierung von
/// Dialoganzeigen als "View Model" und deren Rückgabetypen.
/// </summary>
public interface ILoadingDialogService
{
    /// <summary>
    /// Schließt den vorhandenen Dialog eines Dialogobjekts.
    /// </summary>
    /// <param name="id">Der global eindeutige Bezeichner.</param>
    void HideDialog(Guid id);

    /// <summary>
    /// Zeigt das vorhandene Dialogobjekt mit der gewünschten Nachricht.
    /// </summary>
    /// <param name="message">Die anzuzeigende Nachricht, die im Dialog angezeigt werden soll</param>
    /// <param name="isError">Optional[false]: Legt fest, dass die Nachricht einen Fehler beschreibt.</param>
    /// <param name="reapeatAction">Optional[null]: Legt eine oder mehrere Aktionen fest, dass bei einem Fehler ausgeführt werden soll</param>
    ILoadingDialogMessage ShowDialog(string message, bool isError = false, Action reapeatAction = null);
}
