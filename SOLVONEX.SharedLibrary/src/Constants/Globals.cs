using System.Globalization;

namespace SOLVONEX.SharedLibrary.Constants;

/// <summary>
/// globale Variablen
/// </summary>
public static class Globals
{
    /// <summary>
    /// Konstanter Sprachstring für
    /// die Verwendung innerhalb des
    /// XAML und anderer Stellen zum Sprachwechsel.
    /// </summary>
    public const string UICultureLanguageTag = "de-DE";

    /// <summary>
    /// Beschreibt die aktuell eingestellte 
    /// Kultur-Informationen.
    /// </summary>
    public static readonly CultureInfo UICulture = new(UICultureLanguageTag);
}
