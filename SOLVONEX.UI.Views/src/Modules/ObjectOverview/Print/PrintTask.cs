/*
 * Loads the data for one object's monthly overview in the background and turns it into printable
 * details. Run builds the task on the calling thread, where the constructor creates the calculator
 * and fetches IDataService from the service locator. It then runs LoadData on the thread pool and
 * completes with the task itself, whose ResultPageModels holds the one calculated
 * ObjectOverviewDetail.
 */
using SOLVONEX.SharedLibrary.LegacyServiceLocation;
using SOLVONEX.SharedLibrary.Services;
using SOLVONEX.UI.Views.Modules.ObjectOverview.Print.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLVONEX.Modules.DataModel;

namespace SOLVONEX.UI.Views.Modules.ObjectOverview.Print
{
    public class PrintTask
    {
        public PrintTask(short year, short month, int objectId)
        {
            Year = year;
            Month = month;
            ObjectId = objectId;

            Initialize();
        }

        public ObjectOverviewDetailCalculator FactorsCalculator { get; set; } = null!;
        public IDataService DataService { get; set; } = null!;
        public int ObjectId { get; set; }
        public short Month { get; set; }
        public List<ObjectOverviewDetail> ResultPageModels { get; set; } = null!;
        public ISchedulingMonthDataResult SchedulingMonthDataResult { get; set; } = null!;
        public short Year { get; set; }

        private void Initialize()
        {
            ResultPageModels = new List<ObjectOverviewDetail>();

            FactorsCalculator = new ObjectOverviewDetailCalculator();
            DataService = ServiceLocator.Current.GetInstance<IDataService>();
        }

        private void LoadData()
        {
            // A synchronous repository call, which is why Run wraps LoadData in Task.Run; the
            // object is then looked up by the same ID in C_Objects.
            SchedulingMonthDataResult = DataService.SchedulingRepository.GetSchedulingForMonthAndObjectSync(ObjectId, Month, Year, false);
            Object = DataService.DataRepository.C_Objects[ObjectId];

            // Appends rather than replaces, so the list holds one entry per LoadData call; Run
            // calls it once.
            ResultPageModels.Add(FactorsCalculator.Calculate(
                Object,
                Month,
                Year,
                SchedulingMonthDataResult,
                DataService.DataRepository));
        }

        public C_Objects Object { get; set; } = null!;

        public static Task<PrintTask> Run(short year, short month, int objectId)
        {
            var viewModel = new PrintTask(year, month, objectId);
            return Task.Run(() =>
            {
                viewModel.LoadData();
                return viewModel;
            });
        }
    }
}
