using System;
using System.Collections.Generic;

#nullable disable

namespace SOLVONEX.Modules.DataModel;

/// <summary>Unternehmen</summary>
public partial class C_Companies
{
    /// <summary>
    /// Company key, referenced by objects, employees, users and history rows.
    /// </summary>
    public int C_CompanyID { get; set; }

    /// <summary>Name des Unternehmens</summary>
    public string Name { get; set; } = null!;

    /// <summary>Langname des Unternehmens</summary>
    public string FullName { get; set; } = null!;

    /// <summary>Bundesland</summary>
    public short TY_COM_FederalStateID { get; set; }

    /// <summary>Record geschlossen?</summary>
    public bool IsActive { get; set; }

    /// <summary>
    /// Defaults to true on the server. An insert with false through EF stores true.
    /// </summary>
    public bool IsInternal { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    public virtual ICollection<C_Company_Addresses> C_Company_Addresses { get; set; } = new List<C_Company_Addresses>();

    public virtual ICollection<C_Objects> C_Objects { get; set; } = new List<C_Objects>();

    /// <summary>
    /// Under nullable disable, this navigation carries no null annotation, unlike in other files.
    /// </summary>
    public virtual TY_COM_FederalStates TY_COM_FederalState { get; set; }

    public virtual ICollection<E_Employees> E_Employees { get; set; } = new List<E_Employees>();

    /// <summary>
    /// History rows written by H_C_Companies_AuditTrigger. They are read only.
    /// </summary>
    public virtual ICollection<H_C_Companies> H_C_Companies { get; set; } = new List<H_C_Companies>();

    public virtual ICollection<U_CompanyRelations> U_CompanyRelations { get; set; } = new List<U_CompanyRelations>();

    public virtual ICollection<U_Users> U_Users { get; set; } = new List<U_Users>();
}
