using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Steuerklasse oder Pauschalbesteuerung</summary>
public partial class TY_S_EmployeeTaxTypes
{
    /// <summary>
    /// Hand-assigned key. Row 1 must exist as the employee default.
    /// </summary>


    /// <summary>
    /// Fixed-length char, padded on read.
    /// </summary>


}
