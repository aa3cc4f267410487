using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Verknüpfung von Bugs</summary>
public partial class SYS_BugComments
{
    /// <summary>
    /// Comment key. Several comments may belong to one bug report.
    /// </summary>
    public int SYS_BugCommentsID { get; set; }

    /// <summary>Bug</summary>
    public int SYS_BugReportID { get; set; }

    public int U_UserID { get; set; }

    public string Comment { get; set; } = null!;

    /// <summary>
    /// Server sysdatetime() when no value is sent.
    /// </summary>
    public DateTime CommentDate { get; set; }

    /// <summary>
    /// Deleting a bug report fails while tracked comments remain.
    /// </summary>
    public virtual SYS_BugReport SYS_BugReport { get; set; } = null!;

    public virtual U_Users U_User { get; set; } = null!;
}
