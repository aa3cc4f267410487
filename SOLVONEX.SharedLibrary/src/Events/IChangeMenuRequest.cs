namespace SOLVONEX.SharedLibrary.Events;

/// <summary>
/// Beschreibt eine Menüanforderung.
/// </summary>
public interface IChangeMenuRequest
{
    /// <summary>
    /// Ruft einen Namen der Ansicht ab, zu
    /// der navigiert werden soll
    /// </summary>
    string RequestedMenu { get; }
}
