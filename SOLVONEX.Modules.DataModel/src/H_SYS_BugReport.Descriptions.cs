/*
 * Audit row for bug reports: the audit timestamp and user id next to the report's title,
 * description, entry date, screenshot bytes, target version id, comment, active flag, creation
 * stamp, vote points and bug number.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_SYS_BugReport
{
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;




    public string Title { get; set; } = null!;

    public string Description { get; set; } = null!;

    public DateTime EntryDate { get; set; }

    public byte[]? TimeScheduleScreenshot { get; set; }


    public int? SYS_VersionLogID_Target { get; set; }


    public string? Comment { get; set; }

    public bool IsActive { get; set; }

    public DateTime H_Created { get; set; }

    public int? VotePoints { get; set; }


    public string? BugNumber { get; set; }
}
