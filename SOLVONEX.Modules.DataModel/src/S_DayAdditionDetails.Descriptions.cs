/*
 * Day-level detail row tied to a zone schedule: date, start and end values, holiday flag, break
 * minutes and active flag. The context links it to S_CraftTypes, S_DaySchedules and
 * S_ZoneSchedules and declares an audit trigger on its table.
 */
using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>Tagesgenaue Daten, Einzelzeitangabe</summary>
public partial class S_DayAdditionDetails
{
    public int S_DayAdditionDetailsID { get; set; }

    public int S_ZoneSchedulesID { get; set; }

    /// <summary>Zuordnung des Tages</summary>
    public DateTime ForDate { get; set; }

    /// <summary>Stundenbeginn</summary>
    public int TimeFrom { get; set; }

    /// <summary>Stundenende</summary>
    public int TimeTo { get; set; }


    public bool IsHoliday { get; set; }

    /// <summary>Pausenminuten</summary>
    public short LunchPause { get; set; }

    /// <summary>Tagesplanung</summary>

    /// <summary>gültig</summary>
    public bool IsActive { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>



}
