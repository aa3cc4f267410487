/*
 * Maps a version entry with a required Version and Description, optional notes, a creation date
 * and an IsRequired flag. Bug reports point back to it through a nullable SYS_VersionLogID, so a
 * version log row may have no reports.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLVONEX.Modules.DataModel;

public partial class SYS_VersionLog
{
    [Key]
    public int SYS_VersionLogID { get; set; }

    [Required]
    [StringLength(50)]
    public string Version { get; set; }

    [Required]
    [StringLength(200)]
    public string Description { get; set; }

    [StringLength(2000)]
    public string WhatIsNew { get; set; }

    [StringLength(2000)]
    public string WhatIsFixed { get; set; }

    public DateTime H_CreationDate { get; set; }

    public bool IsRequired { get; set; }

    [InverseProperty("SYS_VersionLog")]
    public virtual ICollection<SYS_BugReport> SYS_BugReport { get; set; } = new List<SYS_BugReport>();
}
