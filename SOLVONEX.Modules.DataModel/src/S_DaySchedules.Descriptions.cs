using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Tagesgenaue Daten, Einzelzeitangabe</summary>
public partial class S_DaySchedules
{
    /// <summary>
    /// Day key. Writes fire the audit trigger and S_DaySchedules_CascadeApproval.
    /// </summary>

    /// <summary>
    /// Nullable. Deleting a tracked zone schedule nulls this instead of deleting the day.
    /// </summary>
    public int? S_ZoneSchedulesID { get; set; }

    /// <summary>Zuordnung des Tages</summary>
    public DateTime ForDate { get; set; }

    /// <summary>
    /// Integer values whose unit this model does not fix.
    /// </summary>
    public int TimeFrom { get; set; }

    public int TimeTo { get; set; }

    public byte? S_CraftTypeID { get; set; }

    public bool IsHoliday { get; set; }

    public string? Memo { get; set; }

    /// <summary>Pausenminuten</summary>
    public short LunchPause { get; set; }

    public bool IsNewSchedule { get; set; }

    /// <summary>Kalenderwoche</summary>
    public int? WeekCount { get; set; }

    /// <summary>Zur Jahreswende hochfahren</summary>
    public int? YearCount { get; set; }

    /// <summary>Abnormitätskennung</summary>

    /// <summary>Supervisor Mitteilung</summary>
    public string? SupervisorMemo { get; set; }

    public bool IsReadyForBilling { get; set; }

    /// <summary>
    /// No navigation or constraint is configured for this.
    /// </summary>
    public int? DestWorkZonesID { get; set; }

    /// <summary>Bereich womit das Arbeitsstundensoll erfüllt wird</summary>
    public int? C_ObjectID_Source { get; set; }

    /// <summary>gültig</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>abweichende Tätigkeit überschreibt TimeScheduleEntitiesAdmin.S_ZoneSchedules.S_CraftTypeID</summary>
    public byte? S_CraftTypeID_Source { get; set; }

    /// <summary>abweichender Bereich überschreibt TimeScheduleEntitiesAdmin.S_ZoneSchedules.C_WorkZoneID</summary>
    public int? C_WorkZoneID_Source { get; set; }

    /// <summary>Zusatzlohnart</summary>
    public short? TY_S_ExportSpecialWageTypeID { get; set; }

    /// <summary>Wegestunden</summary>
    public bool WayCompensation { get; set; }

    /// <summary>
    /// Deleting this day fails while loaded details exist.
    /// </summary>


}
