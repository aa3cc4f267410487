/*
 * Records a day-schedule audit entry for Entity Framework Core. It has AuditID, AuditType and
 * AuditDate, then nullable copies of the day schedule's columns, including its S_ZoneScheduleID
 * and the approval stamp pair.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

public partial class H_S_DaySchedules
{
	[Key]
	public long AuditID { get; set; }

	[Required]
	[StringLength(1)]
	[Unicode(false)]
	public string AuditType { get; set; }

	public DateTime AuditDate { get; set; }

	public int? S_DayScheduleID { get; set; }

	public int? S_ZoneScheduleID { get; set; }

	public int? Day { get; set; }

	/// <summary>
	/// Column TypeName "date" stores only the calendar date, so the time part of an assigned
	/// DateTime is not kept; a value at 14:30 reads back at midnight of the same day.
	/// </summary>
	[Column(TypeName = "date")]
	public DateTime? Date { get; set; }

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

	public DateTime? H_Created { get; set; }

	public int? H_CreatedTokenID { get; set; }

	public DateTime? H_LastUpdate { get; set; }

	public int? H_LastUpdateTokenID { get; set; }

	public DateTime? H_ApprovalDate { get; set; }

	public int? H_ApprovalTokenID { get; set; }

	/// <summary>
	/// The custom work times are TimeSpan values that map to time columns, separate from the Date
	/// column above.
	/// </summary>
	public TimeSpan? CustomWorkBeginTime { get; set; }

	public TimeSpan? CustomWorkEndTime { get; set; }
}
