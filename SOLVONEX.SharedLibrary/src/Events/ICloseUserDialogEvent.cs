namespace SOLVONEX.SharedLibrary.Events;

/// <summary>
/// Stellt die Schnittstelle dar, um den aktuell
/// angezeigten Dialog (falls einer verfügbar ist) zu schließen.
/// In folge, wird die "LoadingDialogView" (im Fall des Ladens von Daten) angezeigt.
/// Andernfalls ist gar keine annzeigbare View innerhalb der DialogRegion vorhanden/
/// </summary>
public interface ICloseUserDialogEvent
{
    /// <summary>
    /// Ruft die Quelle mit der das Schließen des Dialog
    /// </summary>
    string Source { get; }
}
