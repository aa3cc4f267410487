using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Stammdaten für Objekten</summary>
public partial class C_Objects
{
    /// <summary>
    /// Object key, referenced by work zones, employees, month schedules and relations.
    /// </summary>
    public int C_ObjectID { get; set; }

    /// <summary>Firma</summary>
    public int C_CompanyID { get; set; }

    /// <summary>Name eindeutig je Firma</summary>
    public string Name { get; set; } = null!;

    /// <summary>Langname</summary>
    public string FullName { get; set; } = null!;

    /// <summary>Mandant für TimeScheduleEntitiesAdmin</summary>
    public short TY_COM_WorkUnitID { get; set; }

    /// <summary>Bundesland</summary>
    public short TY_COM_FederalStateID { get; set; }

    /// <summary>Tätigkeit auf Objektebene voreingestellt</summary>
    public byte? S_CraftTypeID { get; set; }

    /// <summary>Eintrag wird verwendet</summary>
    public bool IsActive { get; set; }

    /// <summary>
    /// Defaults to true on the server. False cannot be inserted through EF.
    /// </summary>
    public bool SummarizeWorkZonesForReport { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    public virtual ICollection<C_Object_Addresses> C_Object_Addresses { get; set; } = new List<C_Object_Addresses>();

    /// <summary>
    /// Allowed craft types for this object, separate from the single default S_CraftTypeID.
    /// </summary>
    public virtual ICollection<C_Objects_CraftTypes> C_Objects_CraftTypes { get; set; } = new List<C_Objects_CraftTypes>();

    public virtual ICollection<C_Objects_SpecialHolidays> C_Objects_SpecialHolidays { get; set; } = new List<C_Objects_SpecialHolidays>();

    public virtual C_Companies C_Company { get; set; } = null!;

    public virtual ICollection<C_WorkZones> C_WorkZones { get; set; } = new List<C_WorkZones>();

    public virtual ICollection<E_Employees> E_Employees { get; set; } = new List<E_Employees>();

    public virtual ICollection<H_C_Objects> H_C_Objects { get; set; } = new List<H_C_Objects>();

    /// <summary>
    /// Optional, because S_CraftTypeID is nullable.
    /// </summary>
    public virtual S_CraftTypes S_CraftType { get; set; }

    public virtual ICollection<S_MonthSchedules> S_MonthSchedules { get; set; } = new List<S_MonthSchedules>();

    public virtual TY_COM_FederalStates TY_COM_FederalState { get; set; } = null!;

    public virtual TY_COM_WorkUnits TY_COM_WorkUnit { get; set; } = null!;

    public virtual ICollection<U_ObjectRelations> U_ObjectRelations { get; set; } = new List<U_ObjectRelations>();
}
