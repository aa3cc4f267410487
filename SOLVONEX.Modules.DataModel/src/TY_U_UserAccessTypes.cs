/*
 * Access type lookup with a key that the application assigns and a name. Every user needs one, so
 * a type in use cannot be deleted.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Berechtigungstypen von Benutzern im System</summary>
public partial class TY_U_UserAccessTypes
{
    [Key]
    public short TY_U_UserAccessTypeID { get; set; }

    public string Name { get; set; } = null!;

    public virtual ICollection<U_Users> U_Users { get; set; } = new List<U_Users>();
}
