namespace SOLVONEX.SharedLibrary.GlobalEnums;

/// <summary>
/// Beschreibt die Konstaten für die Zugriffsebenen
/// der Benutzer
/// </summary>
public enum UserAccessLevel : short
{
    /// <summary>
    /// Beschreibt einen Systemadministrator.
    /// </summary>
    Admin = 1,

    /// <summary>
    /// Beschreibt einen Sachbearbeiter.
    /// </summary>
    CentralUser = 2,

    /// <summary>
    /// Beschreibt einen Objektverantwortlichen
    /// </summary>
    DivisionManager = 3,

    /// <summary>
    /// Beschreibt einen Leser.
    /// </summary>
    ReadOnly = 4,

    /// <summary>
    /// Beschreibt einen eingeschränkten Leser,
    /// bei denen Objekt zugewiesen werden können.
    /// </summary>
    ReadOnlyObjectsLimited = 5
}
