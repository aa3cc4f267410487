/*
 * Gathers twelve months of scheduling results for one employee, from the selected month back to
 * eleven months earlier, off the calling thread. The constructor stores the input and resolves its
 * services. Run then performs LoadData inside Task.Run, and the returned task completes with the
 * filled PrintTask whose ResultPageModels feed the PDF renderer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.YearOverviewWeekHours.Print;
using SOLVONEX.UI.Views.Modules.YearOverviewWeekHours.Print.Model;

namespace SOLVONEX.UI.Views.Modules.YearOverviewWeekHours
{
    public class PrintTask
    {
        public PrintTask(short year, short month, E_Employees employee)
        {
            Year = year;
            Month = month;
            Employee = employee;

            Initialize();
        }

        public EmployeeMonthDataCalculator MonthDataCalculator { get; set; }
        public IDataService DataService { get; set; }

        public E_Employees Employee { get; set; }

        public short Month { get; set; }

        public List<EmployeeFactors> ResultPageModels { get; set; }

        public short Year { get; set; }

        private void Initialize()
        {
            ResultPageModels = new List<EmployeeFactors>();

            MonthDataCalculator = new EmployeeMonthDataCalculator();
            // The service is resolved in the constructor, so it happens on the thread that calls
            // Run, not on the worker thread.
            DataService = ServiceLocator.Current.GetInstance<IDataService>();
        }

        private void LoadData()
        {
            var start = new DateTime(Year, Month, 1);

            for (int i = 0; i < 12; i++)
            {
                // AddMonths handles year changes: from month 2, i = 2 gives month 12 of the
                // previous year. Results are stored newest first.
                var monthDate = start.AddMonths(-i);
                short month = (short)monthDate.Month;
                short year = (short)monthDate.Year;

                // all factors/zones for employee and month
                ISchedulingMonthDataResult monthFactors =
                    DataService.SchedulingRepository
                    .GetSchedulingForMonthAndEmployeeSync(
                        Employee.E_EmployeeID, month, year);

                var employeeFactors = 
                    MonthDataCalculator.Calculate(
                        Employee, month, year, monthFactors, 
                        DataService.DataRepository);

                ResultPageModels.Add(employeeFactors);
            }
        }

        /// <summary>
        /// Any exception from LoadData surfaces through the returned task, not from this call.
        /// </summary>
        public static Task<PrintTask> Run(
            short year, short month, E_Employees employee)
        {
            var task = new PrintTask(year, month, employee);

            return Task<PrintTask>
                .Run(() =>
                {
                    task.LoadData();
                    return task;
                });
        }
    }
}
