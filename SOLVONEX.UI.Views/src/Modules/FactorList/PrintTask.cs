/*
 * Computes one employee's factor data for a month away from the calling thread. The constructor
 * resolves the data service and creates the calculator and an empty result list. Run then loads
 * the month's scheduling data synchronously on a thread-pool task and adds the single calculated
 * EmployeeFactors to ResultPageModels. The returned task completes with the same PrintTask
 * instance.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.FactorList.Print;
using SOLVONEX.UI.Views.Modules.FactorList.Print.Model;

namespace SOLVONEX.UI.Views.Modules.FactorList;

public class PrintTask
{
    public PrintTask(short year, short month, E_Employees employee)
    {
        this.Year = year;
        this.Month = month;
        this.Employee = employee;

        // Initialize must run here so that DataService and FactorsCalculator are set before
        // LoadData uses them.
        this.Initialize();
    }
    
    public EmployeeFactorCalculator FactorsCalculator { get; set; }

    public IDataService DataService { get; set; }

    public E_Employees Employee { get; set; }

    public short Month { get; set; }

    public List<EmployeeFactors> ResultPageModels { get; set; }

    public ISchedulingMonthDataResult SchedulingMonthDataResult { get; set; }

    public short Year { get; set; }

    private void Initialize()
    {
        this.ResultPageModels = [];
        this.FactorsCalculator = new EmployeeFactorCalculator();
        this.DataService = SharedLibrary.LegacyServiceLocation.ServiceLocator.Current.GetInstance<IDataService>();
    }

    private void LoadData()
    {
        // The repository call blocks. It runs inside Task.Run, so the waiting happens on a
        // thread-pool thread, not on the caller's thread.
        this.SchedulingMonthDataResult = this.DataService.SchedulingRepository.GetSchedulingForMonthAndEmployeeSync(this.Employee.E_EmployeeID, this.Month, this.Year);

        this.ResultPageModels.Add(this.FactorsCalculator.Calculate(this.Employee, this.Month, this.Year, this.SchedulingMonthDataResult, this.DataService.DataRepository));
    }

    /// <summary>
    /// The constructor, including the service-locator lookup, runs on the caller's thread; only
    /// LoadData runs in the task. An exception during loading faults the returned task.
    /// </summary>
    public static Task<PrintTask> Run(short year, short month, E_Employees employee)
    {
        var printTask = new PrintTask(year, month, employee);

        return Task.Run(() =>
            {
                printTask.LoadData();
                return printTask;
            }
            );
    }
}
