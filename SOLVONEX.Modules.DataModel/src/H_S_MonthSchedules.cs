/*
 * Records a month-schedule audit entry for Entity Framework Core: AuditID, AuditType and
 * AuditDate, then nullable copies of the month schedule's columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

public partial class H_S_MonthSchedules
{
	[Key]
	public long AuditID { get; set; }

	[Required]
	[StringLength(1)]
	[Unicode(false)]
	public string AuditType { get; set; }

	public DateTime AuditDate { get; set; }

	public int? S_MonthScheduleID { get; set; }

	public short? Year { get; set; }

	public short? Month { get; set; }

	public DateTime? BeginTime { get; set; }

	public DateTime? EndTime { get; set; }

	public int? C_ObjectID { get; set; }

	public int? WorkZoneCount { get; set; }

	public bool? IsLocked { get; set; }

	public bool? IsBilled { get; set; }

	public double? TotalHours { get; set; }

	/// <summary>
	/// Each applied date has its own token ID column, following the same date-plus-token pattern as
	/// the H_Created, H_LastUpdate and H_ApprovalDate stamps.
	/// </summary>
	public DateTime? PreviousMonthAppliedDate { get; set; }

	public int? PreviousMonthAppliedTokenID { get; set; }

	public DateTime? H_Created { get; set; }

	public int? H_CreatedTokenID { get; set; }

	public DateTime? H_LastUpdate { get; set; }

	public int? H_LastUpdateTokenID { get; set; }

	public DateTime? H_ApprovalDate { get; set; }

	public int? H_ApprovalTokenID { get; set; }

	public DateTime? PreviousMonthLeaveAppliedDate { get; set; }

	public int? PreviousMonthLeaveAppliedTokenID { get; set; }
}
