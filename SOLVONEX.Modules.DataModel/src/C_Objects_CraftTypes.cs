/*
 * Assigns a craft type to an object with an optional monthly hours target and validity range; it
 * uses its own surrogate key, so the same object and craft type pair may appear in more than one
 * row.
 */
#nullable disable
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    public partial class C_Objects_CraftTypes
    {
        [Key]
        public int C_ObjectCraftTypeID { get; set; }
        public int C_ObjectID { get; set; }
        /// <summary>
        /// Nullable, so an assignment row may exist without a craft type.
        /// </summary>
        public int? S_CraftTypeID { get; set; }
        public double? MonthlyHoursTarget { get; set; }
        /// <summary>
        /// Stored as a SQL date, so any time of day is dropped; either bound may be null.
        /// </summary>
        [Column(TypeName = "date")]
        public DateTime? ValidFrom { get; set; }
        [Column(TypeName = "date")]
        public DateTime? ValidUntil { get; set; }
        public bool IsActive { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime H_Created { get; set; }

        [ForeignKey("C_ObjectID")]
        [InverseProperty("C_Objects_CraftTypes")]
        public virtual C_Objects C_Object { get; set; }
        [ForeignKey("S_CraftTypeID")]
        [InverseProperty("C_Objects_CraftTypes")]
        public virtual S_CraftTypes S_CraftType { get; set; }
    }
}
