/*
 * Holds one employee row for Entity Framework Core, with data annotations setting the key, column
 * lengths and the links to related tables. Each nullable ID property backs the reference
 * navigation named in its ForeignKey attribute. Each collection navigation is paired through
 * InverseProperty with a reference called E_Employee on the child type. The class-level composite
 * index starts with IsActive and EmployeeNumber, so queries that filter on those leading columns
 * can seek on it, while a filter on C_ObjectID alone cannot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

[Index(nameof(IsActive), nameof(EmployeeNumber), nameof(IsApproved), nameof(C_ObjectID), Name = "IX_E_Employees_Column_QUERIES")]
public partial class E_Employees
{
	[Key]
	public int E_EmployeeID { get; set; }

	/// <summary>
	/// LastName is the only string marked Required, so it maps to a non-null column while FirstName
	/// and the other strings accept null.
	/// </summary>
	[Required]
	[StringLength(50)]
	public string LastName { get; set; }

	[StringLength(50)]
	public string FirstName { get; set; }

	/// <summary>
	/// Nullable, so an employee can exist without a number; it is the second column of the
	/// composite index, after IsActive.
	/// </summary>
	public int? EmployeeNumber { get; set; }

	public double? WorkingHoursPerUnit { get; set; }

	public short? TY_COM_WorkUnitID { get; set; }

	/// <summary>
	/// A non-nullable bool here, unlike its bool? copy in H_E_Employees, so a new instance stores
	/// false until it is set.
	/// </summary>
	public bool IsActive { get; set; }

	public bool IsApproved { get; set; }

	public int? C_ObjectID { get; set; }

	public short? TY_S_EmployeeTaxTypeID { get; set; }

	public DateTime? DateOfWorkStart { get; set; }

	public bool AddedByAnnouncement { get; set; }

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

	/// <summary>
	/// H_Created is required while the update stamp and both token IDs are nullable, so a row that
	/// was never updated keeps H_LastUpdate null.
	/// </summary>
	public DateTime H_Created { get; set; }

	public int? H_CreatedTokenID { get; set; }

	public DateTime? H_LastUpdate { get; set; }

	public int? H_LastUpdateTokenID { get; set; }

	public bool IsDefaultJumper { get; set; }

	/// <summary>
	/// C_ObjectID is nullable, so this reference is optional; InverseProperty pairs it with the
	/// E_Employees collection on C_Objects so both ends describe one relationship.
	/// </summary>
	[ForeignKey("C_ObjectID")]
	[InverseProperty("E_Employees")]
	public virtual C_Objects C_Object { get; set; }

	/// <summary>
	/// Collections start as empty lists, so a new employee can be iterated or given children
	/// without a null check; virtual lets EF Core proxies override them if proxies are used.
	/// </summary>
	[InverseProperty("E_Employee")]
	public virtual ICollection<E_EmployeeFactors> E_EmployeeFactors { get; set; } = new List<E_EmployeeFactors>();

	[InverseProperty("E_Employee")]
	public virtual ICollection<E_EmployeeFiles> E_EmployeeFiles { get; set; } = new List<E_EmployeeFiles>();

	[InverseProperty("E_Employee")]
	public virtual ICollection<E_EmployeeLeaveEntitlements> E_EmployeeLeaveEntitlements { get; set; } = new List<E_EmployeeLeaveEntitlements>();

	[InverseProperty("E_Employee")]
	public virtual ICollection<E_EmployeeMonthlyBills> E_EmployeeMonthlyBills { get; set; } = new List<E_EmployeeMonthlyBills>();

	[ForeignKey("TY_COM_WorkUnitID")]
	[InverseProperty("E_Employees")]
	public virtual TY_COM_WorkUnits TY_COM_WorkUnit { get; set; }

	[ForeignKey("TY_S_EmployeeTaxTypeID")]
	[InverseProperty("E_Employees")]
	public virtual TY_S_EmployeeTaxTypes TY_S_EmployeeTaxType { get; set; }

	[InverseProperty("E_Employee")]
	public virtual ICollection<S_ZoneSchedules> S_ZoneSchedules { get; set; } = new List<S_ZoneSchedules>();

	[InverseProperty("E_Employee")]
	public virtual ICollection<U_EmployeeRelations> U_EmployeeRelations { get; set; } = new List<U_EmployeeRelations>();
}
