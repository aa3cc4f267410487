/*
 * Wraps an employee record for selection lists, where a null employee stands for the all-employees
 * entry.
 */
using SOLVONEX.Modules.DataModel;
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.ReportingV2.Items
{
    public class EmployeeItem : BindableBase
    {
        public EmployeeItem(E_Employees employee)
        {
            Employee = employee;
        }
        public string DisplayName
        {
            get
            {
                if (Employee == null)
                {
                    return "Alle Arbeitnehmer";
                }
                // Shown as number, a dash, then last name, a comma and first name.
                return $"{Employee.EmployeeNumber} - {Employee.LastName}, {Employee.FirstName}";
            }
        }
        public E_Employees Employee { get; set; }
    }
}
