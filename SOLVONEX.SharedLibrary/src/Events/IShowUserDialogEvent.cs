using Prism.Navigation;

namespace SOLVONEX.SharedLibrary.Events;

/// <summary>
/// Stellt die Schnittstelle dar, um dem Benutzer einen Dialog
/// zu zeigen. Dialoge sind z.B. für das Sperren von Inhalten oder
/// das Anzeigen von Hinweismeldungen wichtig. Hierzu zählt derzeit
/// im besonderen "User-Login" oder "Laden"-Dialog. 
/// </summary>
public interface IShowUserDialogEvent
{
    /// <summary>
    /// Ermöglicht, dass z.B. der "DataService" und das in der Zielansicht aufgerufenen Modul 
    /// über diesen Dialogkontext miteinander kommunizieren können.
    /// </summary>
    object RegionContext { get; }

    /// <summary>
    /// Ruft die Parameterzusammenstellung für die Ziel-/Dialogansicht ab,
    /// die navigiert werden soll
    /// </summary>
    NavigationParameters Args { get; }

    /// <summary>
    /// Ruft den Namen der Dialogansicht ab, zu
    /// der navigiert werden soll
    /// </summary>
    string TargetView { get; }
}
