/*
 * Audit row for employees: the audit timestamp and user id next to the employee's title, gender,
 * address, nation, district, network login, personnel code, entry date, child count and extra
 * information, with a navigation to the E_Employees row.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>automatisch generiert - bitte nicht anfassen</summary>
public partial class H_E_Employees
{
    public DateTime Audit_TimeStamp { get; set; }

    public string Audit_UserID { get; set; } = null!;






    public string? Title { get; set; }

    /// <summary>
    /// The gender type id is a non-nullable byte, while the address and nation ids next to it are
    /// nullable.
    /// </summary>
    public byte TY_E_GenderID { get; set; }

    public int? COM_AddressID { get; set; }

    public int? TY_COM_NationID { get; set; }


    public string? WorkingDistrict { get; set; }

    public string? ADEmployeeUserName { get; set; }


    public string? PersonnelCode { get; set; }

    public DateTime? EntryDate { get; set; }


    public short? ChildCount { get; set; }

    public bool MultiEmployment { get; set; }

    public string? AddInformation { get; set; }




    /// <summary>Mitarbeiter</summary>
    public virtual E_Employees E_Employee { get; set; } = null!;
}
