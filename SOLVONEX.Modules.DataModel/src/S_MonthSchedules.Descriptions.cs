using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Arbeitszeitplanung</summary>
public partial class S_MonthSchedules
{
    /// <summary>
    /// Month plan of an object. Zone schedules may hang on it.
    /// </summary>

    /// <summary>Objekt</summary>

    /// <summary>maximale Arbeitszonen</summary>

    /// <summary>eintrag gültig</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Deleting the object fails while tracked month schedules exist.
    /// </summary>

    /// <summary>
    /// Zone schedules keep this key nullable, so deleting nulls it on loaded rows.
    /// </summary>
}
