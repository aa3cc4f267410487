using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Bundesländer Deutschlands (VAR_TypeValue)</summary>
public partial class TY_COM_FederalStates
{
    /// <summary>
    /// Hand-assigned key.
    /// </summary>
    public short TY_COM_FederalStateID { get; set; }

    public string Name { get; set; } = null!;

    /// <summary>
    /// Fixed-length char, read back padded with spaces.
    /// </summary>
    public string ShortName { get; set; } = null!;

    public int TY_COM_NationID { get; set; }

    public virtual ICollection<C_Companies> C_Companies { get; set; } = new List<C_Companies>();

    public virtual ICollection<C_Objects> C_Objects { get; set; } = new List<C_Objects>();

    public virtual ICollection<COM_Addresses> COM_Addresses { get; set; } = new List<COM_Addresses>();

    public virtual TY_COM_Nations TY_COM_Nation { get; set; } = null!;

    /// <summary>
    /// Holidays per state. Deleting a state follows EF's required default for them.
    /// </summary>
    public virtual ICollection<TY_COM_SpecialHolidays> TY_COM_SpecialHolidays { get; set; } = new List<TY_COM_SpecialHolidays>();
}
