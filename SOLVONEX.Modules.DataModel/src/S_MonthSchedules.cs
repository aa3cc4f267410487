/*
 * Maps one month of scheduling for an object. It holds Year and Month as shorts, begin and end
 * times, a zone count, lock, billing and total-hours fields, and stamps for applying the previous
 * month and its leave. Each row must reference an existing C_Objects row, and zone schedules hang
 * off it through S_ZoneSchedules.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

[Index("Year", "Month", "C_ObjectID", Name = "IX_S_MonthSchedules_Object_Year_Month_UNIQUE", IsUnique = true)]
[Index("C_ObjectID", "Month", "Year", "BeginTime", "EndTime", Name = "IX_S_MonthSchedules_QUERIES")]
[Index("BeginTime", "C_ObjectID", Name = "IX_S_MonthSchedules_QUERIES_LINQ_BeginTime")]
public partial class S_MonthSchedules
{
    [Key]
    public int S_MonthScheduleID { get; set; }

    /// <summary>
    /// The unique index on Year, Month and C_ObjectID allows one row per object per month, so a
    /// second row with Month 3 for object 7 in the same Year is rejected. The other two indexes
    /// lead with C_ObjectID and BeginTime.
    /// </summary>
    public short Year { get; set; }

    public short Month { get; set; }

    public DateTime BeginTime { get; set; }

    public DateTime EndTime { get; set; }

    public int C_ObjectID { get; set; }

    public int WorkZoneCount { get; set; }

    public bool? IsLocked { get; set; }

    public bool? IsBilled { get; set; }

    public double? TotalHours { get; set; }

    public DateTime? PreviousMonthAppliedDate { get; set; }

    public int? PreviousMonthAppliedTokenID { get; set; }

    public DateTime H_Created { get; set; }

    public int? H_CreatedTokenID { get; set; }

    public DateTime? H_LastUpdate { get; set; }

    public int? H_LastUpdateTokenID { get; set; }

    public DateTime? H_ApprovalDate { get; set; }

    public int? H_ApprovalTokenID { get; set; }

    public DateTime? PreviousMonthLeaveAppliedDate { get; set; }

    public int? PreviousMonthLeaveAppliedTokenID { get; set; }

    [ForeignKey("C_ObjectID")]
    [InverseProperty("S_MonthSchedules")]
    public virtual C_Objects C_Object { get; set; }

    [InverseProperty("S_MonthSchedule")]
    public virtual ICollection<S_ZoneSchedules> S_ZoneSchedules { get; set; } = new List<S_ZoneSchedules>();
}
