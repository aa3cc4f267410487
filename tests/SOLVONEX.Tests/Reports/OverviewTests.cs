using SOLVONEX.Modules.DataModel;
using UglyToad.PdfPig;
using Xunit;
using Objects = SOLVONEX.UI.Views.Modules.ObjectOverview.Print;
using Year = SOLVONEX.UI.Views.Modules.YearOverviewWeekHours;

namespace SOLVONEX.Tests.Reports;

public class OverviewTests
{
    [Fact]
    public void YearOverviewRunsBackOverTheTurnOfTheYearAndPrintsEachMonthUnderItsHeader()
    {
        // Employee 1000: 4711 R1 every week Mon 4 h in December 2024, in odd weeks Mon 8 h in
        // January 2025; 4712 R1 every week Fri 2 h in January.
        var ctx = ReportsWorld.Create();
        ReportsWorld.Zone(ctx, 10, 2024, 12, 101, 1000, null, null, (1, 4));
        ReportsWorld.Zone(ctx, 10, 2025, 1, 101, 1000, 1, false, (1, 8));
        ReportsWorld.Zone(ctx, 20, 2025, 1, 201, 1000, null, null, (5, 2));
        ReportsWorld.Start(ctx);

        // As YearOverviewWeekHoursViewVM.PrintSelection joins them.
        var months = Year.PrintTask.Run(2025, 1, ctx.E_Employees.Find(1000)).Result.ResultPageModels;

        Assert.Equal([(1, 2025), (12, 2024), (11, 2024)], months.Take(3).Select(x => ((int)x.Month, (int)x.Year)));
        Assert.Equal(12, months.Count);
        Assert.Equal([("4711", "14-tägig ung. KW", 3.68), ("4712", "jede Woche", 2d)], months[0].EmployeeZones.Select(x => (x.Object.CostUnit.ToString(), x.RuleType, x.WeekWorkTime)));
        Assert.Equal(("jede Woche", 4d), (months[1].EmployeeZones.Single().RuleType, months[1].EmployeeZones.Single().WeekWorkTime));
        Assert.All(months.Skip(2), x => Assert.Empty(x.EmployeeZones));

        var file = new Year.PdfRenderer().Render(2025, 1, months);

        var text = ReportsWorld.Text(file);
        // The averages of the months a zone is planned in: (3.68 + 4) / 2 and 2, and their sum.
        foreach (var expected in new[] { "Jahresübersicht Wochenstunden", "1 - Muster, Max", "4711 R1", "4712 R1", "3,84h", "2,00h", "SUMME", "5,84h" })
            Assert.Contains(expected, text);
        using var pdf = PdfDocument.Open(file);
        var words = pdf.GetPage(1).GetWords().ToList();
        double Left(Func<string, bool> text) => words.Last(x => text(x.Text)).BoundingBox.Left;
        // December's hours (right-aligned) in the column headed December, January's in the last.
        Assert.InRange(Left(x => x == "4,00h"), Left(x => x.StartsWith("Dez")), Left(x => x.StartsWith("Jan")));
        Assert.InRange(Left(x => x == "3,68h"), Left(x => x.StartsWith("Jan")), Left(x => x == "Durchschnitt"));
    }

    [Fact]
    public void ObjectOverviewCountsTheDaysOfTheMonthEachZoneIsPlannedOn()
    {
        // Object 4711 in March 2025: R1 every week Mon 4 h (5 Mondays), R2 in even weeks Fri 8 h
        // (the 7th and 21st), R10 without employee once a month Wed 3 h.
        var ctx = ReportsWorld.Create();
        ReportsWorld.Zone(ctx, 10, 2025, 3, 101, 1000, null, null, (1, 4));
        ReportsWorld.Zone(ctx, 10, 2025, 3, 102, 2000, 1, true, (5, 8));
        ReportsWorld.Zone(ctx, 10, 2025, 3, 103, null, 2, false, (3, 3));
        ReportsWorld.Start(ctx);

        // As ObjectOverviewViewVM.PrintSelection joins them.
        var overview = Objects.PrintTask.Run(2025, 3, 10).Result.ResultPageModels.Single();

        Assert.Equal([("1", 4, 20), ("2", 3.68, 16), ("10", 0.69, 3)], overview.ObjectWorkZones.Select(x => (x.Workzone.Number, x.WeekWorkTime, x.MonthWorkTime)));
        Assert.Equal(("4711 - Rathaus", 8.37, 39d), (overview.Name, overview.TotalWeekWorkTime, overview.TotalMonthWorkTime));

        var text = ReportsWorld.Text(new Objects.PdfRenderer().Render(2025, 3, [overview]));

        foreach (var expected in new[] { "Objektübersicht März 2025", "4711 - Rathaus", "R 1", "1 - Muster, Max", "2 - Beispiel, Eva", "jede Woche", "14-tägig ger. KW", "1x monatlich", "ung. KW",
                                         "20,00h", "16,00h", "3,00h", "0,69h", "8,37h", "39,00h", "Legende" })
            Assert.Contains(expected, text);
    }
}
