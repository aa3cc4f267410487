/*
 * Records an object audit entry for Entity Framework Core, keyed by a long AuditID with a
 * one-character AuditType and an AuditDate. Every copied column is nullable except
 * IsDefaultActualBilling.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

public partial class H_C_Objects
{
	[Key]
	public long AuditID { get; set; }

	[Required]
	[StringLength(1)]
	[Unicode(false)]
	public string AuditType { get; set; }

	public DateTime AuditDate { get; set; }

	public int? C_ObjectID { get; set; }

	public int? C_CompanyID { get; set; }

	[StringLength(200)]
	public string Name { get; set; }

	public int? CostUnit { get; set; }

	public bool? IsActive { get; set; }

	public short? TY_COM_FederalStateID { get; set; }

	public double? WorkingHoursPerUnit { get; set; }

	public short? TY_COM_WorkUnitID { get; set; }

	public bool? SummarizeWorkZonesForReport { get; set; }

	public DateTime? H_Created { get; set; }

	public int? H_CreatedTokenID { get; set; }

	public DateTime? H_LastUpdate { get; set; }

	public int? H_LastUpdateTokenID { get; set; }

	public int? S_CraftTypeID { get; set; }

	/// <summary>
	/// Non-nullable, so every audit row stores a value, and a new instance defaults to false.
	/// </summary>
	public bool IsDefaultActualBilling { get; set; }
}
