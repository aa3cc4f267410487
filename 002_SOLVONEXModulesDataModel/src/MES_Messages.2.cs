using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>interne Nachrichten</summary>
public partial class MES_Messages
{
    /// <summary>
    /// Message key. Recipients refer to it either as the received message or as the answer.
    /// </summary>
    public int MES_MessageID { get; set; }

    /// <summary>Mitarbeiter aus dem die Nachricht stammt</summary>
    public int U_UserID_Sender { get; set; }

    /// <summary>Betreff der Nachricht</summary>
    public string Subject { get; set; } = null!;

    /// <summary>Nachrichtentext</summary>
    public string Text { get; set; } = null!;

    /// <summary>ist eine Nachricht oder nur Entwurf</summary>
    public bool IsSend { get; set; }

    /// <summary>Markierung gelöschter Nachrichten</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// Recipients of this message (FK_MES_Recipients_MES_Messages).
    /// </summary>
    public virtual ICollection<MES_Recipients> MES_RecipientsMES_Message { get; set; } = new List<MES_Recipients>();

    /// <summary>
    /// Recipient rows that name this message as their answer (FK_MES_Recipients_MES_Messages1).
    /// </summary>
    public virtual ICollection<MES_Recipients> MES_RecipientsMES_MessageID_AnswerNavigation { get; set; } = new List<MES_Recipients>();

    /// <summary>
    /// Deleting the sender user follows EF's required-relationship default.
    /// </summary>
    public virtual U_Users U_UserID_SenderNavigation { get; set; } = null!;
}
