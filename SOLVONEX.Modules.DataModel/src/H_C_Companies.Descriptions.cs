/*
 * Audit row for companies: the audit timestamp and user id next to the company's Name and
 * FullName, with a navigation back to the C_Companies row.
 */
using System;

#nullable disable

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_C_Companies
{
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;



    public string Name { get; set; } = null!;

    public string FullName { get; set; } = null!;



    /// <summary>Firma</summary>
    public virtual C_Companies C_Company { get; set; }
}
