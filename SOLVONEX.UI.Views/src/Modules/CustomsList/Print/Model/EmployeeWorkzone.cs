/*
 * Groups one employee's workday parts under a single object and workzone, linking back to the
 * employee list and carrying the object and company whose federal state drives holiday lookups.
 */
using System;
using System.Collections.Generic;

namespace SOLVONEX.UI.Views.Modules.CustomsList.Print.Model
{
    public class EmployeeWorkzone
    {
        public EmployeeWorkzone(EmployeeCustomsList parent)
        {
            this.Parent = parent;
            // Starts empty; HasIntersections may remove entries.
            this.Workdays = new List<EmployeeWorkdayPart>();
        }

        public int C_ObjectID { get; set; }

        public int CostUnit { get; set; }

        public string ObjectName { get; set; }

        public SOLVONEX.Modules.DataModel.C_Objects Object { get; set; }

        public SOLVONEX.Modules.DataModel.C_Companies Company { get; set; }

        public EmployeeCustomsList Parent { get; set; }

        public List<EmployeeWorkdayPart> Workdays { get; set; }

        public string Workzone { get; set; }

        public int ZoneScheuduleID { get; set; }
    }
}
