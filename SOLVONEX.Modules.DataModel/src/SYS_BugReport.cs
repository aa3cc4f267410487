/*
 * Maps a bug report with text, a date, an optional reporter, an attachment and a version log
 * entry. Its state is required through a short foreign key, while priority may be null, and
 * comments attach through the SYS_BugComments collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLVONEX.Modules.DataModel;

public partial class SYS_BugReport
{
    [Key]
    public int SYS_BugReportID { get; set; }

    public int? SYS_VersionLogID { get; set; }

    [StringLength(2000)]
    public string Report { get; set; }

    public DateTime ReportDate { get; set; }

    public int? U_UserID { get; set; }

    public byte[] Attachment { get; set; }

    public short TY_SYS_BugStateID { get; set; }

    public short? TY_SYS_BugPriorityID { get; set; }

    [ForeignKey("SYS_VersionLogID")]
    [InverseProperty("SYS_BugReport")]
    public virtual SYS_VersionLog SYS_VersionLog { get; set; }

    [ForeignKey("TY_SYS_BugPriorityID")]
    [InverseProperty("SYS_BugReport")]
    public virtual TY_SYS_BugPriorities TY_SYS_BugPriority { get; set; }

    [ForeignKey("TY_SYS_BugStateID")]
    [InverseProperty("SYS_BugReport")]
    public virtual TY_SYS_BugStates TY_SYS_BugState { get; set; }

    [ForeignKey("U_UserID")]
    [InverseProperty("SYS_BugReport")]
    public virtual U_Users U_User { get; set; }

    /// <summary>
    /// Starts as an empty list, so comments can be added to a new report before it is saved, with
    /// no null check.
    /// </summary>
    [InverseProperty("SYS_BugReport")]
    public virtual ICollection<SYS_BugComments> SYS_BugComments { get; set; } = new List<SYS_BugComments>();
}
