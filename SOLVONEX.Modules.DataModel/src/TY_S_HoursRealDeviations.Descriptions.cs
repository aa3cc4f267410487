using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Abnormitätskennung</summary>
public partial class TY_S_HoursRealDeviations
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>


    /// <summary>vorgegebenes Lohnergebnis</summary>


}
