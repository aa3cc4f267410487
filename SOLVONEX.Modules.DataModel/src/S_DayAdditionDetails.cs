/*
 * Maps an extra entry for one day schedule, with optional craft type, zone schedule, times,
 * breaks, total hours and reason, plus H_ creation, update and approval stamps. S_DayScheduleID is
 * non-nullable, so each entry must reference an existing S_DaySchedules row, while the other two
 * foreign keys are optional. The IX_S_DayAdditionDetails_QUERIES index leads with S_DayScheduleID,
 * so it serves lookups by day schedule and also holds the craft type, hours, update, approval and
 * substitution columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

[Index("S_DayScheduleID", "S_CraftTypeID", "HoursTotal", "H_LastUpdate", "H_LastUpdateTokenID", "H_ApprovalDate", "H_ApprovalTokenID", "IsSubstitution", Name = "IX_S_DayAdditionDetails_QUERIES")]
public partial class S_DayAdditionDetails
{
    [Key]
    public int S_DayAdditionDetailID { get; set; }

    public int S_DayScheduleID { get; set; }

    public int? S_CraftTypeID { get; set; }

    public TimeSpan? BeginTime { get; set; }

    public TimeSpan? EndTime { get; set; }

    public double? WorkBreak { get; set; }

    public double? WorkBreakNight { get; set; }

    public double? HoursTotal { get; set; }

    [StringLength(160)]
    public string Reason { get; set; }

    public DateTime H_Created { get; set; }

    public int? H_CreatedTokenID { get; set; }

    public DateTime? H_LastUpdate { get; set; }

    public int? H_LastUpdateTokenID { get; set; }

    public DateTime? H_ApprovalDate { get; set; }

    public int? H_ApprovalTokenID { get; set; }

    public bool IsSubstitution { get; set; }

    public int? S_ZoneScheduleID { get; set; }

    [ForeignKey("S_CraftTypeID")]
    [InverseProperty("S_DayAdditionDetails")]
    public virtual S_CraftTypes S_CraftType { get; set; }

    [ForeignKey("S_DayScheduleID")]
    [InverseProperty("S_DayAdditionDetails")]
    public virtual S_DaySchedules S_DaySchedule { get; set; }

    [ForeignKey("S_ZoneScheduleID")]
    [InverseProperty("S_DayAdditionDetails")]
    public virtual S_ZoneSchedules S_ZoneSchedule { get; set; }
}
