/*
 * Craft type entity with a required FullName and a collection of H_S_CraftTypes audit rows that
 * starts empty.
 */
using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Tätigkeitsarten</summary>
public partial class S_CraftTypes
{


    public string FullName { get; set; } = null!;

    /// <summary>Eintrag wird verwendet</summary>

    /// <summary>Zuletzt bearbeitet Stempel</summary>



    public virtual ICollection<H_S_CraftTypes> H_S_CraftTypes { get; set; } = new List<H_S_CraftTypes>();


}
