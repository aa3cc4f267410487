namespace SOLVONEX.SharedLibrary.Events;

/// <summary>
/// Gibt an, dass die Anwendung im Prozess
/// des Beendens ist.
/// </summary>
public interface IApplicationClosingNotification
{
    /// <summary>
    /// Ruft das Flag ab, dass angibt, ob sich die
    /// Anwendung im Prozess der Schließung befindet.
    /// </summary>
    bool CanClose { get; }

    /// <summary>
    /// Ruft ein Wörterbuch ab, das
    /// zu schließende Modul zur
    /// Beendigung enthält.
    /// </summary>
    IDictionary<object, bool> Intercepters { get; }

    /// <summary>
    /// Stoppt die Anwendung, nachdem alle
    /// Module das "Can Close" Flag gesetzt haben.
    /// </summary>
    void FinalizeShutdown();

    /// <summary>
    /// Fügt einen Abfangbehälter zum internen Wörterbuch hinzu.
    /// </summary>
    /// <param name="interceptor">Der aufrufende Schließungsabfang.</param>
    void InterceptClose(object interceptor);
}
