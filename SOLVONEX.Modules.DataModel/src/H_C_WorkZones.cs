/*
 * Records a work-zone audit entry for Entity Framework Core, with a long AuditID key, a
 * one-character AuditType and an AuditDate, then nullable copies of the zone's columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

public partial class H_C_WorkZones
{
	[Key]
	public long AuditID { get; set; }

	[Required]
	[StringLength(1)]
	[Unicode(false)]
	public string AuditType { get; set; }

	public DateTime AuditDate { get; set; }

	public int? C_WorkZoneID { get; set; }

	public int? C_ObjectID { get; set; }

	[StringLength(50)]
	public string Number { get; set; }

	/// <summary>
	/// Description has no StringLength, so EF Core maps it to a column with no length limit.
	/// </summary>
	public string Description { get; set; }

	public bool? IsActive { get; set; }

	public double? WorkingHoursPerUnit { get; set; }

	public short? TY_COM_WorkUnitID { get; set; }

	public DateTime? H_Created { get; set; }

	public int? H_CreatedTokenID { get; set; }

	public DateTime? H_LastUpdate { get; set; }

	public int? H_LastUpdateTokenID { get; set; }
}
