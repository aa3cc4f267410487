using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_C_Objects
{
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;

    public string AuditType { get; set; } = null!;

    public int C_ObjectID { get; set; }

    public int C_CompanyID { get; set; }

    public string Name { get; set; } = null!;

    public string FullName { get; set; } = null!;

    public short TY_COM_WorkUnitID { get; set; }

    public short TY_COM_FederalStateID { get; set; }

    public byte? S_CraftTypeID { get; set; }

    public bool IsActive { get; set; }

    public DateTime H_Created { get; set; }

    /// <summary>
    /// Points at the live object. The snapshot columns keep the values at audit time.
    /// </summary>
    public virtual C_Objects C_Object { get; set; } = null!;
}
