using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Beziehungstypen eines Benutzers zu einem Unternehmen</summary>
public partial class TY_U_ComanyRelationTypes
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>
    public short TY_U_CompanyRelationTypeID { get; set; }

    public string Name { get; set; } = null!;

    /// <summary>
    /// Deleting a type fails while tracked relations use it.
    /// </summary>
    public virtual ICollection<U_CompanyRelations> U_CompanyRelations { get; set; } = new List<U_CompanyRelations>();
}
