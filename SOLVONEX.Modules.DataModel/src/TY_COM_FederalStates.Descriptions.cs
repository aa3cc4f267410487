using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Bundesländer Deutschlands (VAR_TypeValue)</summary>
public partial class TY_COM_FederalStates
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>


    /// <summary>
    /// Fixed-length char, read back padded with spaces.
    /// </summary>






    /// <summary>
    /// Holidays per state. Deleting a state follows EF's required default for them.
    /// </summary>
}
