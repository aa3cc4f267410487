/*
 * Holds an employee's leave entitlement for one year, with previous-year and remaining amounts, an
 * expiry flag and the leave entries booked against it.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    public partial class E_EmployeeLeaveEntitlements
    {
        [Key]
        public int E_EmployeeLeaveEntitlementID { get; set; }
        public int E_EmployeeID { get; set; }
        public short Year { get; set; }
        /// <summary>
        /// The three amounts are nullable doubles, so fractional amounts can be stored and a
        /// missing value is distinct from zero.
        /// </summary>
        public double? LeaveEntitlement { get; set; }
        public double? LeavePreviousYear { get; set; }
        public double? RemainingEntitlement { get; set; }
        [StringLength(200)]
        public string Comment { get; set; }
        public bool IsExpired { get; set; }
        public bool IsActive { get; set; }
        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        [ForeignKey("E_EmployeeID")]
        [InverseProperty("E_EmployeeLeaveEntitlements")]
        public virtual E_Employees E_Employee { get; set; }
        /// <summary>
        /// Each leave entry references exactly one entitlement through a required key, so an entry
        /// cannot be saved without one.
        /// </summary>
        [InverseProperty("E_EmployeeLeaveEntitlement")]
        public virtual ICollection<E_EmployeeLeaves> E_EmployeeLeaves { get; set; } = new List<E_EmployeeLeaves>();
    }
}
