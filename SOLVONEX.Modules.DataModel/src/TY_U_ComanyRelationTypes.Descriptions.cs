using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Beziehungstypen eines Benutzers zu einem Unternehmen</summary>
public partial class TY_U_ComanyRelationTypes
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>


    /// <summary>
    /// Deleting a type fails while tracked relations use it.
    /// </summary>
}
