/*
 * Records a bug-report audit entry for Entity Framework Core: a long AuditID key, a one-character
 * AuditType, an AuditDate, and nullable copies of the report columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

public partial class H_SYS_BugReport
{
	[Key]
	public long AuditID { get; set; }

	[Required]
	[StringLength(1)]
	[Unicode(false)]
	public string AuditType { get; set; }

	public DateTime AuditDate { get; set; }

	/// <summary>
	/// Unlike the other audit classes here, it has no H_Created or H_LastUpdate stamp columns.
	/// </summary>
	public int? SYS_BugReportID { get; set; }

	public int? SYS_VersionLogID { get; set; }

	[StringLength(2000)]
	public string Report { get; set; }

	public DateTime? ReportDate { get; set; }

	public int? U_UserID { get; set; }

	public short? TY_SYS_BugStateID { get; set; }

	public short? TY_SYS_BugPriorityID { get; set; }
}
