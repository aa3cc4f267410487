/*
 * Company entity with a required short name and a required long name, plus collections of
 * employees and of H_C_Companies audit rows. Both collections start as empty lists, so callers can
 * add to them without a null check.
 */
using System;
using System.Collections.Generic;

#nullable disable

namespace SOLVONEX.Modules.DataModel;

/// <summary>Unternehmen</summary>
public partial class C_Companies
{

    /// <summary>Name des Unternehmens</summary>
    public string Name { get; set; } = null!;

    /// <summary>Langname des Unternehmens</summary>
    public string FullName { get; set; } = null!;

    /// <summary>Bundesland</summary>

    /// <summary>Record geschlossen?</summary>


    /// <summary>Zuletzt bearbeitet Stempel</summary>




    public virtual ICollection<E_Employees> E_Employees { get; set; } = new List<E_Employees>();

    public virtual ICollection<H_C_Companies> H_C_Companies { get; set; } = new List<H_C_Companies>();


}
