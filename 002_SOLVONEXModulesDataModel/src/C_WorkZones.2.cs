using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Stammdaten für Arbeitszonen</summary>
public partial class C_WorkZones
{
    /// <summary>
    /// Work zone key, referenced by zone schedules.
    /// </summary>
    public int C_WorkZoneID { get; set; }

    /// <summary>Objekt</summary>
    public int C_ObjectID { get; set; }

    /// <summary>Nummer/Name</summary>
    public string Number { get; set; } = null!;

    /// <summary>Zeichentoken für Excel Sheet</summary>
    public char ExcelSheetToken { get; set; }

    /// <summary>Bemerkung</summary>
    public string? Comment { get; set; }

    /// <summary>Sortierung</summary>
    public int SortOrder { get; set; }

    /// <summary>Mandant für TimeScheduleEntitiesAdmin</summary>
    public short TY_COM_WorkUnitID { get; set; }

    /// <summary>Eintrag wird verwendet</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// Deleting the object fails while loaded work zones still reference it.
    /// </summary>
    public virtual C_Objects C_Object { get; set; } = null!;

    public virtual ICollection<S_ZoneSchedules> S_ZoneSchedules { get; set; } = new List<S_ZoneSchedules>();

    public virtual TY_COM_WorkUnits TY_COM_WorkUnit { get; set; } = null!;
}
