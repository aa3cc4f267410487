/*
 * Supervisor type lookup with a key that the application assigns and a name. A type used by
 * supervisor links cannot be deleted.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Arten der Vorgesetztenbeziehung</summary>
public partial class TY_U_SupervisorTypes
{
    [Key]
    public short TY_U_SupervisorTypeID { get; set; }

    public string Name { get; set; } = null!;

    public virtual ICollection<U_SupervisorRelations> U_SupervisorRelations { get; set; } = new List<U_SupervisorRelations>();
}
