#nullable disable

namespace SOLVONEX.Modules.DataModel;

public partial class TY_S_WageTypes_SumTypes
{
    /// <summary>
    /// Half of the link between a wage type and a sum type.
    /// </summary>
    public short TY_S_WageTypeID { get; set; }

    public short TY_S_SumTypeID { get; set; }

    public virtual TY_S_SumTypes TY_S_SumType { get; set; }

    public virtual TY_S_WageTypes TY_S_WageType { get; set; }
}
