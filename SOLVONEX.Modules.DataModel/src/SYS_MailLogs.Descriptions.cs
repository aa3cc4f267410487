/*
 * Log row for a sent mail: calling component, server, server user name, sender, recipients, CC,
 * BCC, subject and body. All nine are declared as non-nullable strings.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Logtabelle über versendete Mails</summary>
public partial class SYS_MailLogs
{


    public string CallingComponent { get; set; } = null!;

    public string MailServer { get; set; } = null!;

    public string MailServerUserName { get; set; } = null!;

    public string From { get; set; } = null!;

    public string Recipients { get; set; } = null!;

    public string CC { get; set; } = null!;

    public string BCC { get; set; } = null!;

    public string MailSubject { get; set; } = null!;

    public string MailBody { get; set; } = null!;
}
