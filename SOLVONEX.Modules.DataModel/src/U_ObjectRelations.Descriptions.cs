using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Beziehungen von Benutzern zu Objekten</summary>
public partial class U_ObjectRelations
{
    /// <summary>
    /// Links a user to an object with a relation type.
    /// </summary>



    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// None of the three references cascade on delete.
    /// </summary>


}
