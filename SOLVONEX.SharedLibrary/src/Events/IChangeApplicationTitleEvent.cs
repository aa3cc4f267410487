namespace SOLVONEX.SharedLibrary.Events;

/// <summary>
/// Beschreibt die Schnittstelle zur Änderung
/// des Anwendungstitels.
/// </summary>
public interface IChangeApplicationTitleEvent
{
    /// <summary>
    /// Ruft einen neuen Anwendungstitel ab
    /// oder legt diesen fest.
    /// </summary>
    string NewTitle { get; set; }
}
