/*
 * Links an object to an address as a join row with audit columns, in the same shape as the company
 * link.
 */
#nullable disable
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    [PrimaryKey("C_ObjectID", "COM_AddressID")]
    public partial class C_Object_Addresses
    {
        /// <summary>
        /// C_ObjectID and COM_AddressID together form the class-level key, so a given object and
        /// address pair can appear at most once.
        /// </summary>
        [Key]
        public int C_ObjectID { get; set; }
        [Key]
        public int COM_AddressID { get; set; }
        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        [ForeignKey("COM_AddressID")]
        [InverseProperty("C_Object_Addresses")]
        public virtual COM_Addresses COM_Address { get; set; }
        [ForeignKey("C_ObjectID")]
        [InverseProperty("C_Object_Addresses")]
        public virtual C_Objects C_Object { get; set; }
    }
}
