/*
 * Records, per object and special holiday type, whether the holiday is granted, with an optional
 * free-text comment and audit columns.
 */
#nullable disable
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    [PrimaryKey("C_ObjectID", "TY_COM_SpecialHolidayID")]
    public partial class C_Objects_SpecialHolidays
    {
        /// <summary>
        /// The key is C_ObjectID then TY_COM_SpecialHolidayID, so each object has at most one row
        /// per special holiday.
        /// </summary>
        [Key]
        public int C_ObjectID { get; set; }
        [Key]
        public short TY_COM_SpecialHolidayID { get; set; }
        /// <summary>
        /// Non-nullable bool, so an unset value is saved as false.
        /// </summary>
        public bool GrantHoliday { get; set; }
        public string Comment { get; set; }
        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        [ForeignKey("C_ObjectID")]
        [InverseProperty("C_Objects_SpecialHolidays")]
        public virtual C_Objects C_Object { get; set; }
        [ForeignKey("TY_COM_SpecialHolidayID")]
        [InverseProperty("C_Objects_SpecialHolidays")]
        public virtual TY_COM_SpecialHolidays TY_COM_SpecialHoliday { get; set; }
    }
}
