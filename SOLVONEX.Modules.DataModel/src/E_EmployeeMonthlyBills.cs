/*
 * Stores one employee's bill for a year and month, with begin and end times and the bill contents
 * as unbounded text in BillData. The index orders employee, year and month, which fits finding the
 * bill for a given month.
 */
#nullable disable
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    [Index(nameof(E_EmployeeID), nameof(Year), nameof(Month), Name = "IX_E_EmployeeMonthlyBills_QUERY_RELEVANT")]
    public partial class E_EmployeeMonthlyBills
    {
        [Key]
        public int E_EmployeeMonthlyBillID { get; set; }
        public int E_EmployeeID { get; set; }
        public short Year { get; set; }
        public short Month { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public string BillData { get; set; }
        public DateTime H_Created { get; set; }
        /// <summary>
        /// Carries an update time and update token but no creation token, unlike the other entities
        /// here that have H_ columns.
        /// </summary>
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        [ForeignKey("E_EmployeeID")]
        [InverseProperty("E_EmployeeMonthlyBills")]
        public virtual E_Employees E_Employee { get; set; }
    }
}
