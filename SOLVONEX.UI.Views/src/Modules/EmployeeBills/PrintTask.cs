/*
 * Builds one employee's bill for a given year and month off the calling thread. Run creates the
 * instance on the caller's thread, where the constructor resolves the data service and prepares an
 * empty result list. A thread-pool task then fetches that employee's scheduling for the month and
 * passes it to the bill calculator. The calculator's bill is appended to ResultPageModels, and the
 * task completes with the same PrintTask instance.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using SOLVONEX.Modules.DataModel;
using SOLVONEX.UI.Views.Modules.EmployeeBills.Print;
using SOLVONEX.UI.Views.Modules.EmployeeBills.Print.Model;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.UI.Views.Modules.EmployeeBills
{
    public class PrintTask
    {
        public PrintTask(short year, short month, E_Employees employee)
        {
            Year = year;
            Month = month;
            Employee = employee;
            // Must run before LoadData, which uses the data service, calculator and result list
            // created here.
            Initialize();
        }
        private void Initialize()
        {
            ResultPageModels = new List<EmployeeBill>();
            BillCalculator = new BillDataCalculator();
            // Resolved on the thread that calls Run, not on the worker thread.
            DataService = ServiceLocator.Current.GetInstance<IDataService>();
        }
        private void LoadData()
        {
            // The repository takes month before year, matching the calculator call below.
            SchedulingMonthDataResult = DataService.SchedulingRepository.GetSchedulingForMonthAndEmployeeSync(
                Employee.E_EmployeeID,
                Month,
                Year
            );
            // Each LoadData call appends one bill, and Run calls it once, so the list ends with
            // one entry.
            ResultPageModels.Add(
                BillCalculator
                    .Calculate(
                        Employee,
                        Month,
                        Year,
                        SchedulingMonthDataResult,
                        DataService.DataRepository
                    )
            );
        }
        public static Task<PrintTask> Run(
            short year,
            short month,
            E_Employees employee)
        {
            var task = new PrintTask(year, month, employee);
            // Exceptions from loading or calculating fault the returned task rather than being
            // thrown by Run.
            return Task.Run(() =>
            {
                task.LoadData();
                return task;
            });
        }
        public BillDataCalculator BillCalculator { get; set; }
        public IDataService DataService { get; set; }
        public E_Employees Employee { get; set; }
        public short Month { get; set; }
        public List<EmployeeBill> ResultPageModels { get; set; }
        public ISchedulingMonthDataResult SchedulingMonthDataResult { get; set; }
        public short Year { get; set; }

    }
}
