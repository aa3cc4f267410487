/*
 * Week cycle lookup with a key that the application assigns, a name, and a short name of up to
 * five characters. Zone schedules refer to it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{

    /// <summary>
    /// Wochenzyklus
    /// </summary>
    public partial class TY_S_WeekCycles
    {
        [Key]
        public short TY_S_WeekCycleID { get; set; }

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        /// <summary>
        /// Required. The database checks the five-character cap; EF Core does not.
        /// </summary>
        [Required]
        [StringLength(5)]
        public string ShortName { get; set; }

        // Navigation properties
        [InverseProperty("TY_S_WeekCycle")]
        public virtual ICollection<S_ZoneSchedules> S_ZoneSchedules { get; set; } = new List<S_ZoneSchedules>();
    }
}
