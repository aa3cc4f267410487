/*
 * Records a day-addition detail audit entry for Entity Framework Core. It has AuditID, AuditType
 * and AuditDate, then nullable copies of the detail's columns, including its day schedule, zone
 * schedule and craft type IDs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

public partial class H_S_DayAdditionDetails
{
	[Key]
	public long AuditID { get; set; }

	[Required]
	[StringLength(1)]
	[Unicode(false)]
	public string AuditType { get; set; }

	public DateTime AuditDate { get; set; }

	public int? S_DayAdditionDetailID { get; set; }

	public int? S_DayScheduleID { get; set; }

	public int? S_CraftTypeID { get; set; }

	/// <summary>
	/// BeginTime and EndTime are TimeSpan values that map to time columns, while WorkBreak,
	/// WorkBreakNight and HoursTotal are plain doubles.
	/// </summary>
	public TimeSpan? BeginTime { get; set; }

	public TimeSpan? EndTime { get; set; }

	public double? WorkBreak { get; set; }

	public double? WorkBreakNight { get; set; }

	public double? HoursTotal { get; set; }

	[StringLength(160)]
	public string Reason { get; set; }

	public DateTime? H_Created { get; set; }

	public int? H_CreatedTokenID { get; set; }

	public DateTime? H_LastUpdate { get; set; }

	public int? H_LastUpdateTokenID { get; set; }

	public DateTime? H_ApprovalDate { get; set; }

	public int? H_ApprovalTokenID { get; set; }

	/// <summary>
	/// The only copied column that is non-nullable, so a new instance stores false.
	/// </summary>
	public bool IsSubstitution { get; set; }

	public int? S_ZoneScheduleID { get; set; }
}
