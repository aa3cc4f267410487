namespace SOLVONEX.SharedLibrary.Helper;

/// <summary>
/// Beschreibt alle Bundesländer
/// als Aufzählungstypen (Flags)
/// </summary> 
[Flags]
public enum FederalStates
{
    /// <summary>
    /// Ungültiges Bundesland
    /// </summary>
    None = 0,

    /// <summary>
    /// Baden-Württemberg
    /// </summary>
    BW = 1,

    /// <summary>
    /// Bayern
    /// </summary>
    BY = 2,

    /// <summary>
    /// Berlin
    /// </summary>
    BE = 4,

    /// <summary>
    /// Brandenburg
    /// </summary>
    BB = 8,

    /// <summary>
    /// Bremen
    /// </summary>
    HB = 16,

    /// <summary>
    /// Hamburg
    /// </summary>
    HH = 32,

    /// <summary>
    /// Hessen
    /// </summary>
    HE = 64,

    /// <summary>
    /// Mecklenburg-Vorpommern
    /// </summary>
    MV = 128,

    /// <summary>
    /// Niedersachsen
    /// </summary>
    NI = 256,

    /// <summary>
    /// Nordrhein-Westfalen
    /// </summary>
    NW = 512,

    /// <summary>
    /// Rheinland-Pfalz
    /// </summary>
    RP = 1024,

    /// <summary>
    /// Saarland
    /// </summary>
    SL = 2048,

    /// <summary>
    /// Sachsen
    /// </summary>
    SN = 4096,

    /// <summary>
    /// Sachsen-Anhalt
    /// </summary>
    ST = 8192,

    /// <summary>
    /// Schleswig-Holstein
    /// </summary>
    SH = 16384,

    /// <summary>
    /// Thürigen
    /// </summary>
    TH = 32768
}
