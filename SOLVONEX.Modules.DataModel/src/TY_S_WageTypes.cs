/*
 * Wage type lookup with a key that the application assigns, a name and a display name. Deviation
 * types point to it optionally, and wage/sum link rows tie it to sum types.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SOLVONEX.Modules.DataModel;

/// <summary>online Abbildung von Antragsdokumenten (WUP Änderungsantrag)</summary>
public partial class TY_S_WageTypes
{
    [Key]
    public short TY_S_WageTypeID { get; set; }

    public string Name { get; set; } = null!;

    public string DisplayName { get; set; } = null!;

    public virtual ICollection<TY_S_HoursRealDeviations> TY_S_HoursRealDeviations { get; set; } = new List<TY_S_HoursRealDeviations>();

    public virtual ICollection<TY_S_WageTypes_SumTypes> TY_S_WageTypes_SumTypes { get; set; } = new List<TY_S_WageTypes_SumTypes>();
}
