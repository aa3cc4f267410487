namespace SOLVONEX.SharedLibrary.DependencyInjection;

/// <summary>
/// Beschreibt die Konstanten für
/// die Registrierung von Abhängigkeiten
/// mittels Unitiy.
/// </summary>
public enum DependencyReuse
{
    /// <summary>
    /// Die Abhängigkeit wird als Singleton verwendet.
    /// </summary>
    Singleton,

    /// <summary>
    /// Die Abhängigkeit wird als Transient verwendet.
    /// </summary>
    Transient,

    /// <summary>
    /// Die Abhängigkeit wird im Kontext des aktiven Objekts
    /// voll registriert und verwendet.
    /// </summary>
    Scoped,
}
