/*
 * Stores a typed factor value for an employee over a validity range, keeping the value as text
 * whose meaning depends on TY_E_FactorTypeID. The index orders employee, factor type, ValidFrom,
 * ValidUntil and IsActive, which fits looking up one employee's factor of one type for a given
 * date.
 */
#nullable disable
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    [Index(nameof(E_EmployeeID), nameof(TY_E_FactorTypeID), nameof(ValidFrom), nameof(ValidUntil), nameof(IsActive), Name = "IX_E_EmployeeFactors_QueryRelevant")]
    public partial class E_EmployeeFactors
    {
        [Key]
        public int E_EmployeeFactorID { get; set; }
        public int E_EmployeeID { get; set; }
        public string FactorValue { get; set; }
        public short TY_E_FactorTypeID { get; set; }
        /// <summary>
        /// Both bounds are date-only columns; ValidFrom is required, while ValidUntil may be null.
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime ValidFrom { get; set; }
        [Column(TypeName = "date")]
        public DateTime? ValidUntil { get; set; }
        public bool IsActive { get; set; }
        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        [ForeignKey("E_EmployeeID")]
        [InverseProperty("E_EmployeeFactors")]
        public virtual E_Employees E_Employee { get; set; }
        [ForeignKey("TY_E_FactorTypeID")]
        [InverseProperty("E_EmployeeFactors")]
        public virtual TY_E_FactorTypes TY_E_FactorType { get; set; }
    }
}
