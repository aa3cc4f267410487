/*
 * Audit row for work zones: audit timestamp and user id next to the zone's ExcelSheetToken,
 * Comment and SortOrder.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_C_WorkZones
{
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;





    public char ExcelSheetToken { get; set; }

    public string? Comment { get; set; }

    public int SortOrder { get; set; }



}
