/*
 * Sum type lookup: a key that the application assigns, a name, a display name, a description and
 * four flags. Sum corrections and wage/sum link rows refer to it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    /// <summary>
    /// Summenarten
    /// </summary>
    public partial class TY_S_SumTypes
    {

        [Key]
        public short TY_S_SumTypeID { get; set; }

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        [Required]
        [StringLength(50)]
        public string DisplayName { get; set; }

        /// <summary>
        /// Capped at 200 characters, while Name and DisplayName are capped at 50.
        /// </summary>
        [Required]
        [StringLength(200)]
        public string Description { get; set; }

        public bool DoNotCountForJumpers { get; set; }

        /// <summary>
        /// A flag with the same name also sits on each wage/sum link row, so the type level and the
        /// link level can be set apart.
        /// </summary>
        public bool DependsOnTaxType { get; set; }

        public bool IsAdditionalSum { get; set; }

        public bool IsNightSum { get; set; }

        // Navigation properties

        [InverseProperty("TY_S_SumType")]
        public virtual ICollection<S_ZoneScheduleSumCorrections> S_ZoneScheduleSumCorrections { get; set; } = new List<S_ZoneScheduleSumCorrections>();
        [InverseProperty("TY_S_SumType")]
        public virtual ICollection<TY_S_WageTypes_SumTypes> TY_S_WageTypes_SumTypes { get; set; } = new List<TY_S_WageTypes_SumTypes>();
    }
}
