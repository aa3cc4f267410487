/*
 * Maps a key/value setting pair keyed by a Guid; both key and value text are required.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLVONEX.Modules.DataModel;

public partial class SYS_Settings
{
    [Key]
    public Guid SYS_SettingID { get; set; }

    [Required]
    public string SettingKey { get; set; }

    [Required]
    public string SettingValue { get; set; }
}
