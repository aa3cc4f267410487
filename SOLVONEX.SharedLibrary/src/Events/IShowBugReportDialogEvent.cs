namespace SOLVONEX.SharedLibrary.Events;

/// <summary>
/// Fordert den Dialog zum Melden eines Fehlers an.
/// </summary>
public interface IShowBugReportDialogEvent
{
}
