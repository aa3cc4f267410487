using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_U_Users
{
    /// <summary>
    /// Time of the audited change to a user.
    /// </summary>
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;

    public string AuditType { get; set; } = null!;

    public int U_UserID { get; set; }

    public int C_CompanyID { get; set; }

    public string LoginName { get; set; } = null!;

    public string LastName { get; set; } = null!;

    public string FirstName { get; set; } = null!;

    public string? Title { get; set; }

    /// <summary>
    /// The history keeps copies of the password and salt bytes. Both are fixed-length binary.
    /// </summary>
    public byte[] Password { get; set; } = null!;

    public byte[] PasswordSalt { get; set; } = null!;

    public short TY_U_UserAccessTypeID { get; set; }

    public string? ADLoginName { get; set; }

    /// <summary>
    /// A snapshot of any reset code at audit time.
    /// </summary>
    public string? ResetPasswordCode { get; set; }

    public bool IsActive { get; set; }

    public DateTime H_Created { get; set; }

    public string? ADDomain { get; set; }
}
