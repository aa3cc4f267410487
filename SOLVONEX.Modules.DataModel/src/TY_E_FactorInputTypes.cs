/*
 * Input pattern lookup for factor types: a key that the application assigns, a name, an optional
 * Mask, a required MaskText, and the factor types that use it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Eingabemuster für Einflussfaktoren auf Bildschirmmasken je Mitarbeiter</summary>
public partial class TY_E_FactorInputTypes
{
    [Key]
    public short TY_E_FactorInputTypeID { get; set; }

    public string Name { get; set; } = null!;

    public string? Mask { get; set; }

    public string MaskText { get; set; } = null!;

    public virtual ICollection<TY_E_FactorTypes> TY_E_FactorTypes { get; set; } = new List<TY_E_FactorTypes>();
}
