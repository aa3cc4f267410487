using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Beziehungen von Benutzern zu Unternehmen</summary>
public partial class U_CompanyRelations
{
    /// <summary>
    /// Links a user to a company with a relation type. No side cascades.
    /// </summary>



    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Deleting the company, the user or the type fails while tracked rows exist.
    /// </summary>


}
