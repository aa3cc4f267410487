/*
 * Lookup of special wage types for export: a key that the application assigns, the required wage
 * type text, an optional description and metadata, a suffix flag and an active flag. Zone
 * schedules refer to it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    /// <summary>
    /// Sonderlohnarten für den Datev Export
    /// </summary>
    public partial class TY_S_ExportSpecialWageTypes
    {

        [Key]
        public short TY_S_ExportSpecialWageTypeID { get; set; }

        [Required]
        public string SpecialWageType { get; set; }

        public string? Description { get; set; }

  
        public string? Metadata { get; set; }

        public bool SuffixOnlyInMetadata { get; set; }

        /// <summary>
        /// The database default is true, so an insert with false is stored as true.
        /// </summary>
        public bool IsActive { get; set; }

        // Navigation properties
        [InverseProperty("TY_S_ExportSpecialWageType")]
        public virtual ICollection<S_ZoneSchedules> S_ZoneSchedules { get; set; } = new List<S_ZoneSchedules>();
    }
}
