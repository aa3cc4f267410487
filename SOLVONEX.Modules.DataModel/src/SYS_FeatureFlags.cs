/*
 * Maps a named on/off flag keyed by a Guid; Name is required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SOLVONEX.Modules.DataModel;

public partial class SYS_FeatureFlags
{
    [Key]
    public Guid FeatureID { get; set; }

    public bool IsEnabled { get; set; }

    [Required]
    public string Name { get; set; }
}
