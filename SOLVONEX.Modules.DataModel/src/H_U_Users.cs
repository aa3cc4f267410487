/*
 * Maps a table keyed by a long AuditID. Each row carries a one-character AuditType, an AuditDate
 * and nullable user columns such as U_UserID, names, login name, password bytes, login state and
 * company. No foreign-key or navigation attributes appear, so this class links its rows to no
 * other entity.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

public partial class H_U_Users
{
    [Key]
    public long AuditID { get; set; }

    /// <summary>
    /// [Unicode(false)] with StringLength(1) maps AuditType to a single non-Unicode character, and
    /// [Required] rejects null.
    /// </summary>
    [Required]
    [StringLength(1)]
    [Unicode(false)]
    public string AuditType { get; set; }

    public DateTime AuditDate { get; set; }

    public int? U_UserID { get; set; }

    [StringLength(200)]
    public string LastName { get; set; }

    [StringLength(200)]
    public string FirstName { get; set; }

    [StringLength(50)]
    public string LoginName { get; set; }

    public string EmailAddress { get; set; }

    /// <summary>
    /// Binary column capped at 20 bytes by MaxLength; PasswordSalt below has the same cap.
    /// </summary>
    [MaxLength(20)]
    public byte[] Password { get; set; }

    [MaxLength(20)]
    public byte[] PasswordSalt { get; set; }

    public int? LoginAttempts { get; set; }

    public DateTime? LastLogin { get; set; }

    public short? TY_U_UserAccessTypeID { get; set; }

    [StringLength(10)]
    public string Token { get; set; }

    public bool? IsActive { get; set; }

    public int? C_CompanyID { get; set; }

    public DateTime? H_Created { get; set; }

    public int? H_CreatedTokenID { get; set; }

    public DateTime? H_LastUpdate { get; set; }

    public int? H_LastUpdateTokenID { get; set; }

    public string Metadata { get; set; }
}
