/*
 * The same four recurrence rules as the factor list copy, declared again in the object overview
 * print namespace, so the two enums are distinct types.
 */
using System.IO.Packaging;
using System.Windows;
using System.Windows.Xps.Packaging;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Extensions;
using SOLVONEX.UI.Views.Modules.ObjectOverview.Print.Model;

namespace SOLVONEX.UI.Views.Modules.ObjectOverview.Print.Model;

public enum RuleTypeFactor
{
    Weekly,
    TwoWeeksOdd,
    TwoWeeksEven,
    OnceInMonth
}
