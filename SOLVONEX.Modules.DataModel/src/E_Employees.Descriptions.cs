using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Stammdaten für Mitarbeiter</summary>
public partial class E_Employees
{
    /// <summary>
    /// Employee key. Writes fire three triggers: cascade, audit and new-employee report.
    /// </summary>

    /// <summary>Objekt</summary>

    /// <summary>Nachname</summary>

    /// <summary>Vorname</summary>

    /// <summary>Titel</summary>
    public string? Title { get; set; }

    /// <summary>Geschlecht</summary>
    public byte TY_E_GenderID { get; set; }

    /// <summary>Kommunikations-Adresse des Mitarbeiters</summary>
    public int? COM_AddressID { get; set; }

    /// <summary>Land</summary>
    public int? TY_COM_NationID { get; set; }

    /// <summary>Mandant für TimeScheduleEntitiesAdmin</summary>

    /// <summary>Arbeitsgebiet</summary>
    public string? WorkingDistrict { get; set; }

    /// <summary>Login-Name im Netzwerk</summary>
    public string? ADEmployeeUserName { get; set; }

    /// <summary>Sozialversicherungsnummer</summary>

    /// <summary>Personalnummer</summary>
    public string? PersonnelCode { get; set; }

    /// <summary>Eintrittsdatum</summary>
    public DateTime? EntryDate { get; set; }

    /// <summary>Lohnsteuerklasse</summary>

    /// <summary>Kinderfreibeträge</summary>
    public short? ChildCount { get; set; }

    /// <summary>Mehrfachbeschäftigung</summary>
    public bool MultiEmployment { get; set; }

    /// <summary>Her Memorandum für Dialog</summary>
    public string? AddInformation { get; set; }

    /// <summary>Eintrag wird verwendet</summary>

    /// <summary>Vom Auftraggeber angenommen</summary>

    /// <summary>Abmeldedatum</summary>

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// Required relationship with no OnDelete, so EF's required default applies.
    /// </summary>





    /// <summary>
    /// History rows written by H_E_Employees_AuditTrigger.
    /// </summary>
    public virtual ICollection<H_E_Employees> H_E_Employees { get; set; } = new List<H_E_Employees>();

    /// <summary>
    /// Zone schedules keep E_EmployeeID nullable, so a schedule can exist without an employee.
    /// </summary>


    /// <summary>
    /// Optional, because TY_S_EmployeeTaxTypeID is nullable.
    /// </summary>

}
