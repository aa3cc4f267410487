/*
 * Links a company to an address as a many-to-many join row with its own audit columns.
 */
#nullable disable
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    [PrimaryKey("C_CompanyID", "COM_AddressID")]
    public partial class C_Company_Addresses
    {
        /// <summary>
        /// C_CompanyID then COM_AddressID form the key declared on the class, so a given company
        /// and address can be linked only once.
        /// </summary>
        [Key]
        public int C_CompanyID { get; set; }
        [Key]
        public int COM_AddressID { get; set; }
        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        [ForeignKey("COM_AddressID")]
        [InverseProperty("C_Company_Addresses")]
        public virtual COM_Addresses COM_Address { get; set; }
        [ForeignKey("C_CompanyID")]
        [InverseProperty("C_Company_Addresses")]
        public virtual C_Companies C_Company { get; set; }
    }
}
