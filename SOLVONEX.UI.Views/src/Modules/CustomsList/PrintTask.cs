/*
 * Loads one employee's scheduling month and turns it into a customs list that the renderer can
 * print. The constructor resolves the data service through the service locator. Run then performs
 * the loading on a background task. LoadPrintTasks starts these loads in batches of
 * TaskHelper.MaximumParallelQueryTasks and waits for each batch before starting the next. It
 * returns the finished tasks in the order the employees were selected.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.CustomsList.Print;
using SOLVONEX.UI.Views.Modules.CustomsList.Print.Model;

namespace SOLVONEX.UI.Views.Modules.CustomsList
{
    public class PrintTask
    {
        public PrintTask(short year, short month, E_Employees employee, IConfigService configService)
        {
            Year = year;
            Month = month;
            Employee = employee;
            ConfigService = configService;
            Initialize();
        }

        public IConfigService ConfigService { get; set; }

        public CustomsListCalculator BillCalculator { get; set; } = null!;

        public IDataService DataService { get; set; } = null!;

        public E_Employees Employee { get; set; } = null!;

        public short Month { get; set; }

        public List<EmployeeCustomsList> ResultPageModels { get; set; } = null!;

        public ISchedulingMonthDataResult SchedulingMonthDataResult { get; set; } = null!;

        public short Year { get; set; }

        /// <summary>
        /// Must run before LoadData, because LoadData uses DataService and BillCalculator.
        /// </summary>
        private void Initialize()
        {
            ResultPageModels = [];
            BillCalculator = new CustomsListCalculator();
            DataService = SharedLibrary.LegacyServiceLocation.ServiceLocator.Current.GetInstance<IDataService>();
        }

        /// <summary>
        /// Fetches the scheduling data, then calculates from it. Each call appends one result to
        /// ResultPageModels.
        /// </summary>
        private void LoadData()
        {
            SchedulingMonthDataResult = DataService.SchedulingRepository.GetSchedulingForMonthAndEmployeeSync(Employee.E_EmployeeID, Month, Year);
            ResultPageModels.Add(BillCalculator.Calculate(Employee, Month, Year, SchedulingMonthDataResult, DataService.DataRepository, ConfigService));
        }

        /// <summary>
        /// Construction happens on the caller's thread, so the service lookup happens there. Only
        /// the data loading runs in the background.
        /// </summary>
        public static Task<PrintTask> Run(short year, short month, E_Employees employee, IConfigService configService)
        {
            var task = new PrintTask(year, month, employee, configService);

            return Task.Run(() =>
            {
                task.LoadData();
                return task;
            });
        }

        public static List<PrintTask> LoadPrintTasks(List<EmployeeItem> selectedEmployees, short year, short month, IConfigService configService)
        {
            List<PrintTask> printModelResults = [];
            int count = TaskHelper.MaximumParallelQueryTasks;
            int remainingEmployees = selectedEmployees.Count;

            // For example, with 10 employees and a batch size of 4, the batches hold 4, 4 and 2
            // employees.
            for (int i = 0; i < remainingEmployees; i += count)
            {
                var tasks = selectedEmployees.Skip(i).Take(count).ToList().Select(x => Run(year, month, x.Employee, configService)).ToList();
                // If any load throws, WaitAll raises an AggregateException and the whole call ends
                // without a result.
                Task.WaitAll(tasks.Cast<Task>().ToArray());
                foreach (var task in tasks)
                {
                    if (task.Result != null)
                    {
                        printModelResults.Add(task.Result);
                    }
                }
            }

            return printModelResults;
        }
    }
}
