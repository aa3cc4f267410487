/*
 * Maps one day within a zone schedule: a Day number, a calendar Date, target hours with display
 * texts, an optional deviation type and reason, a substitute addition, custom work times and H_
 * stamps. Additional entries hang off it through S_DayAdditionDetails. Both indexes lead with
 * S_ZoneScheduleID. The unique one allows only one row per Day within a zone schedule, so
 * inserting Day 5 twice for zone schedule 12 fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

[Index("S_ZoneScheduleID", "Day", "Date", "H_LastUpdate", "H_LastUpdateTokenID", "H_ApprovalDate", "H_ApprovalTokenID", Name = "IX_S_DaySchedules_QUERIES")]
[Index("S_ZoneScheduleID", "Day", Name = "IX_S_DaySchedules_ZoneSchedule_Day_UNIQUE", IsUnique = true)]
public partial class S_DaySchedules
{
    [Key]
    public int S_DayScheduleID { get; set; }

    public int S_ZoneScheduleID { get; set; }

    public int Day { get; set; }

    /// <summary>
    /// The date column type stores only the date part, so the database does not keep any time of
    /// day set on Date.
    /// </summary>
    [Column(TypeName = "date")]
    public DateTime Date { get; set; }

    public double? HoursTarget { get; set; }

    [StringLength(160)]
    public string HoursTargetDisplay { get; set; }

    public short? TY_S_HoursRealDeviationID { get; set; }

    [StringLength(160)]
    public string HoursReason { get; set; }

    [StringLength(160)]
    public string HoursPercentageDisplay { get; set; }

    public double? SubstituteAddition { get; set; }

    [StringLength(160)]
    public string SubstituteReason { get; set; }

    public DateTime H_Created { get; set; }

    public int? H_CreatedTokenID { get; set; }

    public DateTime? H_LastUpdate { get; set; }

    public int? H_LastUpdateTokenID { get; set; }

    public DateTime? H_ApprovalDate { get; set; }

    public int? H_ApprovalTokenID { get; set; }

    public TimeSpan? CustomWorkBeginTime { get; set; }

    public TimeSpan? CustomWorkEndTime { get; set; }

    [ForeignKey("S_ZoneScheduleID")]
    [InverseProperty("S_DaySchedules")]
    public virtual S_ZoneSchedules S_ZoneSchedule { get; set; }

    [ForeignKey("TY_S_HoursRealDeviationID")]
    [InverseProperty("S_DaySchedules")]
    public virtual TY_S_HoursRealDeviations TY_S_HoursRealDeviation { get; set; }

    [InverseProperty("S_DaySchedule")]
    public virtual ICollection<S_DayAdditionDetails> S_DayAdditionDetails { get; set; } = new List<S_DayAdditionDetails>();
}
