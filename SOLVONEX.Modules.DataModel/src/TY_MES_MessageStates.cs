/*
 * Lookup of message recipient states with a key that the application assigns and a name. Deleting
 * a state does not cascade to recipient rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Nachrichtenempfängerstatus</summary>
public partial class TY_MES_MessageStates
{
    [Key]
    public short TY_MES_MessageStateID { get; set; }

    public string Name { get; set; } = null!;

    public virtual ICollection<MES_Recipients> MES_Recipients { get; set; } = new List<MES_Recipients>();
}
