/*
 * Maps a craft type with names, active, substitution and unproductive flags, and H_ stamps. It is
 * the principal of four relationships, listed by the collections C_Objects, C_Objects_CraftTypes,
 * S_DayAdditionDetails and S_WeekDaySchedules.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SOLVONEX.Modules.DataModel;

public partial class S_CraftTypes
{
    [Key]
    public int S_CraftTypeID { get; set; }

    public string Name { get; set; }

    [StringLength(200)]
    public string ShortName { get; set; }

    public bool IsActive { get; set; }

    public DateTime? H_LastUpdate { get; set; }

    public int? H_LastUpdateTokenID { get; set; }

    public int? H_CreatedTokenID { get; set; }

    public DateTime H_Created { get; set; }

    public bool IsSubstitution { get; set; }

    public bool IsUnproductive { get; set; }

    /// <summary>
    /// Each collection starts as an empty list, so dependents can be added to a new craft type with
    /// no null check; its InverseProperty names the S_CraftType navigation on the dependent type.
    /// </summary>
    [InverseProperty("S_CraftType")]
    public virtual ICollection<C_Objects> C_Objects { get; set; } = new List<C_Objects>();

    [InverseProperty("S_CraftType")]
    public virtual ICollection<C_Objects_CraftTypes> C_Objects_CraftTypes { get; set; } = new List<C_Objects_CraftTypes>();

    [InverseProperty("S_CraftType")]
    public virtual ICollection<S_DayAdditionDetails> S_DayAdditionDetails { get; set; } = new List<S_DayAdditionDetails>();

    [InverseProperty("S_CraftType")]
    public virtual ICollection<S_WeekDaySchedules> S_WeekDaySchedules { get; set; } = new List<S_WeekDaySchedules>();
}
