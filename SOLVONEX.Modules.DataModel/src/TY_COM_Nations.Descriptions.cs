using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Staaten der Erde</summary>
public partial class TY_COM_Nations
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>


    /// <summary>
    /// All ISO codes are nullable and can be missing.
    /// </summary>
    public int? ISO3Digit { get; set; }

    public string? ISO2Digit { get; set; }

    public string? ISO3Letter { get; set; }


    /// <summary>
    /// Deleting a nation fails while tracked states reference it.
    /// </summary>
}
