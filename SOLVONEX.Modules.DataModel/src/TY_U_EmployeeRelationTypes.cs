/*
 * Lookup of user-employee relation types with a key that the application assigns and a name. A
 * type that relation rows use cannot be deleted.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Beziehungstypen eines Benutzers zu einem Mitarbeiter</summary>
public partial class TY_U_EmployeeRelationTypes
{
    [Key]
    public short TY_U_EmployeeRelationTypeID { get; set; }

    public string Name { get; set; } = null!;

    public virtual ICollection<U_EmployeeRelations> U_EmployeeRelations { get; set; } = new List<U_EmployeeRelations>();
}
