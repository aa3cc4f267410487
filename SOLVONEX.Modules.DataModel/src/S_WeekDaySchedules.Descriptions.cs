using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Arbeitszeitplanung je Wochentag und Mitarbeiter</summary>
public partial class S_WeekDaySchedules
{
    /// <summary>
    /// Weekly pattern row. Writes fire the week-day audit trigger.
    /// </summary>

    public int S_ZoneSchedulesID { get; set; }

    /// <summary>
    /// A byte value whose numbering is set by the writing code.
    /// </summary>

    public int TimeFrom { get; set; }

    public int TimeTo { get; set; }

    /// <summary>
    /// Optional craft type, with ClientSetNull on delete.
    /// </summary>

    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>


    /// <summary>
    /// Deleting the zone schedule fails while tracked rows exist.
    /// </summary>
}
