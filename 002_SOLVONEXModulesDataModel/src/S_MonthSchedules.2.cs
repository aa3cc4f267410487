using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Arbeitszeitplanung</summary>
public partial class S_MonthSchedules
{
    /// <summary>
    /// Month plan of an object. Zone schedules may hang on it.
    /// </summary>
    public int S_MonthScheduleID { get; set; }

    /// <summary>Objekt</summary>
    public int C_ObjectID { get; set; }

    /// <summary>maximale Arbeitszonen</summary>
    public int WorkZoneCount { get; set; }

    /// <summary>eintrag gültig</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// Deleting the object fails while tracked month schedules exist.
    /// </summary>
    public virtual C_Objects C_Object { get; set; } = null!;

    /// <summary>
    /// Zone schedules keep this key nullable, so deleting nulls it on loaded rows.
    /// </summary>
    public virtual ICollection<S_ZoneSchedules> S_ZoneSchedules { get; set; } = new List<S_ZoneSchedules>();
}
