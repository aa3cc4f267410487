using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Stammdaten für Arbeitszonen</summary>
public partial class C_WorkZones
{
    /// <summary>
    /// Work zone key, referenced by zone schedules.
    /// </summary>

    /// <summary>Objekt</summary>

    /// <summary>Nummer/Name</summary>

    /// <summary>Zeichentoken für Excel Sheet</summary>
    public char ExcelSheetToken { get; set; }

    /// <summary>Bemerkung</summary>
    public string? Comment { get; set; }

    /// <summary>Sortierung</summary>
    public int SortOrder { get; set; }

    /// <summary>Mandant für TimeScheduleEntitiesAdmin</summary>

    /// <summary>Eintrag wird verwendet</summary>

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Deleting the object fails while loaded work zones still reference it.
    /// </summary>


}
