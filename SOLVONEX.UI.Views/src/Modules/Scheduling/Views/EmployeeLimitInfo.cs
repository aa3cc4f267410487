/*
 * Aggregates one employee's monthly flat-charge figures against a limit. EmployeeLimitValidator
 * fills the items, the four rounded sums and ShowFlatCharge. TotalSum and ShowFlatChargeWarning
 * are computed on each read from those values.
 */
using System;
using System.Collections.Generic;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    public class EmployeeLimitInfo
    {
        public EmployeeLimitInfo(int employeeID, string employeeName, short year, short month, decimal flatChargeLimit)
        {
            EmployeeID = employeeID;
            EmployeeName = employeeName;
            Year = year;
            Month = month;
            FlatChargeLimit = flatChargeLimit;

            // The list starts empty and stays empty when the query returns no rows.
            EmployeeLimitInfoItems = new List<EmployeeLimitInfoItem>();
        }

        public decimal AdditionSum { get; set; }

        public decimal FlatChargeLimit { get; set; }

        public int EmployeeID { get; }

        public List<EmployeeLimitInfoItem> EmployeeLimitInfoItems { get; }

        public string EmployeeName { get; set; }

        public decimal FlatChargeSum { get; set; }

        public decimal HolidaySum { get; internal set; }

        public short Month { get; }

        public bool ShowFlatCharge { get; set; }

        public bool ShowFlatChargeWarning
        {
            get
            {
                // A strict comparison against the rounded total. With a limit of 520, sums adding
                // up to 520.004 round to 520.00 and give no warning, while 520.005 rounds to
                // 520.01 and does.
                return ShowFlatCharge && TotalSum > FlatChargeLimit;
            }
        }

        public decimal TotalSum
        {
            get
            {
                return Math.Round(AdditionSum + FlatChargeSum + HolidaySum + UnproductiveSum, 2, MidpointRounding.AwayFromZero);
            }
        }

        public decimal UnproductiveSum { get; internal set; }

        public short Year { get; }
    }
}
