namespace SOLVONEX.SharedLibrary.Events;

/// <summary>
/// Beschreibt die Schnittstelle für die
/// Änderung der Menüansicht.
/// </summary>
public interface IChangeMenuViewEvent
{
    /// <summary>
    /// Gibt den Namen der Ansicht (im Kontext der Region) an
    /// Hinweis: Wird null bzw. leer übergeben, befindet sich keine
    /// sichtbare View in der Dialogregion.
    /// </summary>
    string AssociatedView { get; }
}
