using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Beziehungen von Vorgesetten zu Unterstellen im System</summary>
public partial class U_SupervisorRelations
{
    /// <summary>
    /// Parent and child are both users, linked through two separate foreign keys.
    /// </summary>
    public int Parent_U_UserID { get; set; }


    public int Child_U_UserID { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Deleting either user fails while tracked relations exist.
    /// </summary>


}
