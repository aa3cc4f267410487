namespace SOLVONEX.SharedLibrary.Events;

/// <summary>
/// Fordert die Ansicht der internen Nachrichten an.
/// </summary>
public interface IShowUserMessagesEvent
{
}
