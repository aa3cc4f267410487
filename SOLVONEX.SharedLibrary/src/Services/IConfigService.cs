namespace SOLVONEX.SharedLibrary.Services;

/// <summary>
/// Beschreibt den Dienst für die Bereitstellung von Konfigurationsdateien
/// </summary>
public interface IConfigService
{
    /// <summary>
    /// Fragt die Schnittstellen-URL ab
    /// </summary>
    string ApiBaseAddress { get; }

    /// <summary>
    /// Fragt den API-Schlüssel ab
    /// </summary>
    string ApiKey { get; }

    /// <summary>
    /// Fragt die Verbindungszeichenfolge ab
    /// </summary>
    string ConnectionString { get; }

    /// <summary>
    /// Ruft ein Boolischer Wert ab, der angibt, ob die Verbindungszeichenfolge
    /// zur Datenbank verfügbar ist.
    /// </summary>
    bool HasConnectionString { get; }

    /// <summary>
    /// Fasst ein Flag in der Konfiguration zusammen, ob der Client veraltet ist.
    /// </summary>
    bool IsClientOutOfDate { get; }

    /// <summary>
    /// Notiert eine Aktion,die ausgeführt werden soll, sobald alle
    /// Konfigurationsparameter verfügbar sind oder die Anforderung scheitert.
    /// </summary>
    /// <param name="continuationAction">Die fortlaufende Aktion.</param>
    void ContinueInitialized(Action<bool> continuationAction);
}
