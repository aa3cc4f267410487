using System.Globalization;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using Flags = SOLVONEX.SharedLibrary.FeatureFlags.FeatureFlags;

namespace SOLVONEX.Tests.Shared;

public class HelperTests
{
    [Fact]
    public void HolidayCalculator_KnowsEasterStateAndObjectHolidays()
    {
        var repository = new TestRepository();
        // Only day and month of YearlyDate are compared: the year-2000 date matches 12 June 2024.
        repository.TY_COM_SpecialHolidays[7] = new TY_COM_SpecialHolidays { TY_COM_SpecialHolidayID = 7, TY_COM_FederalStateID = 9, Name = "Stadtfest", YearlyDate = new DateTime(2000, 6, 12), DefaultGrantHoliday = true };
        // Object 501 overrides the default grant with false; object 500 has no entry and so keeps
        // the default.
        repository.C_Objects_SpecialHolidays[501] = new() { new C_Objects_SpecialHolidays { C_ObjectID = 501, TY_COM_SpecialHolidayID = 7, GrantHoliday = false } };

        // Easter 2024 is March 31: Good Friday and Easter Monday are official in every state.
        Assert.Equal(DayType.PublicHoliday, HolidayCalculator.GetDayType(new DateTime(2024, 3, 29), repository, 9, 500, out var goodFriday));
        // The out value names the holiday that was found.
        Assert.Equal(HolidayType.GoodFriday, goodFriday.Holiday);
        Assert.Equal(DayType.PublicHoliday, HolidayCalculator.GetDayType(new DateTime(2024, 4, 1), repository, 9, 500, out _));
        // Corpus Christi (Easter + 60) is official in Bavaria (2), Whit Monday everywhere.
        Assert.Equal(DayType.PublicHoliday, HolidayCalculator.GetDayType(new DateTime(2024, 5, 30), repository, 2, 500, out _));
        // Buß- und Bettag (19.11.2025) is statutory in Saxony (13) only: in North Rhine-Westphalia (10) it is a holiday, not a statutory one.
        Assert.Equal(DayType.PublicHoliday, HolidayCalculator.GetDayType(new DateTime(2025, 11, 19), repository, 13, 500, out _));
        Assert.Equal(DayType.Holiday, HolidayCalculator.GetDayType(new DateTime(2025, 11, 19), repository, 10, 500, out var repentance));
        Assert.Equal(HolidayType.DayOfRepentanceAndPrayer, repentance.Holiday);
        // Whit Monday is Easter + 50 days: 31 March + 50 gives 20 May 2024.
        Assert.Equal(HolidayType.WhitMonday, HolidayCalculator.GetStaticHolidayInformation(new DateTime(2024, 5, 20)).Holiday);
        // On a day with no static holiday the lookup returns null.
        Assert.Null(HolidayCalculator.GetStaticHolidayInformation(new DateTime(2024, 5, 21)));
        // A Sunday is a holiday, a plain weekday a normal day; holidayIsNormalDay maps the holiday back.
        Assert.Equal(DayType.Holiday, HolidayCalculator.GetDayType(new DateTime(2024, 6, 9), repository, 9, 500, out _));
        Assert.Equal(DayType.NormalDay, HolidayCalculator.GetDayType(new DateTime(2024, 6, 9), repository, 9, 500, out _, holidayIsNormalDay: true));
        // On a normal day the out value is null.
        Assert.Equal(DayType.NormalDay, HolidayCalculator.GetDayType(new DateTime(2024, 6, 11), repository, 9, 500, out var none));
        Assert.Null(none);
        // The state's special holiday is granted by default, but object 501 does not grant it.
        Assert.Equal(DayType.PublicHoliday, HolidayCalculator.GetDayType(new DateTime(2024, 6, 12), repository, 9, 500, out var special));
        Assert.Equal("Stadtfest", special.HolidayName);
        Assert.Equal(DayType.Holiday, HolidayCalculator.GetDayType(new DateTime(2024, 6, 12), repository, 9, 501, out _));
    }

    [Fact]
    public void PrimitiveConversions_ReadTimesAndGermanNumbers()
    {
        // Input without a separator is read as hhmm; "7,30" uses a comma; a bare "8" means whole
        // hours.
        Assert.Equal(new TimeSpan(7, 30, 0), PrimitiveConversions.Get24HTimeSpanFromString("730"));
        Assert.Equal(new TimeSpan(7, 30, 0), PrimitiveConversions.Get24HTimeSpanFromString("7,30"));
        Assert.Equal(new TimeSpan(8, 0, 0), PrimitiveConversions.Get24HTimeSpanFromString("8"));
        // 24 is accepted and stands for the end of the day.
        Assert.Equal(TimeSpan.FromHours(24), PrimitiveConversions.Get24HTimeSpanFromString("24"));
        // The minutes are out of range (60), the input is too long, or it is not numeric: each
        // gives null.
        Assert.Null(PrimitiveConversions.Get24HTimeSpanFromString("0760"));
        Assert.Null(PrimitiveConversions.Get24HTimeSpanFromString("12345"));
        Assert.Null(PrimitiveConversions.Get24HTimeSpanFromString("ab"));

        // GetDoubleFromString uses CurrentUICulture; it is restored in finally so later tests on
        // this thread are not affected.
        var culture = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
        try
        {
            Assert.Equal(1.5, PrimitiveConversions.GetDoubleFromString("1,5"));
            Assert.Null(PrimitiveConversions.GetDoubleFromString("x"));
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void DateExtensions_IsoWeekAtTheYearBoundary()
    {
        // 1 January 2021 is a Friday, so it belongs to ISO week 53 of 2020. Monday 30 December
        // 2024 already starts week 1 of 2025.
        Assert.Equal(53, new DateTime(2021, 1, 1).CalendarWeekISO());
        Assert.Equal(1, new DateTime(2024, 12, 30).CalendarWeekISO());
        Assert.Equal(1, new DateTime(2025, 1, 5).CalendarWeekISO());
        // Week 53 is odd; Monday 6 January 2025 starts week 2, which is even.
        Assert.False(new DateTime(2021, 1, 1).IsCalendarWeekEven());
        Assert.True(new DateTime(2025, 1, 6).IsCalendarWeekEven());
    }

    [Fact]
    public void DoiHelper_BuildsTheIndexWithAndWithoutWorkZone()
    {
        // Each value sits between its own delimiters; the month is padded to two digits (3 becomes
        // "03").
        Assert.Equal("+1+-42-!2024-03!", DoiHelper.SchedulingEmployeeDoi(1, 42, 2024, 3));
        // With the work-zone arguments, three more delimited segments are appended.
        Assert.Equal("+1+-42-!2024-03!$2$§4711§&3&", DoiHelper.SchedulingEmployeeDoi(1, 42, 2024, 3, 2, 4711, "3", true));
    }

    [Fact]
    public void MailHelper_WritesAnUnsentDraftWithItsAttachment()
    {
        // A unique name lets the draft be matched by its attachment name.
        var attachment = Path.Combine(Path.GetTempPath(), $"anlage-{Guid.NewGuid():N}.txt");
        File.WriteAllText(attachment, "Inhalt der Anlage");
        // Setting the cut-off one second back allows for file-time resolution while still
        // excluding older drafts in the temp folder.
        var before = DateTime.Now.AddSeconds(-1);
        // Opening the draft fails where no mail client is registered; Explorer logs that.
        ServiceLocator.Current.SetServiceProvider(new ServiceCollection().AddSingleton<ILogger>(NullLogger.Instance).BuildServiceProvider());

        // The missing file adds no attachment part, as the single Content-Disposition match shows.
        MailHelper.SendMailWithAttachment("Abrechnung März", "<p>Hallo</p>", "buero@example.de", new[] { "a@example.de", " " }, attachmentPaths: new[] { attachment, "/fehlt.txt" });

        var draft = new DirectoryInfo(Path.GetTempPath()).GetFiles("*.eml").Where(f => f.LastWriteTime >= before).OrderByDescending(f => f.LastWriteTime).First();
        var text = File.ReadAllText(draft.FullName);
        // The X-Unsent header comes first, so the draft opens as an unsent message.
        Assert.StartsWith("X-Unsent: 1", text);
        Assert.Contains("From: buero@example.de", text);
        Assert.Contains("To: a@example.de", text);
        Assert.Contains(Path.GetFileName(attachment), text);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(text, "Content-Disposition: attachment"));
    }

    [Fact]
    public void ModelExtensions_EmployeeValidInMonth()
    {
        E_Employees Employee() => new() { IsActive = true, FirstName = "Anna", LastName = "Berg", EmployeeNumber = 12 };
        Assert.True(Employee().IsEmployeeValidInMonth(2024, 2));
        // Without an employee number the employee is never valid.
        Assert.False(new E_Employees { IsActive = true, FirstName = "Anna", LastName = "Berg" }.IsEmployeeValidInMonth(2024, 2));
        // A discharge on 31 January ends validity before February; a discharge on 1 February keeps
        // February.
        var left = Employee(); left.DischargeDate = new DateTime(2024, 1, 31);
        Assert.False(left.IsEmployeeValidInMonth(2024, 2));
        left.DischargeDate = new DateTime(2024, 2, 1);
        Assert.True(left.IsEmployeeValidInMonth(2024, 2));
        // 2024 is a leap year, so a start on 29 February still falls inside February.
        var starts = Employee(); starts.DateOfWorkStart = new DateTime(2024, 2, 29);
        Assert.True(starts.IsEmployeeValidInMonth(2024, 2));
        starts.DateOfWorkStart = new DateTime(2024, 3, 1);
        Assert.False(starts.IsEmployeeValidInMonth(2024, 2));
    }

    [Fact]
    public void TokenHelper_NamesTheUserFromTheTokenCache()
    {
        // TokenHelper reads the process-wide repository, so its token cache is replaced by
        // reflection.
        var repository = SOLVONEX.Modules.DataLayer.QueryRepositories.DataRepository.Instance;
        typeof(SOLVONEX.Modules.DataLayer.QueryRepositories.DataRepository).GetProperty("U_Tokens")!.SetValue(repository, new Dictionary<int, string> { [5] = "AB" });
        ServiceLocator.Current.SetServiceProvider(new ServiceCollection().AddSingleton<IDataService>(DataLayer.World.Service(null)).BuildServiceProvider());
        var culture = CultureInfo.CurrentCulture;
        // de-DE gives the "Mo." weekday and the dd.MM.yyyy date in the expected text.
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
        try
        {
            var time = new DateTime(2024, 6, 3, 14, 5, 9);
            Assert.Equal("erstellt: Mo., 03.06.2024 um 14:05:09 Uhr von 'AB'", TokenHelper.GetTokenString(time, 5, TokenType.Created));
            // User 6 is not in the token cache and is shown as 'unbekannt'.
            Assert.Equal("freigegeben: Mo., 03.06.2024 um 14:05:09 Uhr von 'unbekannt'", TokenHelper.GetTokenString(time, 6, TokenType.Approved));
            // A null time prints "unbekannt" without a user.
            Assert.Equal("zuletzt aktualisiert: unbekannt", TokenHelper.GetTokenString(null, 5));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void FeatureFlags_NotInitialisedUnknownAndEnabled()
    {
        // After Init(null), IsEnabled throws.
        Flags.Init(null);
        Assert.ThrowsAny<NullReferenceException>(() => Flags.IsEnabled(Flags.SchedulingDefaultShowAllEmployees));

        Flags.Init(new Dictionary<Guid, SYS_FeatureFlags> { [Flags.UsersEnableInternalUserAutomatism] = new SYS_FeatureFlags { IsEnabled = true } });
        Assert.True(Flags.IsEnabled(Flags.UsersEnableInternalUserAutomatism));
        // An unknown flag gives false from HasFeatureFlag but throws from IsDisabled, so callers
        // must check HasFeatureFlag first.
        Assert.False(Flags.HasFeatureFlag(Flags.SchedulingDefaultShowAllEmployees));
        Assert.Throws<KeyNotFoundException>(() => Flags.IsDisabled(Flags.SchedulingDefaultShowAllEmployees));
    }
}
