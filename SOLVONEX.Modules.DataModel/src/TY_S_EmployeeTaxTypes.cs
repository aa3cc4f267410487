/*
 * Tax type lookup with a key that the application assigns, a name, a short name and a one-letter
 * type; employees and zone schedules refer to it. Employees default to tax type id 1 in the
 * database, so that row must exist.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    /// <summary>
    /// Steuerklassen
    /// </summary>
    public partial class TY_S_EmployeeTaxTypes
    {
        [Key]
        public short TY_S_EmployeeTaxTypeID { get; set; }

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        [Required]
        [StringLength(10)]
        public string ShortName { get; set; }

        /// <summary>
        /// Stored in a one-character fixed column.
        /// </summary>
        [Required]
        [StringLength(1)]
        public string TaxType { get; set; }

        // Navigation properties
        [InverseProperty("TY_S_EmployeeTaxType")]
        public virtual ICollection<E_Employees> E_Employees { get; set; } = new List<E_Employees>();
        [InverseProperty("TY_S_EmployeeTaxType")]
        public virtual ICollection<S_ZoneSchedules> S_ZoneSchedules { get; set; } = new List<S_ZoneSchedules>();
    }
}
