/*
 * Lookup of user-object relation types. Its key is part of the key of the relation rows, so a type
 * in use cannot be deleted.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Beziehungstypen eines Benutzers zu einem Objekt</summary>
public partial class TY_U_ObjectRelationTypes
{
    [Key]
    public short TY_U_ObjectRelationTypeID { get; set; }

    public string Name { get; set; } = null!;

    public virtual ICollection<U_ObjectRelations> U_ObjectRelations { get; set; } = new List<U_ObjectRelations>();
}
