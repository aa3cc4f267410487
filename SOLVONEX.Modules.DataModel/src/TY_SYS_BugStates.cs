/*
 * Bug state lookup with a key that the application assigns, a name and a description.
 * SYS_BugReport defaults its state id to 1, so a state with id 1 must exist for reports inserted
 * without a state.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel
{
    public partial class TY_SYS_BugStates
    {  
        [Key]    
        public short TY_SYS_BugStateID { get; set; }

        [Required]
        [StringLength(50)]
        public string Name { get; set; }

        [Required]
        [StringLength(200)]
        public string Description { get; set; }

        // Navigation properties

        [InverseProperty("TY_SYS_BugState")]
        public virtual ICollection<SYS_BugReport> SYS_BugReport { get; set; } = new List<SYS_BugReport>();
    }
}
