using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Beziehung des Users zu Mitarbeitern für das Web</summary>
public partial class U_EmployeeRelations
{
    /// <summary>
    /// Links a user to an employee with a relation type.
    /// </summary>
    public int U_UserID { get; set; }

    public int E_EmployeeID { get; set; }

    public short TY_U_EmployeeRelationTypeID { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// None of the three references cascade on delete.
    /// </summary>
    public virtual E_Employees E_Employee { get; set; } = null!;

    public virtual TY_U_EmployeeRelationTypes TY_U_EmployeeRelationType { get; set; } = null!;

    public virtual U_Users U_User { get; set; } = null!;
}
