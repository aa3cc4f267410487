/*
 * Classifies a date for a federal state and an object as PublicHoliday, Holiday or NormalDay, and
 * describes any holiday that applies. GetDayType first consults a per-year cache of fixed and
 * Easter-based dates, each tagged by HolidayInformation.Initialize with the states where it is
 * official. Dates not official for the state go through a second cache keyed by state and object.
 * On a miss, it searches the repository's special holidays and the object's overrides, or else
 * uses the weekday. Both caches are static and never cleared, so their entries last for the life
 * of the process.
 */
using System.Collections.Concurrent;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.SharedLibrary.Helper;

public static class HolidayCalculator
{
    /// <summary>
    /// Der Tryp für einen Tag/Datum
    /// </summary>
    /// <remarks>
    /// Ein Tag kann sich in der Praxis ergeben, wenn er z.B. landes- oder objektspezifisch als Feiertag gilt,
    /// bzw auch bei einem besonderen Grund eine Vertragstages. 
    /// </remarks>
    /// <param name="date"></param>
    /// <param name="repository"></param>
    /// <param name="fedState"></param>
    /// <param name="cObjectID"></param>
    /// <param name="holidayInformation"></param>
    /// <param name="holidayIsNormalDay"></param>
    /// <returns></returns>
    public static DayType GetDayType(DateTime date, IDataRepository repository, short fedState, int cObjectID, out HolidayInformation holidayInformation, bool holidayIsNormalDay = false)
    {
        var stat = GetStaticHolidayInformation(date);

        // fedState is a 1-based index turned into a single flag: 1 gives 1, 3 gives 4. A value of
        // 0 or below gives no bits. Because x & None equals None, every static holiday then passes
        // the next check.
        var fedStateEnum = (FederalStates)(int)Math.Pow(2, fedState - 1);

        // An official holiday returns before the object cache is read or written, so the object's
        // special-holiday settings cannot change it.
        if (stat != null && (stat.OfficialForFederalStates & fedStateEnum) == fedStateEnum)
        {
            holidayInformation = stat;
            return DayType.PublicHoliday;
        }

        // The key joins state and object, e.g. state 3 and object 17 give "3+17". The lock keeps
        // two threads from each creating a dictionary for the same new key.
        string key = fedState + "+" + cObjectID;
        ConcurrentDictionary<DateTime, HolidayInformation> holidays;
        lock(_OBJECT_HOLIDAY_CACHE)
        {
            if (!_OBJECT_HOLIDAY_CACHE.TryGetValue(key, out holidays))
                _OBJECT_HOLIDAY_CACHE[key] = holidays = new ConcurrentDictionary<DateTime, HolidayInformation>();
        }

        // A hit reuses the day type computed on the first lookup for this key and date, so later
        // repository changes are not seen.
        if (holidays.TryGetValue(date, out var inf))
        {
            if (inf.ObjectDayType is not null)
            {
                var dayType = inf.ObjectDayType.Value;
                // Callers get holiday details only for an actual holiday, not for a plain day.
                holidayInformation = inf.Holiday != HolidayType.None ? inf : null;

                // holidayIsNormalDay downgrades only Holiday to NormalDay; PublicHoliday is
                // returned unchanged.
                return dayType == DayType.Holiday && holidayIsNormalDay ? DayType.NormalDay : dayType;
            }
        }
        // Takes the first special holiday of this state that recurs on the same month and day and
        // whose ValidFrom/ValidUntil window contains the date. A missing bound counts as
        // satisfied.
        var holiday = repository.TY_COM_SpecialHolidays.Values
            .FirstOrDefault(x =>
                x.TY_COM_FederalStateID == fedState &&
                x.YearlyDate.HasValue &&
                x.YearlyDate.Value.Month == date.Month &&
                x.YearlyDate.Value.Day == date.Day &&
                (!x.ValidFrom.HasValue || (x.ValidFrom.Value <= date)) &&
                (!x.ValidUntil.HasValue || (x.ValidUntil.Value >= date))
            );

        if (holiday != null)
        {
            holidayInformation = new HolidayInformation(date, holiday.Name);

            C_Objects_SpecialHolidays coSpecialHoliday = null;

            // An object-specific row for this special holiday, when present, overrides the special
            // holiday's default.
            if (repository.C_Objects_SpecialHolidays.ContainsKey(cObjectID))
                coSpecialHoliday = repository.C_Objects_SpecialHolidays[cObjectID].FirstOrDefault(x =>
                    x.TY_COM_SpecialHolidayID == holiday.TY_COM_SpecialHolidayID);

            // && binds tighter than ||. With an object row, its GrantHoliday decides; without one,
            // DefaultGrantHoliday does. Granted gives PublicHoliday, otherwise Holiday.
            holidayInformation.ObjectDayType = coSpecialHoliday != null && coSpecialHoliday.GrantHoliday || coSpecialHoliday == null && holiday.DefaultGrantHoliday
                ? DayType.PublicHoliday
                : DayType.Holiday;
        }
        else
        {
            // A fresh instance is used in both branches because ObjectDayType is written next.
            // Copying stat leaves the shared per-year cache entry untouched, and None builds a new
            // object on each read.
            holidayInformation = stat == null ? HolidayInformation.None : new HolidayInformation(stat.Date, stat.Holiday);
            // A static holiday that is not official for this state is a Holiday, as a Sunday is;
            // any other day is a NormalDay.
            holidayInformation.ObjectDayType = date.DayOfWeek == DayOfWeek.Sunday
                ? DayType.Holiday
                : stat != null
                    ? DayType.Holiday
                    : DayType.NormalDay;
        }
        // Normal days are cached too, so later calls for this key and date skip the repository
        // search.
        holidays[date] = holidayInformation;

        // The day type is read before holidayInformation may become null, which it does for a day
        // with no holiday at all, such as an ordinary Sunday.
        var result = holidayInformation.ObjectDayType.Value;
        holidayInformation = holidayInformation.Holiday != HolidayType.None ? holidayInformation : null;

        return result == DayType.Holiday && holidayIsNormalDay ? DayType.NormalDay : result;
    }


    /// <summary>
    /// Computes Easter Sunday with integer arithmetic only; every division truncates. i ends as a
    /// day of March, and values above 31 spill into April, e.g. 35 becomes the 4th of April.
    /// </summary>
    private static DateTime GetEasterSunday(int year)
    {
        var a = year % 19;

        var jy = year / 100;

        var p = jy - jy / 4 - ((8 * jy) + 13) / 25 + (19 * a) + 15;
        p %= 30;

        var h = p - p / 28 * (1 - p / 28 * (29 / (p + 1)) * ((21 - a) / 11));

        var i = h - (year + (year / 4) + h + 2 - jy + (jy / 4)) % 7 + 28;

        var x = 3;

        if (i > 31)
        {
            x = 4;
            i -= 31;
        }

        return new DateTime(year, x, i);
    }

    /// <summary>
    /// Year to holiday table; each inner dictionary is written once under the lock and only read
    /// afterwards.
    /// </summary>
    private static readonly ConcurrentDictionary<short, Dictionary<DateTime, HolidayInformation>> _STATIC_HOLIDAY_CACHE = new();
    /// <summary>
    /// Day types per "state+object" key and date, filled by GetDayType.
    /// </summary>
    private static readonly ConcurrentDictionary<string, ConcurrentDictionary<DateTime, HolidayInformation>> _OBJECT_HOLIDAY_CACHE = new();

    /// <summary>
    /// Builds the dictionary for a year once, under a lock; the readers look it up without one,
    /// so the cache is a concurrent dictionary.
    /// </summary>
    private static void GetHolidaysForYear(short year)
    {
        lock (_STATIC_HOLIDAY_CACHE)
        {
            //CALCULATE HOLIDAYS
            if (!_STATIC_HOLIDAY_CACHE.ContainsKey(year))
            {
                // Every date here is a midnight value, so later lookups match only DateTimes
                // without a time part.
                List<HolidayInformation> holidays = new List<HolidayInformation>
            {
                new(new DateTime(year, 1, 1), HolidayType.NewYear),
                new(new DateTime(year, 1, 6), HolidayType.Epiphany),
                new(new DateTime(year, 2, 14), HolidayType.ValentinesDay),
                new(new DateTime(year, 5, 1), HolidayType.IntenationalWorkers),
                new(new DateTime(year, 8, 8), HolidayType.PeaceFestival),
                new(new DateTime(year, 8, 15), HolidayType.AssumptionDay),
                new(new DateTime(year, 10, 3), HolidayType.GermanUnitDay),
                new(new DateTime(year, 10, 31), HolidayType.ReformationDay),
                new(new DateTime(year, 11, 1), HolidayType.AllSaints),
                new(new DateTime(year, 12, 24), HolidayType.ChristmasEve),
                new(new DateTime(year, 12, 25), HolidayType.ChristmasDay),
                new(new DateTime(year, 12, 26), HolidayType.StStephensDay),
                new(new DateTime(year, 12, 31), HolidayType.NewYearsEve)
            };

                // Movable days are offsets in days from Easter Sunday, e.g. Good Friday is two
                // days before it and Whit Monday fifty days after.
                var sunday = GetEasterSunday(year);

                holidays.Add(new HolidayInformation(sunday.AddDays(-52), HolidayType.WomensCarnivalDay));
                holidays.Add(new HolidayInformation(sunday.AddDays(-48), HolidayType.RoseMonday));
                holidays.Add(new HolidayInformation(sunday.AddDays(-47), HolidayType.ShroveTuesday));
                holidays.Add(new HolidayInformation(sunday.AddDays(-46), HolidayType.AshWednesday));
                holidays.Add(new HolidayInformation(sunday.AddDays(-7), HolidayType.PalmSunday));
                holidays.Add(new HolidayInformation(sunday.AddDays(-3), HolidayType.MaundyThursday));
                holidays.Add(new HolidayInformation(sunday.AddDays(-2), HolidayType.GoodFriday));
                holidays.Add(new HolidayInformation(sunday.AddDays(0), HolidayType.EasterSunday));
                holidays.Add(new HolidayInformation(sunday.AddDays(1), HolidayType.EasterMonday));
                holidays.Add(new HolidayInformation(sunday.AddDays(39), HolidayType.AscensionDay));
                holidays.Add(new HolidayInformation(sunday.AddDays(49), HolidayType.WhitSunday));
                holidays.Add(new HolidayInformation(sunday.AddDays(50), HolidayType.WhitMonday));
                holidays.Add(new HolidayInformation(sunday.AddDays(60), HolidayType.CorpusChristi));

                // Steps back from 22 November to the nearest Wednesday, so this day always falls
                // between 16 and 22 November.
                DateTime repentanceDay = new DateTime(year, 11, 22);
                while (repentanceDay.DayOfWeek != DayOfWeek.Wednesday)
                    repentanceDay -= TimeSpan.FromDays(1);

                holidays.Add(new HolidayInformation(repentanceDay, HolidayType.DayOfRepentanceAndPrayer));

                // The 4th Advent is the last Sunday on or before 24 December; the other three lie
                // one, two and three weeks earlier.
                DateTime adventStart = new DateTime(year, 12, 24);
                while (adventStart.DayOfWeek != DayOfWeek.Sunday)
                    adventStart -= TimeSpan.FromDays(1);

                holidays.Add(new HolidayInformation(adventStart.AddDays(-21), HolidayType.Advent1st));
                holidays.Add(new HolidayInformation(adventStart.AddDays(-14), HolidayType.Advent2nd));
                holidays.Add(new HolidayInformation(adventStart.AddDays(-7), HolidayType.Advent3rd));
                holidays.Add(new HolidayInformation(adventStart, HolidayType.Advent4th));

                Dictionary<DateTime, HolidayInformation> dictionary = new Dictionary<DateTime, HolidayInformation>();
                foreach (var h in holidays)
                {

                    // When two entries share a date, the earlier one in the list is kept. For
                    // example, if 24 December is a Sunday, ChristmasEve stays and Advent4th is
                    // dropped.
                    if (!dictionary.ContainsKey(h.Date))
                    {
                        dictionary.Add(h.Date, h);
                    }

                }

                _STATIC_HOLIDAY_CACHE[year] = dictionary;
            }

        }

    }


    /// <summary>
    /// Returns the cached instance itself, which GetDayType copies before changing it. Returns null
    /// when the day is no static holiday.
    /// </summary>
    public static HolidayInformation GetStaticHolidayInformation(DateTime day)
    {
        short year = (short)day.Year;
        return IsStaticHoliday(day) ? _STATIC_HOLIDAY_CACHE[year][day] : null;
    }

    public static bool IsStaticHoliday(DateTime day)
    {
        short year = (short)day.Year;
        GetHolidaysForYear(year);

        // The lookup key includes the time of day, so a DateTime with a time part is not found
        // even on a holiday date.
        return _STATIC_HOLIDAY_CACHE[year].ContainsKey(day);
    }
}

/// <summary>
/// Describes a date's holiday: its type, a German display name, the states where it is official
/// and, once GetDayType has set it, the object's day type.
/// </summary>
public class HolidayInformation
{
    public HolidayInformation(DateTime date, HolidayType holiday)
    {
        Date = date;
        Holiday = holiday;
        HolidayName = GetDefaultHolidayName(holiday);

        Initialize();
    }

    /// <summary>
    /// For SpecialHoliday, Initialize falls to its default branch, so OfficialForFederalStates
    /// stays None.
    /// </summary>
    public HolidayInformation(DateTime date, string specialHolidayName)
    {
        Date = date;
        Holiday = HolidayType.SpecialHoliday;
        HolidayName = specialHolidayName;
        OfficialForFederalStates = FederalStates.None;

        Initialize();
    }

    /// <summary>
    /// Skips GetDefaultHolidayName, which would throw for HolidayType.None.
    /// </summary>
    private HolidayInformation()
    {
        Holiday = HolidayType.None;
        HolidayName = "";
        OfficialForFederalStates = FederalStates.None;
    }

    /// <summary>
    /// A new instance on every read, so setting ObjectDayType on it never affects another caller.
    /// </summary>
    public static HolidayInformation None => new HolidayInformation();

    public DateTime Date { get; }
    public HolidayType Holiday { get; }
    public DayType? ObjectDayType { get; set; }
    public string HolidayName { get; }
    public FederalStates OfficialForFederalStates { get; private set; }

    /// <summary>
    /// Every type the calculator builds in its per-year list has a name here. Any other value, such
    /// as None, throws NotSupportedException.
    /// </summary>
    private string GetDefaultHolidayName(HolidayType holiday)
    {
        switch (holiday)
        {
            case HolidayType.SpecialHoliday:
                return "Sonderfeiertag";
            case HolidayType.NewYear:
                return "Neujahr";
            case HolidayType.Epiphany:
                return "Heilige Drei Könige";
            case HolidayType.ValentinesDay:
                return "Valentinstag";
            case HolidayType.WomensCarnivalDay:
                return "Weiberfastnacht";
            case HolidayType.RoseMonday:
                return "Rosenmontag";
            case HolidayType.ShroveTuesday:
                return "Veilchendienstag";
            case HolidayType.AshWednesday:
                return "Aschermittwoch";
            case HolidayType.PalmSunday:
                return "Palmsonntag";
            case HolidayType.MaundyThursday:
                return "Gründonnerstag";
            case HolidayType.GoodFriday:
                return "Karfreitag";
            case HolidayType.EasterSunday:
                return "Ostersonntag";
            case HolidayType.EasterMonday:
                return "Ostermontag";
            case HolidayType.IntenationalWorkers:
                return "Tag der Arbeit";
            case HolidayType.AscensionDay:
                return "Christi Himmelfahrt";
            case HolidayType.WhitSunday:
                return "Pfingstsonntag";
            case HolidayType.WhitMonday:
                return "Pfingstmontag";
            case HolidayType.CorpusChristi:
                return "Fronleichnam";
            case HolidayType.PeaceFestival:
                return "Friedensfest";
            case HolidayType.AssumptionDay:
                return "Mariä Himmelfahrt";
            case HolidayType.GermanUnitDay:
                return "Tag der Deutschen Einheit";
            case HolidayType.ReformationDay:
                return "Reformationstag";
            case HolidayType.DayOfRepentanceAndPrayer:
                return "Buß- und Bettag";
            case HolidayType.AllSaints:
                return "Allerheiligen";
            case HolidayType.Advent1st:
                return "1. Advent";
            case HolidayType.Advent2nd:
                return "2. Advent";
            case HolidayType.Advent3rd:
                return "3. Advent";
            case HolidayType.Advent4th:
                return "4. Advent";
            case HolidayType.ChristmasEve:
                return "Heiligabend";
            case HolidayType.ChristmasDay:
                return "1. Weihnachtsfeiertag";
            case HolidayType.StStephensDay:
                return "2. Weihnachtsfeiertag";
            case HolidayType.NewYearsEve:
                return "Silvester";
            default:
                throw new NotSupportedException("Keine Übersetzung für Feiertag vefügbar");
        }
    }

    /// <summary>
    /// Types without a case, such as ValentinesDay or the Advent Sundays, are official nowhere.
    /// GetDayType therefore classifies them as Holiday rather than PublicHoliday.
    /// </summary>
    private void Initialize()
    {
        FederalStates state = FederalStates.None;
        switch (Holiday)
        {
            case HolidayType.NewYear:
            case HolidayType.GoodFriday:
            case HolidayType.EasterMonday:
            case HolidayType.IntenationalWorkers:
            case HolidayType.AscensionDay:
            case HolidayType.WhitMonday:
            case HolidayType.GermanUnitDay:
            case HolidayType.ChristmasDay:
            case HolidayType.StStephensDay:
                // Doubles i from 1 up to 32768, setting the sixteen lowest flag bits, so these
                // days are official for every fedState from 1 to 16.
                for (var i = 1; i < Math.Pow(2, 16); i *= 2)
                    state |= (FederalStates)i;
                break;
            case HolidayType.EasterSunday:
            case HolidayType.WhitSunday:
                state = FederalStates.BB;
                break;
            case HolidayType.Epiphany:
                state = FederalStates.BW | FederalStates.BY | FederalStates.ST;
                break;
            case HolidayType.CorpusChristi:
                state = FederalStates.BW | FederalStates.BY | FederalStates.HE | FederalStates.NW | FederalStates.RP | FederalStates.SL;
                break;
            case HolidayType.AssumptionDay:
                state = FederalStates.SL;
                break;
            case HolidayType.ReformationDay:
                // The list of states depends on whether the date's year lies before this cutoff.
                if (Date.Year < 2018)
                {
                    state = FederalStates.BB | FederalStates.MV | FederalStates.SN | FederalStates.ST | FederalStates.TH;
                }
                else
                {
                    state = FederalStates.BB | FederalStates.HB | FederalStates.HH | FederalStates.MV | FederalStates.NI | FederalStates.SN | FederalStates.ST | FederalStates.SH | FederalStates.TH;
                }

                break;
            case HolidayType.AllSaints:
                state = FederalStates.BW | FederalStates.BY | FederalStates.NW | FederalStates.RP | FederalStates.SL;
                break;
            case HolidayType.DayOfRepentanceAndPrayer:
                state = FederalStates.SN;
                break;
            default:
                break;
        }

        OfficialForFederalStates = state;
    }
}
