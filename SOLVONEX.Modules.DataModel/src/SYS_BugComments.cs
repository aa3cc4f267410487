/*
 * Maps a comment on a bug report with an optional author and attachment. SYS_BugReportID is a
 * non-nullable int, so each comment must reference an existing SYS_BugReport row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLVONEX.Modules.DataModel;

public partial class SYS_BugComments
{
    [Key]
    public int SYS_BugCommentID { get; set; }

    public int SYS_BugReportID { get; set; }

    public int? U_UserID { get; set; }

    [StringLength(2000)]
    public string Comment { get; set; }

    public byte[] Attachment { get; set; }

    public DateTime CommentDate { get; set; }

    [ForeignKey("SYS_BugReportID")]
    [InverseProperty("SYS_BugComments")]
    public virtual SYS_BugReport SYS_BugReport { get; set; }

    [ForeignKey("U_UserID")]
    [InverseProperty("SYS_BugComments")]
    public virtual U_Users U_User { get; set; }
}
