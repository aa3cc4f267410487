/*
 * Holds one employee's printed month figures, which EmployeeMonthDataCalculator fills in. The
 * constructor starts EmployeeZones as an empty list, so sums and counts work before any zone is
 * added.
 */
using SOLVONEX.Modules.DataModel;
using System.Collections.Generic;

namespace SOLVONEX.UI.Views.Modules.YearOverviewWeekHours.Print.Model;
public class EmployeeFactors
{
    public EmployeeFactors()
    {
        EmployeeZones = new List<EmployeeZone>();
    }

    public int EmployeeID { get; set; }
    public string Name { get; set; }
    public int Number { get; set; }
    public string DefaultCostUnit { get; set; }
    public List<EmployeeZone> EmployeeZones { get; set; }
    public C_Objects MainCostUnit { get; set; }
    public short Month { get; set; }
    public double TotalWeekWorkTime { get; set; }
    public short Year { get; set; }

    public double TotalWeekWorkDays { get; internal set; }
}
