using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Staaten der Erde</summary>
public partial class TY_COM_Nations
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>
    public int TY_COM_NationID { get; set; }

    public string Name { get; set; } = null!;

    /// <summary>
    /// All ISO codes are nullable and can be missing.
    /// </summary>
    public int? ISO3Digit { get; set; }

    public string? ISO2Digit { get; set; }

    public string? ISO3Letter { get; set; }

    public virtual ICollection<COM_Addresses> COM_Addresses { get; set; } = new List<COM_Addresses>();

    /// <summary>
    /// Deleting a nation fails while tracked states reference it.
    /// </summary>
    public virtual ICollection<TY_COM_FederalStates> TY_COM_FederalStates { get; set; } = new List<TY_COM_FederalStates>();
}
