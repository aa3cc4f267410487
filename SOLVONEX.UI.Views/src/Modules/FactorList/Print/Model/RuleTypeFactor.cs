/*
 * Lists the recurrence rules Weekly, TwoWeeksOdd, TwoWeeksEven and OnceInMonth for the factor list
 * print model.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Extensions;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.FactorList.Print.Model;

public enum RuleTypeFactor
{
    Weekly,
    TwoWeeksOdd,
    TwoWeeksEven,
    OnceInMonth
}
