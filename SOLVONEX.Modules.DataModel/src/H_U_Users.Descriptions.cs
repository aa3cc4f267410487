/*
 * Audit row for users: audit timestamp and user id with title, AD login name, AD domain and reset
 * password code.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_U_Users
{
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;







    public string? Title { get; set; }




    public string? ADLoginName { get; set; }

    public string? ResetPasswordCode { get; set; }



    public string? ADDomain { get; set; }
}
