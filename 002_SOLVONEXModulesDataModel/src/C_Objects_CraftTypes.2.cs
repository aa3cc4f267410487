using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>korrespondierende Tätigkeitsarten je Objekt</summary>
public partial class C_Objects_CraftTypes
{
    /// <summary>
    /// Join row. Both sides are required, and IsActive defaults to true.
    /// </summary>
    public int C_ObjectID { get; set; }

    public byte S_CraftTypeID { get; set; }

    /// <summary>eintrag verwenden</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// Deleting the object fails while tracked rows still point to it.
    /// </summary>
    public virtual C_Objects C_Object { get; set; } = null!;

    public virtual S_CraftTypes S_CraftType { get; set; } = null!;
}
