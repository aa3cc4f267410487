using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Unternehmen, Objekte, Benutzer die Nachrichten erhalten</summary>
public partial class MES_Recipients
{
    /// <summary>
    /// One row per message and user, holding the state and read time.
    /// </summary>
    public int MES_RecipientID { get; set; }

    /// <summary>Die Nachricht, die diesen Empfänger betrifft</summary>
    public int MES_MessageID { get; set; }

    /// <summary>Nachrichtenempfängerstatus</summary>
    public short TY_MES_MessageStateID { get; set; }

    /// <summary>Nachrichteninhalt gelesen</summary>
    public DateTime? ReadTimeStamp { get; set; }

    /// <summary>Benutzer in TimeSchedule</summary>
    public int U_UserID { get; set; }

    /// <summary>Zugehörige Antwort auf eine Nachricht, wenn ein Benutzer eine Nachricht erhalten hat und darauf antwortet</summary>
    public int? MES_MessageID_Answer { get; set; }

    /// <summary>Markierung gelöschter Daten</summary>
    public bool IsActive { get; set; }

    public virtual MES_Messages MES_Message { get; set; } = null!;

    /// <summary>
    /// Optional. Deleting the answer nulls MES_MessageID_Answer on tracked rows.
    /// </summary>
    public virtual MES_Messages? MES_MessageID_AnswerNavigation { get; set; }

    /// <summary>
    /// Deleting the message state fails while tracked recipients use it.
    /// </summary>
    public virtual TY_MES_MessageStates TY_MES_MessageState { get; set; } = null!;

    public virtual U_Users U_User { get; set; } = null!;
}
