using SOLVONEX.SharedLibrary.Helper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace SOLVONEX.UI.Views.Modules.Scheduling;

/// <summary>
/// Extension to calculate column width dynamically, when the real width is not known at design time
/// </summary>
[MarkupExtensionReturnType(typeof(DataGridLength))]
public class DataGridColumWidthCalculatorExtension : MarkupExtension
{
    public DataGridColumWidthCalculatorExtension(int columnCount, double units)
    {
        ColumnCount = columnCount;
        Units = units;
    }

    public DataGridColumWidthCalculatorExtension()
    {
    }

    [ConstructorArgument("columnCount")]
    public int ColumnCount { get; set; }

    [ConstructorArgument("units")]
    public double Units { get; set; }

    /// <summary>
    /// Splits the schedule's total width evenly and takes Units shares, e.g. 1200 wide, 24 columns,
    /// 2 units gives 100. ColumnCount 0 gives infinity or NaN, not an exception.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return new DataGridLength(WidthCalculation.GetScheduleTotalWidth() / ColumnCount * Units);
    }
}
