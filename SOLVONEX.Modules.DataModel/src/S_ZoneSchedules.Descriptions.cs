using System;
using System.Collections.Generic;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Arbeitszeitplanung je Mitarbeiter</summary>
public partial class S_ZoneSchedules
{
    /// <summary>
    /// Schedule key. Writes fire H_S_ZoneSchedules_AuditTrigger.
    /// </summary>
    public int S_ZoneSchedulesID { get; set; }

    /// <summary>
    /// Nullable. Deleting a tracked month schedule clears it.
    /// </summary>

    /// <summary>
    /// Null means no start or end bound.
    /// </summary>
    public DateTime? FromDate { get; set; }

    /// <summary>Arbeitszone</summary>

    public DateTime? ToDate { get; set; }

    /// <summary>vorrangiger Bereich falls der Sachbearbeiter kurrzeitig in einem anderem Bereich gebunden ist</summary>
    public DateTime? DeputyFromDate { get; set; }

    /// <summary>
    /// Pairs with DeputyFromDate for the deputy period.
    /// </summary>
    public DateTime? DeputyToDate { get; set; }

    /// <summary>
    /// Nullable, so the schedule can have no employee.
    /// </summary>

    /// <summary>Tagesstundensoll</summary>
    public int? PlanMinutesPerDay { get; set; }

    /// <summary>Wochenstundensoll</summary>
    public int? PlanMinutesPerWeek { get; set; }

    /// <summary>Monatsstundensoll</summary>
    public int? PlanMinutesPerMonth { get; set; }

    /// <summary>durchschnittliche Wochenarbeitszeit</summary>
    public int? PlanMinutesPerWeekOrPaidWorkingDay { get; set; }



    /// <summary>gültig</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>






    /// <summary>
    /// The one-to-one bills row may not exist despite the null! initialiser.
    /// </summary>




    /// <summary>
    /// Mapped with a shadow foreign key, as no key property is declared.
    /// </summary>

    /// <summary>
    /// Deleting the work zone fails while tracked schedules reference it.
    /// </summary>
}
