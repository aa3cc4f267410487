using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Stammdaten für Objekten</summary>
public partial class C_Objects
{
    /// <summary>
    /// Object key, referenced by work zones, employees, month schedules and relations.
    /// </summary>

    /// <summary>Firma</summary>

    /// <summary>Name eindeutig je Firma</summary>

    /// <summary>Langname</summary>
    public string FullName { get; set; } = null!;

    /// <summary>Mandant für TimeScheduleEntitiesAdmin</summary>

    /// <summary>Bundesland</summary>

    /// <summary>Tätigkeit auf Objektebene voreingestellt</summary>

    /// <summary>Eintrag wird verwendet</summary>

    /// <summary>
    /// Defaults to true on the server. False cannot be inserted through EF.
    /// </summary>

    /// <summary>Zuletzt bearbeitet Stempel</summary>


    /// <summary>
    /// Allowed craft types for this object, separate from the single default S_CraftTypeID.
    /// </summary>





    public virtual ICollection<H_C_Objects> H_C_Objects { get; set; } = new List<H_C_Objects>();

    /// <summary>
    /// Optional, because S_CraftTypeID is nullable.
    /// </summary>




}
