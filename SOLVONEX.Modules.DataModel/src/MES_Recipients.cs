/*
 * Maps one user's entry for one message, with a state, an active flag and an optional answer
 * message. The composite key allows each user at most once per message, so a second row for
 * message 4 and user 9 is rejected.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Microsoft.EntityFrameworkCore;

namespace SOLVONEX.Modules.DataModel;

[PrimaryKey("MES_MessageID", "U_UserID")]
public partial class MES_Recipients
{
    [Key]
    public int MES_MessageID { get; set; }

    [Key]
    public int U_UserID { get; set; }

    public short TY_MES_MessageStateID { get; set; }

    /// <summary>
    /// Nullable, so an entry without an answer keeps it null; when set, it must reference an
    /// existing MES_Messages row.
    /// </summary>
    public int? MES_MessageID_Answer { get; set; }

    public bool IsActive { get; set; }

    public DateTime? H_LastUpdate { get; set; }

    [ForeignKey("MES_MessageID")]
    [InverseProperty("MES_RecipientsMES_Message")]
    public virtual MES_Messages MES_Message { get; set; }

    [ForeignKey("MES_MessageID_Answer")]
    [InverseProperty("MES_RecipientsMES_MessageID_AnswerNavigation")]
    public virtual MES_Messages MES_MessageID_AnswerNavigation { get; set; }

    [ForeignKey("TY_MES_MessageStateID")]
    [InverseProperty("MES_Recipients")]
    public virtual TY_MES_MessageStates TY_MES_MessageState { get; set; }

    [ForeignKey("U_UserID")]
    [InverseProperty("MES_Recipients")]
    public virtual U_Users U_User { get; set; }
}
