using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Mandanten</summary>
public partial class TY_COM_WorkUnits
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>
    public short TY_COM_WorkUnitID { get; set; }

    /// <summary>
    /// Fixed-length char, padded on read.
    /// </summary>
    public string Name { get; set; } = null!;

    public string H_Application { get; set; } = null!;

    public virtual ICollection<C_Objects> C_Objects { get; set; } = new List<C_Objects>();

    public virtual ICollection<C_WorkZones> C_WorkZones { get; set; } = new List<C_WorkZones>();

    public virtual ICollection<E_Employees> E_Employees { get; set; } = new List<E_Employees>();
}
