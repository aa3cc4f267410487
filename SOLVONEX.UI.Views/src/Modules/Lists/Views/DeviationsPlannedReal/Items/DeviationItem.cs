/*
 * Represents one object as a row comparing hours, showing the rounded deviation as signed text and
 * offering navigation to the object for the parent's selected month. The setters raise no change
 * notifications, and Deviation, TooMuch and AllApprovedDisplay are recomputed on every read.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;

namespace SOLVONEX.UI.Views.Modules.Lists.Views.DeviationsPlannedReal.Items;

public class DeviationItem : BindableBase
{
    public DeviationItem(DeviationsPlannedRealViewVM parent)
    {
        Parent = parent;
        Initialize();
    }

    public bool AllApproved { get; set; }
    public string AllApprovedDisplay => AllApproved ? "Ja" : "Nein";
    public int C_CompanyID { get; set; }
    public int C_ObjectID { get; set; }
    public string CompanyName { get; set; }
    public int CompanyNumber { get; set; }
    public int CostUnit { get; set; }
    /// <summary>
    /// HoursSubstituted minus HoursDeviation, rounded to two decimals with halves away from zero;
    /// for example, 7.125 minus 5 gives 2.13.
    /// </summary>
    public double Deviation => Math.Round(HoursSubstituted - HoursDeviation, 2, MidpointRounding.AwayFromZero);
    public double HoursAdditional { get; set; }
    public double HoursDeviation { get; set; }
    public double HoursSubstituted { get; set; }

    public bool IsSelected { get; set; }

    public string Name { get; set; }
    public DelegateCommand NavigateToObjectCommand { get; set; }
    public DeviationsPlannedRealViewVM Parent { get; set; }

    public string TooMuch
    {
        get
        {
            double deviation = Deviation;

            // An exact zero after rounding shows "± 0h". A negative value shows a minus sign and
            // the absolute value, so -1.5 becomes "- 1.5" plus "h" in the current culture's number
            // format.
            if (deviation == 0)
                return $"± 0h";

            if (deviation > 0)
                return "+ " + deviation + "h";

            return "- " + Math.Abs(deviation) + "h";
        }
    }

    private void Initialize()
    {
        NavigateToObjectCommand = new DelegateCommand(NavigateToObject);
    }

    private void NavigateToObject()
    {
        Parent.Parent.NavigateToObject(C_ObjectID, null, Parent.MonthSelectorVM.SelectedYear, Parent.MonthSelectorVM.SelectedMonth.Month);
    }
}
