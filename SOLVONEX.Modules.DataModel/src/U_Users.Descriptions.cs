using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Benutzer</summary>
public partial class U_Users
{
    /// <summary>
    /// User key. Writes fire H_U_Users_AuditTrigger.
    /// </summary>





    public string? Title { get; set; }

    /// <summary>
    /// Password and salt are fixed-length binary. Shorter arrays are zero-padded by SQL Server.
    /// </summary>



    /// <summary>Benutzername im Netzwerk</summary>
    public string? ADLoginName { get; set; }

    public string? ADDomain { get; set; }

    /// <summary>login geblockt</summary>

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    public string? ResetPasswordCode { get; set; }

    /// <summary>
    /// Required, with EF's default delete behaviour.
    /// </summary>

    /// <summary>
    /// History rows written by the audit trigger.
    /// </summary>
    public virtual ICollection<H_U_Users> H_U_Users { get; set; } = new List<H_U_Users>();










    /// <summary>
    /// Relations where this user is the child.
    /// </summary>

    /// <summary>
    /// Relations where this user is the parent.
    /// </summary>
}
