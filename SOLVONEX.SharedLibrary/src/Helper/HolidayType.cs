namespace SOLVONEX.SharedLibrary.Helper
{
    /// <summary>
    /// Aufzählung von Feiertagen.
    /// </summary>
    public enum HolidayType
    {
        /// <summary>
        /// Kein Feiertag
        /// </summary>
        None = 0,

        #region Feiertagstypen
        /// <summary>
        /// Sonderfeiertag
        /// </summary>
        SpecialHoliday,

        /// <summary>
        /// Neujahr
        /// </summary>
        NewYear,

        /// <summary>
        /// Hl. drei Könige / Heilige Drei Könige / Epiphanias
        /// </summary>
        Epiphany,

        /// <summary>
        /// Valentinstag
        /// </summary>
        ValentinesDay,

        /// <summary>
        /// Weiberfasching
        /// </summary>
        WomensCarnivalDay,

        /// <summary>
        /// Rosenmontag
        /// </summary>
        RoseMonday,

        /// <summary>
        /// Fastnacht / Faschingsdienstag
        /// </summary>
        ShroveTuesday,

        /// <summary>
        /// Aschermittwoch
        /// </summary>
        AshWednesday,

        /// <summary>
        /// Palmsonntag
        /// </summary>
        PalmSunday,

        /// <summary>
        /// Gründonnerstag
        /// </summary>
        MaundyThursday,

        /// <summary>
        /// Karfreitag
        /// </summary>
        GoodFriday,

        /// <summary>
        /// Ostersonntag
        /// </summary>
        EasterSunday,

        /// <summary>
        /// Ostermontag
        /// </summary>
        EasterMonday,

        /// <summary>
        /// Tag der internationalen Arbeiter
        /// </summary>
        IntenationalWorkers,

        /// <summary>
        /// Christi Himmelfahrt
        /// </summary>
        AscensionDay,

        /// <summary>
        /// Pfingssonntag
        /// </summary>
        WhitSunday,

        /// <summary>
        /// Pfingstmontag
        /// </summary>
        WhitMonday,

        /// <summary>
        /// Fronleichnam
        /// </summary>
        CorpusChristi,

        /// <summary>
        /// Augsburger Friendensfest
        /// </summary>
        PeaceFestival,

        /// <summary>
        /// Mariä Himmelfahrt
        /// </summary>
        AssumptionDay,

        /// <summary>
        /// Tag der dt. Einheit
        /// </summary>
        GermanUnitDay,

        /// <summary>
        /// Reformationstag
        /// </summary>
        ReformationDay,

        /// <summary>
        /// Buß- und Bettag
        /// </summary>
        DayOfRepentanceAndPrayer,

        /// <summary>
        /// Allerheiligen
        /// </summary>
        AllSaints,

        /// <summary>
        /// 1. Advent
        /// </summary>
        Advent1st,

        /// <summary>
        /// 2. Advent
        /// </summary>
        Advent2nd,

        /// <summary>
        /// 3. Advent
        /// </summary>
        Advent3rd,

        /// <summary>
        /// 4. Advent
        /// </summary>
        Advent4th,

        /// <summary>
        /// Heiligabend
        /// </summary>
        ChristmasEve,

        /// <summary>
        /// 1. Weihnachtsfeiertag
        /// </summary>
        ChristmasDay,

        /// <summary>
        /// 2. Weihnachsfeiertag
        /// </summary>
        StStephensDay,

        /// <summary>
        /// Silvester
        /// </summary>
        NewYearsEve
        #endregion
    }
}
