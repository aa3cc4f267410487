/*
 * Maps a message with an optional sender and attachment. It is the principal side of two
 * relationships with MES_Recipients: one for the recipients of this message, one for recipient
 * rows that name it as their answer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLVONEX.Modules.DataModel;

public partial class MES_Messages
{
    [Key]
    public int MES_MessageID { get; set; }

    public string Header { get; set; }

    public string Message { get; set; }

    public bool IsImportant { get; set; }

    public byte[] Attachment { get; set; }

    public bool IsActive { get; set; }

    public int? U_UserID_Sender { get; set; }

    public DateTime H_Created { get; set; }

    [ForeignKey("U_UserID_Sender")]
    [InverseProperty("MES_Messages")]
    public virtual U_Users U_UserID_SenderNavigation { get; set; }

    [InverseProperty("MES_Message")]
    public virtual ICollection<MES_Recipients> MES_RecipientsMES_Message { get; set; } = new List<MES_Recipients>();

    /// <summary>
    /// InverseProperty on both collections pairs each with its own navigation on MES_Recipients,
    /// since convention alone cannot match two relationships between the same two types.
    /// </summary>
    [InverseProperty("MES_MessageID_AnswerNavigation")]
    public virtual ICollection<MES_Recipients> MES_RecipientsMES_MessageID_AnswerNavigation { get; set; } = new List<MES_Recipients>();
}
