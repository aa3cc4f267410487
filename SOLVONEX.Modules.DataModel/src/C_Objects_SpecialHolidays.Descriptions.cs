using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Stammdaten für Objekt abweichende Feiertage</summary>
public partial class C_Objects_SpecialHolidays
{
    /// <summary>
    /// Holiday key paired with C_ObjectID. Each pair overrides the holiday defaults for one object.
    /// </summary>

    /// <summary>Objekt</summary>

    /// <summary>gesetzlicher Feiertag, Objekt ignoriert die Feiertagsstunden</summary>
    public bool? DoNotApplyHoliday { get; set; }

    /// <summary>gesetzlicher Feiertag, nicht gesetzlicher Feiertag verdoppelt Wert</summary>
    public bool? DoubleHoliday { get; set; }

    /// <summary>bezahlter gesetzlicher Feiertag, Feiertag fällt auf einen Samstag</summary>
    public bool? SaturdayHoliday { get; set; }

    /// <summary>bezahlter gesetzlicher Feiertag, Feiertag fällt auf einen Sonntag</summary>
    public bool? SundayHoliday { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Deleting the object or the holiday fails while tracked override rows exist.
    /// </summary>

}
