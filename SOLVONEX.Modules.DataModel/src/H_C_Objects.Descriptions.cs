/*
 * Audit row for objects: audit timestamp, user id and FullName, with a navigation to its C_Objects
 * row.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_C_Objects
{
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;





    public string FullName { get; set; } = null!;






    public virtual C_Objects C_Object { get; set; } = null!;
}
