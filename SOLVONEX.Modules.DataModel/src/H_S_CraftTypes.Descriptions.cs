/*
 * Audit row for craft types: audit timestamp, user id and the required FullName.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_S_CraftTypes
{
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;




    public string FullName { get; set; } = null!;


}
