namespace SOLVONEX.SharedLibrary.Extensions;

/// <summary>
/// Beschreibt die mögliche Optionen
/// für die Zusammenführung des Kontextes
/// </summary>
public enum MergeOption
{
    /// <summary>
    /// Neue und geänderte Objekte werden der Liste angefügt.
    /// Objekte, die sich bereits in der Liste befinden, werden nicht aktualisiert.
    /// </summary>
    AppendOnly = 0,

    /// <summary>
    /// Die originalen und aktuellen Werte des vorhandenen Objekts werden überschrieben.
    /// Da dieses Objekt zuvor geändert wurde, ist sein Status auf Geändert festgelegt.
    /// Untergeordnete Elemente für Objekte mit einem weak EntityKey bleiben unverändert.
    /// </summary>
    OverwriteChanges = 1,

    /// <summary>
    /// NICHTS AUF MERGE OPTION STELLEN
    /// </summary>
    NoTracking = 3
}
