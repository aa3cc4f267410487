namespace SOLVONEX.SharedLibrary.Helper;

/// <summary>
/// Aufzählung von Tagestypen. Wichtig ist, dass die Typen die Werte in der Datenbank haben müssen!
/// </summary>
public enum DayType
{
    /// <summary>
    /// Normaler Tag
    /// </summary>
    NormalDay = 1,

    /// <summary>
    /// Sonntag
    /// </summary>
    Sunday = 2,

    /// <summary>
    /// Feiertag
    /// </summary>
    Holiday = 3,

    /// <summary>
    /// Oeffentlicher bzw gesetzlicher Feiertag
    /// </summary>
    PublicHoliday = 4,
}
