/*
 * Lets the user manage special holidays. The view model lists the active holidays by name, each
 * wrapped in a SpecialHolidayItem that is given this view model. It also builds a list of federal
 * states from the repository cache. Save accepts only the items that report changes and then saves
 * once. Add saves a placeholder holiday before it shows the new item.
 */
using SOLVONEX.Modules.DataModel;
using SOLVONEX.SharedLibrary.DependencyInjection;
using SOLVONEX.SharedLibrary.Services;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SOLVONEX.SharedLibrary.LegacyServiceLocation;

namespace SOLVONEX.UI.Views.Modules.Settings.SettingsViews.SpecialHolidays
{
    [RegisterDependency]
    public class SpecialHolidaysViewVM : BindableBase
    {
        public SpecialHolidaysViewVM()
        {
            Initialize();
        }

        public DelegateCommand AddCommand { get; set; }

        public IDataService DataService { get; set; }
        public System.Collections.Generic.List<FederalStateItem> FederalStates { get; set; }

        public DelegateCommand SaveCommand { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<SpecialHolidayItem> SpecialHolidays { get; set; }

        public int UserID { get; set; }

        /// <summary>
        /// The placeholder holiday starts active, with DefaultGrantHoliday true and creation stamps
        /// from UserID. Its item is added to the list only in the SaveChanges callback.
        /// </summary>
        private void Add()
        {
            var newSpecialHoliday = new TY_COM_SpecialHolidays()
            {
                Name = "?",
                Description = "?",
                DefaultGrantHoliday = true,
                IsActive = true,
                H_Created = DateTime.Now,
                H_CreatedTokenID = UserID
            };

            DataService.DataRepository.Context.TY_COM_SpecialHolidays.Add(newSpecialHoliday);
            DataService.DataRepository.SaveChanges(result =>
            {
                SpecialHolidays.Add(new SpecialHolidayItem(this, newSpecialHoliday));
            }, "Speichern der Daten...", "unknown");
        }

        private void Initialize()
        {
            DataService = SOLVONEX.SharedLibrary.LegacyServiceLocation.ServiceLocator.Current.GetInstance<IDataService>();

            SaveCommand = new DelegateCommand(Save);
            AddCommand = new DelegateCommand(Add);

            UserID = SOLVONEX.SharedLibrary.LegacyServiceLocation.ServiceLocator.Current.GetInstance<INavigationStatusService>().CurrentUser.U_UserID;

            // The state list keeps the cache's enumeration order and is a plain List, so later
            // changes to it raise no notifications.
            FederalStates = DataService.DataRepository.TY_COM_FederalStates.Values.Select(x => new FederalStateItem(x)).ToList();
            SpecialHolidays = new System.Collections.ObjectModel.ObservableCollection<SpecialHolidayItem>();
            SpecialHolidays.AddRange(DataService.DataRepository.TY_COM_SpecialHolidays.Values.Where(x => x.IsActive).OrderBy(x => x.Name).Select(x => new SpecialHolidayItem(this, x)));
        }

        /// <summary>
        /// One SaveChanges call covers every accepted item. Nothing is saved when no item has
        /// changes.
        /// </summary>
        private void Save()
        {
            var modified = false;
            foreach (var item in SpecialHolidays)
            {
                if (item.HasChanges())
                {
                    modified = true;
                    item.AcceptChanges();
                }
            }

            if (modified)
            {
                DataService.DataRepository.SaveChanges(null, "Speichern der Feiertage", "unknown");
            }
        }
    }
}
