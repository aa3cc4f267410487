/*
 * Maps a dated mail log entry with a required type of up to 50 characters and required text data.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLVONEX.Modules.DataModel;

public partial class SYS_MailLogs
{
    [Key]
    public int SYS_MailLogID { get; set; }

    public DateTime LogDate { get; set; }

    [Required]
    [StringLength(50)]
    public string LogType { get; set; }

    [Required]
    public string LogData { get; set; }
}
