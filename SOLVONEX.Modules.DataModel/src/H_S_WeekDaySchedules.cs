/*
 * Records a weekday-schedule audit entry for Entity Framework Core: AuditID, AuditType and
 * AuditDate, then copies of the weekday schedule's columns, all nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

public partial class H_S_WeekDaySchedules
{
	[Key]
	public long AuditID { get; set; }

	[Required]
	[StringLength(1)]
	[Unicode(false)]
	public string AuditType { get; set; }

	public DateTime AuditDate { get; set; }

	public int? S_WeekDayScheduleID { get; set; }

	public int? S_ZoneScheduleID { get; set; }

	/// <summary>
	/// DayOfWeek is a nullable short, not the System.DayOfWeek enum, so the mapping applies no enum
	/// conversion.
	/// </summary>
	public short? DayOfWeek { get; set; }

	public double? HoursTotal { get; set; }

	public double? ManualAdvice { get; set; }

	public double? DayRate { get; set; }

	public TimeSpan? WorkStart { get; set; }

	public TimeSpan? WorkEnd { get; set; }

	public double? WorkBreak { get; set; }

	public double? WorkBreakNight { get; set; }

	public DateTime? H_Created { get; set; }

	public int? H_CreatedTokenID { get; set; }

	public DateTime? H_LastUpdate { get; set; }

	public int? H_LastUpdateTokenID { get; set; }

	public DateTime? H_ApprovalDate { get; set; }

	public int? H_ApprovalTokenID { get; set; }

	public int? S_CraftTypeID { get; set; }
}
