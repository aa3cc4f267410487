using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Arbeitszeitplanung je Wochentag und Mitarbeiter</summary>
public partial class S_WeekDaySchedules
{
    /// <summary>
    /// Weekly pattern row. Writes fire the week-day audit trigger.
    /// </summary>
    public int S_WeekDayScheduleID { get; set; }

    public int S_ZoneSchedulesID { get; set; }

    /// <summary>
    /// A byte value whose numbering is set by the writing code.
    /// </summary>
    public byte DayOfWeek { get; set; }

    public int TimeFrom { get; set; }

    public int TimeTo { get; set; }

    /// <summary>
    /// Optional craft type, with ClientSetNull on delete.
    /// </summary>
    public byte? S_CraftTypeID { get; set; }

    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    public virtual S_CraftTypes? S_CraftType { get; set; }

    /// <summary>
    /// Deleting the zone schedule fails while tracked rows exist.
    /// </summary>
    public virtual S_ZoneSchedules S_ZoneSchedule { get; set; } = null!;
}
