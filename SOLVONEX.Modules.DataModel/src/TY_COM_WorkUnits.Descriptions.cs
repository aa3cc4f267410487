using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Mandanten</summary>
public partial class TY_COM_WorkUnits
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>

    /// <summary>
    /// Fixed-length char, padded on read.
    /// </summary>

    public string H_Application { get; set; } = null!;



}
