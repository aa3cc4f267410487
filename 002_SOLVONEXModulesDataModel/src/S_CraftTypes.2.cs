using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Tätigkeitsarten</summary>
public partial class S_CraftTypes
{
    /// <summary>
    /// A byte key, so at most 256 craft types.
    /// </summary>
    public byte S_CraftTypeID { get; set; }

    public string Name { get; set; } = null!;

    public string FullName { get; set; } = null!;

    /// <summary>Eintrag wird verwendet</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    public virtual ICollection<C_Objects> C_Objects { get; set; } = new List<C_Objects>();

    public virtual ICollection<C_Objects_CraftTypes> C_Objects_CraftTypes { get; set; } = new List<C_Objects_CraftTypes>();

    /// <summary>
    /// History rows written by H_S_CraftTypes_AuditTrigger.
    /// </summary>
    public virtual ICollection<H_S_CraftTypes> H_S_CraftTypes { get; set; } = new List<H_S_CraftTypes>();

    /// <summary>
    /// Optional links. S_CraftTypeID is nullable on these rows.
    /// </summary>
    public virtual ICollection<S_DayAdditionDetails> S_DayAdditionDetails { get; set; } = new List<S_DayAdditionDetails>();

    public virtual ICollection<S_WeekDaySchedules> S_WeekDaySchedules { get; set; } = new List<S_WeekDaySchedules>();
}
