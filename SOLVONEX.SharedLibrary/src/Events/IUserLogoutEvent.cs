namespace SOLVONEX.SharedLibrary.Events;

/// <summary>
/// Wird beim Abmelden des Benutzers veröffentlicht.
/// </summary>
public interface IUserLogoutEvent
{
}
