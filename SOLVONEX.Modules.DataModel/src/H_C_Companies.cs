/*
 * Records a company audit entry for Entity Framework Core: a long AuditID key, a one-character
 * AuditType and an AuditDate, followed by nullable copies of the company columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

public partial class H_C_Companies
{
	[Key]
	public long AuditID { get; set; }

	/// <summary>
	/// Required with StringLength(1) and Unicode(false) gives a non-null single-character
	/// non-Unicode column.
	/// </summary>
	[Required]
	[StringLength(1)]
	[Unicode(false)]
	public string AuditType { get; set; }

	public DateTime AuditDate { get; set; }

	public int? C_CompanyID { get; set; }

	[StringLength(500)]
	public string CompanyName { get; set; }

	public int? CompanyNumber { get; set; }

	public int? ClientNumber { get; set; }

	public short? TY_COM_FederalStateID { get; set; }

	public bool? IsActive { get; set; }

	public bool? IsInternal { get; set; }

	public DateTime? H_Created { get; set; }

	public int? H_CreatedTokenID { get; set; }

	public DateTime? H_LastUpdate { get; set; }

	public int? H_LastUpdateTokenID { get; set; }
}
