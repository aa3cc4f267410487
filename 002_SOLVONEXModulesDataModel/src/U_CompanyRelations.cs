using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Beziehungen von Benutzern zu Unternehmen</summary>
public partial class U_CompanyRelations
{
    /// <summary>
    /// Links a user to a company with a relation type. No side cascades.
    /// </summary>
    public int C_CompanyID { get; set; }

    public int U_UserID { get; set; }

    public short TY_U_CompanyRelationTypeID { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// Deleting the company, the user or the type fails while tracked rows exist.
    /// </summary>
    public virtual C_Companies C_Company { get; set; } = null!;

    public virtual TY_U_ComanyRelationTypes TY_U_CompanyRelationType { get; set; } = null!;

    public virtual U_Users U_User { get; set; } = null!;
}
