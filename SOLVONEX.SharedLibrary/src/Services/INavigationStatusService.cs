using SOLVONEX.Modules.DataModel;


namespace SOLVONEX.SharedLibrary.Services;

/// <summary>
/// Schnittstelle für den Dienst des Navigationsstatus, eine 
/// Umgebung um Prüfungen bezüglich des Zustands und andere
/// Äspekte (wie z.B. Spach) aufzusetzen und herrausfinden,
/// ob zu einer Ansicht überhaupt navigiert werden darf. Wird
/// z.B. für Rechteprüfung aber auch für Kulturanpassung
/// genutzt. Mehr Infos https://prismlibrary.com/docs/navigation/inavigationaware.html
/// </summary>
[System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1030:Use events where appropriate", Justification = "<Pending>")]
public interface INavigationStatusService
{
    /// <summary>
    /// Ruft die Clientversion ab, wie im "Assemblyelement" beschrieben.
    /// </summary>
    Version ClientVersion { get; }

    /// <summary>
    /// Ruft meine Logininformations-Instanz ab.
    /// </summary>
    U_Logins CurrentLogin { get; }

    /// <summary>
    /// Ruft meine Informations-Instanz ab.
    /// </summary>
    U_Users CurrentUser { get; }

    /// <summary>
    /// Ruft ein Boolischer Wert ab, dass angibt, ob
    /// der Benutzer von typ "DivisionManager" oder "ReadOnly" ist
    /// </summary>
    bool HasUserAdministrativeAccess { get; }

    /// <summary>
    /// Ruft ein Boolischer Wert ab, dass angibt, ob der
    /// Benutzer weder von typ "DivisionManager" oder "ReadOnly" ist
    /// </summary>
    bool HasUserReadOnlyAccess { get; }

    /// <summary>
    /// Ruft ein Boolischer Wert ab, dass angibt, ob der
    /// Benutzer "Admin" ist.
    /// </summary>
    bool HasUserSystemAdminAccess { get; }

    /// <summary>
    /// Ruft ein Boolischer Wert ab, der angibt, ob der
    /// Benutzer von typ "DivisionManager" oder "ReadOnly" ist
    /// </summary>
    bool HasUserWriteAccess { get; }

    /// <summary>
    /// Legt den "U_User" Beitrag fest
    /// </summary>
    /// <param name="currentUser">Das Benutzerobjekt</param>
    /// <param name="completedAction">Die Aktion, die nach Abschluss ausgeführt werden soll.</param>
    void SetCurrentUser(U_Users currentUser, Action<bool> completedAction);
}
