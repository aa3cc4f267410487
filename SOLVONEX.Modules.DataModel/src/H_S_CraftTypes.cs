/*
 * Records a craft-type audit entry for Entity Framework Core, with AuditID, AuditType and
 * AuditDate, followed by nullable copies of the craft-type columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

public partial class H_S_CraftTypes
{
	[Key]
	public long AuditID { get; set; }

	[Required]
	[StringLength(1)]
	[Unicode(false)]
	public string AuditType { get; set; }

	public DateTime AuditDate { get; set; }

	public int? S_CraftTypeID { get; set; }

	/// <summary>
	/// Name has no StringLength, so it maps to an unbounded column, while ShortName is capped at
	/// 200.
	/// </summary>
	public string Name { get; set; }

	[StringLength(200)]
	public string ShortName { get; set; }

	public bool? IsActive { get; set; }

	public DateTime? H_LastUpdate { get; set; }

	public int? H_LastUpdateTokenID { get; set; }

	public int? H_CreatedTokenID { get; set; }

	public DateTime? H_Created { get; set; }

	/// <summary>
	/// IsSubstitution and IsUnproductive are non-nullable, so every audit row has a value for them,
	/// false by default.
	/// </summary>
	public bool IsSubstitution { get; set; }

	public bool IsUnproductive { get; set; }
}
