using System;
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.SharedLibrary.Extensions
{
    public static class ModelExtensions
    {
        /// <summary>
        /// Picks an employee that:
        /// is active,
        /// has a valid name,
        /// has an employee no greater than 0,
        /// left not before or in the passed month,
        /// joined not after the passed month
        /// </summary>
        /// <param name="employee"></param>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        public static bool IsEmployeeValidInMonth(this E_Employees employee, short year, short month) {
            // A missing or non-positive employee number, or a blank name, disqualifies the
            // employee regardless of the dates.
            if (!employee.IsActive || String.IsNullOrWhiteSpace(employee.LastName) || String.IsNullOrWhiteSpace(employee.FirstName) || employee.EmployeeNumber == null || employee.EmployeeNumber.Value <= 0)
                return false;

            DateTime beginningOfMonth = new DateTime(year, month, 1);
            // Example: 2024 and 2 give the range Feb 1 to Feb 29.
            DateTime endOfMonth = beginningOfMonth.AddMonths(1).AddDays(-1);
            
            // A discharge during the month still counts as valid; only a discharge before the
            // first day excludes the employee.
            if (employee.DischargeDate != null && employee.DischargeDate.Value.Date < beginningOfMonth)
            {
                    return false;
            }
            if (employee.LimitationDate != null && employee.LimitationDate.Value.Date < beginningOfMonth)
            {
                return false;
            }
            // A start on the last day of the month still counts.
            if (employee.DateOfWorkStart != null && employee.DateOfWorkStart.Value.Date > endOfMonth)
            {
                return false;
            }
            
            return true;
        }
    }
}
