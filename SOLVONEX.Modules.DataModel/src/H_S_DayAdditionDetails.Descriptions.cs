/*
 * Audit row for day addition details. It repeats the detail id, zone schedule id, date, start and
 * end values, holiday flag, break minutes and active flag next to the audit timestamp and user.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_S_DayAdditionDetails
{
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;


    public int S_DayAdditionDetailsID { get; set; }

    /// <summary>
    /// Non-nullable here, while H_S_DaySchedules declares its S_ZoneSchedulesID as nullable.
    /// </summary>
    public int S_ZoneSchedulesID { get; set; }

    /// <summary>Zuordnung des Tages</summary>
    public DateTime ForDate { get; set; }

    /// <summary>Stundenbeginn</summary>
    public int TimeFrom { get; set; }

    /// <summary>Stundenende</summary>
    public int TimeTo { get; set; }


    public bool IsHoliday { get; set; }

    /// <summary>Pausenminuten</summary>
    public short LunchPause { get; set; }

    /// <summary>Tagesplanung</summary>

    /// <summary>gültig</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
}
