using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Benutzer</summary>
public partial class U_Users
{
    /// <summary>
    /// User key. Writes fire H_U_Users_AuditTrigger.
    /// </summary>
    public int U_UserID { get; set; }

    public int C_CompanyID { get; set; }

    public string LoginName { get; set; } = null!;

    public string LastName { get; set; } = null!;

    public string FirstName { get; set; } = null!;

    public string? Title { get; set; }

    /// <summary>
    /// Password and salt are fixed-length binary. Shorter arrays are zero-padded by SQL Server.
    /// </summary>
    public byte[] Password { get; set; } = null!;

    public byte[] PasswordSalt { get; set; } = null!;

    public short TY_U_UserAccessTypeID { get; set; }

    /// <summary>Benutzername im Netzwerk</summary>
    public string? ADLoginName { get; set; }

    public string? ADDomain { get; set; }

    /// <summary>login geblockt</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    public string? ResetPasswordCode { get; set; }

    /// <summary>
    /// Required, with EF's default delete behaviour.
    /// </summary>
    public virtual C_Companies C_Company { get; set; } = null!;

    /// <summary>
    /// History rows written by the audit trigger.
    /// </summary>
    public virtual ICollection<H_U_Users> H_U_Users { get; set; } = new List<H_U_Users>();

    public virtual ICollection<MES_Messages> MES_Messages { get; set; } = new List<MES_Messages>();

    public virtual ICollection<MES_Recipients> MES_Recipients { get; set; } = new List<MES_Recipients>();

    public virtual ICollection<SYS_BugComments> SYS_BugComments { get; set; } = new List<SYS_BugComments>();

    public virtual ICollection<SYS_BugReport> SYS_BugReport { get; set; } = new List<SYS_BugReport>();

    public virtual TY_U_UserAccessTypes TY_U_UserAccessType { get; set; } = null!;

    public virtual ICollection<U_CompanyRelations> U_CompanyRelations { get; set; } = new List<U_CompanyRelations>();

    public virtual ICollection<U_EmployeeRelations> U_EmployeeRelations { get; set; } = new List<U_EmployeeRelations>();

    public virtual ICollection<U_Logins> U_Logins { get; set; } = new List<U_Logins>();

    public virtual ICollection<U_ObjectRelations> U_ObjectRelations { get; set; } = new List<U_ObjectRelations>();

    /// <summary>
    /// Relations where this user is the child.
    /// </summary>
    public virtual ICollection<U_SupervisorRelations> U_SupervisorRelationsChild_User { get; set; } = new List<U_SupervisorRelations>();

    /// <summary>
    /// Relations where this user is the parent.
    /// </summary>
    public virtual ICollection<U_SupervisorRelations> U_SupervisorRelationsParent_User { get; set; } = new List<U_SupervisorRelations>();
}
