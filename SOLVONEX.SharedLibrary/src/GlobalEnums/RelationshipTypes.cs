namespace SOLVONEX.SharedLibrary.GlobalEnums;

/// <summary>
/// Beschreibt die möglichen Vererbungsstufen
/// zur Anzeige für die aktiven Benutzerobjekte
/// </summary>
public enum RelationshipTypes
{
    /// <summary>
    /// Beschreibt eine Beziehung zwischen den Benutzer mit Zentralenrechte
    /// den verschiedene Sparten Manager zugewiesen sind.
    /// </summary>
    CentralUserToDivisionManager = 0,

    /// <summary>
    /// Beschreibt die Beziehung zwischen einem Spartenmanager und den
    /// dem Manager zugewiesensten Mitarbeiter
    /// </summary>
    DivisionManagerToEmployee = 1,

    /// <summary>
    /// Beschreibt die Beziehung zwischen einem Spartenmanager
    /// mit seinen zugewiesenen Projekten.
    /// </summary>
    DivisionManagerToObjects = 2,

    /// <summary>
    /// Beschreibt die Beziehung zwischen den Benutzer mit Zentralenrechte
    /// und den ihm zugewiesenen Projekten.
    /// </summary>
    CentralUserToObjects = 3,

    /// <summary>
    /// Beschreibt die Beziehung zwischen einem Benutzer mit
    /// Leserechte  und den ihm zugewiesenen Projekten.
    /// </summary>
    ReadOnlyUserToObjects = 4
}
