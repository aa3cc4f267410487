/*
 * Bug priority lookup with a key that the application assigns and a required name. Bug reports
 * link to it without an explicit delete behavior.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    public partial class TY_SYS_BugPriorities
    {

        [Key]
        public short TY_SYS_BugPriorityID { get; set; }

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        /// <summary>
        /// Capped at 200 characters. EF Core does not check this length on save; the database does.
        /// </summary>
        [Required]
        [StringLength(200)]
        public string Description { get; set; }

        // Navigation properties

        [InverseProperty("TY_SYS_BugPriority")]
        public virtual ICollection<SYS_BugReport> SYS_BugReport { get; set; } = new List<SYS_BugReport>();
    }
}
