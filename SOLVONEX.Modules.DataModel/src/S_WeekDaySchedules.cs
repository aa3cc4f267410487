/*
 * Maps the values for one DayOfWeek within a zone schedule: hours, a manual value, a day rate,
 * work start and end, breaks, an optional craft type and H_ stamps.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

[Index("S_ZoneScheduleID", "DayOfWeek", Name = "IX_S_WeekDaySchedules_QUERIES")]
[Index("S_ZoneScheduleID", "DayOfWeek", Name = "IX_WeekSchedules_ZoneSchedule_DayOfWeek_UNIQUE", IsUnique = true)]
public partial class S_WeekDaySchedules
{
    [Key]
    public int S_WeekDayScheduleID { get; set; }

    public int S_ZoneScheduleID { get; set; }

    /// <summary>
    /// Both indexes cover S_ZoneScheduleID then DayOfWeek. The unique one lets each zone schedule
    /// hold at most one row per DayOfWeek value, so a second row with DayOfWeek 2 for zone schedule
    /// 12 fails.
    /// </summary>
    public short DayOfWeek { get; set; }

    public double? HoursTotal { get; set; }

    public double? ManualAdvice { get; set; }

    public double? DayRate { get; set; }

    public TimeSpan? WorkStart { get; set; }

    public TimeSpan? WorkEnd { get; set; }

    public double? WorkBreak { get; set; }

    public double? WorkBreakNight { get; set; }

    public DateTime H_Created { get; set; }

    public int? H_CreatedTokenID { get; set; }

    public DateTime? H_LastUpdate { get; set; }

    public int? H_LastUpdateTokenID { get; set; }

    public DateTime? H_ApprovalDate { get; set; }

    public int? H_ApprovalTokenID { get; set; }

    public int? S_CraftTypeID { get; set; }

    [ForeignKey("S_CraftTypeID")]
    [InverseProperty("S_WeekDaySchedules")]
    public virtual S_CraftTypes S_CraftType { get; set; }

    [ForeignKey("S_ZoneScheduleID")]
    [InverseProperty("S_WeekDaySchedules")]
    public virtual S_ZoneSchedules S_ZoneSchedule { get; set; }
}
