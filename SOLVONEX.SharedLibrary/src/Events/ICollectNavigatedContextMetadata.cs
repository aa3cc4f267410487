namespace SOLVONEX.SharedLibrary.Events;

/// <summary>
/// Stellt eine Schnittstelle dar, die Metadaten-Informationen
/// über Navigationsvorgänge an spezifische Anwendungsinstanzen mittels
/// des Publish-/Subscriber-Mechanismus veröffentlicht.
/// </summary>
/// <remarks>
/// Hinweis: Dieses Publishing-Instanz wird über den Lifecycle der 
/// Komponenten/Module hinweg überdauern und warten auf all interessierten Konsumenten
/// warten/behalten um diese mit den jeweiligen Metadaten zu beliefern.
/// Deshalb sollte dieses Publishing-Instanz nur "scoped" erstellt werden. 
/// </remarks>
public interface ICollectNavigatedContextMetadata
{
    /// <summary>
    /// Fragt die Eigenschaft für die zu veröffentlichenden Metadaten ab.
    /// </summary>
    ICollection<string> Metadata { get; }
}
