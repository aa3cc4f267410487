using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Stammdaten für Mitarbeiter</summary>
public partial class E_Employees
{
    /// <summary>
    /// Employee key. Writes fire three triggers: cascade, audit and new-employee report.
    /// </summary>
    public int E_EmployeeID { get; set; }

    /// <summary>Objekt</summary>
    public int C_ObjectID { get; set; }

    /// <summary>Nachname</summary>
    public string LastName { get; set; } = null!;

    /// <summary>Vorname</summary>
    public string FirstName { get; set; } = null!;

    /// <summary>Titel</summary>
    public string? Title { get; set; }

    /// <summary>Geschlecht</summary>
    public byte TY_E_GenderID { get; set; }

    /// <summary>Kommunikations-Adresse des Mitarbeiters</summary>
    public int? COM_AddressID { get; set; }

    /// <summary>Land</summary>
    public int? TY_COM_NationID { get; set; }

    /// <summary>Mandant für TimeScheduleEntitiesAdmin</summary>
    public short TY_COM_WorkUnitID { get; set; }

    /// <summary>Arbeitsgebiet</summary>
    public string? WorkingDistrict { get; set; }

    /// <summary>Login-Name im Netzwerk</summary>
    public string? ADEmployeeUserName { get; set; }

    /// <summary>Sozialversicherungsnummer</summary>
    public string? SocialSecurityNumber { get; set; }

    /// <summary>Personalnummer</summary>
    public string? PersonnelCode { get; set; }

    /// <summary>Eintrittsdatum</summary>
    public DateTime? EntryDate { get; set; }

    /// <summary>Lohnsteuerklasse</summary>
    public short? TY_S_EmployeeTaxTypeID { get; set; }

    /// <summary>Kinderfreibeträge</summary>
    public short? ChildCount { get; set; }

    /// <summary>Mehrfachbeschäftigung</summary>
    public bool MultiEmployment { get; set; }

    /// <summary>Her Memorandum für Dialog</summary>
    public string? AddInformation { get; set; }

    /// <summary>Eintrag wird verwendet</summary>
    public bool IsActive { get; set; }

    /// <summary>Vom Auftraggeber angenommen</summary>
    public bool IsApproved { get; set; }

    /// <summary>Abmeldedatum</summary>
    public DateTime? DischargeDate { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>
    public DateTime H_Created { get; set; }

    /// <summary>
    /// Required relationship with no OnDelete, so EF's required default applies.
    /// </summary>
    public virtual C_Objects C_Object { get; set; } = null!;

    public virtual ICollection<E_EmployeeFactors> E_EmployeeFactors { get; set; } = new List<E_EmployeeFactors>();

    public virtual ICollection<E_EmployeeFiles> E_EmployeeFiles { get; set; } = new List<E_EmployeeFiles>();

    public virtual ICollection<E_EmployeeLeaveEntitlements> E_EmployeeLeaveEntitlements { get; set; } = new List<E_EmployeeLeaveEntitlements>();

    public virtual ICollection<E_EmployeeMonthlyBills> E_EmployeeMonthlyBills { get; set; } = new List<E_EmployeeMonthlyBills>();

    /// <summary>
    /// History rows written by H_E_Employees_AuditTrigger.
    /// </summary>
    public virtual ICollection<H_E_Employees> H_E_Employees { get; set; } = new List<H_E_Employees>();

    /// <summary>
    /// Zone schedules keep E_EmployeeID nullable, so a schedule can exist without an employee.
    /// </summary>
    public virtual ICollection<S_ZoneSchedules> S_ZoneSchedules { get; set; } = new List<S_ZoneSchedules>();

    public virtual TY_COM_WorkUnits TY_COM_WorkUnit { get; set; } = null!;

    /// <summary>
    /// Optional, because TY_S_EmployeeTaxTypeID is nullable.
    /// </summary>
    public virtual TY_S_EmployeeTaxTypes TY_S_EmployeeTaxType { get; set; }

    public virtual ICollection<U_EmployeeRelations> U_EmployeeRelations { get; set; } = new List<U_EmployeeRelations>();
}
