using System;

namespace SOLVONEX.Modules.DataModel;

/// <summary>gespeicherte monatliche Abrechnungswerte für Einzelzeiten</summary>
public partial class S_ZoneScheduleBills
{
    /// <summary>
    /// Shares the key of S_ZoneSchedules and is never generated.
    /// </summary>

    /// <summary>Arbeitsstunden in Minuten</summary>
    public int MinutesWork { get; set; }

    /// <summary>Wochenendenhilfsstunden</summary>
    public int MinutesFreeDayExtra { get; set; }

    /// <summary>Stunden unter Wert</summary>
    public int MinutesUnderValue { get; set; }

    /// <summary>Stunden über Wert, welche nicht bezahlt werden</summary>
    public int MinutesOverValue { get; set; }

    /// <summary>Überstunden, welche mit der Urlaubskasse verrechnet werden</summary>
    public int MinutesOvertimeVacation { get; set; }

    /// <summary>Erhaltene Ausgleichsstunden (wenn Arbeitsstundensoll über 7 Stunden)</summary>
    public int MinutesVacationCompensation { get; set; }

    /// <summary>Sozialkassenstunden</summary>
    public int MinutesVacation { get; set; }

    /// <summary>bezahlte gesetzliche Feiertagsstunden</summary>
    public int MinutesHoliday { get; set; }

    /// <summary>nicht bezahle Fehlstunde wegen Krankheit</summary>
    public int MinutesSicknessAbsence { get; set; }

    /// <summary>
    /// The minute fields that follow carry no description. All are non-nullable ints, so 0 means
    /// none.
    /// </summary>
    public int MinutesOvertimeReduction { get; set; }

    public int MinutesOtherAbsence { get; set; }

    public int MinutesUnExcused { get; set; }

    public int MinutesOvertimeAll { get; set; }

    public int MinutesDeputy { get; set; }

    public int MinutesOnCall { get; set; }

    public int MinutesBonusHoliday { get; set; }

    public int MinutesBonusWeek { get; set; }

    public int MinutesBonusSundaySaturday { get; set; }

    public int MinutesBonusNight { get; set; }

    public int MinutesBonusForward { get; set; }

    /// <summary>Fahrzeitpauschale</summary>
    public int MinutesTravelFlatRate { get; set; }

    /// <summary>gefahren Kilometer</summary>
    public int KilometersTravel { get; set; }

    /// <summary>Hotelpauschale Montage vor Ort</summary>
    public int FlatChargeBehindFirst { get; set; }

    /// <summary>Spesenpauschale Montage vor Ort</summary>
    public int FlatChargeBehindSecond { get; set; }

    /// <summary>Zuletzt bearbeitet Stempel</summary>

    /// <summary>
    /// One-to-one. Deleting the schedule fails while this row is loaded.
    /// </summary>
}
