using System.IO.Packaging;
using System.Windows;
using System.Windows.Xps.Packaging;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.Modules.DataModel.Types;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.SharedLibrary.Printing;
using SOLVONEX.UI.Views.Modules.Employees.Items;
using SOLVONEX.UI.Views.Modules.ObjectOverview.Print.Factor;
using SOLVONEX.UI.Views.Modules.ObjectOverview.Print.Model;
using SOLVONEX.UI.Views.Modules.ObjectOverview.Print.Summary;

namespace SOLVONEX.UI.Views.Modules.ObjectOverview.Print.Model;

/// <summary>
/// How often a factor rule applies in the site overview printout: weekly, odd or even weeks, or
/// monthly.
/// </summary>
public enum RuleTypeFactor
{
    Weekly,
    TwoWeeksOdd,
    TwoWeeksEven,
    OnceInMonth
}
