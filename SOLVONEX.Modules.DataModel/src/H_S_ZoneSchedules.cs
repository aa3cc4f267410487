/*
 * Records a zone-schedule audit entry for Entity Framework Core: a long AuditID key, a
 * one-character AuditType and an AuditDate. These are followed by nullable copies of the zone
 * schedule's columns, including the month schedule, work zone and employee IDs. The only declared
 * index is on S_ZoneScheduleID, so fetching all audit rows of one zone schedule can seek on it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

[Index(nameof(S_ZoneScheduleID), Name = "IX_H_S_ZoneSchedules")]
public partial class H_S_ZoneSchedules
{
	/// <summary>
	/// AuditID alone is the key, so many audit rows may share one S_ZoneScheduleID.
	/// </summary>
	[Key]
	public long AuditID { get; set; }

	[Required]
	[StringLength(1)]
	[Unicode(false)]
	public string AuditType { get; set; }

	public DateTime AuditDate { get; set; }

	public int? S_ZoneScheduleID { get; set; }

	public int? S_MonthScheduleID { get; set; }

	public int? C_WorkZoneID { get; set; }

	public int? E_EmployeeID { get; set; }

	public double? LeaveEntitlement { get; set; }

	public double? LeavePreviousYear { get; set; }

	public double? LeaveTaken { get; set; }

	public double? HoursTarget { get; set; }

	public double? HourlyRate { get; set; }

	public short? TY_S_EmployeeTaxTypeID { get; set; }

	public DateTime? LimitationDate { get; set; }

	public DateTime? DischargeDate { get; set; }

	public bool? IsActualBilling { get; set; }

	public short? TY_S_WeekCycleID { get; set; }

	public bool? IsCycleEven { get; set; }

	public bool? IsKeyObject { get; set; }

	public int? DeviantCostUnit { get; set; }

	[StringLength(50)]
	public string Surveillance { get; set; }

	[StringLength(2000)]
	public string Information { get; set; }

	[StringLength(2000)]
	public string Notes { get; set; }

	[StringLength(2000)]
	public string NotesDevisionManager { get; set; }

	public double? TotalHours { get; set; }

	public DateTime? H_Created { get; set; }

	public int? H_CreatedTokenID { get; set; }

	public DateTime? H_LastUpdate { get; set; }

	public int? H_LastUpdateTokenID { get; set; }

	public DateTime? H_ApprovalDate { get; set; }

	public int? H_ApprovalTokenID { get; set; }

	public bool? IsJumper { get; set; }

	/// <summary>
	/// The Calc columns are strings of at most 15 characters rather than numeric types, so any
	/// arithmetic on them needs parsing first, and a longer value does not fit the column.
	/// </summary>
	[StringLength(15)]
	public string CalcDailyRate { get; set; }

	[StringLength(15)]
	public string CalcFlatCharge { get; set; }

	[StringLength(15)]
	public string CalcHours { get; set; }

	[StringLength(15)]
	public string CalcNightAddition { get; set; }

	[StringLength(15)]
	public string CalcSundayAddition { get; set; }

	[StringLength(15)]
	public string CalcAdditionDay { get; set; }

	[StringLength(15)]
	public string CalcAdditionNight { get; set; }

	[StringLength(15)]
	public string CalcAdditionSunday { get; set; }

	[StringLength(15)]
	public string CalcLeave { get; set; }

	[StringLength(15)]
	public string CalcLeaveAdditional { get; set; }

	[StringLength(15)]
	public string CalcLeaveCompensation { get; set; }

	[StringLength(15)]
	public string CalcLeavePreviousYear { get; set; }

	[StringLength(15)]
	public string CalcDiseased { get; set; }

	[StringLength(15)]
	public string CalcHoliday { get; set; }

	[StringLength(15)]
	public string CalcWorkProhibition { get; set; }

	[StringLength(15)]
	public string CalcHolidayProductive { get; set; }

	public DateTime? CalcUpdated { get; set; }

	[StringLength(15)]
	public string CalcAdditionNightWithTax { get; set; }

	[StringLength(15)]
	public string CalcNightAdditionWithTax { get; set; }

	public short? TY_S_ExportSpecialWageTypeID { get; set; }

	/// <summary>
	/// NotesApplyNextMonth and NotesDevisionManagerApplyNextMonth are the only non-nullable copied
	/// columns, so each audit row records them, false by default.
	/// </summary>
	public bool NotesApplyNextMonth { get; set; }

	public bool NotesDevisionManagerApplyNextMonth { get; set; }
}
