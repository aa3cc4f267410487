/*
 * Holds an audit snapshot of the E_Employees columns for Entity Framework Core, plus a long
 * AuditID key, a one-character AuditType and an AuditDate. Unlike E_Employees it declares no
 * navigations, and its copied flags and H_Created are nullable. A row here can therefore hold
 * nulls where the employee class uses non-nullable types.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

[Index(nameof(AuditDate), nameof(E_EmployeeID), Name = "IX_H_E_Employees_QUERIES")]
public partial class H_E_Employees
{
	[Key]
	public long AuditID { get; set; }

	[Required]
	[StringLength(1)]
	[Unicode(false)]
	public string AuditType { get; set; }

	/// <summary>
	/// AuditDate leads the composite index IX_H_E_Employees_QUERIES, with E_EmployeeID second, so a
	/// date-range query can seek on it, while a lookup by employee alone cannot seek on that index.
	/// </summary>
	public DateTime AuditDate { get; set; }

	public int? E_EmployeeID { get; set; }

	/// <summary>
	/// LastName is not Required here, unlike in E_Employees, so the audit column accepts null.
	/// </summary>
	[StringLength(50)]
	public string LastName { get; set; }

	[StringLength(50)]
	public string FirstName { get; set; }

	public int? EmployeeNumber { get; set; }

	public double? WorkingHoursPerUnit { get; set; }

	public short? TY_COM_WorkUnitID { get; set; }

	public bool? IsActive { get; set; }

	public bool? IsApproved { get; set; }

	public int? C_ObjectID { get; set; }

	public short? TY_S_EmployeeTaxTypeID { get; set; }

	public DateTime? DateOfWorkStart { get; set; }

	public bool? AddedByAnnouncement { get; set; }

	[StringLength(20)]
	public string SocialSecurityNumber { get; set; }

	[StringLength(50)]
	public string BirthName { get; set; }

	public DateTime? DateOfBirth { get; set; }

	[StringLength(50)]
	public string BirthCity { get; set; }

	[StringLength(50)]
	public string BirthCountry { get; set; }

	[StringLength(50)]
	public string AddressStreet { get; set; }

	[StringLength(10)]
	public string AddressZipCode { get; set; }

	[StringLength(50)]
	public string AddressCity { get; set; }

	[StringLength(50)]
	public string Citizenship { get; set; }

	[StringLength(50)]
	public string Gender { get; set; }

	public DateTime? LimitationDate { get; set; }

	public DateTime? DischargeDate { get; set; }

	public double? YearlyLeaveEntitlement { get; set; }

	public double? RegularHourlyWage { get; set; }

	[StringLength(100)]
	public string CalculationGroup { get; set; }

	public DateTime? H_Created { get; set; }

	public int? H_CreatedTokenID { get; set; }

	public DateTime? H_LastUpdate { get; set; }

	public int? H_LastUpdateTokenID { get; set; }

	/// <summary>
	/// IsDefaultJumper is the only copied flag that stays a non-nullable bool, so each audit row
	/// holds a value for it, false by default.
	/// </summary>
	public bool IsDefaultJumper { get; set; }
}
