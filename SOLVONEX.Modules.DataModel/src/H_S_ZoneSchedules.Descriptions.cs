/*
 * Audit row for zone schedules: audit timestamp and user, zone schedule id, the regular and deputy
 * date ranges, the four plan targets and the active flag.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_S_ZoneSchedules
{
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;


    public int S_ZoneSchedulesID { get; set; }


    public DateTime? FromDate { get; set; }


    public DateTime? ToDate { get; set; }

    public DateTime? DeputyFromDate { get; set; }

    public DateTime? DeputyToDate { get; set; }


    /// <summary>
    /// All four plan values are nullable minute counts, so an audit row can leave any of these
    /// targets unset.
    /// </summary>
    public int? PlanMinutesPerDay { get; set; }

    public int? PlanMinutesPerWeek { get; set; }

    public int? PlanMinutesPerMonth { get; set; }

    public int? PlanMinutesPerWeekOrPaidWorkingDay { get; set; }



    public bool IsActive { get; set; }

}
