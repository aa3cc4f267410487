/*
 * A third separate copy of the four recurrence rules, local to the year overview print model.
 */
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using DevExpress.Data.Filtering;

namespace SOLVONEX.UI.Views.Modules.YearOverviewWeekHours.Print.Model;

public enum RuleTypeFactor
{
    Weekly,
    TwoWeeksOdd,
    TwoWeeksEven,
    OnceInMonth
}
