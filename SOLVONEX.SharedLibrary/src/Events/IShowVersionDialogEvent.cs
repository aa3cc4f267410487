namespace SOLVONEX.SharedLibrary.Events;

/// <summary>
/// Fordert den Dialog mit der Versionshistorie an.
/// </summary>
public interface IShowVersionDialogEvent
{
}
