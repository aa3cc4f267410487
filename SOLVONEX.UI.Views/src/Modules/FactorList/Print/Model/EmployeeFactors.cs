/*
 * Holds the printed totals and zone rows for one employee and month; the calculator fills it,
 * keeping Month and Year as display text.
 */
using System.Collections.Generic;
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.UI.Views.Modules.FactorList.Print.Model;

    public class EmployeeFactors
    {
      public EmployeeFactors()
      {
          // Starts as an empty list rather than null until zones are assigned.
          EmployeeZones = new List<EmployeeZone>();
      }
      
      public double TotalWeekWorkDays { get; internal set; }
      public int EmployeeID { get; set; }

      public string Name { get; set; }

      public int Number { get; set; }

      public string DefaultCostUnit { get; set; }

      public List<EmployeeZone> EmployeeZones { get; set; }

      public C_Objects MainCostUnit { get; set; }

      public string Month { get; set; }

      public double TotalWeekWorkTime { get; set; }



      public string Year { get; set; }
    }
