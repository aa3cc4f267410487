/*
 * Builds the list of billing parts shown in a summary dialog from the zone schedule view model
 * found as the context of the dialog region. The constructor stores the region manager and event
 * aggregator, then Initialize reads that context. It recalculates each day row's billing parts and
 * keeps those of calculated days plus any additional parts. Closing publishes a close event with a
 * true result and then clears the region context.
 */
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Events;
using SOLVONEX.SharedLibrary.Helper;
using SOLVONEX.UI.Views.Dialogs.Events;
using SOLVONEX.UI.Views.Modules.Common.Scheduling;
using SOLVONEX.UI.Views.Modules.Scheduling.Items;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using System.Collections.ObjectModel;
using System.Linq;

namespace SOLVONEX.UI.Views.Modules.Scheduling.Views
{
    [RegisterDependency]
    public class ScheduleSummaryViewVM : BindableBase, IRegionMemberLifetime
    {
        #region Initialize

        public ScheduleSummaryViewVM(IRegionManager regionManager, IEventAggregator aggregator)
        {
            RegionManager = regionManager;
            Aggregator = aggregator;
            Initialize();
        }

        #endregion Initialize

        #region IRegionMemberLifetime Members

        /// <summary>
        /// With KeepAlive false, Prism removes the view from the region when it is deactivated, so
        /// the next showing builds a new model and recomputes the list.
        /// </summary>
        public bool KeepAlive => false;

        #endregion IRegionMemberLifetime Members

        public IEventAggregator Aggregator { get; }
        public ObservableCollection<BillingPart> AllBillingParts { get; set; }
        public DelegateCommand CloseDialogCommand { get; set; }
        public IRegionManager RegionManager { get; }
        public ZoneScheduleViewVM ZoneScheduleVM { get; set; }

        private void CloseDialog()
        {
            Aggregator.GetEvent<PubSubEvent<ICloseUserDialogEvent>>().Publish(new CloseUserDialogEvent { DialogResult = true });
            // Clears the context only after publishing the close event, so a later dialog does not
            // find this zone schedule in the context.
            RegionManager.Regions["DialogRegion"].Context = null;
        }

        private void Initialize()
        {
            var tempBillingParts = new Collection<BillingPart>();
            CloseDialogCommand = new DelegateCommand(CloseDialog);

            // Null when the context is missing or of another type; then nothing is gathered and
            // AllBillingParts ends up as an empty collection.
            ZoneScheduleVM = RegionManager.Regions["DialogRegion"].Context as ZoneScheduleViewVM;

            if (ZoneScheduleVM != null)
            {
                foreach (var dayRow in ZoneScheduleVM.DayRows)
                {
                    dayRow.CalculateBillingParts();
                    // An uncalculated day contributes only its additional parts; e.g. a row with
                    // one normal and one additional part adds just the additional one.
                    foreach (var bvm in dayRow.BillingParts.Where(x => dayRow.IsCalculated || x.IsAdditional))
                    {
                        bvm.RefreshWageType(ZoneScheduleVM.Parent.DataService.DataRepository.TY_S_WageTypes);
                        tempBillingParts.Add(bvm);
                    }
                }
            }

            // Sorts by day, then puts timed parts before untimed ones (false sorts before true),
            // then orders by start time.
            AllBillingParts = new(tempBillingParts
                .OrderBy(x => x.RelatedDay)
                .ThenBy(x => !x.TimeFrom.HasValue)
                .ThenBy(x => x.TimeFrom)
                );
        }
    }
}
