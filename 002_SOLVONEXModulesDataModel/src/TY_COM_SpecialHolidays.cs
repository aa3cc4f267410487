using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>gesetzliche Feiertage je Bundesland</summary>
public partial class TY_COM_SpecialHolidays
{
    /// <summary>
    /// Holiday key. Object overrides in C_Objects_SpecialHolidays refer to it.
    /// </summary>
    public int TY_COM_SpecialHolidayID { get; set; }

    public string Name { get; set; } = null!;

    /// <summary>Datenbankformel des Feiertages</summary>
    public string? FormulaID { get; set; }

    /// <summary>gesetzlicher Feiertag, muss oder soll gewährt werden</summary>
    public bool DefaultGrantHoliday { get; set; }

    /// <summary>gesetzlicher Feiertag, nicht gesetzlicher Feiertag verdoppelt Wert</summary>
    public bool DefaultDoubleHoliday { get; set; }

    /// <summary>bezahlter gesetzlicher Feiertag, Feiertag fällt auf einen Samstag</summary>
    public bool DefaultSaturdayHoliday { get; set; }

    /// <summary>bezahlter gesetzlicher Feiertag, Feiertag fällt auf einen Sonntag</summary>
    public bool DefaultSundayHoliday { get; set; }

    /// <summary>
    /// Required state with EF's default delete behaviour.
    /// </summary>
    public short TY_COM_FederalStateID { get; set; }

    /// <summary>Eintrag wird verwendet</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    public virtual ICollection<C_Objects_SpecialHolidays> C_Objects_SpecialHolidays { get; set; } = new List<C_Objects_SpecialHolidays>();

    public virtual TY_COM_FederalStates TY_COM_FederalState { get; set; } = null!;
}
