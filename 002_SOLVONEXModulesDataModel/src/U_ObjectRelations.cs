using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Beziehungen von Benutzern zu Objekten</summary>
public partial class U_ObjectRelations
{
    /// <summary>
    /// Links a user to an object with a relation type.
    /// </summary>
    public int C_ObjectID { get; set; }

    public int U_UserID { get; set; }

    public short TY_U_ObjectRelationTypeID { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// None of the three references cascade on delete.
    /// </summary>
    public virtual C_Objects C_Object { get; set; } = null!;

    public virtual TY_U_ObjectRelationTypes TY_U_ObjectRelationType { get; set; } = null!;

    public virtual U_Users U_User { get; set; } = null!;
}
