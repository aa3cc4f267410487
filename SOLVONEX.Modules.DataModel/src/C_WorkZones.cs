/*
 * Maps a work zone inside one object, identified by a required Number of up to 50 characters, with
 * an optional description and working-hours settings. It is the parent of zone schedules. The
 * index covers IsActive, C_ObjectID and Number in that order, which suits lookups of an object's
 * active zones by number.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    [Index(nameof(IsActive), nameof(C_ObjectID), nameof(Number), Name = "IX_C_WorkZones_QUERIES")]
    public partial class C_WorkZones
    {
        [Key]
        public int C_WorkZoneID { get; set; }
        public int C_ObjectID { get; set; }
        [Required]
        [StringLength(50)]
        public string Number { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// These nullable work-hours fields repeat the pair found on C_Objects, here at zone level.
        /// </summary>
        public double? WorkingHoursPerUnit { get; set; }
        public short? TY_COM_WorkUnitID { get; set; }
        public DateTime H_Created { get; set; }
        public int? H_CreatedTokenID { get; set; }
        public DateTime? H_LastUpdate { get; set; }
        public int? H_LastUpdateTokenID { get; set; }

        [ForeignKey("C_ObjectID")]
        [InverseProperty("C_WorkZones")]
        public virtual C_Objects C_Object { get; set; }
        [ForeignKey("TY_COM_WorkUnitID")]
        [InverseProperty("C_WorkZones")]
        public virtual TY_COM_WorkUnits TY_COM_WorkUnit { get; set; }
        [InverseProperty("C_WorkZone")]
        public virtual ICollection<S_ZoneSchedules> S_ZoneSchedules { get; set; } = new List<S_ZoneSchedules>();
    }
}
