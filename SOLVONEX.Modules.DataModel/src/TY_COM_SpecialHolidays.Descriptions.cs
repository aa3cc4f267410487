using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>gesetzliche Feiertage je Bundesland</summary>
public partial class TY_COM_SpecialHolidays
{
    /// <summary>
    /// Holiday key. Object overrides in C_Objects_SpecialHolidays refer to it.
    /// </summary>


    /// <summary>Datenbankformel des Feiertages</summary>
    public string? FormulaID { get; set; }

    /// <summary>gesetzlicher Feiertag, muss oder soll gewährt werden</summary>

    /// <summary>gesetzlicher Feiertag, nicht gesetzlicher Feiertag verdoppelt Wert</summary>
    public bool DefaultDoubleHoliday { get; set; }

    /// <summary>bezahlter gesetzlicher Feiertag, Feiertag fällt auf einen Samstag</summary>
    public bool DefaultSaturdayHoliday { get; set; }

    /// <summary>bezahlter gesetzlicher Feiertag, Feiertag fällt auf einen Sonntag</summary>
    public bool DefaultSundayHoliday { get; set; }

    /// <summary>
    /// Required state with EF's default delete behaviour.
    /// </summary>

    /// <summary>Eintrag wird verwendet</summary>

    /// <summary>Zuletzt bearbeitet Stempel</summary>


}
