#nullable disable

namespace SOLVONEX.Modules.DataModel;

public partial class TY_S_WageTypes_SumTypes
{
    /// <summary>
    /// Half of the link between a wage type and a sum type.
    /// </summary>



}
