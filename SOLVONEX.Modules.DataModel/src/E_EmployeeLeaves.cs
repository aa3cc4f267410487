/*
 * Records one leave taken against an entitlement, with optional start and end times, the amount
 * taken and a comment of up to 200 characters.
 */
#nullable disable
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    public partial class E_EmployeeLeaves
    {
        [Key]
        public int E_EmployeeLeaveId { get; set; }
        /// <summary>
        /// Non-nullable, which ties each leave to an entitlement row rather than directly to an
        /// employee; the employee is reached through E_EmployeeLeaveEntitlement.
        /// </summary>
        public int E_EmployeeLeaveEntitlementID { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public double? LeaveTaken { get; set; }
        [StringLength(200)]
        public string Comment { get; set; }
        public bool IsActive { get; set; }
        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        [ForeignKey("E_EmployeeLeaveEntitlementID")]
        [InverseProperty("E_EmployeeLeaves")]
        public virtual E_EmployeeLeaveEntitlements E_EmployeeLeaveEntitlement { get; set; }
    }
}
