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

    /// <summary>Nachrichtenempfängerstatus</summary>

    /// <summary>Nachrichteninhalt gelesen</summary>
    public DateTime? ReadTimeStamp { get; set; }

    /// <summary>Benutzer in TimeSchedule</summary>

    /// <summary>Zugehörige Antwort auf eine Nachricht, wenn ein Benutzer eine Nachricht erhalten hat und darauf antwortet</summary>

    /// <summary>Markierung gelöschter Daten</summary>


    /// <summary>
    /// Optional. Deleting the answer nulls MES_MessageID_Answer on tracked rows.
    /// </summary>

    /// <summary>
    /// Deleting the message state fails while tracked recipients use it.
    /// </summary>

}
