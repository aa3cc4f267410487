/*
 * Maps a log entry whose required Metadata is stored in an xml column, with Category and Priority
 * capped at 9 and 6 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLVONEX.Modules.DataModel;

public partial class SYS_Logs
{
    [Key]
    public int SYS_LogID { get; set; }

    public DateTime H_Created { get; set; }

    [Required]
    [Column(TypeName = "xml")]
    public string Metadata { get; set; }

    [Required]
    public string Message { get; set; }

    [Required]
    [StringLength(9)]
    public string Category { get; set; }

    [Required]
    [StringLength(6)]
    public string Priority { get; set; }
}
