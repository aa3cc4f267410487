using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Constants;

namespace SOLVONEX.SharedLibrary.Services;

/// <summary>
/// Beschreibt den Dienst für die Verwendung von Projektdaten
/// </summary>
public interface IDataService
{
    /// <summary>
    /// Fragt den Mandantennamen der Datenbank ab.
    /// </summary>
    string ConnectionString { get; }

    /// <summary>
    /// Fragt den Kontext der Datenbank ab.
    /// </summary>
    TimeScheduleEntities Context { get; }

    /// <summary>
    /// Ruft das Repository der Betriebsdaten ab.
    /// </summary>
    IDataRepository DataRepository { get; }

    /// <summary>
    /// Ruft ein Flag ab, dass angibt, ob der EF-Kontext völlig initialisiert
    /// ist.
    /// </summary>
    bool IsContextInitialized { get; }

    /// <summary>
    /// Fragt den Datenkatalog ab
    /// </summary>
    ISchedulingRepository SchedulingRepository { get; }

    /// <summary>
    /// Ruft das Repository der Benutzerverwaltung ab.
    /// </summary>
    IUserManagementRepository UserManagementRepository { get; }

    /// <summary>
    /// Beendet die aktuell abgesetzten Anforderungen, spätestens
    /// mit der Übernahme der Verbindungszeichenfolge.
    /// </summary>
    /// <param name="completedAction">Die Aktion, die nach Abschluss der aktuell ausstehenden
    /// Anforderungen mit dem Datenkontext ausgeführt werden soll.</param>
    void ContinueInitialized(Action<IDataService> completedAction);

    /// <summary>
    /// Führt asynchron einen Clientaufruf aus mit erweiterter Fehlerbehandlung.
    /// </summary>
    /// <param name="asyncAction">Die asynchrone Operation.</param>
    /// <param name="syncAction">Die synchrone Ergebnisverarbeitung.</param>
    /// <param name="autoInitialize">Optional[true]: Legt fest, dass der Service
    /// bei Bedarf automatisch initialisiert wird.</param>
    /// <param name="message">Optionale Nachricht, die im Ladedialog angezeigt werden soll.</param>
    /// <param name="sourceName">Der Name des anfordernden Objekts für die Ausgabe im Monitoring</param>
    void ExecuteAsyncOperation(Action<IDataService> asyncAction, Action<IExecutionResult> syncAction, bool autoInitialize = true, string message = GlobalStrings.LOADING_MESSAGE, string sourceName = "unknown");

    /// <summary>
    /// Führt asynchron einen Clientaufruf aus mit erweiterter Fehlerbehandlung.
    /// </summary>
    /// <typeparam name="TResult">Der Typ des Ergebnisses.</typeparam>
    /// <param name="asyncAction">Die asynchrone Operation.</param>
    /// <param name="syncAction">Die synchrone Ergebnisverarbeitung.</param>
    /// <param name="autoInitialize">Optional[true]: Legt fest, dass der Service
    /// bei Bedarf automatisch initialisiert wird.</param>
    /// <param name="message">Optionale Nachricht, die im Ladedialog angezeigt werden soll.</param>
    /// <param name="sourceName">Der Name des anfordernden Objekts für die Ausgabe im Monitoring</param>
    void ExecuteAsyncOperation<TResult>(Func<IDataService, TResult> asyncAction, Action<IExecutionResult<TResult>> syncAction, bool autoInitialize = true, string message = GlobalStrings.LOADING_MESSAGE, string sourceName = "unknown");

    /// <summary>
    /// Führt asynchron einen Clientaufruf aus mit erweiterter Fehlerbehandlung.
    /// </summary>
    /// <typeparam name="TSyncObject">Der Typ des Sync-Objekts.</typeparam>
    /// <typeparam name="TResult">Der Typ des Ergebnisses.</typeparam>
    /// <param name="asyncAction">Die asynchrone Operation.</param>
    /// <param name="syncAction">Die synchrone Ergebnisverarbeitung.</param>
    /// <param name="syncObject">Das zu synchronisierende Objekt.</param>
    /// <param name="autoInitialize">Optional[true]: Legt fest, dass der Service
    /// bei Bedarf automatisch initialisiert wird.</param>
    /// <param name="message">Optionale Nachricht, die im Ladedialog angezeigt werden soll.</param>
    /// <param name="sourceName">Der Name des anfordernden Objekts für die Ausgabe im Monitoring</param>
    void ExecuteAsyncOperation<TSyncObject, TResult>(Func<IDataService, TSyncObject, TResult> asyncAction, Action<IExecutionResult<TSyncObject, TResult>> syncAction, TSyncObject syncObject, bool autoInitialize = true, string message = GlobalStrings.LOADING_MESSAGE, string sourceName = "unknown") where TSyncObject : class;

    /// <summary>
    /// Asynchrone Initialisierung der Repositories zum Client aufbauen
    /// </summary>
    /// <param name="completedAction">Die Abschlussaktion</param>
    void Initialize(Action completedAction = null);

    /// <summary>
    /// Speichern asynchron die Daten.
    /// </summary>
    /// <param name="completedAction">Das Abschlussaktion</param>
    /// <param name="message">Die anzuzeigende Nachricht im Ladedialog</param>
    /// <param name="sourceName">Der Name des anfordernden Objekts für die Ausgabe im Monitoring</param>
    void SaveChanges(Action<bool> completedAction = null, string message = "Speichern der Daten...", string sourceName = "unknown");
}
