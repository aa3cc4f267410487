using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Beziehung des Users zu Mitarbeitern für das Web</summary>
public partial class U_EmployeeRelations
{
    /// <summary>
    /// Links a user to an employee with a relation type.
    /// </summary>



    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// None of the three references cascade on delete.
    /// </summary>


}
