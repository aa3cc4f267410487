/*
 * Lookup of deviation types for actual hours: a key that the application assigns, a name, a short
 * name of up to five characters, behavior flags, a sort order and an optional wage type. Day
 * schedules refer to it. The flags are plain columns with no default or logic here.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    /// <summary>
    /// Abweichungsarten der Ist-Stunden in den Tagesprogrammen.
    /// </summary>
    public partial class TY_S_HoursRealDeviations
    {

        [Key]    
        public short TY_S_HoursRealDeviationID { get; set; }

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        [Required]
        [StringLength(5)]
        public string ShortName { get; set; }

        public bool DoNotGrantPublicHolidayIfBeforeOrAfter { get; set; }

        public bool SubstractFromFlatCharge { get; set; }

        public bool ClearHoursTargetDisplay { get; set; }

        public bool DoNotMassApplyForPublicHolidays { get; set; }

        /// <summary>
        /// Short sort key; nothing here enforces that it is unique.
        /// </summary>
        public short SortOrder { get; set; }

        /// <summary>
        /// Nullable, so the wage type link is optional and EF Core applies ClientSetNull to it.
        /// </summary>
        public short? TY_S_WageTypeID { get; set; }

        // Navigation properties
        [ForeignKey("TY_S_WageTypeID")]
        [InverseProperty("TY_S_HoursRealDeviations")]
        public virtual TY_S_WageTypes TY_S_WageType { get; set; }

        [InverseProperty("TY_S_HoursRealDeviation")]
        public virtual ICollection<S_DaySchedules> S_DaySchedules { get; set; } = new List<S_DaySchedules>();
    }
}
