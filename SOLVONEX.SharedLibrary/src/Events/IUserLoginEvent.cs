using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.SharedLibrary.Events;

/// <summary>
/// Wird bei einem erfolgreichen Login aufgerufen.
/// Stellt das angemeldete Benutzer-Objekt zur Verfügung.
/// </summary>
public interface IUserLoginEvent
{
    /// <summary>
    /// Gibt den angemeldeten Benutzer zurück.
    /// </summary>
    U_Users LoginUser { get; }
}
