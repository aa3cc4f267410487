using System;
using System.Collections.Generic;

#nullable disable

namespace SOLVONEX.Modules.DataModel;

public partial class TY_S_SumTypes
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>


    public string SumPrefix { get; set; }

    /// <summary>
    /// Marks sums that count as negative.
    /// </summary>
    public bool MinusValue { get; set; }

    public DateTime ValueFrom { get; set; }

    /// <summary>
    /// Null means open-ended validity.
    /// </summary>
    public DateTime? ValueTill { get; set; }


}
