namespace SOLVONEX.SharedLibrary.Services;

/// <summary>
/// Beschreibt den Dienst für den Informationsaustausch
/// bei der Ausführung von Clienttasks des Datendienstes
/// zur Anzeige von Fehlern/Status/Sync
/// </summary>
public interface IExecutionResult
{
    /// <summary>
    /// Ruft die Ausführungszeitspanne ab.
    /// </summary>
    TimeSpan Duration { get; }

    /// <summary>
    /// Frägt das Ausführungsflag ab, dass angibt, ob die Anfrage
    /// erfolgreich oder fehlgeschlagen ist.
    /// </summary>
    bool IsSuccessful { get; }
}

/// <summary>
/// Beschreibt den Dienst für den Informationsaustausch
/// bei der Ausführung von Clienttasks des Datendienstes
/// mit einem generischen Ergebnis.
/// </summary>
/// <typeparam name="TResult">Der Typ des Ergebnisses.</typeparam>
public interface IExecutionResult<out TResult> : IExecutionResult
{
    /// <summary>
    /// Ruft das Ergebnis einer erfolgreichen Ausführung ab
    /// </summary>
    TResult Result { get; }
}

/// <summary>
/// Beschreibt den Dienst für den Informationsaustausch
/// bei der Ausführung von Clienttasks des Datendienstes
/// mit einem zusätzlichen Synchronisierungsergebnis.
/// </summary>
/// <typeparam name="TSyncObject">Der Typ des Synchronisierungsobjekts.</typeparam>
/// <typeparam name="TResult">Der Typ des Ergebnisses.</typeparam>
public interface IExecutionResult<out TSyncObject, out TResult> : IExecutionResult<TResult>, IExecutionResult
{
    /// <summary>
    /// Ruft das synchronisierte Datenobjekt an, das während der
    /// Remote-Anforderung geändert wurde.
    /// </summary>
    TSyncObject SyncObject { get; }
}
