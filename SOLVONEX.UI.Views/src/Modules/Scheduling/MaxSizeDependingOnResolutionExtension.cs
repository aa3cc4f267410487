using SOLVONEX.SharedLibrary.Helper;
using System;
using System.Windows;
using System.Windows.Markup;

namespace SOLVONEX.UI.Views.Modules.Scheduling;

/// <summary>
/// Extension to calculate a size dynamically, when the real width is not known at design time
/// </summary>
public class MaxSizeDependingOnResolutionExtension : MarkupExtension
{
    public MaxSizeDependingOnResolutionExtension()
    {
    }

    /// <summary>
    /// Uses the same schedule total width as the column width calculator.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return new GridLength(WidthCalculation.GetScheduleTotalWidth());
    }
}
