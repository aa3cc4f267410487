using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Beziehungen von Vorgesetten zu Unterstellen im System</summary>
public partial class U_SupervisorRelations
{
    /// <summary>
    /// Parent and child are both users, linked through two separate foreign keys.
    /// </summary>
    public int Parent_U_UserID { get; set; }

    public short TY_U_SupervisorTypeID { get; set; }

    public int Child_U_UserID { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// Deleting either user fails while tracked relations exist.
    /// </summary>
    public virtual U_Users Child_User { get; set; } = null!;

    public virtual U_Users Parent_User { get; set; } = null!;

    public virtual TY_U_SupervisorTypes TY_U_SupervisorType { get; set; } = null!;
}
