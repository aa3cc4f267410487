namespace SOLVONEX.SharedLibrary.Services;

/// <summary>
/// Schnittstelle für die Benutzerübersicht
/// </summary>
public interface IUserManagementRepository
{
    /// <summary>
    /// Lädt einmalig alle vorhandenen Benutzerbeziehungen
    /// </summary>
    /// <param name="completedAction">Die Aktion, die nach Abschluss ausgeführt werden muss.</param>
    void LoadUserRelations(Action<IUserManagementDataResult> completedAction);
}
