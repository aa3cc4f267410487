using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>interne Nachrichten</summary>
public partial class MES_Messages
{
    /// <summary>
    /// Message key. Recipients refer to it either as the received message or as the answer.
    /// </summary>

    /// <summary>Mitarbeiter aus dem die Nachricht stammt</summary>

    /// <summary>Betreff der Nachricht</summary>
    public string Subject { get; set; } = null!;

    /// <summary>Nachrichtentext</summary>
    public string Text { get; set; } = null!;

    /// <summary>ist eine Nachricht oder nur Entwurf</summary>
    public bool IsSend { get; set; }

    /// <summary>Markierung gelöschter Nachrichten</summary>

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Recipients of this message (FK_MES_Recipients_MES_Messages).
    /// </summary>

    /// <summary>
    /// Recipient rows that name this message as their answer (FK_MES_Recipients_MES_Messages1).
    /// </summary>

    /// <summary>
    /// Deleting the sender user follows EF's required-relationship default.
    /// </summary>
}
